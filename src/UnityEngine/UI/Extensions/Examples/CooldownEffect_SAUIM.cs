/*
 * Each frame, sets the sibling soft mask's cutoff to the fraction of the cooldown that has
 * elapsed.
 */
using UnityEngine.UI.Extensions;
using UnityEngine;

namespace UnityEngine.UI.Extensions.Examples
{
	[RequireComponent (typeof(SoftMaskScript))]
	public class CooldownEffect_SAUIM : MonoBehaviour
	{
		public CooldownButton cooldown;

		private SoftMaskScript sauim;

		// Use this for initialization
		void Start ()
		{
			if (cooldown == null) {
				Debug.LogError ("Missing Cooldown Button assignment");
			}
			sauim = GetComponent<SoftMaskScript> ();
		}

		// Update is called once per frame
		void Update ()
		{
			// Elapsed 2.5 over timeout 5 gives CutOff 0.5; Lerp clamps the ratio to the range 0 to
			// 1.
			sauim.CutOff = Mathf.Lerp (0f, 1f, cooldown.CooldownTimeElapsed / cooldown.CooldownTimeout);
		}
	}
}
