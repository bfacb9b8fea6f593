/*
 * Turns a world's MIDI events into a chain of track segments, each with a start and end time and
 * point, for the player to move along. The nested Builder keeps per-run cursors: the current event
 * index, the current level and the last created segment. Each Create step reads that last
 * segment's end time, end point, heading and pending action, and lays the next piece straight on
 * from it. Create places a centred start checkpoint, sends each remaining event to a checkpoint,
 * jump, size-change or plain builder, and closes with an end platform and checkpoint. It then
 * links every segment to its neighbours.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Music.Midi;
using UnityEngine;

namespace FendaVex
{
    /// <summary>
    /// Pretty standard model for a "track segment". This are obtained automatically for levels, by the builder.
    /// </summary>
    public class GameSegment
    {
        /// <summary>
        /// Longest time a Gap made by CreateSingleGameSegment may last. Longer ones are cut by
        /// TruncateGapSegment into a 0.7 gap plus a platform for the rest.
        /// </summary>
        private const float MaxJumpDuration = 0.7f;
        /// <summary>
        /// Length in world units of every checkpoint. Its crossing time is this width divided by
        /// the current level's player speed, e.g. 22 / 11 = 2.
        /// </summary>
        private const float CheckPointWidth = 22f;

        public readonly Type SegmentType;
        /// <summary>
        /// Times share the units of the MIDI event start times. Each builder step starts a segment
        /// at the previous one's EndTime, so the segments are contiguous in time.
        /// </summary>
        public readonly float StartTime;
        public readonly float EndTime;
        
        /// <summary>
        /// Direction is the heading along this segment. UserAction is the action tied to its end,
        /// and GameUtils.GetDirectionAfterAction on the pair gives the next segment's heading.
        /// </summary>
        public readonly GameUtils.Direction Direction;
        public readonly GameUtils.UserAction UserAction;
        /// <summary>
        /// StartPoint equals the previous segment's EndPoint, so the track is continuous in space.
        /// </summary>
        public readonly Vector3 StartPoint;
        public readonly Vector3 EndPoint;

        /// <summary>
        /// A Gap follows a Jump action, or lies between jump start and stop events. SmallPlatform
        /// covers the span from a size-decrease event to a size-increase event. CheckPoint marks
        /// the world start, each level change and the world end.
        /// </summary>
        public enum Type
        {
            Platform,
            SmallPlatform,
            CheckPoint,
            Gap
        }
        
        /// <summary>
        /// Neighbour links are set only by Builder.Create, once all segments exist.
        /// </summary>
        private GameSegment _previousGameSegment;
        private GameSegment _nextGameSegment;

        public GameSegment(Type segmentType, float startTime, float endTime, GameUtils.Direction direction, GameUtils.UserAction userAction,
            Vector3 startPoint, Vector3 endPoint)
        {
            SegmentType = segmentType;
            StartTime = startTime;
            EndTime = endTime;
            Direction = direction;
            UserAction = userAction;
            StartPoint = startPoint;
            EndPoint = endPoint;
        }

        /// <summary>
        /// Null for the first segment of a built list.
        /// </summary>
        [CanBeNull]
        public GameSegment GetPreviousGameSegment()
        {
            return _previousGameSegment;
        }

        /// <summary>
        /// Null for the last segment. GameSegmentUtils walks forward through these links until it
        /// gets null.
        /// </summary>
        [CanBeNull]
        public GameSegment GetNextGameSegment()
        {
            return _nextGameSegment;
        }

        public void SetPreviousGameSegment(GameSegment previousGameSegment)
        {
            _previousGameSegment = previousGameSegment;
        }

        public void SetNextGameSegment(GameSegment nextGameSegment)
        {
            _nextGameSegment = nextGameSegment;
        }

        /// <summary>
        /// Converts short midi notes into a special format that the game is ready to use, to build a TestableLevelData
        /// </summary>
        public class Builder
        {
            // static fields that don't change
            private readonly System.Random _platformWidthRandom;
            // things that vary from run to run become fields
            private RandomUserAction _randomUserAction;
            private List<MidiEvent> _midiEvents;
            private World _world;
            /// <summary>
            /// Latest end time (note time plus duration) of any music note. The final platform runs
            /// up to it, and GetEndTime falls back to it past the last event. It is zero when there
            /// are no notes.
            /// </summary>
            private float _worldEndTime;
            private float _startTime;
            private Vector3 _startPoint;
            /// <summary>
            /// Every builder step starts from this segment's end time, end point and post-action
            /// heading, so it must be updated after each segment that later steps continue from.
            /// </summary>
            private GameSegment _lastCreatedGameSegment;
            private List<GameSegment> _gameSegments;
            /// <summary>
            /// Selects the world.Levels entry whose PlayerSpeed is used. It goes up by one at each
            /// start-level checkpoint after the first.
            /// </summary>
            private int _indexOfCurrentLevel;
            private int _indexOfCurrentMidiEvent;
            
            public Builder()
            {
                _platformWidthRandom = new System.Random(5433869);
                _startTime = 0;
                // By default the start checkpoint is centred on time 0 and on (0, -0.5, 0). The
                // With methods override these values, and Create does not reset them, so overrides
                // persist across runs.
                _startPoint = new Vector3(0, -0.5f, 0);
            }
            
            public Builder WithStartTime(float startTime)
            {
                _startTime = startTime;
                return this;
            }

            public Builder WithStartPoint(Vector3 startPoint)
            {
                _startPoint = startPoint;
                return this;
            }

            /// <summary>
            /// Resets every per-run field, so one Builder can be reused. world.Levels needs an
            /// entry for every level reached, because GetCurrentPlayerSpeed indexes it directly and
            /// an index past the end throws.
            /// </summary>
            public List<GameSegment> Create(World world, List<MidiEvent> midiEvents)
            {
                _world = world;
                _midiEvents = new List<MidiEvent>();
                _gameSegments = new List<GameSegment>();
                _indexOfCurrentMidiEvent = 0;
                _indexOfCurrentLevel = 0;
                _worldEndTime = 0;
                _randomUserAction = new RandomUserAction(world.UserActionSeed, _world.StartDirection);

                // Music notes are not kept as events; they only extend _worldEndTime. Notes at 1.0
                // lasting 0.5 and at 3.0 lasting 0.25 give a world end of 3.25. Other event types
                // are dropped.
                foreach (MidiEvent midiEvent in midiEvents)
                {
                    if (midiEvent is StartLevelMidiEvent || midiEvent is UserActionMidiEvent)
                    {
                        _midiEvents.Add(midiEvent);
                    }
                    else if (midiEvent is MusicNoteMidiEvent)
                    {
                        MusicNoteMidiEvent musicNoteMidiEvent = (MusicNoteMidiEvent) midiEvent;
                        float noteEndTime = musicNoteMidiEvent.MidiNote.time + musicNoteMidiEvent.MidiNote.duration;
                        // Takes music notes into account. Can be optimized to iterate on the sorted backwards list "midiEvents", but that wouldn't be as clear as this.

                        if (_worldEndTime < noteEndTime)
                        {
                            _worldEndTime = noteEndTime;
                        }
                    }
                }

                // Counted after filtering, so the loop bound is the number of kept events.
                int totalNumberOfMidiEvents = _midiEvents.Count;

                // The start checkpoint consumes the first kept event without reading it, so the
                // loop begins at index 1.
                CreateStartSegment();
                
                // Each branch advances _indexOfCurrentMidiEvent by at least one, so the loop ends.
                // The tests run in this order, so a start-level event becomes a checkpoint before
                // any other check.
                while (_indexOfCurrentMidiEvent < totalNumberOfMidiEvents)
                {
                    if (ShouldCreateCheckPointSegments())
                    {
                        CreateCheckPointSegment();
                    }
                    else if (ShouldCreateJump())
                    {
                        CreateJumpSegment();
                    }
                    else if (ShouldCreateSizeChangeSegment())
                    {
                        CreateSizeChangeSegment();
                    }
                    else
                    {
                        CreateSingleGameSegment();
                    }
                }

                CreateEndSegment();

                // Links are set in a second pass over the final list, so the extra gaps that
                // TruncateGapSegment adds during building are linked too.
                for (int i = 0; i < _gameSegments.Count; i++)
                {
                    if (i >= 1)
                    {
                        _gameSegments[i].SetPreviousGameSegment(_gameSegments[i-1]);
                    }

                    if (i < _gameSegments.Count - 1)
                    {
                        _gameSegments[i].SetNextGameSegment(_gameSegments[i+1]);
                    }
                }

                // Returns a copy, so the caller's list is separate from the builder's working
                // list.
                return new List<GameSegment>(_gameSegments);
            }

            private float GetCurrentTotalTimeToGoThroughCheckPoint()
            {
                // Reads the level at _indexOfCurrentLevel at call time. Its result changes once
                // CreateCheckPointSegment increments the level.
                return CheckPointWidth / GetCurrentPlayerSpeed();
            }

            private float GetCurrentPlayerSpeed()
            {
                // Throws if the current level index is past the end of world.Levels.
                return _world.Levels[_indexOfCurrentLevel].PlayerSpeed;
            }

            private bool ShouldCreateCheckPointSegments()
            {
                return _midiEvents[_indexOfCurrentMidiEvent] is StartLevelMidiEvent;
            }

            private void CreateCheckPointSegment()
            {
                // This happens everytime a level is finished. First the end of the previous level, then the start of the next level, then the end of the next level
                GameUtils.Direction directionAfterAction = GameUtils.GetDirectionAfterAction(_lastCreatedGameSegment.Direction, _lastCreatedGameSegment.UserAction);
                Vector3 directionVector = GameUtils.GetVectorFromDirection(directionAfterAction);

                // The checkpoint is centred on this event time: the platform before it ends half a
                // crossing time early. An event at 10 with a next-level speed of 11 gives a
                // crossing time of 2, a platform ending at 9 and a checkpoint from 9 to 11.
                float checkPointEndTime = _midiEvents[_indexOfCurrentMidiEvent].StartTime;
                
                // Holds the outgoing level's player speed, read before the level index moves on.
                // The platform before the checkpoint is sized with it, while the checkpoint itself
                // uses the next level's speed.
                float timeWithCurrentPlayerSpeed = GetCurrentPlayerSpeed();
                // From here on, the crossing time and all later segments use the next level, which
                // must exist in world.Levels.
                _indexOfCurrentLevel++;
                float timeWithPlayerSpeedInNextLevel = GetCurrentPlayerSpeed();

                // Check point segments have a fixed amount of time
                float totalTimeToGoThroughCheckPoint = GetCurrentTotalTimeToGoThroughCheckPoint();
                
                // Filler platform from the last segment's end to half a crossing time before the
                // event. Its length is the outgoing speed times that span.
                GameSegment halfPlatform = new GameSegment(Type.Platform,
                    // startTime cannot be the start time of the segment. It has to be the end time of the first platform creation, as checkpoints should be on the beginning of the platform once and for all
                    _lastCreatedGameSegment.EndTime, 
                    // Different StartTime for the Checkpoint, as checkpoints spawn in front of the player on beat. Therefore, we need to subtract it's movement time to its actual midi end time to be synchronized
                    checkPointEndTime - totalTimeToGoThroughCheckPoint / 2,
                    directionAfterAction,
                    // There are no more user actions after a checkpoint is consumed
                    GameUtils.UserAction.None,
                    _lastCreatedGameSegment.EndPoint,
                    _lastCreatedGameSegment.EndPoint + directionVector * (timeWithCurrentPlayerSpeed * (checkPointEndTime - totalTimeToGoThroughCheckPoint / 2 - _lastCreatedGameSegment.EndTime)));
                _gameSegments.Add(halfPlatform);
                _lastCreatedGameSegment = halfPlatform;

                float checkPointStartTime = _lastCreatedGameSegment.EndTime;
                // The checkpoint lasts a full crossing time at the next level's speed, which works
                // out to CheckPointWidth in length, e.g. 11 x 2 = 22.
                GameSegment segment = new GameSegment(Type.CheckPoint,
                    checkPointStartTime,
                    checkPointStartTime + totalTimeToGoThroughCheckPoint,
                    directionAfterAction,
                    // There are no more user actions after a checkpoint is consumed
                    GameUtils.UserAction.None,
                    _lastCreatedGameSegment.EndPoint,
                    _lastCreatedGameSegment.EndPoint + directionVector * (timeWithPlayerSpeedInNextLevel * totalTimeToGoThroughCheckPoint));
                // Consumes only the start-level event; the following event is handled on the next
                // loop pass.
                _indexOfCurrentMidiEvent++;
                _gameSegments.Add(segment);

                _lastCreatedGameSegment = segment;
            }

            private void CreateStartSegment()
            {
                Vector3 directionVector = GameUtils.GetVectorFromDirection(_world.StartDirection);
                float totalTimeToGoThroughCheckPoint = GetCurrentTotalTimeToGoThroughCheckPoint();
                // Centred on _startTime and _startPoint and sized with level 0's speed. With speed
                // 11 and start time 0 it spans -1 to 1 and reaches 11 units behind and 11 units
                // ahead of the start point along the start heading.
                GameSegment segment = new GameSegment(Type.CheckPoint,
                    _startTime - totalTimeToGoThroughCheckPoint / 2,
                    _startTime + totalTimeToGoThroughCheckPoint / 2,
                    _world.StartDirection,
                    // There are no user actions at the beginning
                    GameUtils.UserAction.None,

                    _startPoint - directionVector * (CheckPointWidth / 2),
                    _startPoint + directionVector * (CheckPointWidth / 2));
                _gameSegments.Add(segment);
                _lastCreatedGameSegment = segment;
                // Marks the first kept event as consumed without reading it.
                _indexOfCurrentMidiEvent++;
            }

            private void CreateEndSegment()
            {
                // The final heading applies the last segment's pending action, as every other step
                // does.
                GameUtils.Direction directionAfterAction = GameUtils.GetDirectionAfterAction(_lastCreatedGameSegment.Direction, _lastCreatedGameSegment.UserAction);
                
                float segmentEndTime = _lastCreatedGameSegment.EndTime;
                float worldEndTime = _worldEndTime;
                // If the last segment ends after the world end time, this is negative and the end
                // point lies behind the start point.
                float segmentDuration = worldEndTime - segmentEndTime;
                float currentWorldPlayerSpeed = GetCurrentPlayerSpeed();
                Vector3 directionVector = GameUtils.GetVectorFromDirection(directionAfterAction);
                GameSegment lastSegment = new GameSegment(Type.Platform,
                    _lastCreatedGameSegment.EndTime,
                    _worldEndTime,
                    directionAfterAction,
                    // No user actions on last segment
                    GameUtils.UserAction.None,
                    _lastCreatedGameSegment.EndPoint,
                    _lastCreatedGameSegment.EndPoint + directionVector * segmentDuration * currentWorldPlayerSpeed);
                _gameSegments.Add(lastSegment);
                _lastCreatedGameSegment = lastSegment;

                // Trailing checkpoint after the world end, timed with the last level's speed. It
                // keeps the platform's heading because that platform has no action, and
                // _lastCreatedGameSegment is not moved onto it.
                float totalTimeToGoThroughCheckPoint = GetCurrentTotalTimeToGoThroughCheckPoint();
                GameSegment checkpointSegment = new GameSegment(Type.CheckPoint,
                    _lastCreatedGameSegment.EndTime,
                    _lastCreatedGameSegment.EndTime + totalTimeToGoThroughCheckPoint,
                    _lastCreatedGameSegment.Direction,
                    // There are no user actions on checkpoints
                    GameUtils.UserAction.None,
                    _lastCreatedGameSegment.EndPoint,
                    _lastCreatedGameSegment.EndPoint + GameUtils.GetVectorFromDirection(_lastCreatedGameSegment.Direction) * totalTimeToGoThroughCheckPoint * GetCurrentPlayerSpeed());

                _gameSegments.Add(checkpointSegment);
            }

            private bool ShouldCreateSizeChangeSegment()
            {
                return _midiEvents[_indexOfCurrentMidiEvent] is SizeDecreasedMidiEvent;
            }

            private void CreateSizeChangeSegment()
            {
                // Checks the pattern user action, size decrease, size increase, user action around
                // the current index. Index - 1 is valid here because the start checkpoint consumed
                // index 0. An index + 1 or + 2 past the end throws from the list indexer instead
                // of these messages.
                if (!(_midiEvents[_indexOfCurrentMidiEvent - 1] is UserActionMidiEvent))
                {
                    throw new ArgumentException("Invalid midi events. SizeDecreasedMidiEvent should always be preceeded by a UserActionMidiEvent. Found: " + _midiEvents[_indexOfCurrentMidiEvent - 1] + " at index " + (_indexOfCurrentMidiEvent - 1) + " for level " + _indexOfCurrentLevel);   
                }
                if (!(_midiEvents[_indexOfCurrentMidiEvent + 1] is SizeIncreasedMidiEvent))
                {
                    throw new ArgumentException("Invalid midi events. SizeDecreasedMidiEvent should always be followed by a SizeIncreasedMidiEvent. Found: " + _midiEvents[_indexOfCurrentMidiEvent + 1] + " at index " + (_indexOfCurrentMidiEvent + 1) + " for level " + _indexOfCurrentLevel);   
                }
                if (!(_midiEvents[_indexOfCurrentMidiEvent + 2] is UserActionMidiEvent))
                {
                    throw new ArgumentException("Invalid midi events. SizeIncreasedMidiEvent should always be followed by a UserActionMidiEvent. Found: " + _midiEvents[_indexOfCurrentMidiEvent + 2] + " at index " + (_indexOfCurrentMidiEvent + 2)  + " for level " + _indexOfCurrentLevel);   
                }
                SizeDecreasedMidiEvent sizeDecreasedMidiEvent = (SizeDecreasedMidiEvent) _midiEvents[_indexOfCurrentMidiEvent];
                // Consumes the decrease and increase events but not the user-action event after
                // them. The next loop pass turns that event into a plain segment.
                _indexOfCurrentMidiEvent++;
                SizeIncreasedMidiEvent sizeIncreasedMidiEvent = (SizeIncreasedMidiEvent) _midiEvents[_indexOfCurrentMidiEvent];
                _indexOfCurrentMidiEvent++;

                // The normal segment.
                GameUtils.Direction directionAfterAction = GameUtils.GetDirectionAfterAction(_lastCreatedGameSegment.Direction, _lastCreatedGameSegment.UserAction);
                Vector3 directionVector = GameUtils.GetVectorFromDirection(directionAfterAction);

                float segmentEndTime = _lastCreatedGameSegment.EndTime;
                Vector3 segmentEndPoint = _lastCreatedGameSegment.EndPoint;

                float segmentToPlaySmallerPlatformTimeAtMidi = sizeDecreasedMidiEvent.StartTime;
                // The normal platform runs from the last end time to the size decrease. A last end
                // of 4.0, a decrease at 5.0 and speed 10 give a 10-unit platform.
                float segmentToPlaySmallerPlatformTime = segmentToPlaySmallerPlatformTimeAtMidi - segmentEndTime;
                float realSegmentToPlaySmallerPlatformDistance = GetCurrentPlayerSpeed() * segmentToPlaySmallerPlatformTime;
                Vector3 segmentToPlaySmallerPlatformEndVector = segmentEndPoint + directionVector * realSegmentToPlaySmallerPlatformDistance;
                GameSegment segmentToPlaySmallerPlatform = new GameSegment(Type.Platform,
                    segmentEndTime,
                    segmentToPlaySmallerPlatformTimeAtMidi,
                    directionAfterAction,
                    GameUtils.UserAction.None,
                    segmentEndPoint,
                    segmentToPlaySmallerPlatformEndVector);
                _gameSegments.Add(segmentToPlaySmallerPlatform);
                _lastCreatedGameSegment = segmentToPlaySmallerPlatform;

                // The small segment. Same direction and rotation is used for easier calculations, as user action is the same for both segments
                float realSegmentToPlayNormalPlatformStartPointStartTime = _lastCreatedGameSegment.EndTime;
                Vector3 realSegmentToPlayNormalPlatformStartPointStartPoint = _lastCreatedGameSegment.EndPoint;

                // The small platform runs from the decrease to the increase with the same heading
                // and no action. From 5.0 to 5.5 at speed 10 it is 5 units long.
                float segmentToPlayNormalPlatformTimeAtMidi = sizeIncreasedMidiEvent.StartTime;
                float segmentToPlayNormalPlatformTime = segmentToPlayNormalPlatformTimeAtMidi - realSegmentToPlayNormalPlatformStartPointStartTime;
                float segmentToPlayNormalPlatformDistance = GetCurrentPlayerSpeed() * segmentToPlayNormalPlatformTime;
                
                Vector3 realSegmentToPlayNormalPlatformStartPointEndPoint = realSegmentToPlayNormalPlatformStartPointStartPoint + directionVector * segmentToPlayNormalPlatformDistance;
                GameSegment segmentToPlayNormalPlatformSegment = new GameSegment(Type.SmallPlatform,
                    realSegmentToPlayNormalPlatformStartPointStartTime,
                    segmentToPlayNormalPlatformTimeAtMidi,
                    directionAfterAction,
                    GameUtils.UserAction.None,
                    realSegmentToPlayNormalPlatformStartPointStartPoint,
                    realSegmentToPlayNormalPlatformStartPointEndPoint);
                _gameSegments.Add(segmentToPlayNormalPlatformSegment);

                _lastCreatedGameSegment = segmentToPlayNormalPlatformSegment;
            }

            private void CreateJumpSegment()
            {
                // A jump needs a start event immediately followed by a stop event. A start event
                // that is the last kept event throws from the list indexer.
                if (!(_midiEvents[_indexOfCurrentMidiEvent + 1] is JumpStopMidiEvent))
                {
                    throw new ArgumentException("Invalid midi events. JumpStartMidiEvent should always be followed by a JumpStopMidiEvent. Found: " + _midiEvents[_indexOfCurrentMidiEvent + 1] + " at index " + (_indexOfCurrentMidiEvent + 1) + " in level " + _indexOfCurrentLevel);   
                }
                MidiEvent jumpStart = _midiEvents[_indexOfCurrentMidiEvent];
                _indexOfCurrentMidiEvent++;
                MidiEvent jumpEnd = _midiEvents[_indexOfCurrentMidiEvent];
                // Both jump events are consumed here.
                _indexOfCurrentMidiEvent++;

                // Platform segment until jump
                GameUtils.Direction directionAfterAction = GameUtils.GetDirectionAfterAction(_lastCreatedGameSegment.Direction, _lastCreatedGameSegment.UserAction);
                Vector3 directionVector = GameUtils.GetVectorFromDirection(directionAfterAction);

                float segmentEndTime = _lastCreatedGameSegment.EndTime;
                Vector3 segmentEndPoint = _lastCreatedGameSegment.EndPoint;

                float segmentToPlayUntilJumpStartTimeAtMidi = jumpStart.StartTime;
                float segmentToPlayUntilJumpStartTime = segmentToPlayUntilJumpStartTimeAtMidi - segmentEndTime;
                float segmentToPlayUntilJumpStartDistance = GetCurrentPlayerSpeed() * segmentToPlayUntilJumpStartTime;
                Vector3 segmentToPlayUntilJumpStartVector = segmentEndPoint + directionVector * segmentToPlayUntilJumpStartDistance;
                // The platform up to the jump start carries UserAction.Jump, so GameSegmentUtils
                // and the tutorial count it as an action segment.
                GameSegment segmentToPlayUntilJump = new GameSegment(Type.Platform,
                    segmentEndTime,
                    segmentToPlayUntilJumpStartTimeAtMidi,
                    directionAfterAction,
                    GameUtils.UserAction.Jump,
                    segmentEndPoint,
                    segmentToPlayUntilJumpStartVector);
                _gameSegments.Add(segmentToPlayUntilJump);
                _lastCreatedGameSegment = segmentToPlayUntilJump;
                
                // Jump segment until land. Same direction and rotation is used for easier calculations, as user action is the same for both segments
                float jumpSegmentStartTime = _lastCreatedGameSegment.EndTime;
                Vector3 jumpSegmentStartPoint = _lastCreatedGameSegment.EndPoint;
                
                // The Gap lasts from jump start to jump stop with no action. Jump keeps the
                // heading, so both pieces share directionVector. This gap is not limited to
                // MaxJumpDuration.
                float segmentToPlayJumpStartTimeAtMidi = jumpEnd.StartTime;
                float segmentToPlayJumpStartTime = segmentToPlayJumpStartTimeAtMidi - jumpSegmentStartTime;
                float segmentToPlayJumpStartDistance = GetCurrentPlayerSpeed() * segmentToPlayJumpStartTime;
                
                Vector3 segmentToPlayJumpEndVector = jumpSegmentStartPoint + directionVector * segmentToPlayJumpStartDistance;
                GameSegment segmentToPlayJumpSegment = new GameSegment(Type.Gap,
                    jumpSegmentStartTime,
                    segmentToPlayJumpStartTimeAtMidi,
                    directionAfterAction,
                    GameUtils.UserAction.None,
                    jumpSegmentStartPoint,
                    segmentToPlayJumpEndVector);
                _gameSegments.Add(segmentToPlayJumpSegment);
                _lastCreatedGameSegment = segmentToPlayJumpSegment;
            }

            private bool ShouldCreateJump()
            {
                return _midiEvents[_indexOfCurrentMidiEvent] is JumpStartMidiEvent;
            }

            private void CreateSingleGameSegment()
            {
                GameSegment.Type segmentType;
                // A Jump chosen for the previous plain segment makes this one a Gap.
                if (_lastCreatedGameSegment.UserAction == GameUtils.UserAction.Jump)
                {
                    segmentType = Type.Gap;
                }
                else
                {
                    // If a user is not performing an, action, the platform is always made for him
                    segmentType = Type.Platform;
                }

                float segmentStartTime = _lastCreatedGameSegment.EndTime;
                // Ends at the current event's start time. Inside the loop the index is in range,
                // so GetEndTime's world-end fallback is not used here.
                float segmentEndTime = GetEndTime(_midiEvents, _indexOfCurrentMidiEvent);
                float duration = segmentEndTime - segmentStartTime;
                GameUtils.Direction directionAfterAction = GameUtils.GetDirectionAfterAction(_lastCreatedGameSegment.Direction, _lastCreatedGameSegment.UserAction);

                // The action for this segment's end is drawn using the duration the next segment
                // will have, from PeekNextGameNoteDuration.
                GameUtils.UserAction userAction = GetGameUserAction();
                
                Vector3 segmentStartPoint = _lastCreatedGameSegment.EndPoint;
                float currentPlayerSpeed = GetCurrentPlayerSpeed();
                Vector3 segmentEndPoint = segmentStartPoint + GameUtils.GetVectorFromDirection(directionAfterAction)  * (currentPlayerSpeed * duration);
                GameSegment segment = new GameSegment(
                    segmentType, 
                    segmentStartTime, 
                    segmentEndTime, 
                    directionAfterAction, 
                    userAction,
                    segmentStartPoint,
                    segmentEndPoint);
                // Only gaps longer than 0.7 are split; a 1.5 gap becomes a 0.7 gap plus a 0.8
                // platform.
                if (segmentType == Type.Gap && duration > MaxJumpDuration)
                {
                    segment = TruncateGapSegment(segment);
                }
                _gameSegments.Add(segment);
                _lastCreatedGameSegment = segment;
                // Exactly one event is consumed per plain segment.
                _indexOfCurrentMidiEvent++;
            }

            private GameSegment TruncateGapSegment(GameSegment gameSegmentToTruncate)
            {
                if (gameSegmentToTruncate.SegmentType != Type.Gap)
                {
                    throw new ArgumentException("Game segment not of type " + Type.Gap + ". Found: " + gameSegmentToTruncate.SegmentType);
                }
                
                // A gap from 3.0 to 4.5 at speed 10 becomes a gap from 3.0 to 3.7, 7 units long,
                // and a platform from 3.7 to 4.5 ending at the original end point.
                float newJumpSegmentEndTime = gameSegmentToTruncate.StartTime + MaxJumpDuration; 
                // We should always have a state change before jumping
                GameSegment jumpTemporalWithUserAction = new GameSegment(Type.Gap,
                    gameSegmentToTruncate.StartTime,
                    newJumpSegmentEndTime,
                    gameSegmentToTruncate.Direction,
                    GameUtils.UserAction.None,
                    gameSegmentToTruncate.StartPoint,
                    gameSegmentToTruncate.StartPoint + (newJumpSegmentEndTime - gameSegmentToTruncate.StartTime) * GetCurrentPlayerSpeed() * GameUtils.GetVectorFromDirection(gameSegmentToTruncate.Direction));
                // The shortened gap is added here and the platform is returned for the caller to
                // add, so the list stays in time order.
                _gameSegments.Add(jumpTemporalWithUserAction);

                // The platform takes over the original user action, so the chosen turn or jump
                // stays tied to the original end time.
                return new GameSegment(Type.Platform,
                    jumpTemporalWithUserAction.EndTime,
                    gameSegmentToTruncate.EndTime,
                    gameSegmentToTruncate.Direction,
                    gameSegmentToTruncate.UserAction,
                    jumpTemporalWithUserAction.EndPoint,
                    gameSegmentToTruncate.EndPoint);
            }

            private float GetEndTime(List<MidiEvent> midiEvents, int currentIndex)
            {
                // Past the last kept event the world end time is used, so a peek from the last
                // event reaches the end of the music.
                return currentIndex < midiEvents.Count ? midiEvents[currentIndex].StartTime : _worldEndTime;
            }

            private GameUtils.UserAction GetGameUserAction()
            {
                return _randomUserAction.Next(PeekNextGameNoteDuration(), false);
            }

            private float PeekNextGameNoteDuration()
            {
                // Time from the current event to the next one, or to the world end for the last
                // event. Events at 4.0 and 5.5 give 1.5.
                return (GetEndTime(_midiEvents, _indexOfCurrentMidiEvent + 1) - GetEndTime(_midiEvents, _indexOfCurrentMidiEvent));
            }
        }
         
    }
}
