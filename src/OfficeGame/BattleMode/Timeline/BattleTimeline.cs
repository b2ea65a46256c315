/*
 * Runs a battle as a baked track of frame snapshots at 60 ticks per second, alternating between
 * deciding actions and playing frames back. RunBattleLoopAsync seeds frame zero and then loops: it
 * asks every slot that is ready at the committed frame for an action, rebakes the track from that
 * frame through the simulator, and plays baked frames in real time until the next player pause.
 * Between turns the player can scrub, step or loop a preview, which moves only the display frame
 * while the committed frame stays put. Reactive properties expose the frames and mode to UI
 * bindings, and events from real playback become hit particles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Code.Game.OfficeGame.BattleMode;
using Code.Game.OfficeGame.Entities;
using Code.Infrastructure.Camera;
using Code.Infrastructure.Particles;
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Actions.AI;
using Code.OfficeGame.BattleMode.Actions.Deciders;
using Code.OfficeGame.BattleMode.CursorControl;
using Code.OfficeGame.BattleMode.Health;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.UI;
using Cysharp.Threading.Tasks;
using R3;
using UnityEngine;

namespace Code.OfficeGame.BattleMode.Timeline
{
    public sealed class BattleTimeline : System.IDisposable
    {
        public const int TicksPerSecond = 60;
        /// <summary>
        /// The float cast keeps the division from being integer division, which would give 0; the
        /// result is about 0.01667 seconds per tick.
        /// </summary>
        public const float TickDelta = 1 / (float)TicksPerSecond;

        /// <summary>
        /// This is static, so every timeline shares it. It scales the real time added to both
        /// playback accumulators: at 2, twice as many ticks are consumed per second, and at 0
        /// playback stalls.
        /// </summary>
        public static float PlaybackSpeed { get; set; } = 1f;

        public BattleTimelineTrack Track { get; } = new BattleTimelineTrack();

        /// <summary>
        /// The display frame is the one currently drawn. It can differ from the committed frame
        /// while scrubbing or previewing.
        /// </summary>
        private readonly ReactiveProperty<int> _displayFrame = new(0);
        /// <summary>
        /// The committed frame is where decisions are taken and where real playback has reached.
        /// Only PlayBakedRangeAsync advances it.
        /// </summary>
        private readonly ReactiveProperty<int> _committedFrame = new(0);
        /// <summary>
        /// Mirrors Track.LastFrame after each rebake, so UI can size the scrub range.
        /// </summary>
        private readonly ReactiveProperty<int> _maxFrame = new(0);
        private readonly ReactiveProperty<TimelineMode> _mode = new(TimelineMode.Idle);
        private readonly Subject<BattleTimelineTrack> _onTrackRebaked = new();
        /// <summary>
        /// Carries events only from frames applied with playOneShotVfx set, which happens only
        /// during real playback.
        /// </summary>
        private readonly Subject<TimelineEvent> _onRealEvent = new();

        public ReadOnlyReactiveProperty<int> DisplayFrame => _displayFrame;
        public ReadOnlyReactiveProperty<int> CommittedFrame => _committedFrame;
        public ReadOnlyReactiveProperty<int> MaxFrame => _maxFrame;
        public ReadOnlyReactiveProperty<TimelineMode> Mode => _mode;
        public Observable<BattleTimelineTrack> OnTrackRebaked => _onTrackRebaked;
        public Observable<TimelineEvent> OnRealEvent => _onRealEvent;

        private readonly BattleTimelinePanel _timelinePanel;
        private readonly BattleActionDecisionPanel _decisionPanel;
        private readonly HealthPanelsHolder _healthPanelsHolder;
        private readonly CameraStateMachine _cameraStateMachine;
        private readonly IParticleService _particleService;

        private readonly Dictionary<BattleActionType, BattleAction> _battleActions;
        private readonly Dictionary<DeciderType, BattleActionDecider> _battleActionDeciders;
        private readonly Dictionary<EnemyDeciderTypes, EnemyDecider> _enemyDeciders;
        private readonly BattleSimulator _simulator;

        /// <summary>
        /// The array index is the slot index used by the snapshots in Track and by every slot loop
        /// here.
        /// </summary>
        private EntityProperties[] _entities;
        /// <summary>
        /// Holds the source for the running preview loop, or null when no preview is running.
        /// </summary>
        private CancellationTokenSource _previewLoopCts;
        /// <summary>
        /// Passed to each entity's preview visuals in ApplyFrame. It is true only while a player
        /// slot is deciding.
        /// </summary>
        private bool _previewVisualsEnabled;
        /// <summary>
        /// Stays default until RunBattleLoopAsync stores the battle token. The preview toggle links
        /// its loop to this token.
        /// </summary>
        private CancellationToken _battleLoopCt;
        private readonly BattleModeCursorController _cursorController;

        private IBattleAiResolver _aiResolver;

        public BattleTimeline(
            BattleTimelinePanel timelinePanel,
            IEnumerable<BattleAction> battleActions,
            IEnumerable<BattleActionDecider> battleActionDeciders,
            IEnumerable<EnemyDecider> enemyDeciders,
            BattleActionDecisionPanel battleActionDecisionPanel,
            HealthPanelsHolder healthPanelsHolder,
            CameraStateMachine cameraStateMachine,
            IParticleService particleService,
            BattleModeCursorController cursorController,
            IBattleAiResolver aiResolver
        )
        {
            _aiResolver = aiResolver;
            _cursorController = cursorController;
            _timelinePanel = timelinePanel;
            _decisionPanel = battleActionDecisionPanel;
            _healthPanelsHolder = healthPanelsHolder;
            _cameraStateMachine = cameraStateMachine;
            _particleService = particleService;

            // ToDictionary throws on a duplicate key, so each action type, decider type and enemy
            // decider type must be registered once.
            _battleActions = battleActions.ToDictionary(x => x.ActionType);
            _battleActionDeciders = battleActionDeciders.ToDictionary(x => x.DeciderType);
            _enemyDeciders = enemyDeciders.ToDictionary(x => x.EnemyDeciderType);
            _simulator = new BattleSimulator(_battleActions, aiResolver);
            
            // Every action receives the same simulator instance before any battle runs.
            foreach (BattleAction action in _battleActions.Values)
                action.SetSimulationContext(_simulator);
        }

        public int GetSlotIndex(EntityId id) => _simulator.GetSlotIndex(id);

        /// <summary>
        /// Ignored during real playback or while the track is empty. Stopping the preview first
        /// keeps its loop from overwriting the chosen frame. The clamp keeps the frame in range:
        /// with LastFrame 120, a target of 150 shows 120 and -5 shows 0.
        /// </summary>
        public void ScrubToFrame(int targetFrame)
        {
            if (_mode.Value == TimelineMode.BattlePlaying || Track.FrameCount == 0)
                return;

            StopPreviewLoop();
            _mode.Value = TimelineMode.Scrubbing;
            int frame = Mathf.Clamp(targetFrame, 0, Track.LastFrame);
            ApplyFrame(frame, playOneShotVfx: false);
        }
        
        public void StepFrame(int delta)
        {
            if (_mode.Value == TimelineMode.BattlePlaying || Track.FrameCount == 0)
                return;
            // delta may be negative to step backwards, and ScrubToFrame clamps the result.
            ScrubToFrame(_displayFrame.Value + delta);
        }

        public void TogglePreviewPlayPause()
        {
            if (_mode.Value == TimelineMode.BattlePlaying || Track.FrameCount == 0)
                return;

            // A second toggle stops the preview and leaves the mode as Scrubbing rather than
            // Deciding.
            if (_mode.Value == TimelineMode.PreviewPlaying)
            {
                StopPreviewLoop();
                _mode.Value = TimelineMode.Scrubbing;
                return;
            }

            // The preview runs from the committed frame to the last baked frame. If nothing is
            // baked past the committed frame, nothing happens and the mode is unchanged.
            if (Track.LastFrame > _committedFrame.Value)
                StartPreviewLoop(_committedFrame.Value, Track.LastFrame, _battleLoopCt);
        }

        public void ReturnToCommittedFrame()
        {
            if (_mode.Value == TimelineMode.BattlePlaying || Track.FrameCount == 0)
                return;

            StopPreviewLoop();
            ApplyFrame(_committedFrame.Value, playOneShotVfx: false);
            // Sets the mode after applying the frame, undoing any Scrubbing or PreviewPlaying
            // state.
            _mode.Value = TimelineMode.Deciding;
        }

        /// <summary>
        /// Runs until it is cancelled or until no slot is ready at the committed frame. The
        /// bindings and the event subscription declared below are disposed after the finally block,
        /// once the method exits.
        /// </summary>
        public async UniTask RunBattleLoopAsync(List<EntityProperties> entities, CancellationToken ctx)
        {
            _battleLoopCt = ctx;
            _entities = entities.ToArray();
            _simulator.BindEntities(_entities);
            
            // Initialize track to Frame 0
            EntityActionSlotSnapshot[] initialSlots = new EntityActionSlotSnapshot[_entities.Length];
            // Frame zero starts with no action for any entity.
            for (int i = 0; i < _entities.Length; i++)
                initialSlots[i] = EntityActionSlotSnapshot.CreateNone(0, BattleActionType.None);
            
            BattleFrameSnapshot frameZero = _simulator.CaptureCurrentFrame(0, 0, initialSlots, 0ul, System.Array.Empty<TimelineEvent>(), System.Array.Empty<FrameHitboxVisual>());
            Track.Initialize(frameZero);
            _committedFrame.Value = 0;
            _displayFrame.Value = 0;
            _maxFrame.Value = 0;

            using var uiBinding = _timelinePanel.BindTimeline(this);
            using var hpBinding = _healthPanelsHolder.BindToTimeline(this);
            using var vfxSub = _onRealEvent.Subscribe(HandleRealEvent);

            try
            {
                while (!ctx.IsCancellationRequested)
                {
                    // 1. Identify slots that need decisions NOW (at committed frame)
                    List<int> readySlots = Track.GetReadySlotsAt(_committedFrame.Value);
                    
                    // Ends the battle loop when no slot needs a decision at the committed frame.
                    if (readySlots.Count == 0)
                    {
                        // If no one is ready, we might be at the end or everyone is done.
                        break; 
                    }

                    // 2. Interactive Planning Phase
                    await DecideActionsForSlots(readySlots, ctx);

                    // 3. Finalize current batch
                    _previewVisualsEnabled = false;
                    HideAllPreviewVisuals();
                    // Rebakes once more without ghosts now that every decision at this frame is
                    // fixed.
                    RebakeFromCommitted(recordGhosts: false);

                    // 4. Playback Phase: Play until the *next* player needs a decision
                    int nextPauseFrame = Track.FindNextPlayerPauseFrame(_committedFrame.Value, _entities);
                    
                    // If no later pause frame exists, the loop yields one Update instead of
                    // spinning. The ready slots are then recomputed at the same committed frame.
                    if (nextPauseFrame <= _committedFrame.Value)
                    {
                        // We'll just yield a frame to avoid lockup if no progress is possible.
                        await UniTask.Yield(PlayerLoopTiming.Update, ctx);
                    }
                    else
                    {
                        // Plays frames from committed+1 through nextPauseFrame, which leaves the
                        // committed frame at nextPauseFrame. The simulation is then restored from
                        // that snapshot so the next decisions start from it.
                        await PlayBakedRangeAsync(_committedFrame.Value + 1, nextPauseFrame, ctx);
                        _simulator.RestoreSimulationToWorld(Track.GetFrame(_committedFrame.Value));
                    }
                }
            }
            finally
            {
                StopPreviewLoop();
                HideAllPreviewVisuals();
                HitboxDrawer.Clear();
                _mode.Value = TimelineMode.Idle;
            }
        }

        /// <summary>
        /// A fixed-step accumulator. Each Update adds the real delta, capped at 0.1 s and scaled by
        /// PlaybackSpeed, and each full TickDelta applies one frame. For example, 0.04 s at speed 1
        /// applies 2 frames and carries about 0.0067 s over. The cap limits one Update to about 6
        /// frames at speed 1.
        /// </summary>
        private async UniTask PlayBakedRangeAsync(int startFrame, int endFrame, CancellationToken ctx)
        {
            StopPreviewLoop();
            _previewVisualsEnabled = false;
            HideAllPreviewVisuals();
            _mode.Value = TimelineMode.BattlePlaying;
            float accumulator = 0f;
            
            int frame = startFrame;
            
            while (frame <= endFrame && !ctx.IsCancellationRequested)
            {
                await UniTask.Yield(PlayerLoopTiming.Update, ctx);
                accumulator += Mathf.Min(Time.unscaledDeltaTime, 0.1f) * PlaybackSpeed;
                
                while (accumulator >= TickDelta && frame <= endFrame && !ctx.IsCancellationRequested)
                {
                    accumulator -= TickDelta;
                    
                    // Update state BEFORE applying frame
                    _committedFrame.Value = frame;
                    
                    ApplyFrame(frame, playOneShotVfx: true);
                    frame++;
                }
            }
        }

        private async UniTask DecideActionsForSlots(List<int> readySlots, CancellationToken ctx)
        {
            _mode.Value = TimelineMode.Deciding;
            // OrderBy is stable. Entities whose team differs from the default EntityTeam value
            // come first, and default-team entities come last, each group keeping its slot order.
            List<int> orderedSlots = readySlots.OrderBy(slot => _entities[slot].TeamData.Team != default(EntityTeam) ? 0 : 1).ToList();

            foreach (int slotIndex in orderedSlots)
            {
                // The world is restored before each slot because the previous slot's decision and
                // rebake may have moved it.
                _simulator.RestoreSimulationToWorld(Track.GetFrame(_committedFrame.Value));
                ApplyFrame(_committedFrame.Value, playOneShotVfx: false);
                
                EntityActionSlotSnapshot chosenSlot = await DecideForSingleSlot(slotIndex, ctx);
                
                // Commit the decision to the snapshot at the committed frame
                Track.GetFrame(_committedFrame.Value).Entities[slotIndex].ActionSlot = chosenSlot;
                RebakeFromCommitted(recordGhosts: false);
            }
        }

        /// <summary>
        /// ChaoticEvil slots take the AI resolver's action, Good slots decide interactively, and
        /// any other team gets an empty action.
        /// </summary>
        private async UniTask<EntityActionSlotSnapshot> DecideForSingleSlot(int slotIndex, CancellationToken ctx)
        {
            EntityProperties entity = _entities[slotIndex];
            
            if (entity.TeamData.Team == EntityTeam.ChaoticEvil)
            {
                BattleActionType lastCompleted = Track.GetFrame(_committedFrame.Value).Entities[slotIndex].ActionSlot.LastCompletedActionType;
                if (_aiResolver.TryResolveNextAction(entity, _battleActions, out var enemyRes, out var enemyData))
                {
                    // The end estimate is the start plus the action length: committed frame 30
                    // with 45 total frames gives 75.
                    return new EntityActionSlotSnapshot
                    {
                        ActionType = enemyRes.ActionType,
                        DecisionResult = enemyRes,
                        ActionData = enemyData,
                        LastCompletedActionType = lastCompleted,
                        ActionStartFrame = _committedFrame.Value,
                        EstimatedEndFrame = _committedFrame.Value + enemyData.TotalFrames
                    };
                }
                return EntityActionSlotSnapshot.CreateNone(_committedFrame.Value, lastCompleted);
            }

            if (entity.TeamData.Team == EntityTeam.Good)
                return await DecideForPlayerSlot(slotIndex, ctx);

            return EntityActionSlotSnapshot.CreateNone(_committedFrame.Value, BattleActionType.None);
        }

        /// <summary>
        /// The outer loop opens the panel and waits for an action type, and None reopens it. The
        /// inner loop takes decider results: Deciding shows a tentative preview and asks again,
        /// CancelDecision returns to picking, and any other result commits. The decider is
        /// unmounted before each pass of the outer loop ends.
        /// </summary>
        private async UniTask<EntityActionSlotSnapshot> DecideForPlayerSlot(int slotIndex, CancellationToken ctx)
        {
            EntityProperties entity = _entities[slotIndex];
            BattleActionType lastCompleted = Track.GetFrame(_committedFrame.Value).Entities[slotIndex].ActionSlot.LastCompletedActionType;
            _decisionPanel.SetEntityInfo(entity.battleActionTypes);
            _timelinePanel.SetPreviousActionText(lastCompleted.ToString());
            _previewVisualsEnabled = true;
            RebakeFromCommitted(recordGhosts: true);
            ApplyFrame(_committedFrame.Value, playOneShotVfx: false);

            // Null when the camera is not in its battle-mode state, in which case the deciding
            // flag is never written.
            CameraBattleModeState battleCameraState = _cameraStateMachine.CurrentBaseState as CameraBattleModeState;
    
            while (!ctx.IsCancellationRequested)
            {
                if (battleCameraState != null)
                    battleCameraState.battleDeciding = true;
                
                await _decisionPanel.Open(ctx);
                BattleActionType pickedType = await _decisionPanel.GetDecision(ctx);
                if (pickedType == BattleActionType.None)
                    continue;
            
                // The indexer throws if the picked type or its decider type is not registered.
                BattleActionDecider decider = _battleActionDeciders[_battleActions[pickedType].DeciderType];
            
                StopPreviewLoop();
                // Before letting the action state machine take over the entity,
                // restore the real world to the last committed frame.
                _simulator.RestoreSimulationToWorld(Track.GetFrame(_committedFrame.Value));
                ApplyFrame(_committedFrame.Value, playOneShotVfx: false);
            
                await decider.MountDecider(entity);

                bool actionWasStarted = true;
                Exception unmountException = null;
                int exitState = 0;
                // exitState 1 marks a committed result. 0 means a cancel or token cancellation,
                // and the outer loop then continues or ends.
                EntityActionSlotSnapshot liveSlot = default;
                try
                {
                    while (!ctx.IsCancellationRequested)
                    {
                        if (battleCameraState != null)
                            battleCameraState.battleDeciding = !actionWasStarted;
                        await _decisionPanel.Close(ctx);
                        BattleActionDecisionResult decisionResult = await decider.GetDecision();
                        // The result always carries the type picked in the panel, whatever the
                        // decider set.
                        decisionResult.ActionType = pickedType;

                        StopPreviewLoop();
                        // After a decision, ensure the real world is
                        // back at the committed frame before any new start is simulated.
                        _simulator.RestoreSimulationToWorld(Track.GetFrame(_committedFrame.Value));

                        if (decisionResult.ResultCode == BattleActionDecisionResultCode.CancelDecision)
                        {
                            RebakeFromCommitted(recordGhosts: true);
                            ApplyFrame(_committedFrame.Value, playOneShotVfx: false);
                            break;
                        }

                        // Called for every result except a cancel, including tentative Deciding
                        // results.
                        BattleActionData compiledActionData = _battleActions[pickedType].MountAndGetFrames(entity, decisionResult);
                        liveSlot = new EntityActionSlotSnapshot
                        {
                            ActionType = pickedType,
                            DecisionResult = decisionResult,
                            ActionData = compiledActionData,
                            LastCompletedActionType = lastCompleted,
                            ActionStartFrame = _committedFrame.Value,
                            EstimatedEndFrame = _committedFrame.Value + compiledActionData.TotalFrames
                        };

                        if (decisionResult.ResultCode == BattleActionDecisionResultCode.Deciding)
                        {
                            actionWasStarted = false;
                            _previewVisualsEnabled = true;
                            // The override lets the bake use the tentative slot without writing it
                            // into the track. The committed snapshot changes only in
                            // DecideActionsForSlots.
                            RebakeFromCommitted(recordGhosts: true, overrideSlot: slotIndex, overrideAction: liveSlot);
                            StartPreviewLoop(_committedFrame.Value, Track.LastFrame, ctx);
                            continue;
                        }

                        _previewVisualsEnabled = false;
                        HideAllPreviewVisuals();
                        exitState = 1;
                        break;
                    }
                }
                catch (Exception ex)
                {
                    unmountException = ex;
                }

                StopPreviewLoop();
                await decider.UnmountDecider();
                if (unmountException != null)
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(unmountException).Throw();
                if (exitState == 1)
                    return liveSlot;
            }

            // Reached only when the token is cancelled.
            return EntityActionSlotSnapshot.CreateNone(_committedFrame.Value, lastCompleted);
        }

        private void RebakeFromCommitted(bool recordGhosts, int overrideSlot = -1, EntityActionSlotSnapshot? overrideAction = null)
        {
            // Rebuilds the track from the committed frame onward. MaxFrame is updated before
            // subscribers are told, so handlers read the new length.
            _simulator.BakeFrom(Track, _committedFrame.Value, recordGhosts, overrideSlot, overrideAction);
            _maxFrame.Value = Track.LastFrame;
            _onTrackRebaked.OnNext(Track);
        }

        private void StartPreviewLoop(int startFrame, int endFrame, CancellationToken battleCtx)
        {
            StopPreviewLoop();
            // A range with nothing after its start is not looped, and the mode stays unchanged.
            if (endFrame <= startFrame)
                return;

            _mode.Value = TimelineMode.PreviewPlaying;
            // The linked source also stops the preview when the battle token is cancelled.
            _previewLoopCts = CancellationTokenSource.CreateLinkedTokenSource(battleCtx);
            RunPreviewPlaybackAsync(startFrame, endFrame, _previewLoopCts.Token).Forget();
        }

        /// <summary>
        /// Frames wrap from endFrame back to startFrame. With start 30 and end 32, the frames shown
        /// are 31, 32, 30, 31, and so on.
        /// </summary>
        private async UniTaskVoid RunPreviewPlaybackAsync(int startFrame, int endFrame, CancellationToken ctx)
        {
            float accumulator = 0f;
            int current = startFrame;
            while (!ctx.IsCancellationRequested)
            {
                // Cancellation ends the loop quietly instead of throwing out of a forgotten task.
                bool canceled = await UniTask.Yield(PlayerLoopTiming.Update, ctx).SuppressCancellationThrow();
                if (canceled)
                    break;
                accumulator += Mathf.Min(Time.unscaledDeltaTime, 0.1f) * PlaybackSpeed;
                while (accumulator >= TickDelta && !ctx.IsCancellationRequested)
                {
                    accumulator -= TickDelta;
                    current++;
                    if (current > endFrame)
                        current = startFrame;
                    ApplyFrame(current, playOneShotVfx: false);
                }
            }
        }

        private void StopPreviewLoop()
        {
            if (_previewLoopCts == null)
                return;

            // Cancel comes before Dispose so the running loop sees the token as cancelled.
            _previewLoopCts.Cancel();
            _previewLoopCts.Dispose();
            _previewLoopCts = null;
        }

        private void ApplyFrame(int frame, bool playOneShotVfx)
        {
            BattleFrameSnapshot snapshot = Track.GetFrame(frame);
            // Applies the snapshot's visual state, sets the display frame, updates preview
            // visuals, redraws hitboxes and, if asked, forwards events.
            _simulator.ApplyVisualFrameToWorld(snapshot);
            _displayFrame.Value = snapshot.Frame;

            for (int i = 0; i < _entities.Length; i++)
            {
                _entities[i].EntityPreviewVisuals?.UpdateForTimelineFrame(
                    snapshot.Frame,
                    _committedFrame.Value,
                    snapshot.InterruptionStage,
                    _previewVisualsEnabled
                );
            }

            // Drawings are cleared before each frame so only the current frame's hitboxes remain.
            HitboxDrawer.Clear();
            if (snapshot.HitboxVisuals != null)
            {
                for (int i = 0; i < snapshot.HitboxVisuals.Length; i++)
                    HitboxDrawer.DrawMatrix(snapshot.HitboxVisuals[i].Matrix, snapshot.HitboxVisuals[i].Color, 999f);
            }

            // Only real playback forwards events, so scrubbing and preview looping never emit
            // particles.
            if (playOneShotVfx && snapshot.Events != null && snapshot.Events.Length > 0)
            {
                for (int i = 0; i < snapshot.Events.Length; i++)
                    _onRealEvent.OnNext(snapshot.Events[i]);
            }
        }
        
        private void HandleRealEvent(TimelineEvent ev)
        {
            // Only HitLanded events spawn particles, at the event's world position with no
            // rotation.
            if (ev.EventType == TimelineEventType.HitLanded)
            {
                _particleService.EmitOneShot(
                    new ParticlePartitionIDPair(ParticlePartition.HitParticles, 0),
                    15,
                    ev.WorldPosition,
                    Quaternion.identity
                );
            }
        }

        private void HideAllPreviewVisuals()
        {
            // Null until RunBattleLoopAsync binds entities.
            if (_entities == null)
                return;
            for (int i = 0; i < _entities.Length; i++)
                _entities[i].EntityPreviewVisuals?.HidePreviewState();
        }

        public void Dispose()
        {
            // Stops any preview and clears hitbox drawings before disposing every reactive
            // property and subject.
            StopPreviewLoop();
            HitboxDrawer.Clear();
            _displayFrame.Dispose();
            _committedFrame.Dispose();
            _maxFrame.Dispose();
            _mode.Dispose();
            _onTrackRebaked.Dispose();
            _onRealEvent.Dispose();
        }
    }
}
