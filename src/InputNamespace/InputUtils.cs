/*
 * Treats either a touch whose first finger began this frame or a space key press this frame as one
 * tap.
 */
using UnityEngine;

namespace InputNamespace
{
    public static class InputUtils
    {
        public static bool UserTapped()
        {
            return TouchDown() || SpaceDown();
        }

        private static bool TouchDown()
        {
            return Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began;
        }

        private static bool SpaceDown()
        {
            return Input.GetKeyDown("space");
        }
    }
}
