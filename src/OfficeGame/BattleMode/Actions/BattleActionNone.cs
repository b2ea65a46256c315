/*
 * No-op action using the AsIs decider: its data starts finished with zero frames, Tick marks it
 * finished again, and Finish does nothing.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionNone :  BattleAction
    {
        public override void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            // Sets the flag itself, so completion does not depend on the data type passed in.
            battleActionData.Finished = true;
        }

        public override BattleActionType ActionType => BattleActionType.None;
        public override DeciderType DeciderType => DeciderType.AsIs;
        public override BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result)
        {
            return new NoneBattleActionData();
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
        }
    }
}
