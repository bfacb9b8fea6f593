/*
 * Switches Unity's global Physics.gravity, which acts on every rigidbody, between normal Earth
 * gravity and a value one hundred times stronger.
 */
using UnityEngine;

namespace Gravity
{
    public class GravityController : MonoBehaviour
    {
        private static readonly Vector3 HugeGravity = new Vector3(0, -981.0f, 0);
        private static readonly Vector3 DefaultGravity = new Vector3(0, -9.81f, 0);

        public void ApplyHugeGravity()
        {
            Physics.gravity = HugeGravity;
        }

        public void RestoreDefaultGravity()
        {
            Physics.gravity = DefaultGravity;
        }
    }
}
