namespace Code.Infrastructure.Input
{
    /// <summary>
    /// Actions of the input actions asset, by name.
    /// </summary>
    public enum GameplayInputActions
    {
        Look,
        Interact,
        MousePositionChanged,
        Select,
        Confirm,
        Cancel,
        ToggleRotationChange,
        FreeCursor
    }
}
