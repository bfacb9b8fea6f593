/*
 * Builds create and update requests for an installation record, sends them to a remote HTTP
 * endpoint and reports the outcome through a callback. A send call maps the InstallationModel onto
 * InstallationPayloadDetails, replaces nulls with empty values and serializes it to JSON. That
 * string goes into the data field of an outer object, which is serialized again and passed through
 * Crypto.Encrypt. The result becomes a POST body sent from a coroutine on the MonoBehaviour given
 * to the constructor, and coroutines stop if that object is destroyed or deactivated. The callback
 * gets either a failure result with no response or the parsed id and send_events.
 */
using System;
using System.Collections;
using System.Text;
using End.Installation;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Networking;




namespace End.Installation
{
	public class InstallationQuery
	{
		/// <summary>
		/// Field names are the JSON keys the server receives, so renaming one changes the wire
		/// format.
		/// </summary>
		[Serializable]
		public class InstallationPayloadDetails
		{
			public string app_identifier;
			public string app_name;
			public string app_version;
			public string app_end_version;
			public string build_version;
			public string device_type;
			public string device_brand;
			public string end_version;
			public string language;
			public string country;
			public string timezone;
			public string platform_version;
			public string device_model;
			public int device_screen_width_pixel;
			public int device_screen_height_pixel;
			public string[] channels;
			public string device_token;
			public string advertising_id;
			public bool limit_ad_tracking;
		}

		/// <summary>
		/// Outer envelope whose data field holds the inner payload already serialized, so the final
		/// text has the form {"data":"{\"app_identifier\":...}"} with the inner quotes escaped.
		/// </summary>
		[Serializable]
		public class  InstallationRequestPayload
		{
			public string data;
		}

		/// <summary>
		/// Parsed from the response body; if the server's JSON omits a key, id stays null and
		/// send_events stays false.
		/// </summary>
		[Serializable]
		public class InstallationRequestResponse
		{
			public string id;
			public bool send_events;
		}

		/// <summary>
		/// Result of the installation request.
		/// </summary>
		internal class InstallationRequestResult
		{
			/// <summary>
			/// Indicate if the post has been successful.
			/// </summary>
			public readonly bool IsSuccess;

			/// <summary>
			/// The details of the response if the query was a success.
			/// </summary>
			[CanBeNull]
			public readonly InstallationRequestResponse InstallationRequestResponse;

			public InstallationRequestResult(bool isSuccess, InstallationRequestResponse installationRequestResponse) {
				IsSuccess = isSuccess;
				InstallationRequestResponse = installationRequestResponse;
			}
		}

		// Installation version
		private const string EndInstallationVersion = "0.4";
		/// <summary>
		/// The constructor's debugMode picks one of these roots. Create appends /create and update
		/// appends /{id}.
		/// </summary>
		private const string EndInstallationEndPointDev = "https://dev.end-sdk.example/" + EndInstallationVersion + "/object/_Installation";
		private const string EndInstallationEndPointProd = "https://end-sdk.example/" + EndInstallationVersion + "/object/_Installation";
		private const string EmptyString = "";

		/// <summary>
		/// Only used to start the request coroutine; the constructor rejects null.
		/// </summary>
		private readonly MonoBehaviour _monoBehaviour;
		private readonly string _endPoint;

		/// <summary>
		/// _appId and _appKey travel as headers on every request, while _appIdentifier goes inside
		/// the payload body.
		/// </summary>
		private readonly string _appId;
		private readonly string _appKey;
		private readonly string _appIdentifier;

		internal InstallationQuery (MonoBehaviour monoBehaviour, string appId, string appKey, string appIdentifier, bool debugMode) {
			if (monoBehaviour == null) {
				throw new ArgumentException("Monobehaviour cannot be null.");
			}
			_monoBehaviour = monoBehaviour;
			// The endpoint is fixed for the lifetime of this instance.
			_endPoint = debugMode ? EndInstallationEndPointDev : EndInstallationEndPointProd;
			_appId = appId;
			_appKey = appKey;
			_appIdentifier = appIdentifier;
		}


		/// <summary>
		/// Sends a create installation query to the server.
		/// </summary>
		/// <param name="installationModel">The data to send</param>
		/// <param name="callback">Called when the server has answered.</param>
		internal void SendCreateQuery(InstallationModel installationModel, Action<InstallationRequestResult> callback) {
			// Returns as soon as the coroutine starts; the callback runs later on Unity's main
			// loop, after the request completes.
			var url = MakeCreateInstallationUrl();
			var requestPayload = MakeInstallationPayload(installationModel, _appIdentifier);
			var jsonData = JsonConvert.SerializeObject(requestPayload);
            // The encrypted string, not the plain JSON, is what CreatePostRequest encodes as UTF-8
            // for the body.
            var encryptedJsonData = Crypto.Encrypt(jsonData);
            _monoBehaviour.StartCoroutine(SendInstallationPostRequest(url, encryptedJsonData, callback));
		}


		/// <summary>
		/// Send an update installation query to the server.
		/// </summary>
		/// <param name="installationModel">The data to send</param>
		/// <param name="callback">Called when the server has answered.</param>
		/// <exception cref="ArgumentException">Raised when the installation model does not contain any id.</exception>
		internal void SendUpdateQuery(InstallationModel installationModel, Action<InstallationRequestResult> callback) {
			if (installationModel.InstallationID == null) {
				throw new ArgumentException("You cannot update an installation with a null id");
			}
			// Update builds the payload and posts it exactly as create does; only the URL differs,
			// ending in /{InstallationID}.
			var url = MakeUpdateInstallationUrl(installationModel.InstallationID);
			var requestPayload = MakeInstallationPayload(installationModel, _appIdentifier);
			var jsonData = JsonConvert.SerializeObject(requestPayload);
            var encryptedJsonData = Crypto.Encrypt(jsonData);
            _monoBehaviour.StartCoroutine(SendInstallationPostRequest(url, encryptedJsonData, callback));
		}

		private string MakeCreateInstallationUrl() {
			return _endPoint + "/create";
		}

		private string MakeUpdateInstallationUrl(string installationId) {
			return _endPoint + "/" + installationId;
		}

		/// <summary>
		/// Builds the POST by hand so the body is the raw bytes and the response stays readable as
		/// text through DownloadHandlerBuffer.
		/// </summary>
		private UnityWebRequest CreatePostRequest(string url, string jsonPayload) {
			var postData = Encoding.UTF8.GetBytes(jsonPayload);
			var request = new UnityWebRequest(url) {
            	uploadHandler = new UploadHandlerRaw(postData),
				downloadHandler = new DownloadHandlerBuffer(),
            	method = "POST"
        	};
			// Headers have to be set before the request is sent; the caller disposes the request.
			AddCustomHeaders(request);
			return request;
		}

		/// <summary>
		/// Content-Type and Accept declare JSON; X-End-App-Id and X-End-Key carry the credentials
		/// passed to the constructor.
		/// </summary>
		private void AddCustomHeaders(UnityWebRequest request) {
			request.SetRequestHeader("Content-Type", "application/json");
			request.SetRequestHeader("Accept", "application/json");
			request.SetRequestHeader("X-End-App-Id", _appId);
			request.SetRequestHeader("X-End-Key", _appKey);
		}

		/// <summary>
		/// A network or HTTP error status reports IsSuccess false with a null response; otherwise
		/// the body is parsed and passed on with IsSuccess true. A body that is not valid JSON
		/// makes DeserializeObject throw inside the coroutine, and the callback is then not
		/// invoked.
		/// </summary>
		private IEnumerator SendInstallationPostRequest(string url, string jsonPayload, Action<InstallationRequestResult> callback) {
			var request = CreatePostRequest(url, jsonPayload);
			// The using block disposes the request after the callback returns, on both paths.
			using (request) {
				// Suspends the coroutine until the request finishes.
				yield return request.Send();
				if (request.isNetworkError || request.isHttpError) {
					callback(new InstallationRequestResult(false, null));
				} else {
					var response = JsonConvert.DeserializeObject<InstallationRequestResponse>(request.downloadHandler.text);
					callback (new InstallationRequestResult(true, response));
				}
			}
		}

		/// <summary>
		/// EndVersion feeds both app_end_version and end_version, and OSVersion becomes
		/// platform_version. SdkVersion and InstallationID are not in the body.
		/// </summary>
		private static InstallationRequestPayload MakeInstallationPayload(InstallationModel installationModel, string appIdentifier)
		{
			var payload = new InstallationPayloadDetails() {
				app_identifier = appIdentifier,
				app_name = installationModel.AppName,
				app_version = installationModel.AppVersion,
				app_end_version = installationModel.EndVersion,
                build_version = installationModel.BuildVersion,
				device_type = installationModel.DeviceType,
				device_brand = installationModel.DeviceBrand,
				end_version = installationModel.EndVersion,
				language = installationModel.Language,
				country = installationModel.Country,
				timezone = installationModel.Timezone,
				platform_version = installationModel.OSVersion,
				device_model = installationModel.DeviceModel,
				device_screen_width_pixel = installationModel.ScreenWidth,
				device_screen_height_pixel = installationModel.ScreenHeight,
				channels = installationModel.Channels,
				device_token = installationModel.DeviceToken,
				advertising_id = installationModel.AdvertisingID,
				limit_ad_tracking = installationModel.LimitAdTracking
			};

			// Runs before serialization so every string key reaches the JSON as an empty string
			// instead of null, and channels as [].
			EnsureNonNullValues(payload);

			// First of two serializations; the caller serializes the returned envelope again,
			// which escapes this text inside data.
			var jsonInstallation = JsonConvert.SerializeObject(payload);
			var query = new InstallationRequestPayload() { data = jsonInstallation };

			return query;
		}		

		/// <summary>
		/// The ints and limit_ad_tracking are value types and pass through unchanged, so a screen
		/// size of 0 is sent as 0. Example: a model with only AppName set sends that name, every
		/// other string key as an empty string and channels as an empty array.
		/// </summary>
		private static void EnsureNonNullValues(InstallationPayloadDetails installationPayloadDetails) {
			if (installationPayloadDetails.app_identifier == null) {
				installationPayloadDetails.app_identifier = EmptyString;
			}
			if (installationPayloadDetails.app_name == null) {
				installationPayloadDetails.app_name = EmptyString;
			}
			if (installationPayloadDetails.app_version == null) {
				installationPayloadDetails.app_version = EmptyString;
			}
			if (installationPayloadDetails.app_end_version == null) {
				installationPayloadDetails.app_end_version = EmptyString;
			}
			if (installationPayloadDetails.build_version == null) {
				installationPayloadDetails.build_version = EmptyString;
			}
			if (installationPayloadDetails.device_type == null) {
				installationPayloadDetails.device_type = EmptyString;
			}
			if (installationPayloadDetails.device_brand == null) {
				installationPayloadDetails.device_brand = EmptyString;
			}
			if (installationPayloadDetails.end_version == null) {
				installationPayloadDetails.end_version = EmptyString;
			}
			if (installationPayloadDetails.language == null) {
				installationPayloadDetails.language = EmptyString;
			}
			if (installationPayloadDetails.country == null) {
				installationPayloadDetails.country = EmptyString;
			}
			if (installationPayloadDetails.timezone == null) {
				installationPayloadDetails.timezone = EmptyString;
			}
			if (installationPayloadDetails.platform_version == null) {
				installationPayloadDetails.platform_version = EmptyString;
			}
			if (installationPayloadDetails.device_model == null) {
				installationPayloadDetails.device_model = EmptyString;
			}
			if (installationPayloadDetails.channels == null) {
				installationPayloadDetails.channels = new string[]{};
			}
			if (installationPayloadDetails.device_token == null) {
				installationPayloadDetails.device_token = EmptyString;
			}
			if (installationPayloadDetails.advertising_id == null) {
				installationPayloadDetails.advertising_id = EmptyString;
			}
		}

		//Debug method for local tests (send a create query)
		public static void TestSendCreateInstallation(MonoBehaviour monoBehaviour) {
			// Every field is filled so the request carries a full payload; InstallationID stays
			// null because create never reads it.
			var installationModel = new InstallationModel() {
				AdvertisingID = "an-advertising-id",
				AppName = "an-app-name",
				AppVersion = "an-app-version",
			    BuildVersion = "a-build-version",
				Channels = new string[]{ "a-first-channel", "a-second-channel" },
				Country = "FR",
				DeviceBrand = "a-device-brand",
				DeviceModel = "a-device-modeal",
				DeviceToken = "a-device-token",
				DeviceType = "ios",
				EndVersion = "an-end-version",
				Language = "fr",
				LimitAdTracking = false,
				ScreenWidth = 900,
				ScreenHeight = 1600,
				SdkVersion = "a-sdk-version",
				Timezone = "Europe/Paris",
				OSVersion = "an-os-version"
			};

			// true selects the dev endpoint.
			var installationQuery = new InstallationQuery(monoBehaviour, "YOUR_APP_ID", "YOUR_APP_KEY", "com.brarotia.taptapmusic", true);

		    installationQuery.SendCreateQuery(
				installationModel, 
				(result) => { 
					// IsSuccess is checked first because the response is null on failure.
					if ((result == null) || (!result.IsSuccess)) {
						Debug.Log("Send create query failed");
						return;
					}
					Debug.Log("Send create query success: " + result.InstallationRequestResponse.id);
				}
			);
		}

		//Debug method for local tests (send an update query)
		public static void TestSendUpdateInstallation(MonoBehaviour monoBehaviour, string installationId) {
			// Each value differs from the create test's, and InstallationID is the id to update; a
			// null id makes SendUpdateQuery throw before any request is made.
			var installationModel = new InstallationModel() {
				AdvertisingID = "an-advertising-id-new",
				AppName = "an-app-name-new",
				AppVersion = "an-app-version-new",
                BuildVersion = "a-build-version-new",
				Channels = new string[]{ "a-first-channel-new", "a-second-channel-new" },
				Country = "FR",
				DeviceBrand = "a-device-brand-new",
				DeviceModel = "a-device-modeal-new",
				DeviceToken = "a-device-token-new",
				DeviceType = "ios",
				EndVersion = "an-end-version-new",
				InstallationID = installationId,
				Language = "fr",
				LimitAdTracking = false,
				ScreenWidth = 900,
				ScreenHeight = 1600,
				SdkVersion = "a-sdk-version-new",
				Timezone = "Europe/London",
				OSVersion = "an-os-version-new"
			};

			var installationQuery = new InstallationQuery(monoBehaviour, "YOUR_APP_ID", "YOUR_APP_KEY", "com.brarotia.taptapmusic", true);

		    installationQuery.SendUpdateQuery(
				installationModel, 
				(result) => { 
					if ((result == null) || (!result.IsSuccess)) {
						Debug.Log("Send update query failed");
						return;
					}
					Debug.Log("Send update query success: " + result.InstallationRequestResponse.id);
				}
			);
		}
	}
}
