/*
 * Persists, in one JSON file of string-to-int pairs, how many times notification registration was
 * asked for under each app version and the launch count of the last ask. CanAskRegistration
 * refuses a second ask in the same launch and stops after three asks per version. Each write reads
 * the whole file, changes one entry and rewrites it.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class NotificationRegistrationStorage
{
	private const string LastAskRegistrationSessionCountKey = "SessionCount";

	private static readonly string FilePath = Application.persistentDataPath + "/notification-ask-registration.dat";
	/// <summary>
	/// With the default of 3: counts 0, 1 and 2 allow asking, and after the third IncrementAsking
	/// under a version CanAskRegistration returns false.
	/// </summary>
	private static int MaxNumberAsking = 3;

	public static bool CanAskRegistration()
	{
		IDictionary<string, int> values = GetDictionary();

		// If the last asking is at the currentSessionCount don't ask until next session
		if(values.ContainsKey(LastAskRegistrationSessionCountKey) &&
		   LaunchPersistence.GetInstance().getNumberOfApplicationLaunch() == values[LastAskRegistrationSessionCountKey])
		{
			return false;
		}
		else
		{
			// If we asked more than 3 times on the current version don't ask anymore
			string currentVersion = Application.version;
			// A version with no entry yet has never been asked, so it falls through to true.
			if(values.ContainsKey(currentVersion))
			{
				return values[currentVersion] < MaxNumberAsking;
			}
		}
		return true;
	}

	public static void IncrementAsking()
	{
		IDictionary<string, int> values = GetDictionary();

		string currentVersion = Application.version;
		// Version strings and the session-count key share one dictionary, each version being its
		// own key.
		if(values.ContainsKey(currentVersion))
		{
			values[currentVersion] = values[currentVersion] + 1;
		}
		else
		{
			values[currentVersion] = 1;
		}

		System.IO.File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
	}

	public static void SetLastAskRegistrationSessionCount(int count)
	{
		IDictionary<string, int> values = GetDictionary();
		if (values.ContainsKey(LastAskRegistrationSessionCountKey))
		{
			values[LastAskRegistrationSessionCountKey] = count;
		}
		else
		{
			values[LastAskRegistrationSessionCountKey] = count;
		}
		System.IO.File.WriteAllText(FilePath, JsonConvert.SerializeObject(values));
	}

	private static IDictionary<string, int> GetDictionary()
	{
		// A missing file, JSON null or malformed JSON all give an empty dictionary, so every
		// reader sees no asks recorded.
		if(System.IO.File.Exists(FilePath) == false)
		{
			return new Dictionary<string, int>();
		}

		try
		{
			var values = JsonConvert.DeserializeObject<Dictionary<string, int>>(System.IO.File.ReadAllText(FilePath));
			return values ?? new Dictionary<string, int>();
		}
		catch (JsonException)
		{
			return new Dictionary<string, int>();
		}
	}
}
