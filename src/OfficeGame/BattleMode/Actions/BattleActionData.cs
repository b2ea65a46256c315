/*
 * Base per-run action state: a completion flag and a frame count, with subclass-defined snapshot
 * and restore.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleActionData
    {
        public bool Finished = false;
        public int TotalFrames;

        public abstract BattleActionData GetSnapshot();
        public abstract void RestoreSnapshot(BattleActionData snapshot);
    }
}
