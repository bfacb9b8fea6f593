/*
 * Shared string constants for mediation: the mediation placement ids taken from AdsConstant, short
 * advertiser ids, and the type and value strings of stats events. The fields are static readonly,
 * so they are assigned once by the static initializer.
 */
using FenroVioAds;

public class ObdeRexConstants
{
	// Placements alias
	public static readonly string[] AllMediationPlacements = {
		AdsConstant.singleAsticornRewardVideoPlacement,
		AdsConstant.doubleAsticornRewardVideoPlacement,
		AdsConstant.endTutoRewardVideoPlacement,
		AdsConstant.snailAfterMultipleFails,
        AdsConstant.deathInterstitialPlacement
	};

	// Advertisers alias
	public static readonly string Advertiser_Vungle = "vungle";
	public static readonly string Advertiser_Unity_Ads = "unity";
	/// <summary>
	/// The AppLovin manager stores this as its advertiserId in Awake.
	/// </summary>
	public static readonly string Advertiser_App_Lovin = "applovin";
	public static readonly string Advertiser_Mopub = "mopub";

	// Stats Events Type
	public static readonly string Type_Ad_Requested = "ad_requested";
	/// <summary>
	/// Type strings, one per kind of stats report; names such as ad_requested, ad_filled and
	/// ad_not_requested_timeout line up with the Send…Event calls the AppLovin manager makes.
	/// </summary>
	public static readonly string Type_Ad_Filled = "ad_filled";
	public static readonly string Type_Ad_Displayed = "ad_displayed";
	public static readonly string Type_Ad_Started_Event = "ad_started";
	public static readonly string Type_Ad_Displayed_From_Event = "ad_displayed_from_event";
	public static readonly string Type_Ad_Displayed_From_Event_completed = "ad_displayed_from_event_completed";
	public static readonly string Type_Ad_Not_Requested_Timeout = "ad_not_requested_timeout";
	public static readonly string Type_Ad_Not_Requested_Unknown_Advertiser_Placement = "ad_not_requested_unknown_advertiser_placement";
	public static readonly string Type_Mediation_Placement_Unknown = "mediation_placement_unknown";
	public static readonly string Type_Advertiser_Unknown = "advertiser_unknown";
	public static readonly string Type_Empty_Mediation = "empty_mediation";

	// Stats Events Values
    public static readonly string Value_Ad_Filled_Success = "#success";
    /// <summary>
    /// Fill values carry a leading "#". The first five names match the PlacementFillStatus cases
    /// that the AppLovin manager passes to SendAdFilledEvent: success, forceSuccess, fail, timeout
    /// and succesAfterTimeout.
    /// </summary>
    public static readonly string Value_Ad_Filled_Force_Succes = "#forcesuccess";
    public static readonly string Value_Ad_Filled_Fail = "#fail";
    public static readonly string Value_Ad_Filled_Timeout = "#timeout";
    public static readonly string Value_Ad_Filled_Success_After_Timeout = "#successaftertimeout";
	public static readonly string Value_Ad_Filled_Not_Available = "#notavailable";
	public static readonly string Value_Ad_Filled_Disable = "#disable";
    public static readonly string Value_Ad_Filled_Waiting = "#waiting";
}
