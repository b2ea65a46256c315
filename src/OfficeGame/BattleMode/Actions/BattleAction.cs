/*
 * Abstract battle action: each subclass names its action type and the decider type that must
 * produce its decision result. In the shown subclasses, MountAndGetFrames builds a fresh
 * BattleActionData from the decision result, Tick advances it until Finished is set,
 * PostPhysicsTick can re-check after motion, and Finish cleans up the entity.
 */
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.Timeline;

namespace Code.OfficeGame.BattleMode.Actions
{
    public abstract class BattleAction
    {
        /// <summary>
        /// Null until SetSimulationContext is called.
        /// </summary>
        protected IBattleSimulationContext SimContext { get; private set; }

        public abstract BattleActionType ActionType { get; }
        public abstract DeciderType DeciderType { get; }
        public abstract BattleActionData MountAndGetFrames(EntityProperties entity, BattleActionDecisionResult result);
        public abstract void Tick(float tickDelta, EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData);
        public abstract void Finish(EntityProperties entity, BattleActionData actionData, BattleActionDecisionResult result);
        public void SetSimulationContext(IBattleSimulationContext context) => SimContext = context;

        public virtual void PostPhysicsTick(EntityProperties entity,
            BattleActionDecisionResult battleActionDecisionResult, BattleActionData battleActionData) { }
    }
}
