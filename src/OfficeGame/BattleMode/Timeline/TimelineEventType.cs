/*
 * Kinds of event on the battle timeline: finished action, hit, death, stagger.
 */
namespace Code.OfficeGame.BattleMode.Timeline
{
    public enum TimelineEventType
    {
        ActionCompleted,
        HitLanded,
        EntityDied,
        Staggered
    }
}
