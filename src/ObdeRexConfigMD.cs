/*
 * Plain data classes for the mediation config and the requests around it, marked Serializable and
 * used with Newtonsoft.Json. A config holds a mediation id and a list of placements, and each
 * placement has a rule id and a list of advertisers with separate interstitial and rewarded
 * timeouts. The last two classes describe a fetch-config request and a single stats event.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

// Main config 
[Serializable]
public class ObdeRexConfig
{

	public List<ObdeRexPlacement> placements;
	public string mediation_id;

	/// <summary>
	/// Builds an empty config with no placements; mediation_id is "noid#" followed by a new GUID,
	/// so it differs on each call.
	/// </summary>
	public static ObdeRexConfig getDefaultConfig()
	{
		return new ObdeRexConfig
			{
				placements = new List<ObdeRexPlacement>(),
				mediation_id = "noid#" + Guid.NewGuid().ToString()
			};
	}

}

// Each placement config
[Serializable]
public class ObdeRexPlacement
{

	public string placement_id;
	public string rule_id;
	public List<ObdeRexAdvertiser> advertisers;

}

// Each advertiser config
[Serializable]
public class ObdeRexAdvertiser
{

	public string advertiser_id;
	public float interstitial_timeout;
	public float rewarded_timeout;

}

// Fetch config 
[Serializable]
public class ObdeRexFetchConfigRequest
{

	public string app_id;
   	public string app_version;
	public int device_gen;
	public string device_type;
	public string os_version;

}

// Event report
[Serializable]
public class ObdeRexEventRequest
{

	public string advertiser;
	public string type;
	public string value;
	public long local_ts;
	public string advertising_id;
	public string vendor_id;
	public string installation_id;
	public string mediation_id;
	public string rule_id;

}
