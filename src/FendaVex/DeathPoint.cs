/*
 * Re-shows a death marker at a point: it activates the content and particles, restarts the
 * particle effect, rebinds the animator, and places the marker on the ground plane (y = 0) at the
 * point's x and z.
 */
using UnityEngine;

namespace FendaVex
{
    public class DeathPoint : MonoBehaviour
    {
        public GameObject Content;
        public ParticleSystem ParticleSystem;
        public Animator animator;
        public AnimationClip clip;

        public void PutAt(Vector3 position) {
            Content.SetActive(true);
            ParticleSystem.gameObject.SetActive(true);
            ParticleSystem.Stop();
            ParticleSystem.Play();
            this.animator.Rebind();
            transform.position = new Vector3(position.x, 0, position.z);
        }
    }
}
