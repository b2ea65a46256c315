/*
 * Simple melee AI that closes in on the player until within one unit, then attacks. In each case
 * it builds the matching decision and asks that action for its frame data.
 */
using System.Collections.Generic;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions.AI.EnemyDeciders
{
    public class FrankAttackDecider : EnemyDecider
    {
        
        private EntityProperties _player;
        public FrankAttackDecider(EntityProperties player)
        {
            _player = player;
        }

        public override (BattleActionDecisionResult decisionResult, BattleActionData actionData) DecideEnemy(EntityProperties entity,
            IReadOnlyDictionary<BattleActionType, BattleAction> battleActions)
        {
            Vector3 entityPosition = entity.transform.position;
            Vector3 playerPosition = _player.transform.position;
            Vector3 dt = playerPosition - entityPosition;
            // Both branches turn the entity to face the player.
            Quaternion rotation = Quaternion.LookRotation(_player.transform.position - entity.transform.position, Vector3.up);
         
            BattleActionDecisionResult decisionResult = null;
            BattleActionData actionData = null;
            
            //если дистанция больше 1 двигаемся к игроку
            if (dt.magnitude > 1f)
            {
                // Stops half a unit short of the player. With the entity at (0,0,0) and the player
                // at (3,0,4), the distance is 5 and the target is (0.6,0,0.8)*4.5 = (2.7,0,3.6).
                Vector3 movePosition = entityPosition + dt.normalized * (dt.magnitude - 0.5f);
                decisionResult = new PositionBattleActionDeciderResult
                {
                    ActionType = BattleActionType.Move,
                    Position = movePosition,
                    Rotation = rotation,
                    ResultCode = BattleActionDecisionResultCode.Decided
                };
                // The action map must hold Move and PlayerAttackMMA entries, because the indexer
                // throws on a missing key.
                actionData = battleActions[BattleActionType.Move].MountAndGetFrames(entity,  decisionResult);
            }
            //если дистанция меньше, то атакуем
            else
            {
                // At exactly one unit or closer the entity attacks in place and only turns.
                decisionResult = new RotationBattleActionDeciderResult
                {
                    ActionType = BattleActionType.PlayerAttackMMA,
                    Rotation = rotation,
                    ResultCode = BattleActionDecisionResultCode.Decided,
                };
                actionData = battleActions[BattleActionType.PlayerAttackMMA].MountAndGetFrames(entity,  decisionResult);
            }

            return (decisionResult, actionData);
        }
        
        public override EnemyDeciderTypes EnemyDeciderType => EnemyDeciderTypes.FrankAttack;
    }
}
