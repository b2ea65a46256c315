namespace Code.Game.OfficeGame.Text
{
    /// <summary>
    /// Steel keeps the text as placed; the others turn it to face the camera, about Y only or fully.
    /// </summary>
    public enum TextBehaviourType
    {
        Steel,
        RotateHorizontal,
        Rotate
    }
}
