/*
 * Exposes the animator and trail of a skinned player prefab; the unlock popup plays its animation
 * through GetAnimator.
 */
using UnityEngine;

namespace Skins
{
    public class SkinnedPlayer : MonoBehaviour
    {
        public Animator Animator;
        public TrailRenderer Trail;
        public Animator GetAnimator()
        {
            return Animator;
        }
    }
}
