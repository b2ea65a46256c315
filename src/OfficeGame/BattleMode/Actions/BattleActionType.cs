namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// Kinds of battle action; each has one BattleAction that runs it.
    /// </summary>
    public enum BattleActionType
    {
        None,
        Move,
        Wait,
        PlayerAttackMMA,
        Stugger
    }
}
