/*
 * Data for a recorded battle timeline: per-frame snapshots of every entity slot, events raised on
 * frames, and a track that stores the frames in order with a flat list of all their events. The
 * track starts with frame zero, grows by appending, and can be cut back to a given frame. Frame
 * lookups clamp into range. Ready bits in each frame's mask drive the search for the next frame
 * where one slot, any slot or a good-team slot can take a new decision.
 */
using Code.OfficeGame.BattleMode.Actions;
using Code.OfficeGame.BattleMode.Effects;
using Code.OfficeGame.BattleMode.HitBoxes;
using Code.OfficeGame.BattleMode.Souls;

namespace Code.OfficeGame.BattleMode.Timeline
{
    public readonly struct TimelineEvent
    {
        public readonly int Frame;
        public readonly int SlotIndex;
        public readonly UnityEngine.EntityId EntityId;
        public readonly TimelineEventType EventType;
        public readonly int InterruptionStage;

        public readonly UnityEngine.Vector3 WorldPosition; 
        public readonly HitBoxPartType HitPart;
        public readonly int Value;

        /// <summary>
        /// The Damage argument is stored as Value, and the hit part defaults to Head when not
        /// given.
        /// </summary>
        public TimelineEvent(int Frame, int EntitySlotIndex, UnityEngine.EntityId EntityId, TimelineEventType EventType, int InterruptionStage,
            UnityEngine.Vector3 WorldPosition = default, HitBoxPartType HitBoxPartType = HitBoxPartType.Head, int Damage = 0)
        {
            this.Frame = Frame;
            SlotIndex = EntitySlotIndex;
            this.EntityId = EntityId;
            this.EventType = EventType;
            this.InterruptionStage = InterruptionStage;
            this.WorldPosition = WorldPosition;
            HitPart = HitBoxPartType;
            Value = Damage;
        }
    }
    public struct EntityActionSlotSnapshot
    {
        public BattleActionType ActionType;
        public BattleActionDecisionResult DecisionResult;
        public BattleActionData ActionData;
        public BattleActionType LastCompletedActionType;
        public int ActionStartFrame;
        public int EstimatedEndFrame;

        /// <summary>
        /// Value fields are copied as they are. The decision result and action data are replaced by
        /// their GetSnapshot results and stay null when absent.
        /// </summary>
        public readonly EntityActionSlotSnapshot Clone()
        {
            return new EntityActionSlotSnapshot
            {
                ActionType = ActionType,
                DecisionResult = DecisionResult?.GetSnapshot(),
                ActionData = ActionData?.GetSnapshot(),
                LastCompletedActionType = LastCompletedActionType,
                ActionStartFrame = ActionStartFrame,
                EstimatedEndFrame = EstimatedEndFrame
            };
        }

        /// <summary>
        /// Builds an idle slot: a decided None action with finished zero-frame data, starting and
        /// ending on the given frame.
        /// </summary>
        public static EntityActionSlotSnapshot CreateNone(int frame, BattleActionType lastCompleted = BattleActionType.None)
        {
            return new EntityActionSlotSnapshot
            {
                ActionType = BattleActionType.None,
                DecisionResult = new AsIsBattleActionDeciderResult
                {
                    ActionType = BattleActionType.None,
                    ResultCode = BattleActionDecisionResultCode.Decided
                },
                ActionData = new NoneBattleActionData()
                {
                    TotalFrames = 0,
                    Finished = true
                },
                LastCompletedActionType = lastCompleted,
                ActionStartFrame = frame,
                EstimatedEndFrame = frame,
            };
        }
    }

    public sealed class BattleFrameSnapshot
    {
        public int Frame;
        public int InterruptionStage;
        public EntityFrameSnapshot[] Entities;
        /// <summary>
        /// Bit i set means slot i can take a new decision at this frame; a ulong covers slots 0 to
        /// 63.
        /// </summary>
        public ulong ReadySlotsMask;
        public TimelineEvent[] Events;
        public FrameHitboxVisual[] HitboxVisuals;
    }

    public sealed class BattleTimelineTrack
    {
        private readonly System.Collections.Generic.List<BattleFrameSnapshot> _frames = new(512);
        private readonly System.Collections.Generic.List<TimelineEvent> _allEvents = new(64);

        public int FrameCount => _frames.Count;
        /// <summary>
        /// An empty track reports 0, the same as a track holding only frame zero, so use FrameCount
        /// to tell them apart.
        /// </summary>
        public int LastFrame => _frames.Count > 0 ? _frames.Count - 1 : 0;

        public System.Collections.Generic.IReadOnlyList<TimelineEvent> AllEvents => _allEvents;

        public void Initialize(BattleFrameSnapshot frameZero)
        {
            _frames.Clear();
            _allEvents.Clear();
            // Frame zero lands at index 0, so while frames are appended in order, the list index
            // equals the frame number.
            AppendFrame(frameZero);
        }

        public BattleFrameSnapshot GetFrame(int frame)
        {
            if (_frames.Count == 0)
                throw new System.InvalidOperationException("Timeline track is empty.");

            // With 10 frames, a request for -3 returns frame 0 and a request for 25 returns frame
            // 9.
            int clamped = System.Math.Clamp(frame, 0, _frames.Count - 1);
            return _frames[clamped];
        }

        public void TruncateAfter(int keepUpToFrame)
        {
            // Keeping up to frame 4 of 10 removes indices 5 to 9. Events are filtered by their own
            // Frame field, not by their position in the list.
            int removeFrom = keepUpToFrame + 1;
            if (removeFrom < _frames.Count)
                _frames.RemoveRange(removeFrom, _frames.Count - removeFrom);

            for (int i = _allEvents.Count - 1; i >= 0; i--)
            {
                if (_allEvents[i].Frame > keepUpToFrame)
                    _allEvents.RemoveAt(i);
            }
        }

        public void AppendFrame(BattleFrameSnapshot snapshot)
        {
            _frames.Add(snapshot);
            if (snapshot.Events is { Length: > 0 })
            {
                _allEvents.AddRange(snapshot.Events);
            }
        }

        public int FindNextPauseFrame(int fromFrame)
        {
            for (int f = fromFrame + 1; f < _frames.Count; f++)
            {
                if (_frames[f].ReadySlotsMask != 0)
                    return f;
            }

            // Falls back to the last frame when no later frame has a ready slot, so the returned
            // frame may not be ready itself.
            return LastFrame;
        }

        public int FindActionEndFrameForSlot(int fromFrame, int slotIndex)
        {
            // slotIndex must lie in 0 to 63, the bits of the mask.
            ulong bit = (ulong)1 << slotIndex;

            for (int f = fromFrame + 1; f < _frames.Count; f++)
            {
                if ((_frames[f].ReadySlotsMask & bit) != 0)
                    return f;
            }

            return LastFrame;
        }

        /// <summary>
        /// Возвращает массив индексов слотов, которые могут получить новое решение на конкретном фрейме (могут получить заново решение, добавить в очередь и т.д.)
        /// </summary>
        public System.Collections.Generic.List<int> GetReadySlotsAt(int frame)
        {
            var readyIndices = new System.Collections.Generic.List<int>();
            var frameData = GetFrame(frame);
            for (int i = 0; i < frameData.Entities.Length; i++)
            {
                var entityData = frameData.Entities[i];
                // Dead slots are skipped even when their bit is set or they hold no action.
                if (entityData.PhysicsAndVisuals.CurrentHealth.CurrentHealth <= 0)
                    continue;

                var isInSnapshotReadyList = (frameData.ReadySlotsMask & (1UL << i)) != 0;
                var isNoneSlot = entityData.ActionSlot.ActionType == BattleActionType.None;
                // A slot is ready when its bit is set or it holds no action. For example, with
                // mask 0b101, slot 1 idle and all slots alive, slots 0, 1 and 2 are returned.
                if (isInSnapshotReadyList || isNoneSlot)
                {
                    readyIndices.Add(i);
                }
            }
            return readyIndices;
        }

        /// <summary>
        /// Находит следующий остановочный кадр, где готов любой из игроков в команде.
        /// </summary>
        public int FindNextPlayerPauseFrame(int fromFrame, Actions.EntityProperties[] entities)
        {
            // Each entity's position in the array is used as its slot bit, so the array must be in
            // slot order. Only entities of team Good set their bit.
            ulong playerMask = 0;
            for (int i = 0; i < entities.Length; i++)
            {
                if (entities[i].TeamData.Team == Code.Game.OfficeGame.Entities.EntityTeam.Good)
                    playerMask |= (1UL << i);
            }

            for (int f = fromFrame + 1; f < _frames.Count; f++)
            {
                if ((_frames[f].ReadySlotsMask & playerMask) != 0)
                    return f;
            }

            return LastFrame;
        }
    }
}
