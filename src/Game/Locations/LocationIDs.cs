namespace Code.Game.Locations
{
    /// <summary>
    /// Values match SceneId, since a location is loaded as the scene of the same value.
    /// </summary>
    public enum LocationIDs
    {
        TestOffice
    }
}
