/*
 * Reads ad-related values from Unity Remote Settings. When a key is absent it falls back to
 * defaults held by a lazily created shared instance.
 */
using UnityEngine;

public class RemoteSettingsWrapper
{
    private static RemoteSettingsWrapper _sharedInstance;

    private static class Key
    {
        public static readonly string LaunchInterstitialTimeoutSec = "launch_interstitial_timeout_sec";
        public static readonly string DeathInterstitialEnabled = "death_interstitial_enabled";
        public static readonly string GameTimeBetweenInterstitial = "game_time_between_interstitial";
    }

    private int _launchInterstitialLoadingTimeOutInSec;
    private bool _deathInterstitialEnabled;
    private int _gameTimeBetweenInterstitials;

    /// <summary>
    /// These defaults apply only when Remote Settings lacks the matching key: a 5 s timeout, the
    /// death interstitial enabled, and 20 s of play between interstitials.
    /// </summary>
    public RemoteSettingsWrapper()
    {
        this._launchInterstitialLoadingTimeOutInSec = 5;
        this._deathInterstitialEnabled = true;
        this._gameTimeBetweenInterstitials = 20;
    }

    public static RemoteSettingsWrapper sharedInstance()
    {
        return _sharedInstance ?? (_sharedInstance = new RemoteSettingsWrapper());
    }

    /// <summary>
    /// Each read queries RemoteSettings again, so updated remote values show up on the next access.
    /// </summary>
    public static int launchInterstitialLoadingTimeOutInSec
    {
        get
        {
            return RemoteSettings.GetInt(RemoteSettingsWrapper.Key.LaunchInterstitialTimeoutSec, sharedInstance()._launchInterstitialLoadingTimeOutInSec);
        }
    }

    public static bool deathInterstitialEnabled
    {
        get
        {
            return RemoteSettings.GetBool(RemoteSettingsWrapper.Key.DeathInterstitialEnabled, sharedInstance()._deathInterstitialEnabled);
        }
    }

    public static int gameTimeBetweenInterstitials
    {
        get
        {
            return RemoteSettings.GetInt(RemoteSettingsWrapper.Key.GameTimeBetweenInterstitial, sharedInstance()._gameTimeBetweenInterstitials);
        }
    }
}
