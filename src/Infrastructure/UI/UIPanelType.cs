namespace Code.Infrastructure.UI
{
    /// <summary>
    /// Each value names a panel prefab under Prefabs/UI.
    /// </summary>
    public enum UIPanelType
    {
        EntityHealthBar
    }
}
