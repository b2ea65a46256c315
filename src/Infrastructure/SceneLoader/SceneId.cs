namespace Code.Infrastructure.SceneLoader
{
    /// <summary>
    /// A scene is loaded by its name, which is the value's name.
    /// </summary>
    public enum SceneId
    {
        TestOffice
    }
}
