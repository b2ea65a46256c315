/*
 * Base for decider output: the chosen action type and result code, with subclass-defined snapshot
 * and restore.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleActionDecisionResult
    {
        public BattleActionType ActionType;
        public BattleActionDecisionResultCode ResultCode;
        public abstract BattleActionDecisionResult GetSnapshot();
        public abstract void RestoreSnapshot(BattleActionDecisionResult snapshot);
    }
}
