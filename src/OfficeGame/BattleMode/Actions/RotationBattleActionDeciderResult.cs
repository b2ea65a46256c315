/*
 * Decision result carrying only a target rotation. Snapshot and restore copy it together with the
 * base action type and result code.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class RotationBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Quaternion Rotation;
        
        public override BattleActionDecisionResult GetSnapshot()
        {
            return new RotationBattleActionDeciderResult
            {
                Rotation = Rotation,
                ActionType = ActionType,
                ResultCode = ResultCode,
            };
        }

        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // A snapshot of another subtype is ignored and nothing changes.
            if (snapshot is not RotationBattleActionDeciderResult data)
                return;
            Rotation = data.Rotation;
            ActionType = data.ActionType;
            ResultCode = data.ResultCode;
        }
    }
}
