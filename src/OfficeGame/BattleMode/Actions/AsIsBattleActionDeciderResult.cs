/*
 * Decision result with no payload beyond the base action type and result code, so snapshot and
 * restore copy only those two fields.
 */
namespace Code.OfficeGame.BattleMode.Actions
{
    public class AsIsBattleActionDeciderResult : BattleActionDecisionResult
    {
        public override BattleActionDecisionResult GetSnapshot()
        {
            return new AsIsBattleActionDeciderResult
            {
                ActionType = ActionType,
                ResultCode = ResultCode,
            };
        }

        /// <summary>
        /// Accepts any result subtype, since only base fields are read.
        /// </summary>
        public override void RestoreSnapshot(BattleActionDecisionResult snapshot)
        {
            ActionType = snapshot.ActionType;
            ResultCode = snapshot.ResultCode;
        }
    }
}
