namespace Code.OfficeGame.BattleMode.Actions.Deciders
{
    /// <summary>
    /// How the player sets up an action: as it is, with a point, with a facing or with a count.
    /// </summary>
    public enum DeciderType
    {
        AsIs,
        Position,
        Rotation,
        Count
    }
}
