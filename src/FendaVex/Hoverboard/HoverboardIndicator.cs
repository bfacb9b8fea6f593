/*
 * Handles a collider with a PlayerBehaviour entering the trigger. It plays the catch animation and
 * particles, hides the idle particles, disables its box collider and raises HasCatchedOverboard
 * with the hoverboard collectible id.
 */
using FendaVex.Hoverboard;
using UnityEngine;

namespace FendaVex.Hoverboard
{
    public class HoverboardIndicator : MonoBehaviour
    {
        /// <param name="id">the id of the catched item</param>
        public delegate void OnHasCatchedItem(string id);
        public event OnHasCatchedItem HasCatchedOverboard;
        public GameObject hoverboard;
        public ParticleSystem IdlParticle;

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.GetComponent<Player.PlayerBehaviour>() == null)
                return;

            GetComponent<Animator>().SetBool("HasCatched",true);
            hoverboard.GetComponent<ParticleSystem>().Play();
            IdlParticle.gameObject.SetActive(false);
            // Disabling this collider stops it from triggering further catches.
            GetComponent<BoxCollider>().enabled = false;
            HasCatchedOverboard?.Invoke(InGameOverboardController.Hoverboard_collectible_id);
        }
    }
}
