/*
 * Idles an entity for a number of ticks taken from a Count decider result. MountAndGetFrames
 * copies the count into WaitBattleActionData, Tick cross-fades to the entry state once and counts
 * down, and Finish forces the countdown to zero.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public class BattleActionWait : BattleAction
    {
        private int EntryStateHash => Animator.StringToHash("WalkBlend");
        public override void Tick(float tickDelta, EntityProperties entity,
        BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData)
        {
            // Mismatched data or result types end the action at once.
            if (battleActionData is not WaitBattleActionData data ||
                battleActionDecisionResult is not CountBattleActionDeciderResult)
            {
                battleActionData.Finished = true;
                return;
            }

            if (!data.StartedWaiting)
            {
                data.StartedWaiting = true;
                // Starts the cross-fade only on the first tick of the wait.
                entity.animator.CrossFadeInFixedTime(EntryStateHash,0.5f);
            }
            data.WaitFrames--;
            // Example: a count of 3 finishes on the third tick; zero or a negative count finishes
            // on the first.
            if (data.WaitFrames <= 0)
            {
                battleActionData.Finished = true;
            }
        }

        public override BattleActionType ActionType => BattleActionType.Wait;
        public override DeciderType DeciderType => DeciderType.Count;

        public override BattleActionData MountAndGetFrames(EntityProperties entity,
            BattleActionDecisionResult result)
        {
            // Any other result type throws, so the Count decider must run first.
            if (result is not CountBattleActionDeciderResult countBattleActionDeciderResult)
                throw new System.Exception("Wrong Decider Result");
            var data = new WaitBattleActionData
            {
                WaitFrames = countBattleActionDeciderResult.Count
            };
            return data;
        }

        public override void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result)
        {
            // Either branch marks the data finished.
            if (actionData is not WaitBattleActionData waitData ||
                result is not CountBattleActionDeciderResult)
            {
                actionData.Finished = true;
                return;
            }

            actionData.Finished = true;
            waitData.WaitFrames = 0;
        }
    }
}
