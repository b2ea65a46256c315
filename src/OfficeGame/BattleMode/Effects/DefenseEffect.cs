/*
 * Base for effects that rewrite a damage value through ref, typed Defense.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class DefenseEffect : Effect
    {
        public abstract void Apply(ref int damage);
        public override EffectType Type => EffectType.Defense;
    }
}
