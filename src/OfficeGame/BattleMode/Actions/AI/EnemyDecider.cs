/*
 * Base for AI deciders: each one reports the decider type it serves and returns a decision paired
 * with its frame data.
 */
using System.Collections.Generic;

namespace Code.OfficeGame.BattleMode.Actions.AI
{
    public abstract class EnemyDecider
    {
        public abstract EnemyDeciderTypes EnemyDeciderType { get; }
        public abstract (BattleActionDecisionResult decisionResult, BattleActionData actionData) DecideEnemy(EntityProperties entity, IReadOnlyDictionary<BattleActionType, BattleAction> battleActions);
    }
}
