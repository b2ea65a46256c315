/*
 * Countdown state for the wait action, with a flag marking that the entry animation has started.
 * Snapshot and restore copy all fields.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class WaitBattleActionData : BattleActionData
    {
        /// <summary>
        /// Decremented each tick; the wait finishes at zero or below.
        /// </summary>
        public int WaitFrames;
        public bool StartedWaiting = false;

        public override BattleActionData GetSnapshot()
        {
            return new WaitBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished,
                WaitFrames = WaitFrames,
                StartedWaiting = StartedWaiting
            };
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            if (!(snapshot is WaitBattleActionData data)) return;
            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
            WaitFrames = data.WaitFrames;
            StartedWaiting = data.StartedWaiting;
        }
    }
}
