/*
 * Turns a JSON MIDI export into one time-sorted list of typed game events. ParseMidiEvents reads
 * the text twice: JsonUtility fills a MidiFile for notes, and Json.NET fills a dictionary for
 * pedal control changes. It requires at least four tracks. It then fills the list from track 0
 * (level start markers), track 1 (user actions chosen by note number), and tracks from index 3
 * upward (music notes and sustain pedal). The list is sorted by start time and then by descending
 * Priority. At equal times, a jump stop (3) comes before a jump start (2), which comes before
 * other user actions (1) and plain events (0).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace Music.Midi {
    /// <summary>
    /// Describes a midi event parsed from a json textAsset.
    /// </summary>
    public abstract class MidiEvent {
        /// <summary>
        /// Time with startTimeOffset already added by the parser.
        /// </summary>
        public readonly float StartTime;
        /// <summary>
        /// Tie-breaker: at equal StartTime, a higher Priority sorts earlier.
        /// </summary>
        public readonly int Priority;

        protected MidiEvent(float startTime, int priority = 0) {
            StartTime = startTime;
            Priority = priority;
        }

        /// <summary>
        /// Example: two events at 2.0 with priorities 3 and 1 give 1 - 3 = -2, so the priority-3
        /// event sorts first. Priorities here are small, so the subtraction cannot overflow.
        /// </summary>
        public static readonly Comparison<MidiEvent> MidiEventComparison = (midiEvent1, midiEvent2) => {
            var startTimeComparison = midiEvent1.StartTime.CompareTo(midiEvent2.StartTime);
            if (startTimeComparison != 0) {
                return startTimeComparison;
            }

            return midiEvent2.Priority - midiEvent1.Priority;
        };
    }

    /// <summary>
    /// MidiEvent containing information about a musicNote to play.
    /// </summary>
    public class MusicNoteMidiEvent : MidiEvent {
        public readonly MidiNote MidiNote;
        public readonly int TrackIndex;

        /// <summary>
        /// StartTime is read from midiNote.time, which the parser has already shifted by the
        /// offset. TrackIndex counts from the first music track, so file track 3 becomes 0.
        /// </summary>
        public MusicNoteMidiEvent(MidiNote midiNote, int trackIndex) : base(midiNote.time) {
            MidiNote = midiNote;
            TrackIndex = trackIndex;
        }
    }

    public class MusicPedalMidiEvent : MidiEvent {
        /// <summary>
        /// True when the pedal control value is above zero.
        /// </summary>
        public bool OnOffValue;

        public MusicPedalMidiEvent(float time, bool onOffValue) : base(time) {
            OnOffValue = onOffValue;
        }
    }

    /// <summary>
    /// MidiEvent triggered when user is mashing. 
    /// </summary>
    public class UserActionMidiEvent : MidiEvent {
        /// <summary>
        /// Plain user actions default to priority 1, which places them after jump events at the
        /// same time.
        /// </summary>
        public UserActionMidiEvent(float startTime, int priority = 1) : base(startTime, priority) { }
    }

    public class JumpStartMidiEvent : UserActionMidiEvent {
        public JumpStartMidiEvent(float startTime) : base(startTime, 2) { }
    }

    public class JumpStopMidiEvent : UserActionMidiEvent {
        /// <summary>
        /// Priority 3 puts a stop ahead of a start at the same time, so a stop and a new start on
        /// the same beat are applied in that order.
        /// </summary>
        public JumpStopMidiEvent(float startTime) : base(startTime, 3) { }
    }

    /// <summary>
    /// MidiEvent triggered when player is passing in front of the wall.
    /// </summary>
    public class SizeIncreasedMidiEvent : UserActionMidiEvent {
        public SizeIncreasedMidiEvent(float startTime) : base(startTime) { }
    }

    /// <summary>
    /// MidiEvent triggered when player is passing behind the wall.
    /// </summary>
    public class SizeDecreasedMidiEvent : UserActionMidiEvent {
        public SizeDecreasedMidiEvent(float startTime) : base(startTime) { }
    }

    /// <summary>
    /// MidiEvent used to define the start point of the game.
    /// The first note of the first track will decide the start of the game.
    /// </summary>
    public class StartLevelMidiEvent : MidiEvent {
        public StartLevelMidiEvent(float startTime) : base(startTime) { }
    }

    public static class MidiEventParser {
        /// <summary>
        /// File track indices read by the parser; the music range begins at
        /// FirstMusicNoteMidiEventTrackIndex and runs to the last track.
        /// </summary>
        private const int StartLevelMidiEventTrackIndex = 0;
        private const int UserActionMidiEventTrackIndex = 1;
        private const int FirstMusicNoteMidiEventTrackIndex = 3;

        /// <summary>
        /// Note numbers on the user action track that select jump events; any other number yields a
        /// plain UserActionMidiEvent.
        /// </summary>
        private const int KeyNoteJumpStart = 71;
        private const int KeyNoteJumpStop = 72;

        private const int KeyNoteSizeDecreased = 64;
        private const int KeyNoteSizeIncreased = 65;

        //-------------------------------------public Methods
        public static List<MidiEvent> ParseMidiEvents(TextAsset jsonTextAsset, float startTimeOffset = 0f) {
            return ParseMidiEvents(jsonTextAsset.text, startTimeOffset);
        }

        public static List<MidiEvent> ParseMidiEvents(string jsonTextAssetText, float startTimeOffset = 0f) {
            // MidiFile has no field for controlChanges, so the same text is also read as a generic
            // dictionary to reach pedal data.
            MidiFile midiFile = JsonUtility.FromJson<MidiFile>(jsonTextAssetText);
            var midiDictionary = JsonConvert.DeserializeObject<Dictionary<string, object>>(jsonTextAssetText);

            // Runs before any track is indexed, so a file with fewer than four tracks throws
            // ArgumentException instead of failing partway.
            EnsureValidMidiFile(midiFile);

            var midiEvents = new List<MidiEvent>();

            ParseStartLevelMidiEvents(midiFile, midiEvents, startTimeOffset);
            ParseUserActionMidiEvents(midiFile, midiEvents, startTimeOffset);
            ParseMusicNoteMidiEvents(midiFile, midiEvents, startTimeOffset);
            ParseMusicPedalMidiEvents(midiDictionary, midiEvents, startTimeOffset);

            // Events from all tracks are mixed until this sort orders them by StartTime and
            // Priority.
            midiEvents.Sort(MidiEvent.MidiEventComparison);

            // After the sort, a start marker that lands last is dropped. Example: markers at 0 and
            // 120 with the final note at 100 leave only the marker at 0. Only one trailing marker
            // is removed.
            if (midiEvents[midiEvents.Count - 1] is StartLevelMidiEvent) {
                midiEvents.RemoveAt(midiEvents.Count - 1);
            }

            return midiEvents;
        }

        //-------------------------------------Private Methods
        private static void ParseMusicNoteMidiEvents(MidiFile midiFile, List<MidiEvent> outMidiEvents,
            float startTimeOffset) {
            for (int trackIndex = FirstMusicNoteMidiEventTrackIndex; trackIndex < midiFile.tracks.Length;
                trackIndex++) {
                var midiTrack = midiFile.tracks[trackIndex];
                foreach (var note in midiTrack.notes) {
                    // Shifts the note's own time in place, so the MidiNote later passed to the
                    // player already includes the offset and the base StartTime matches it.
                    note.time += startTimeOffset;
                    var midiEvent = new MusicNoteMidiEvent(note, trackIndex - FirstMusicNoteMidiEventTrackIndex);
                    outMidiEvents.Add(midiEvent);
                }
            }
        }

        private static void ParseMusicPedalMidiEvents(Dictionary<string, object> midiDictionary,
            List<MidiEvent> outMidiEvents, float startTimeOffset) {
            // Missing or non-array tracks throw ArgumentException, matching the four-track check
            // on the typed read.
            if (!midiDictionary.ContainsKey("tracks")) {
                throw new ArgumentException("Midi events tracks not found");
            }

            var trackList = midiDictionary["tracks"] as JArray;
            if (trackList == null) {
                throw new ArgumentException("Midi events tracks null");
            }

            // Scans the same track range as the music notes.
            for (int trackIndex = FirstMusicNoteMidiEventTrackIndex; trackIndex < trackList.Count(); trackIndex++) {
                var currentTrack = trackList[trackIndex] as JObject;
                // Tracks without control changes, or without controller 64 (the MIDI sustain
                // pedal), are skipped.
                var currentTrackControlChanges = currentTrack["controlChanges"] as JObject;
                if (currentTrackControlChanges == null) {
                    continue;
                }

                var currentTrackMusicNoteList = currentTrackControlChanges["64"] as JArray;
                if (currentTrackMusicNoteList == null) {
                    continue;
                }

                for (var j = 0; j < currentTrackMusicNoteList.Count(); j++) {
                    var musicPedalMidiEvent = currentTrackMusicNoteList[j] as JObject;
                    // A non-object entry stops reading the rest of this track's pedal list, not
                    // just that entry.
                    if (musicPedalMidiEvent == null) {
                        break;
                    }

                    float time = float.Parse(musicPedalMidiEvent["time"].ToString());
                    // Example: value 127 gives an on event and 0 gives an off event.
                    float value = float.Parse(musicPedalMidiEvent["value"].ToString());

                    var midiEvent = new MusicPedalMidiEvent(time + startTimeOffset, value > 0);
                    outMidiEvents.Add(midiEvent);
                }
            }
        }

        private static void ParseUserActionMidiEvents(MidiFile midiFile, List<MidiEvent> outMidiEvents,
            float startTimeOffset) {
            var userActionMidiTrack = midiFile.tracks[UserActionMidiEventTrackIndex];
            var userActionOrderedMidiNotes = userActionMidiTrack.notes.ToList();
            userActionOrderedMidiNotes.Sort((midiNote1, midiNote2) => {
                var comparison = midiNote1.time.CompareTo(midiNote2.time);
                if (comparison != 0) {
                    return comparison;
                } else {
                    return midiNote2.midi - midiNote1.midi;
                }
            });

            // Each note on this track produces exactly one event, chosen by its note number.
            foreach (var note in userActionMidiTrack.notes) {
                switch (note.midi) {
                    case KeyNoteJumpStart: {
                        var jumpStartMidiEvent = new JumpStartMidiEvent(note.time + startTimeOffset);
                        outMidiEvents.Add(jumpStartMidiEvent);
                        break;
                    }

                    case KeyNoteJumpStop: {
                        var jumpStopMidiEvent = new JumpStopMidiEvent(note.time + startTimeOffset);
                        outMidiEvents.Add(jumpStopMidiEvent);
                        break;
                    }

                    case KeyNoteSizeDecreased: {
                        var sizeDecreasedMidiEvent = new SizeDecreasedMidiEvent(note.time + startTimeOffset);
                        outMidiEvents.Add(sizeDecreasedMidiEvent);
                        break;
                    }

                    case KeyNoteSizeIncreased: {
                        var sizeIncreasedMidiEvent = new SizeIncreasedMidiEvent(note.time + startTimeOffset);
                        outMidiEvents.Add(sizeIncreasedMidiEvent);
                        break;
                    }

                    default: {
                        var userActionMidiEvent = new UserActionMidiEvent(note.time + startTimeOffset);
                        outMidiEvents.Add(userActionMidiEvent);
                        break;
                    }
                }
            }
        }

        private static void ParseStartLevelMidiEvents(MidiFile midiFile, List<MidiEvent> outMidiEvents,
            float startTimeOffset) {
            // Every note on track 0 becomes a start marker; only its time is used.
            var startLevelMidiEvents = midiFile.tracks[StartLevelMidiEventTrackIndex];

            foreach (var note in startLevelMidiEvents.notes) {
                var startLevelMidiEvent = new StartLevelMidiEvent(note.time + startTimeOffset);
                outMidiEvents.Add(startLevelMidiEvent);
            }
        }

        private static void EnsureValidMidiFile(MidiFile midiFile) {
            // Four tracks are needed because tracks 0 and 1 are indexed directly and the music
            // range starts at 3.
            if (midiFile.tracks.Length < 4) {
                throw new ArgumentException("Midi events file should have at least 4 tracks. Found: " +
                                            midiFile.tracks.Length + " tracks.");
            }
        }
    }
}
