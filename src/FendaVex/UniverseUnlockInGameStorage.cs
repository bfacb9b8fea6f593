/*
 * Keeps two text files under persistentDataPath: the id of the universe unlocked by a caught item,
 * and one "key=True/False" line per UI area saying whether that area has shown it as new. Catching
 * an item resets all three areas to unseen and records the id. SaveHasAccessNewArea marks areas
 * seen. HasToDisplayNewForArea is true while an id is recorded and the area is unseen.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace FendaVex
{
	public class UniverseUnlockInGameStorage
	{
		public static readonly string NewAreaLevelKey = "level";
		public static readonly string NewAreaHomeKey = "home";
		public static readonly string NewAreaUniverseSelectionKey = "universeSelection";

		private static readonly string UnlockUniverseItemCatchedAreaFilePath =
			Application.persistentDataPath + "/unlock-universe-item-area-catched.txt";

		private static readonly string UnlockUniverseItemCatchedUniverseIdFilePath =
			Application.persistentDataPath + "/unlock-universe-item-universe-id-catched.txt";

		public void SaveHasCatchItemToUnlockUniverse(string universeId)
		{
			var dico = GetNewAreaAccess();
			dico[NewAreaLevelKey] = false;
			dico[NewAreaHomeKey] = false;
			dico[NewAreaUniverseSelectionKey] = false;

			SaveData(dico);
			
			SaveUnlockedUniverseId(universeId);
		}

		public void SaveHasAccessNewArea(string areaId)
		{
			var dico = GetNewAreaAccess();
			
			// We display notification after opening universe selection menu, so wait until player is ready to play.
			if (areaId == NewAreaUniverseSelectionKey)
			{
				dico[NewAreaLevelKey] = true;
				dico[NewAreaHomeKey] = true;
				dico[NewAreaUniverseSelectionKey] = true;
			}
			else
			{
				dico[areaId] = true;
			}
			SaveData(dico);
		}

		public bool HasToDisplayNewForArea(string areaId)
		{
			var dico = GetNewAreaAccess();
			// An area key that is neither a default nor present in the file throws
			// KeyNotFoundException.
			return !string.IsNullOrEmpty(GetUnlockedUniverseId()) && !dico[areaId];
		}

		private void SaveData(Dictionary<string, bool> dico)
		{
			var lines = new List<string>();
			foreach (var entry in dico)
			{
				// bool's ToString gives "True" or "False", which bool.TryParse reads back.
				lines.Add(entry.Key + "=" + entry.Value);
			}
			File.WriteAllLines(UnlockUniverseItemCatchedAreaFilePath, lines.ToArray());
		}

		private Dictionary<string, bool> GetNewAreaAccess()
		{
			var dico = new Dictionary<string, bool>()
			{
				{NewAreaLevelKey, false},
				{NewAreaHomeKey, false},
				{NewAreaUniverseSelectionKey, false}
			};

			if (!File.Exists(UnlockUniverseItemCatchedAreaFilePath))
			{
				return dico;
			}
			else
			{
				foreach (string line in File.ReadAllLines(UnlockUniverseItemCatchedAreaFilePath))
				{
					int separatorIndex = line.IndexOf('=');
					// Lines with no '=' or with '=' first are skipped. An unparsable value leaves
					// the default false. Unknown keys found in the file are added and written back
					// by the next save.
					if (separatorIndex <= 0)
					{
						continue;
					}

					bool value;
					if (bool.TryParse(line.Substring(separatorIndex + 1), out value))
					{
						dico[line.Substring(0, separatorIndex)] = value;
					}
				}
				return dico;
			}
		}

		public string GetUnlockedUniverseId()
		{
			if (!File.Exists(UnlockUniverseItemCatchedUniverseIdFilePath))
			{
				return string.Empty;
			}
			else
			{
				return File.ReadAllText(UnlockUniverseItemCatchedUniverseIdFilePath);
			}
		}

		private void SaveUnlockedUniverseId(string id)
		{
			File.WriteAllText(UnlockUniverseItemCatchedUniverseIdFilePath, id);
		}
	}
}
