/*
 * Ways the letters of an animated text go out; the default is Dissolve.
 */
namespace Code.Game.OfficeGame.Text
{
    public enum TextDisappearType
    {
        Dissolve,
        Fall,
        Rise,
        Shrink
    }
}
