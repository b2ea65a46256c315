namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// Deciding is a live preview, Decided confirms the action, CancelDecision goes back to the menu.
    /// </summary>
    public enum BattleActionDecisionResultCode
    {
        Deciding,
        Decided,
        CancelDecision
    }
}
