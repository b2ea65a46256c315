using System.Collections.Generic;
using Code.Game.Gameplay.Player;
using Code.Game.OfficeGame.Entities;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Health;
using UnityEngine;
using Unity.VisualScripting;

namespace Code.OfficeGame.BattleMode.Actions
{
    /// <summary>
    /// Holds references, assigned on the object, to an entity's animator, movement controller,
    /// physics motor, hit boxes, preview visuals, health and team data, plus an effects list that
    /// starts empty on each instance.
    /// </summary>
    public class EntityProperties : MonoBehaviour
    {
        public Animator animator;
        public BattleActionType[] battleActionTypes;
        public MovementController MovementController;
        public KinematicCharacterController.KinematicCharacterMotor KinematicCharacterMotor;
        public EntityHitBoxes EntityHitBoxes;
        public EntityPreviewVisuals EntityPreviewVisuals;
        public EntityHealth EntityHealth;
        public EntityTeamData TeamData;
        [DoNotSerialize] public List<Effect> Effects = new();
    }
}
