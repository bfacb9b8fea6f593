/*
 * Decides whether to show an interstitial ad after a death, based on the play time accumulated in
 * the ad manager since the last display.
 */
using FendaVex;

public class DeathInterstitialController
{
    private static DeathInterstitialController _sharedInstance;

    public static DeathInterstitialController sharedInstance()
    {
        return _sharedInstance ?? (_sharedInstance = new DeathInterstitialController());
    }

    public void onDeath(float gameLenghtSec)
    {
        ApplicationGraph.GetAdManager().TimeSpentInGame += gameLenghtSec;
    }

    public bool shouldBeDisplayedForWorld(World world)
    {
        if (User.UserManager.GetInstance().HasNoAds())
        {
            return false;
        }
        
        if (!RemoteSettingsWrapper.deathInterstitialEnabled)
        {
            return false;
        }

        if (world.UniverseId.Equals("TUTORIAL_UNIVERSE"))
        {
            return false;
        }

        // With a threshold of 20, 18.5 s of play returns false; one more 3 s game brings the total
        // to 21.5 and returns true.
        if (ApplicationGraph.GetAdManager().TimeSpentInGame < RemoteSettingsWrapper.gameTimeBetweenInterstitials)
        {
            return false;
        }

        return true;
    }

    public void onDisplay()
    {
        // Showing the ad restarts the play-time count from zero.
        reset();
    }

    private void reset()
    {
        ApplicationGraph.GetAdManager().TimeSpentInGame = 0f;
    }
}
