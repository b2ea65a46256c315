/*
 * Decision result carrying a target position and a final facing rotation, read by the move action.
 * Snapshot and restore copy these together with the base action type and result code.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class PositionBattleActionDeciderResult : BattleActionDecisionResult
    {
        public Vector3 Position;
        public Quaternion Rotation;
        
        public override BattleActionDecisionResult GetSnapshot()
        {
            var snapshot = new PositionBattleActionDeciderResult
            {
                Position = Position,
                Rotation = Rotation,
                ActionType = ActionType,
                ResultCode = ResultCode,
            };
            return snapshot;
        }
        
        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            // A snapshot of another subtype is ignored and nothing changes.
            if (snapshot is not PositionBattleActionDeciderResult data)
                return;
            Position = data.Position;
            Rotation = data.Rotation;
            ActionType = data.ActionType;
            ResultCode = data.ResultCode;
        }
    }
}
