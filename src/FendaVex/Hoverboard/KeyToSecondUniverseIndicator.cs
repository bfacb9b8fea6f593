/*
 * Trigger on a spawned key. When the player enters it, it plays the catch animation, hides the
 * idle particle and disables its box collider so it cannot fire again, then raises HasCatchedItem
 * with the key id.
 */
using UnityEngine;

namespace FendaVex.Hoverboard
{
	public class KeyToSecondUniverseIndicator : MonoBehaviour
	{
		public GameObject key;
		public ParticleSystem IdlParticle;

		public delegate void OnHasCatchedItem(string id);

		public event OnHasCatchedItem HasCatchedItem;

		private void OnTriggerEnter(Collider other)
		{
			if (other.gameObject.GetComponent<Player.PlayerBehaviour>() == null)
			{
				Debug.LogError("Skip wrong colision.");
				return;
			}

			GetComponent<Animator>().SetBool("HasCatched", true);
			IdlParticle.gameObject.SetActive(false);
			GetComponent<BoxCollider>().enabled = false;

			if (HasCatchedItem != null)
				HasCatchedItem(InGameOverboardController.Key_collectible_id);
		}
	}
}
