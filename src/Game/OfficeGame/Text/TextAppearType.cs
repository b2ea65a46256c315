/*
 * Ways the letters of an animated text come in; the default is Dissolve.
 */
namespace Code.Game.OfficeGame.Text
{
    public enum TextAppearType
    {
        Dissolve,
        Fall,
        Rise,
        Pop
    }
}
