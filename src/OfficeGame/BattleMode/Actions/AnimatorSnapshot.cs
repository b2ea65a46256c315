/*
 * Records an Animator's playback so it can be put back later: root-motion flag, speed, the local
 * pose of its transform, each layer's current state, weight and any running crossfade, and every
 * controller parameter. CaptureFrom reads all of this into fresh arrays. RestoreTo writes it back
 * in a fixed order: parameters first, then, layer by layer, an instant jump into the captured
 * state, plus a second crossfade resumed at its captured progress for layers that were blending,
 * and the local transform last. A snapshot taken from a null Animator keeps null arrays, and
 * RestoreTo then does nothing.
 */
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Actions
{
    public struct AnimatorSnapshot
    {
        /// <summary>
        /// One entry per animator layer, indexed by layer number; RestoreTo matches layers on the
        /// target by this index.
        /// </summary>
        private LayerStateSnapshot[] _layers;
        private ParameterSnapshot[]  _parameters;

        private Vector3 _localPosition;
        private Quaternion _localRotation;
        private float _speed;
        private bool _applyRootMotion;

        /// <summary>
        /// Создаёт снимок текущего состояния аниматора.
        /// </summary>
        public static AnimatorSnapshot GetSnapshot(Animator animator)
        {
            var snapshot = new AnimatorSnapshot();
            snapshot.CaptureFrom(animator);
            return snapshot;
        }

        public void CaptureFrom(Animator animator)
        {
            if (animator == null) return;

            Transform animatorTransform = animator.transform;
            _localPosition = animatorTransform.localPosition;
            _localRotation = animatorTransform.localRotation;

            _speed = animator.speed;
            _applyRootMotion = animator.applyRootMotion;

            int layerCount = animator.layerCount;
            // New arrays are made on every capture. Copies of an earlier snapshot share its array
            // references because this is a struct, and they are not overwritten.
            _layers = new LayerStateSnapshot[layerCount];

            for (var i = 0; i < layerCount; i++)
            {
                AnimatorStateInfo current = animator.GetCurrentAnimatorStateInfo(i);
                bool isInTransition = animator.IsInTransition(i);

                // Lengths are floored at 0.0001 s, so a zero-length state still gives a usable
                // time product when restored.
                var layerSnap = new LayerStateSnapshot
                {
                    FullPathHash = current.fullPathHash,
                    NormalizedTime = current.normalizedTime,
                    StateLength = Mathf.Max(0.0001f, current.length),
                    LayerWeight = animator.GetLayerWeight(i),
                    IsInTransition = isInTransition
                };

                // Next-state and transition fields are filled only while the layer is blending.
                // Otherwise they stay zero, and RestoreTo reads that as no transition.
                if (isInTransition)
                {
                    AnimatorStateInfo next = animator.GetNextAnimatorStateInfo(i);
                    AnimatorTransitionInfo tInfo = animator.GetAnimatorTransitionInfo(i);

                    // durationUnit: Fixed — в секундах напрямую; Normalized — доля от длины текущего стейта.
                    float rawDuration = tInfo.durationUnit == DurationUnit.Fixed
                        ? tInfo.duration
                        : tInfo.duration * current.length;

                    // Example: a normalized duration of 0.25 on a 2 s current state gives a 0.5 s
                    // total, and a transition progress of 0.4 gives 0.2 s elapsed. The 0.0001
                    // floor on the total keeps RestoreTo's division by it finite.
                    layerSnap.NextFullPathHash        = next.fullPathHash;
                    layerSnap.NextNormalizedTime      = next.normalizedTime;
                    layerSnap.NextStateLength         = Mathf.Max(0.0001f, next.length);
                    layerSnap.TotalTransitionDuration = Mathf.Max(0.0001f, rawDuration);
                    // tInfo.normalizedTime — НОРМАЛИЗОВАННАЯ доля пройденного перехода, НЕ секунды.
                    layerSnap.ElapsedTransitionTime   = layerSnap.TotalTransitionDuration * tInfo.normalizedTime;
                }

                _layers[i] = layerSnap;
            }

            int paramCount = animator.parameterCount;
            _parameters = new ParameterSnapshot[paramCount];

            // Запекаем значения всех параметров
            for (var i = 0; i < paramCount; i++)
            {
                // Parameters are keyed by name hash, so restore finds them on a target whose
                // controller has parameters with the same names.
                AnimatorControllerParameter param = animator.GetParameter(i);
                int hash = param.nameHash;

                var pSnap = new ParameterSnapshot
                {
                    NameHash = hash,
                    Type = param.type
                };

                switch (param.type)
                {
                    case AnimatorControllerParameterType.Float:
                        pSnap.FloatValue = animator.GetFloat(hash);
                        break;
                    case AnimatorControllerParameterType.Int:
                        pSnap.IntValue = animator.GetInteger(hash);
                        break;
                    case AnimatorControllerParameterType.Bool:
                    // Triggers are read with GetBool, which records whether the trigger is
                    // currently set.
                    case AnimatorControllerParameterType.Trigger:
                        pSnap.BoolValue = animator.GetBool(hash);
                        break;
                }

                _parameters[i] = pSnap;
            }
        }
        
        /// <summary>
        /// Применяет снепшот напрямую к целевому аниматору.
        /// </summary>
        public readonly void RestoreTo(Animator targetAnimator)
        {
            // These null checks make RestoreTo a no-op for a default snapshot or a missing target.
            // Speed and root motion are set first so the Update calls below run with them.
            if (targetAnimator == null || _layers == null) return;

            targetAnimator.applyRootMotion = _applyRootMotion;
            targetAnimator.speed = _speed;
            // 1. Возвращаем параметры машины состояний
            if (_parameters != null)
            {
                for (var i = 0; i < _parameters.Length; i++)
                {
                    ParameterSnapshot p = _parameters[i];

                    // Curve-driven parameters are skipped because their values come from animation
                    // curves, not from Set calls.
                    if (targetAnimator.IsParameterControlledByCurve(p.NameHash))
                        continue;
                    
                    switch (p.Type)
                    {
                        case AnimatorControllerParameterType.Float:
                            targetAnimator.SetFloat(p.NameHash, p.FloatValue);
                            break;
                        case AnimatorControllerParameterType.Int:
                            targetAnimator.SetInteger(p.NameHash, p.IntValue);
                            break;
                        case AnimatorControllerParameterType.Bool:
                            targetAnimator.SetBool(p.NameHash, p.BoolValue);
                            break;
                        case AnimatorControllerParameterType.Trigger:
                            // A captured trigger that was set is fired again, and one that was
                            // clear is reset, so the target's trigger matches the captured state.
                            if (p.BoolValue) targetAnimator.SetTrigger(p.NameHash);
                            else targetAnimator.ResetTrigger(p.NameHash);
                            break;
                    }
                }
            }
            
            // 2. Восстанавливаем стейты и кроссфейды по слоям
            int appliedLayerCount = Mathf.Min(_layers.Length, targetAnimator.layerCount);
            for (var i = 0; i < appliedLayerCount; i++)
            {
                LayerStateSnapshot snap = _layers[i];
                targetAnimator.SetLayerWeight(i, snap.LayerWeight);

                // A layer flagged as in transition but with no next-state hash is restored like a
                // settled state.
                if (!snap.IsInTransition || snap.NextFullPathHash == 0)
                {
                    // Example: NormalizedTime 0.5 on a 2 s state gives wallTime 1.0, priorElapsed
                    // 0.9999 and primingDelta 0.0001. The jump lands 0.0001 s early, Update(0)
                    // applies it, and Update(primingDelta) steps to exactly 1.0 s. At wallTime 0
                    // both values are 0, so the second Update is skipped.
                    float wallTime =
                        Mathf.Max(0f, snap.NormalizedTime * snap.StateLength);
                    float priorElapsed =
                        Mathf.Max(0f, wallTime - 0.0001f);

                    float primingDelta = wallTime - priorElapsed;

                    targetAnimator.CrossFadeInFixedTime(
                        snap.FullPathHash,
                        0f,
                        i,
                        priorElapsed);

                    targetAnimator.Update(0f);

                    if (primingDelta > 0f)
                        targetAnimator.Update(primingDelta);
                }

                else
                {
                    // Both values are in seconds, normalized time times state length, because
                    // CrossFadeInFixedTime takes its offset in seconds.
                    float fromNormalizedTime =
                        snap.NormalizedTime * snap.StateLength;

                    float toNormalizedTime =
                        snap.NextNormalizedTime *
                        snap.NextStateLength;

                    // The source state is first entered instantly and applied with Update(0), so
                    // the next crossfade blends out of it rather than out of whatever the layer
                    // was playing before.
                    targetAnimator.CrossFadeInFixedTime(
                        snap.FullPathHash,
                        0f,
                        i,
                        fromNormalizedTime
                    );

                    targetAnimator.Update(0f);

                    // The crossfade starts at its captured blend point, so no Update has to advance
                    // it; one that did would also advance the layers restored before this one. For
                    // example 0.2 s into a 0.5 s fade gives a 40% blend.
                    targetAnimator.CrossFadeInFixedTime(
                        snap.NextFullPathHash,
                        snap.TotalTransitionDuration,
                        i,
                        toNormalizedTime,
                        snap.ElapsedTransitionTime / snap.TotalTransitionDuration
                    );

                    // Update(0) applies the resumed crossfade without advancing time.
                    targetAnimator.Update(0f);
                }
            }
            // The local transform is written last, so the captured pose replaces any movement the
            // Update calls above produced, for example from root motion.
            Transform animatorTransforms = targetAnimator.transform;
            animatorTransforms.localPosition = _localPosition;
            animatorTransforms.localRotation = _localRotation;
        }

        /// <summary>
        /// Per-layer record; the Next* and transition fields mean something only when
        /// IsInTransition is true.
        /// </summary>
        public struct LayerStateSnapshot
        {
            // Данные для возврата проекции в идущий кроссфейд (Транзишн)
            public int   FullPathHash;
            public float NormalizedTime;
            public float StateLength;
            public float LayerWeight;
            
            public bool  IsInTransition;
            public int   NextFullPathHash;
            public float NextNormalizedTime;
            public float NextStateLength;
            public float TotalTransitionDuration; 
            public float ElapsedTransitionTime;
        }

        /// <summary>
        /// Typed parameter value: only the field that matches Type is filled, and BoolValue serves
        /// both bools and triggers.
        /// </summary>
        public struct ParameterSnapshot
        {
            public int    NameHash;
            public AnimatorControllerParameterType Type;
            public float  FloatValue;
            public int    IntValue;
            public bool   BoolValue;
        }
    }
}
