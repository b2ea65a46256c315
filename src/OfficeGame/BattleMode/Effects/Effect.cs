/*
 * Root of the effects; each concrete subclass must report its kind through Type.
 */
namespace Code.OfficeGame.BattleMode.Effects
{
    public abstract class Effect
    {
        public abstract EffectType Type { get; }
    }
}
