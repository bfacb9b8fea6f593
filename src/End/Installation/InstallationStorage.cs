/*
 * Persists one InstallationModel as JSON in a single file under the persistent data path; Save
 * overwrites it, and Fetch returns null when the file is absent or its JSON cannot be parsed.
 */
using System.IO;

using End.Installation;
using JetBrains.Annotations;
using Newtonsoft.Json;
using UnityEngine;

namespace End.Installation
{
	public class InstallationStorage
	{
		private static readonly string InstallationFilePath = Application.persistentDataPath + "/end-sdk-installation";
		
		public InstallationStorage()
		{
		}
		
		internal void Save(InstallationModel installation)
		{
			File.WriteAllText(InstallationFilePath, JsonConvert.SerializeObject(installation));
		}

		[CanBeNull]
		internal InstallationModel Fetch()
		{
			if (!File.Exists(InstallationFilePath)) {
				return null;				
			}

			try
			{
				return JsonConvert.DeserializeObject<InstallationModel>(File.ReadAllText(InstallationFilePath));
			}
			catch (JsonException)
			{
				return null;
			}
		}
	}
}
