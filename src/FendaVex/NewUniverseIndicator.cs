/*
 * Shows or hides a "new" badge for one UI area, and can limit it to one universe. It reads the
 * unlock storage held by ApplicationGraph's collectible controller, once at Start and again
 * whenever that controller reports a catch. OnDestroy unsubscribes from that event.
 */
using FendaVex.Hoverboard;
using UnityEngine;

namespace FendaVex
{
	public class NewUniverseIndicator : MonoBehaviour
	{
		public enum NewUniverseArea
		{
			Level,
			Home,
			UniverseSelection
		}

		public enum NewUniverseId
		{
			Unknown,
			Universe2,
			Universe3
		}

		public NewUniverseArea NewUniverseAreaId;
		public NewUniverseId UniverseId;

		private void Start()
		{
			UpdateVisibility();
			ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible += OnHasCatchedCollectible;
		}

		private void OnDestroy()
		{
			ApplicationGraph.GetInGameCollectibleController().HasCatchedCollectible -= OnHasCatchedCollectible;
		}

		private void UpdateVisibility()
		{
			// Visible only when the area has not been marked seen and a universe id is recorded.
			// When a universe is set, the recorded id must also equal this indicator's mapped id.
			if(ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage.HasToDisplayNewForArea(AreaEnumToString(NewUniverseAreaId)))
			{
				if (UniverseId != NewUniverseId.Unknown)
				{
					string universeId =
						ApplicationGraph.GetInGameCollectibleController().UniverseUnlockInGameStorage.GetUnlockedUniverseId();

					// universe not unlocked, don't display the indicator
					if (string.IsNullOrEmpty(universeId))
					{
						gameObject.SetActive(false);
					}
					else
					{
						// if the unlocked universe is the one of this indicator display "new", else, hide it
						if (UniverseIdEnumToString(UniverseId) == universeId)
						{
							gameObject.SetActive(true);
						}
						else
						{
							gameObject.SetActive(false);
						}
					}
				}
				else // If no universe consideration, diplay.
				{
					gameObject.SetActive(true);
				}
			}
			else
			{
				gameObject.SetActive(false);
			}
		}

		private void OnHasCatchedCollectible(string id)
		{
			UpdateVisibility();
		}

		private string AreaEnumToString(NewUniverseArea e)
		{
			switch (e)
			{
				case NewUniverseArea.Level:
					return UniverseUnlockInGameStorage.NewAreaLevelKey;
				case NewUniverseArea.Home:
					return UniverseUnlockInGameStorage.NewAreaHomeKey;
				case NewUniverseArea.UniverseSelection:
					return UniverseUnlockInGameStorage.NewAreaUniverseSelectionKey;
				default:
					// An area value without a case here throws as soon as Start calls
					// UpdateVisibility.
					throw new System.ArgumentException("new universe area unknown");
			}
		}
				
		/// <summary>
		/// These strings are compared with the id saved by SaveHasCatchItemToUnlockUniverse, which
		/// is a collectible's UniverseToUnlock id. Unknown is never compared, because
		/// UpdateVisibility handles it first.
		/// </summary>
		private string UniverseIdEnumToString(NewUniverseId e)
		{
			switch (e)
			{
				case NewUniverseId.Unknown:
					return string.Empty;
				case NewUniverseId.Universe2:
					return "NEBULANE_UNIVERSE";
				case NewUniverseId.Universe3:
					return "COSMOS_UNIVERSE";
				default:
					throw new System.ArgumentException("new universe id unknown");
			}
		}
	}
}
