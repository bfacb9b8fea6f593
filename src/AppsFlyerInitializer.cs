/*
 * Starts AppsFlyer tracking from a hardcoded app ID and dev key.
 */
using UnityEngine;

public class AppsFlyerInitializer : MonoBehaviour {

	// Use this for initialization
	void Start () {
		AppsFlyer.setIsDebug (false);
		AppsFlyer.setAppID ("YOUR_APP_ID");
		AppsFlyer.init ("YOUR_APPSFLYER_DEV_KEY");
	}
}
