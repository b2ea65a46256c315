namespace Code.Infrastructure.Input
{
    /// <summary>
    /// Action maps of the input actions asset, by name.
    /// </summary>
    public enum InputMap
    {
        Gameplay,
        BattleMode
    }
}
