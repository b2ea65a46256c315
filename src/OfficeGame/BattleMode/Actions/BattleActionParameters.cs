/*
 * Per-action-type config asset holding the animation clip and its total and transition frame
 * counts.
 */
using Code.Infrastructure.Generators;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    [Config("Configs/BattleAction", true, false)]
    [CreateAssetMenu(fileName = "BattleActionConfig", menuName = "Configs/BattleAction")]
    public class BattleActionParameters : ScriptableObject
    {
        public BattleActionType ActionType;
        public AnimationClip AnimationClip;
        /// <summary>
        /// Hashes the clip name on each access, so a clip must be assigned.
        /// </summary>
        public int StateHash => Animator.StringToHash(AnimationClip.name);
        public int TotalFrames = 0;
        public int TransitionFrames = 0;
    }
}
