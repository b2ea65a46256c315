/*
 * States of the battle timeline, from idle through deciding, scrubbing and playback.
 */
namespace Code.OfficeGame.BattleMode.Timeline
{
    public enum TimelineMode
    {
        Idle,
        Deciding,
        Scrubbing,
        PreviewPlaying,
        BattlePlaying
    }
}
