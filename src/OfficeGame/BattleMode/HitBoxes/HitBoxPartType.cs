/*
 * Body parts a hitbox can stand for; each hit records the part it struck.
 */
namespace Code.OfficeGame.BattleMode.HitBoxes
{
    public enum HitBoxPartType
    {
        Head,
        Chest,
        RAnkle,
        RHand
    }
}
