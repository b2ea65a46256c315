/*
 * Picks an AI action for an entity by looking up the decider registered for its team's decider
 * type, then passes that decider's decision and frame data back through out parameters.
 */
using System.Collections.Generic;
using System.Linq;

namespace Code.OfficeGame.BattleMode.Actions.AI
{
    public sealed class BattleAiResolver : IBattleAiResolver
    {
        private readonly Dictionary<EnemyDeciderTypes, EnemyDecider> _deciders;

        public BattleAiResolver(IEnumerable<EnemyDecider> enemyDeciders)
        {
            // ToDictionary throws when two deciders report the same type, so each type can be
            // registered only once.
            _deciders = enemyDeciders.ToDictionary(x => x.EnemyDeciderType);
        }

        public bool TryResolveNextAction(
            EntityProperties entity,
            IReadOnlyDictionary<BattleActionType, BattleAction> battleActions,
            out BattleActionDecisionResult decisionResult,
            out BattleActionData actionData)
        {
            if (_deciders.TryGetValue(entity.TeamData.DeciderType, out var decider))
            {
                var decision = decider.DecideEnemy(entity, battleActions);
                decisionResult = decision.decisionResult;
                actionData = decision.actionData;

                // A missing decider, a null result part or a None action each lead to false, with
                // both outputs set to null.
                if (decisionResult != null &&
                    actionData != null &&
                    decisionResult.ActionType != BattleActionType.None)
                {
                    return true;
                }
            }

            decisionResult = null;
            actionData = null;
            return false;
        }
    }
}
