/*
 * Lazily created singleton that sits between gameplay and the MusicPlayer from ApplicationGraph.
 * It schedules note and pedal events relative to a caller-supplied current time, plays one-shot
 * effect samples, and owns a mute flag. While muted, every scheduling and effect call returns
 * early. Mute also stops all sounding notes, and Unmute only clears the flag. Both raise
 * MuteStateChangedEvent with the new state.
 */
using Music.Midi;
using UnityEngine;

public class MusicController {
    /// <summary>
    /// Tolerance for late events: anything up to 0.05 behind currentTime still plays immediately.
    /// </summary>
    private const float ScheduleEpsilon = 0.05f;

    public delegate void OnMusicControllerMuteStateChanged(bool isMute);

    public event OnMusicControllerMuteStateChanged MuteStateChangedEvent;

    //-------------- Singleton

    private static MusicController _sInstance = null;

    /// <summary>
    /// Created on first call; it is a plain object, not a component.
    /// </summary>
    public static MusicController GetInstance() {
        if (_sInstance == null) {
            _sInstance = new MusicController();
        }

        return _sInstance;
    }

    //-------------- Fields
    private bool _isMute;

    public void ScheduleMusicNoteMidiEvent(MusicNoteMidiEvent midiEvent, float currentTime) {
        if (_isMute) {
            return;
        }

        ScheduleMidiNote(midiEvent.MidiNote, midiEvent.TrackIndex, currentTime);
    }

    public void ScheduleMusicPedalMidiEvent(MusicPedalMidiEvent midiEvent, float currentTime) {
        if (_isMute) {
            return;
        }

        ScheduleMidiPedal(midiEvent, currentTime);
    }

    public void PlayWorldTransitionEffect() {
        if (_isMute) {
            return;
        }

        ApplicationGraph.GetMusicPlayer().playSample(MusicPlayer.SampleID.worldTransition);
    }

    public void PlayPlayerLostEffect() {
        if (_isMute) {
            return;
        }

        ApplicationGraph.GetMusicPlayer().playSample(MusicPlayer.SampleID.death);
    }

    public void PlayValidationCheckPointEffect() {
        if (_isMute) {
            return;
        }

        ApplicationGraph.GetMusicPlayer().playSample(MusicPlayer.SampleID.validationCheckpoint);
    }

    public void PlayUnicornEvolutionEffect() {
        if (_isMute) {
            return;
        }
       

        ApplicationGraph.GetMusicPlayer().playSample(MusicPlayer.SampleID.unicornEvolution);
    }

    public void PlayUnicornRewardEffect() {
        if (_isMute) {
            return;
        }
      

        ApplicationGraph.GetMusicPlayer().playSample(MusicPlayer.SampleID.unicornReward);
    }

    /// <summary>
    /// Silences the player without changing the mute flag, so later events still play.
    /// </summary>
    public void Stop() {
       
        ApplicationGraph.GetMusicPlayer().stopAllNotes();
    }

    public void Mute() {
       
        ApplicationGraph.GetMusicPlayer().stopAllNotes();
        _isMute = true;
        TriggerMuteStateChanged();
    }

    public void Unmute() {
        
        _isMute = false;
        TriggerMuteStateChanged();
    }

    public bool IsMute() {
        return _isMute;
    }

    /// <summary>
    /// Subscribers receive the flag value just set.
    /// </summary>
    private void TriggerMuteStateChanged() {
        if (MuteStateChangedEvent != null) {
            MuteStateChangedEvent(_isMute);
        }
    }

    /// <summary>
    /// Example: a note at 10.0 with current 10.03 passes (10.05 is not below 10.03) and plays with
    /// delay max(0, -0.03) = 0. With current 10.06 it is skipped. With current 9.5 it plays after
    /// 0.5.
    /// </summary>
    private static void ScheduleMidiNote(MidiNote midiNote, int trackId, float currentTime) {
        if (midiNote.time + ScheduleEpsilon < currentTime) {
            //Note time is before current time. We should not schedule it.
            return;
        }

        float delay = Mathf.Max(0, midiNote.time - currentTime); //Negative delay is not accepted.
        ApplicationGraph.GetMusicPlayer().playNote(midiNote, delay, trackId, 1f);
    }

    /// <summary>
    /// Same lateness rule as notes; the on/off flag selects PedalOn or PedalOff with the computed
    /// delay.
    /// </summary>
    private static void ScheduleMidiPedal(MusicPedalMidiEvent midiEvent, float currentTime) {
        if (midiEvent.StartTime + ScheduleEpsilon < currentTime) {
            //event time is before current time. We should not schedule it.
            return;
        }

        float delay = Mathf.Max(0, midiEvent.StartTime - currentTime); //Negative delay is not accepted.
        if (midiEvent.OnOffValue) {
            ApplicationGraph.GetMusicPlayer().PedalOn(delay);
        }
        else {
            ApplicationGraph.GetMusicPlayer().PedalOff(delay);
        }
    }
}
