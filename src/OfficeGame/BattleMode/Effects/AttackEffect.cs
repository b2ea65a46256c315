/*
 * Base for effects that rewrite a damage value through ref, typed Attack.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class AttackEffect : Effect
    {
        public abstract void Apply(ref int damage);
        public override EffectType Type => EffectType.Attack;
    }
}
