/*
 * Persistent singleton component that wraps a native synthesizer library. It resolves the Android
 * app's files directory, loads the effect samples on a background thread, and then plays notes
 * through coroutines and samples by numeric id. Each Music API method returns silently until the
 * loader thread sets _initialized, so calls made during loading are dropped. A note starts after
 * its delay and stops after 90 percent of its duration divided by pitch.
 */
using System.Threading;
using Music.Midi;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

/// <summary>
/// Maps each SampleID to the base name of its .dat file; an unlisted value yields an empty string.
/// </summary>
public static class SampleExtensions
{
    public static string FileName(this MusicPlayer.SampleID sample)
    {
        switch (sample)
        {
            case MusicPlayer.SampleID.validationCheckpoint: return "checkpoint_1";
            case MusicPlayer.SampleID.worldTransition: return "world_transition_1";
            case MusicPlayer.SampleID.licorneSelection: return "licorne_select_1";
            case MusicPlayer.SampleID.death: return "death_1";
            case MusicPlayer.SampleID.unicornEvolution: return "evolution_unicorn_1";
            case MusicPlayer.SampleID.unicornReward: return "reward_unicorn_1";
            default: return string.Empty;
        }
    }
}

public class MusicPlayer : MonoBehaviour {
    private const bool debug = false;
    
    /// <summary>
    /// First MusicPlayer to run Awake; later copies compare against it.
    /// </summary>
    private static MusicPlayer instance;

    #region D&C
    private bool _initialized;

    /// <summary>
    /// The first instance survives scene loads and loads samples. Any later duplicate destroys its
    /// GameObject, so samples are loaded once.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this);
            Initialize();
        }
        else if (instance != this)
        {
            GameObject.Destroy(gameObject);
        }
    }
    
    void Initialize()
    {
           
        // Java lookups run here on the calling thread; only the resulting path string is captured
        // by the loader thread.
        AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject fileDir = activity.Call<AndroidJavaObject>("getFilesDir");
        string fileDirPath = fileDir.Call<string>("getAbsolutePath");
        
        Thread initThread = new Thread(
            () => { 
                LoadSample(SampleID.validationCheckpoint, fileDirPath);
                LoadSample(SampleID.worldTransition, fileDirPath);
                LoadSample(SampleID.licorneSelection, fileDirPath);
                LoadSample(SampleID.death, fileDirPath);
                LoadSample(SampleID.unicornEvolution, fileDirPath);
                LoadSample(SampleID.unicornReward, fileDirPath);
                // Set only after all six samples are loaded, which opens the initialization guard
                // in the play methods.
                _initialized = true;
            }) {Name = "MusicPlayer::initThread"};
        initThread.Start();
    }
    #endregion

    #region Music API

    public void playNote(MidiNote note, float delay, int trackId, float pitch)
    {
        if (!_initialized)
            return;
        
        // Delay and note-off timing run in a coroutine so the caller is not blocked.
        StartCoroutine(playNoteCoroutine(note, delay, trackId, pitch));
    }

    public void playSample(SampleID sampleID) {
        if (!_initialized) 
            return;
    
        // The enum's integer value is the native sample id, the same number LoadSample registers
        // the file under.
        playSample((int)sampleID);
    }
    
    public void stopSample(SampleID sampleID)
    {
        if (!_initialized) 
            return;
    
        stopSample((int)sampleID);
    }
    
    private void LoadSample(SampleID sampleID, string extStoragePath)
    {
        // Example: death loads files directory +
        // "/game_audio/com_brarotia_taptapmusic/effect_v1/death_1.dat" as sample 3.
        string path = extStoragePath + "/game_audio/com_brarotia_taptapmusic/effect_v1/" + sampleID.FileName() + ".dat";
        loadSample(path, (int)sampleID);
    }
    #endregion

    #region Coroutines

    private IEnumerator playNoteCoroutine(MidiNote note, float delay, int trackId, float pitch)
    {
        yield return new WaitForSeconds(delay);
        
        // Example: velocity 0.8 gives 101.6, rounded to 102.
        var velocity = Mathf.RoundToInt(note.velocity * 127); //velocity should be between 0 and 127
        playNote(note.midi, velocity, trackId);
        
        // Example: duration 1.0 at pitch 1 releases after 0.9; the same velocity and track are
        // passed to stopNote.
        yield return new WaitForSeconds(0.9f * note.duration / pitch);
        stopNote(note.midi, velocity, trackId);
    }
    
    public void stopAllNotes()
    {
        if (!_initialized) 
            return;
        
        // Stopping the coroutines cancels pending notes and releases; fullStop silences the notes
        // already sounding.
        StopAllCoroutines();
        fullStop();
    }

    public void resetAudio()
    {
    }

    private IEnumerator resetSoundSystemRoutine()
    {
        yield return null;
    }

    public void forceStartAudio()
    {
    }
    #endregion
    
    #region Pedal

    public void PedalOn(float delay)
    {
        if (!_initialized)
            return;
    }
    
    public void PedalOff(float delay)
    {
        if (!_initialized)
            return;
    }

    private IEnumerator PedalOnCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
    }

    private IEnumerator PedalOffCoroutine(float delay)
    {
        yield return new WaitForSeconds(delay);
    }
    #endregion
    
    #region Logs

    public void logStartGame()
    {
    }

    public void logLostGame()
    {
    }

    public void logStartAd(string adNetwork = null)
    {
    }

    public void logStopAd(string adNetwork)
    {
    }
    #endregion

    #region imports

    /// <summary>
    /// Native entry points; note, velocity, track and sample ids are plain ints matching the values
    /// computed above.
    /// </summary>
    [DllImport("synthesizer", EntryPoint = "playNote")]
    static extern void playNote(int noteID, int velocity, int trackID);

    [DllImport("synthesizer", EntryPoint = "stopNote")]
    static extern void stopNote(int noteID, int velocity, int trackID);

    [DllImport("synthesizer", EntryPoint = "fullStop")]
    static extern void fullStop();

    [DllImport("synthesizer", EntryPoint = "loadSample")]
    static extern void loadSample(string filePathDat, int sampleId);

    [DllImport("synthesizer", EntryPoint = "playSample")]
    static extern void playSample(int sampleId);

    [DllImport("synthesizer", EntryPoint = "stopSample")]
    static extern void stopSample(int sampleId);
    #endregion

    /// <summary>
    /// These numbers are passed to the native library as sample ids, so they must stay aligned
    /// between loadSample and playSample.
    /// </summary>
    public enum SampleID {
        validationCheckpoint = 0,
        worldTransition = 1,
        licorneSelection = 2,
        death = 3,
        unicornEvolution = 4,
        unicornReward = 5,
    }
}
