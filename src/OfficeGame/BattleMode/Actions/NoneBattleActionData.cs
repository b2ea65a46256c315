/*
 * State for the no-op action: it is constructed already finished with zero frames, and snapshot
 * and restore copy only those base fields.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class NoneBattleActionData : BattleActionData
    {
        public NoneBattleActionData()
        {
            Finished = true;
            TotalFrames = 0;
        }
        
        public override BattleActionData GetSnapshot()
        {
            return new NoneBattleActionData
            {
                TotalFrames = TotalFrames,
                Finished = Finished
            };
        }

        public override void RestoreSnapshot(BattleActionData snapshot)
        {
            // Accepts any subtype, since only base fields are read.
            TotalFrames = snapshot.TotalFrames;
            Finished = snapshot.Finished;
        }
    }
}
