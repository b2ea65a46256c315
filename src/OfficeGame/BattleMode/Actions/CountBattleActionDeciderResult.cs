/*
 * Decision result carrying an integer count, such as the number of frames to wait. Snapshot and
 * restore copy the count together with the base action type and result code.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class CountBattleActionDeciderResult : BattleActionDecisionResult
    {
        public int Count;
        public override BattleActionDecisionResult GetSnapshot()
        {
            var snapshot = new CountBattleActionDeciderResult
            {
                Count = Count,
                ActionType = ActionType,
                ResultCode = ResultCode,
            };
            return snapshot;
        }

        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // A snapshot of another subtype is ignored and nothing changes.
            if (snapshot is not CountBattleActionDeciderResult data)
                return;
            Count = data.Count;
            ActionType = data.ActionType;
            ResultCode = data.ResultCode;
        }
    }
}
