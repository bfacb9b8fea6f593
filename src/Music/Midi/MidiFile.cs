/*
 * Serializable shapes that JsonUtility fills from the MIDI JSON export: a file holds tracks, and
 * each track holds notes with midi number, time, velocity and duration.
 */
using System;

namespace Music.Midi
{
    [Serializable]
    public class MidiFile
    {
        public float startTime;
        public float duration;

        public MidiTrack[] tracks;
    }

    [Serializable]
    public class MidiTrack
    {
        public float startTime;
        public float duration;
        public float length;

        public MidiNote[] notes;
    }

    [Serializable]
    public class MidiNote
    {
        public int midi;
        public float time;
        public float velocity;
        public float duration;
    }
}
