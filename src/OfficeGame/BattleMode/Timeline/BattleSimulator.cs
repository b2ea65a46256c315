/*
 * Simulates a battle at a fixed 60 ticks per second and bakes each simulated frame into a timeline
 * track. BindEntities must run first: it maps entity ids to slot indices, caches skeleton
 * transforms and allocates the working action slots that every later call indexes by slot.
 * BakeFrom restores the world from a stored frame, copies that frame's action slots into the
 * working slots, then calls StepSingleFrame repeatedly and appends each returned snapshot. Each
 * step ticks actions, motors, animators and physics, resolves attacks queued through SubmitAttack,
 * finishes completed actions and may let the AI pick new ones. Afterwards the world is restored to
 * the start frame, even if a step throws.
 */
using System;
using System.Collections.Generic;
using Code.Game.OfficeGame.Entities;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.HitBoxes;
using KinematicCharacterController;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    /// <summary>
    /// Логика пошаговой симуляции боя с фиксированным тиком и запекания кадров в трек таймлайна.
    ///
    /// Порядок обновлений каждого кадра фиксирован: тик действий -> KinematicCharacterSystem ->
    /// Animator (с учётом root motion) -> Physics.Simulate -> пост-физический тик -> атаки -> завершение действий.
    /// </summary>
    public sealed class BattleSimulator : IBattleSimulationContext
    {
        /// <summary>
        /// 60 ticks per second gives FixedTickDelta = 1/60 ≈ 0.0167 s, which is used for every
        /// action tick, motor simulation, animator update and physics step.
        /// </summary>
        public const int TicksPerSecond = 60;
        public const float FixedTickDelta = 1f / TicksPerSecond;
        
        
        /// <summary>
        /// Caps the frames one BakeFrom call appends. A bake stops after 360 frames (6 seconds at
        /// 60 ticks) even if some action never finishes.
        /// </summary>
        public const int MaxBakeFramesPerStep = 360;
        
        /// <summary>
        /// Hashes are computed once; UpdateAnimatorLocomotionParams writes motor velocity into
        /// these parameters every frame.
        /// </summary>
        private static readonly int VelocityForwardHash = Animator.StringToHash("VelocityForward");
        private static readonly int VelocityRightHash = Animator.StringToHash("VelocityRight");

        /// <summary>
        /// Any slot whose ActionType is not None is looked up here with the indexer, so every type
        /// used in a slot must have an entry.
        /// </summary>
        private readonly Dictionary<BattleActionType, BattleAction> _actions;
        private EntityProperties[] _entities;
        /// <summary>
        /// Holds each entity's skeleton transforms, indexed like _entities, and passed to
        /// EntitySnapshot when capturing, applying or restoring a frame.
        /// </summary>
        private Transform[][] _entityBones;
        private Dictionary<EntityId, int> _idToSlot;
        /// <summary>
        /// Holds the mutable action state of each entity during a bake. It is seeded from the start
        /// frame, changed by steps and attack resolution, and copied into every captured snapshot.
        /// </summary>
        private EntityActionSlotSnapshot[] _workingSlots;
        private readonly IBattleAiResolver _aiResolver;

        public float TickDelta => FixedTickDelta;
        public int CurrentSimFrame { get; private set; }

        /// <summary>
        /// Выставлен на всё время выполнения <see cref="BakeFrom"/>.
        /// </summary>
        public bool IsBaking { get; private set; }

        /// <summary>
        /// These scratch lists are reused every frame. StepSingleFrame clears them first and copies
        /// their contents into new arrays for the snapshot.
        /// </summary>
        private readonly List<EntityAttackedData> _pendingAttacks = new(8);
        private readonly List<TimelineEvent> _frameEvents = new(8);
        private readonly List<FrameHitboxVisual> _frameHitboxes = new(8);

        public BattleSimulator(Dictionary<BattleActionType, BattleAction> actions, IBattleAiResolver aiResolver)
        {
            _actions = actions;
            _aiResolver = aiResolver;
        }

        /// <summary>
        /// Привязывает набор боевых объектов: строит маппинг id->slot, собирает трансформы скелета
        /// каждого объекта и создаёт рабочие слоты действий.
        /// </summary>
        public void BindEntities(EntityProperties[] entities)
        {
            // All arrays are sized to the entity count and share slot numbering. The ready mask in
            // StepSingleFrame holds one bit per slot in a ulong, which covers slots 0 to 63.
            _entities = entities;
            _entityBones = new Transform[entities.Length][];
            _idToSlot = new Dictionary<EntityId, int>(entities.Length);
            _workingSlots = new EntityActionSlotSnapshot[entities.Length];
            for (var i = 0; i < entities.Length; i++)
            {
                // A duplicate EntityId overwrites the earlier entry, so that id resolves to the
                // last slot carrying it.
                _idToSlot[entities[i].GetEntityId()] = i;
                _entityBones[i] = CollectSkeletonTransforms(entities[i]);
            }
        }

        /// <summary>
        /// Все трансформы иерархии аниматора, включая корневой, без повторов.
        /// </summary>
        private static Transform[] CollectSkeletonTransforms(EntityProperties properties)
        {
            // An entity without an animator gets an empty bone array rather than null.
            if (properties.animator == null) return Array.Empty<Transform>();
            var seen = new HashSet<Transform>();
            var list = new List<Transform>(64);
            // Includes inactive children and the animator's own transform, in hierarchy order.
            foreach (var t in properties.animator.transform.GetComponentsInChildren<Transform>(true))
            {
                // The HashSet keeps only the first occurrence of each transform.
                if (seen.Add(t)) list.Add(t);
            }
            return list.ToArray();
        }

        /// <inheritdoc />
        public int GetSlotIndex(EntityId entityId)
        {
            // Returns -1 when no entities are bound or the id is unknown; callers treat a negative
            // result as "ignore".
            return _idToSlot != null && _idToSlot.TryGetValue(entityId, out var slot) ? slot : -1;
        }

        /// <inheritdoc />
        public void SubmitAttack(EntityId attackerId, EntityId defenderId, HitBoxPartType hitPart, Vector3 hitWorldPosition, EntityAttackedData attackedData)
        {
            // An attack whose attacker or defender is not bound is dropped without queuing.
            var attackerSlot = GetSlotIndex(attackerId);
            var defenderSlot = GetSlotIndex(defenderId);
            if (attackerSlot < 0 || defenderSlot < 0) return;

            // These fields are filled before the duplicate check, so the comparison sees the
            // completed data.
            attackedData.AttackerId = attackerId;
            attackedData.DefenderId = defenderId;
            attackedData.HitBoxPartType = hitPart;
            attackedData.HitWorldPosition = hitWorldPosition;
            attackedData.Attacker = _entities[attackerSlot];
            attackedData.Defender = _entities[defenderSlot];

            // Одинаковая атака в пределах кадра регистрируется только один раз.
            for (var i = 0; i < _pendingAttacks.Count; i++)
            {
                // This is a linear scan, which stays short because the list is cleared at the
                // start of every frame.
                if (_pendingAttacks[i].Equals(attackedData)) return;
            }

            _pendingAttacks.Add(attackedData);
        }

        /// <inheritdoc />
        public void RecordHitboxVisual(BoxCollider box, Color color)
        {
            // A null box records nothing.
            if (box == null) return;
            var boxTransform = box.transform;
            var worldCenter = boxTransform.TransformPoint(box.center);
            // Scaling by lossyScale lets a unit cube drawn with the matrix match the box in the
            // world; for example, size (1,2,1) under lossyScale (2,2,2) gives a matrix scale of
            // (2,4,2).
            var worldSize = Vector3.Scale(box.size, boxTransform.lossyScale);
            _frameHitboxes.Add(new FrameHitboxVisual
            {
                Matrix = Matrix4x4.TRS(worldCenter, boxTransform.rotation, worldSize),
                Color = color
            });
        }

        /// <summary>
        /// Снимает текущее состояние мира и переданные слоты действий в один BattleFrameSnapshot.
        /// </summary>
        public BattleFrameSnapshot CaptureCurrentFrame(
            int frame,
            int interruptionStage,
            EntityActionSlotSnapshot[] slots,
            ulong readySlotsMask,
            TimelineEvent[] events,
            FrameHitboxVisual[] hitboxVisuals)
        {
            // Builds one entry per entity in slot order, so slots must have at least as many
            // entries as there are entities.
            var entityFrames = new EntityFrameSnapshot[_entities.Length];
            for (var i = 0; i < _entities.Length; i++)
            {
                entityFrames[i] = new EntityFrameSnapshot
                {
                    EntityId = _entities[i].GetEntityId(),
                    PhysicsAndVisuals = EntitySnapshot.GetSnapshot(_entities[i], _entityBones[i]),
                    ActionSlot = slots[i].Clone()
                };
            }

            return new BattleFrameSnapshot
            {
                Frame = frame,
                InterruptionStage = interruptionStage,
                Entities = entityFrames,
                ReadySlotsMask = readySlotsMask,
                Events = events,
                HitboxVisuals = hitboxVisuals
            };
        }

        /// <summary>Применяет только визуальное состояние кадра, без симуляции.</summary>
        public void ApplyVisualFrameToWorld(BattleFrameSnapshot snapshot)
        {
            // Only visual state is applied here, for showing a stored frame without continuing the
            // simulation from it.
            for (var i = 0; i < _entities.Length; i++)
            {
                EntitySnapshot.ApplyVisualOnly(_entities[i], _entityBones[i], in snapshot.Entities[i].PhysicsAndVisuals);
            }

            // Pushes the changed transforms into the physics scene so colliders match what is
            // shown.
            Physics.SyncTransforms();
        }

        /// <summary>Восстановление физического состояния кадра для продолжения симуляции.</summary>
        public void RestoreSimulationToWorld(BattleFrameSnapshot snapshot)
        {
            // BakeFrom calls this at the start of a bake and again in its finally block.
            for (var i = 0; i < _entities.Length; i++)
            {
                EntitySnapshot.RestoreForSimulation(_entities[i], _entityBones[i], in snapshot.Entities[i].PhysicsAndVisuals);
            }

            Physics.SyncTransforms();
        }

        /// <summary>
        /// Запекает кадры начиная с <paramref name="startFrame"/>, пока есть активные действия
        /// (не более <see cref="MaxBakeFramesPerStep"/>). <paramref name="recordGhosts"/> включает запись призраков
        /// по стадиям прерывания. После запекания мир возвращается в состояние стартового кадра.
        /// </summary>
        public void BakeFrom(BattleTimelineTrack track, int startFrame, bool recordGhosts, int overrideSlot = -1, EntityActionSlotSnapshot? overrideAction = null)
        {
            // IsBaking is cleared in finally before the last restore, so that restore runs with
            // IsBaking false.
            IsBaking = true;
            try
            {
                // Кадры после стартового отбрасываются.
                
                track.TruncateAfter(startFrame);

                // The start frame must exist in the track. It supplies both the world state and
                // the action slots the bake continues from.
                var prev = track.GetFrame(startFrame);
                RestoreSimulationToWorld(prev);

                for (var i = 0; i < _entities.Length; i++)
                {
                    // The override replaces one entity's action only when the slot index matches
                    // and a value is given. The default -1 matches no slot, so every slot is
                    // copied from the start frame.
                    _workingSlots[i] = i == overrideSlot && overrideAction.HasValue
                        ? overrideAction.Value.Clone()
                        : prev.Entities[i].ActionSlot.Clone();
                    // Previously recorded ghosts are cleared before this bake records new ones.
                    _entities[i].EntityPreviewVisuals?.ClearAllGhosts();
                }

                if (recordGhosts)
                {
                    // Стадия 0 — исходное состояние до первого шага симуляции.
                    
                    for (var i = 0; i < _entities.Length; i++) _entities[i].EntityPreviewVisuals?.BakeGhostAtStage(0, startFrame, false);
                }

                // The stage restarts at 0 for each bake. StepSingleFrame raises it through the ref
                // parameter.
                var interruptionStage = 0;
                var framesBaked = 0;
                // The loop stops once no living entity has an unfinished action, or after 360
                // frames. For example, starting at frame 100 with actions lasting 3 steps appends
                // frames 101, 102 and 103.
                while (HasAnyActiveAction() && framesBaked < MaxBakeFramesPerStep)
                {
                    framesBaked++;
                    // CurrentSimFrame is set before the step, so code using it during the step
                    // sees the frame being produced.
                    CurrentSimFrame = startFrame + framesBaked;

                    var frameSnapshot = StepSingleFrame(CurrentSimFrame, ref interruptionStage, recordGhosts);
                    track.AppendFrame(frameSnapshot);
                }
            }
            finally
            {
                IsBaking = false;
                // After truncation, GetFrame(startFrame) is still the stored start frame, so the
                // world ends where the bake began.
                RestoreSimulationToWorld(track.GetFrame(startFrame));
            }
        }

        private bool HasAnyActiveAction()
        {
            for (var i = 0; i < _entities.Length; i++)
            {
                // Dead entities never keep a bake running.
                if (_entities[i].EntityHealth.IsDead) continue;

                var slot = _workingSlots[i];
                // A null ActionData fails the property pattern and counts as not active.
                if (slot.ActionType != BattleActionType.None && slot.ActionData is { Finished: false })
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Один полный кадр в рабочих слотах: тик действий -> KinematicCharacterSystem -> Animator
        /// -> Physics.Simulate -> пост-физический тик -> атаки -> завершение действий и выбор ИИ.
        /// </summary>
        private BattleFrameSnapshot StepSingleFrame(int frame, ref int currentStage, bool recordGhosts)
        {
            _pendingAttacks.Clear();
            _frameEvents.Clear();
            _frameHitboxes.Clear();

            // (1) Тик действий
            for (var i = 0; i < _entities.Length; i++)
            {
                var entity = _entities[i];
                if (entity.EntityHealth.IsDead) continue;

                var slot = _workingSlots[i];
                if (slot.ActionType == BattleActionType.None) continue;

                // Only living entities with an action are ticked, each with the fixed delta and
                // its own decision and data.
                _actions[slot.ActionType].Tick(FixedTickDelta, entity, slot.DecisionResult, slot.ActionData);
            }

            // (2) Симуляция KinematicCharacterSystem

            KinematicCharacterSystem.Simulate(FixedTickDelta, KinematicCharacterSystem.CharacterMotors, KinematicCharacterSystem.PhysicsMovers);

            
            // This loop does not skip dead entities; only entities without an animator skip the
            // animator update.
            for (var i = 0; i < _entities.Length; i++)
            {
                var entity = _entities[i];
                UpdateAnimatorLocomotionParams(entity);
                if (entity.animator == null) continue;

                if (entity.animator.applyRootMotion)
                {
                    var animTransform = entity.animator.transform;
                    // Saves the animator transform's local pose so the move made by root motion
                    // can be undone after it is measured.
                    var savedLocalPosition = animTransform.localPosition;
                    var savedLocalRotation = animTransform.localRotation;
                    var worldPosBefore = animTransform.position;
                    var worldRotBefore = animTransform.rotation;

                    entity.animator.Update(FixedTickDelta);

                    // Measures root motion as the world-space change the animator update made to
                    // its own transform.
                    var rootMotionDelta = animTransform.position - worldPosBefore;
                    var rootMotionRotationDelta = animTransform.rotation * Quaternion.Inverse(worldRotBefore);

                    // Undoes the animator's own move so the offset is applied to the motor
                    // instead, leaving the animator transform's local pose unchanged.
                    animTransform.localPosition = savedLocalPosition;
                    animTransform.localRotation = savedLocalRotation;

                    var motor = entity.KinematicCharacterMotor;
                    // Moves the motor by the measured offset; the rotation delta is multiplied on
                    // the left so it turns the current rotation in world space.
                    motor.SetPositionAndRotation(
                        motor.TransientPosition + rootMotionDelta,
                        rootMotionRotationDelta * motor.TransientRotation,
                        true);
                    // The motor's base velocity is zeroed after the root-motion move.
                    motor.BaseVelocity = Vector3.zero;
                }
                else
                {
                    entity.animator.Update(FixedTickDelta);
                }
            }

            // (4) Симуляция физики

            Physics.Simulate(FixedTickDelta);
            // Syncs transforms after the physics step so PostPhysicsTick sees colliders and
            // transforms in agreement.
            Physics.SyncTransforms();

            
            for (var i = 0; i < _entities.Length; i++)
            {
                var entity = _entities[i];
                if (entity.EntityHealth.IsDead) continue;

                var slot = _workingSlots[i];
                if (slot.ActionType == BattleActionType.None) continue;

                // Runs after physics for living entities with an action.
                _actions[slot.ActionType].PostPhysicsTick(entity, slot.DecisionResult, slot.ActionData);
            }

            // Attacks are resolved before completions, so hit, death and stagger events carry the
            // stage from before this frame's increment.
            ResolvePendingAttacks(frame, currentStage);

            // (6) Завершение действий: стадия прерывания увеличивается один раз за кадр, а не на каждый объект;
            // ReadySlotsMask отмечает, какие слоты освободились.
            var readySlotsMask = 0UL;
            // A defender staggered above is checked with its new forced action, not the one that
            // was just interrupted.
            for (var i = 0; i < _entities.Length; i++)
            {
                var entity = _entities[i];
                if (entity.EntityHealth.IsDead) continue;

                var slot = _workingSlots[i];
                if (slot.ActionType == BattleActionType.None || !slot.ActionData.Finished) continue;

                var finishedType = slot.ActionType;
                _actions[finishedType].Finish(entity, slot.ActionData, slot.DecisionResult);
                // The freed slot remembers this frame and the type that just finished.
                _workingSlots[i] = EntityActionSlotSnapshot.CreateNone(frame, finishedType);
                // Bit i marks slot i as freed this frame; for example, slots 0 and 2 finishing
                // give mask 0b101 = 5.
                readySlotsMask |= 1UL << i;
            }

            if (readySlotsMask != 0)
            {
                // The stage rises by one per frame that has any completion, however many slots
                // finished; two slots finishing together still move the stage from 1 to 2 only.
                currentStage++;
                for (var i = 0; i < _entities.Length; i++)
                {
                    var isRestarter = (readySlotsMask & (1UL << i)) != 0;

                    if (isRestarter)
                    {
                        // Each slot that finished this frame gets one ActionCompleted event
                        // carrying the new stage and its motor position.
                        _frameEvents.Add(new TimelineEvent(
                            Frame: frame,
                            EntitySlotIndex: i,
                            EntityId: _entities[i].GetEntityId(),
                            EventType: TimelineEventType.ActionCompleted,
                            InterruptionStage: currentStage,
                            WorldPosition: _entities[i].KinematicCharacterMotor.TransientPosition,
                            HitBoxPartType: HitBoxPartType.Head,
                            Damage: 0));
                    }

                    // Every entity gets a ghost at the new stage, with restarters flagged. No
                    // ghosts are recorded from stage 14 upward.
                    if (recordGhosts && currentStage < 14)
                    {
                        _entities[i].EntityPreviewVisuals?.BakeGhostAtStage(currentStage, frame, isRestarter);
                    }
                }
            }

            // (7) Повторный выбор действия ИИ, пока игрок не освободился, а его действие ещё идёт.
            if (_aiResolver != null && readySlotsMask != 0)
            {
                var playerRestarted = false;
                var anyOtherStillRunning = false;
                for (var i = 0; i < _entities.Length; i++)
                {
                    if (_entities[i].EntityHealth.IsDead) continue;
                    // Only Good-team entities decide whether the AI may choose; other teams never
                    // set either flag.
                    if (_entities[i].TeamData.Team == EntityTeam.Good)
                    {
                        if ((readySlotsMask & (1UL << i)) != 0) playerRestarted = true;
                        else if (_workingSlots[i].ActionType != BattleActionType.None && !_workingSlots[i].ActionData.Finished) anyOtherStillRunning = true;
                    }
                }

                // The AI picks only when no Good-team slot was freed this frame and at least one
                // Good-team action is still running. Otherwise, freed enemy slots stay None.
                if (!playerRestarted && anyOtherStillRunning)
                {
                    for (var i = 0; i < _entities.Length; i++)
                    {
                        if ((readySlotsMask & (1UL << i)) == 0) continue;
                        var entity = _entities[i];
                        // Only ChaoticEvil entities whose slot was freed this frame get a new
                        // action.
                        if (entity.TeamData.Team != EntityTeam.ChaoticEvil) continue;
                        // When the resolver finds nothing, the slot stays None.
                        if (!_aiResolver.TryResolveNextAction(entity, _actions, out var decisionResult, out var actionData)) continue;

                        // LastCompletedActionType is carried over from the CreateNone slot, so it
                        // is the action that just finished. The end estimate is frame plus
                        // TotalFrames, for example 120 + 30 = 150.
                        _workingSlots[i] = new EntityActionSlotSnapshot
                        {
                            ActionType = decisionResult.ActionType,
                            DecisionResult = decisionResult,
                            ActionData = actionData,
                            LastCompletedActionType = _workingSlots[i].LastCompletedActionType,
                            ActionStartFrame = frame,
                            EstimatedEndFrame = frame + actionData.TotalFrames
                        };
                    }
                }
            }

            // Frames with no events or hitboxes get shared empty arrays instead of new ones.
            return CaptureCurrentFrame(
                frame,
                currentStage,
                _workingSlots,
                readySlotsMask,
                _frameEvents.Count > 0 ? _frameEvents.ToArray() : Array.Empty<TimelineEvent>(),
                _frameHitboxes.Count > 0 ? _frameHitboxes.ToArray() : Array.Empty<FrameHitboxVisual>());
        }

        /// <summary>
        /// Both values are unsigned projection magnitudes, so moving backward also raises
        /// VelocityForward; for example, velocity (0,0,-3) with forward (0,0,1) gives 3.
        /// </summary>
        private static void UpdateAnimatorLocomotionParams(EntityProperties entity)
        {
            if (entity.animator == null || entity.KinematicCharacterMotor == null) return;
            var velocity = entity.KinematicCharacterMotor.Velocity;
            var motorTransform = entity.KinematicCharacterMotor.Transform;
            entity.animator.SetFloat(VelocityForwardHash, Vector3.Project(velocity, motorTransform.forward).magnitude);
            entity.animator.SetFloat(VelocityRightHash, Vector3.Project(velocity, motorTransform.right).magnitude);
        }

        /// <summary>
        /// Применяет накопленные за кадр атаки: урон с учётом эффектов атакующего и защитника, событие попадания,
        /// прерывание текущего действия защитника, затем смерть или принудительное действие (стаггер).
        /// </summary>
        private void ResolvePendingAttacks(int frame, int currentStage)
        {
            if (_pendingAttacks.Count == 0) return;

            for (var i = 0; i < _pendingAttacks.Count; i++)
            {
                var attackedData = _pendingAttacks[i];
                var defenderSlot = GetSlotIndex(attackedData.DefenderId);
                if (defenderSlot < 0) continue;

                var attacker = attackedData.Attacker;
                var defender = attackedData.Defender;

                // A defender killed by an earlier attack in this list is skipped, so later hits on
                // it are dropped.
                if (defender.EntityHealth.IsDead) continue;

                // Модификаторы урона от эффектов атакующего и защитника.
                var finalDamage = attackedData.Damage;
                // The attacker's AttackEffects run first, then the defender's DefenseEffects, each
                // in list order, all changing the same damage value.
                foreach (var effect in attacker.Effects)
                {
                    if (effect is AttackEffect attackEffect) attackEffect.Apply(ref finalDamage);
                }

                foreach (var effect in defender.Effects)
                {
                    if (effect is DefenseEffect defenseEffect) defenseEffect.Apply(ref finalDamage);
                }

                defender.EntityHealth.GetDamage(finalDamage, attackedData.HitBoxPartType);

                // The hit event records the damage after effects and the hit position given at
                // submission.
                _frameEvents.Add(new TimelineEvent(
                    Frame: frame,
                    EntitySlotIndex: defenderSlot,
                    EntityId: attackedData.DefenderId,
                    EventType: TimelineEventType.HitLanded,
                    InterruptionStage: currentStage,
                    WorldPosition: attackedData.HitWorldPosition,
                    HitBoxPartType: attackedData.HitBoxPartType,
                    Damage: finalDamage));

                // Any action the defender was running is finished as an interruption, whether or
                // not it had completed.
                var priorSlot = _workingSlots[defenderSlot];
                if (priorSlot.ActionType != BattleActionType.None)
                {
                    _actions[priorSlot.ActionType].Finish(defender, priorSlot.ActionData, priorSlot.DecisionResult);
                }

                if (defender.EntityHealth.IsDead)
                {
                    // A killed defender's slot becomes None but keeps its last completed type; the
                    // interrupted action is not recorded as completed.
                    _workingSlots[defenderSlot] = EntityActionSlotSnapshot.CreateNone(frame, priorSlot.LastCompletedActionType);

                    _frameEvents.Add(new TimelineEvent(
                        Frame: frame,
                        EntitySlotIndex: defenderSlot,
                        EntityId: attackedData.DefenderId,
                        EventType: TimelineEventType.EntityDied,
                        InterruptionStage: currentStage,
                        WorldPosition: defender.KinematicCharacterMotor.TransientPosition,
                        HitBoxPartType: HitBoxPartType.Head,
                        Damage: 0));
                }
                else
                {
                    // A surviving defender is put into the attack's forced action starting this
                    // frame. ForcedActionData is read for TotalFrames, so it must be set on every
                    // attack that can land.
                    _workingSlots[defenderSlot] = new EntityActionSlotSnapshot
                    {
                        ActionType = attackedData.ForcedDecisionResult.ActionType,
                        DecisionResult = attackedData.ForcedDecisionResult,
                        ActionData = attackedData.ForcedActionData,
                        LastCompletedActionType = priorSlot.LastCompletedActionType,
                        ActionStartFrame = frame,
                        EstimatedEndFrame = frame + attackedData.ForcedActionData.TotalFrames
                    };

                    _frameEvents.Add(new TimelineEvent(
                        Frame: frame,
                        EntitySlotIndex: defenderSlot,
                        EntityId: attackedData.DefenderId,
                        EventType: TimelineEventType.Staggered,
                        InterruptionStage: currentStage,
                        WorldPosition: defender.KinematicCharacterMotor.TransientPosition,
                        HitBoxPartType: HitBoxPartType.Head,
                        Damage: 0));
                }
            }

            // Clearing here keeps attacks resolved this frame from being applied again;
            // StepSingleFrame also clears the list at the start of each step.
            _pendingAttacks.Clear();
        }
    }
}
