using System.Collections.Generic;

namespace Code.OfficeGame.BattleMode.Actions.AI
{
    /// <summary>
    /// Picks the next action of a fighter that decides by itself.
    /// </summary>
    public interface IBattleAiResolver
    {
        bool TryResolveNextAction(
            EntityProperties entity,
            IReadOnlyDictionary<BattleActionType, BattleAction> battleActions,
            out BattleActionDecisionResult decisionResult,
            out BattleActionData actionData);
    }
}
