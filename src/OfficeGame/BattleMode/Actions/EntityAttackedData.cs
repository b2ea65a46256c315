using Code.OfficeGame.BattleMode.HitBoxes;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// One hit as the attack submits it: the damage and the action forced on a defender that survives; the
    /// simulation fills in who hit whom, where.
    /// </summary>
    public struct EntityAttackedData
    {
        public EntityId AttackerId;
        public EntityId DefenderId;
        public HitBoxPartType HitBoxPartType;
        public Vector3 HitWorldPosition;
        public EntityProperties Attacker;
        public EntityProperties Defender;
        public int Damage;
        public BattleActionDecisionResult ForcedDecisionResult;
        public BattleActionData ForcedActionData;
    }
}
