namespace Code.Game.OfficeGame.Entities
{
    /// <summary>
    /// Good is the player's team and the default value.
    /// </summary>
    public enum EntityTeam
    {
        Good,
        ChaoticEvil
    }
}
