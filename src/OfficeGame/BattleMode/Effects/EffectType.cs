/*
 * Kinds of battle effect: one for attacking, one for defending.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public enum EffectType
    {
        Attack,
        Defense
    }
}
