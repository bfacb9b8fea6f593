/*
 * Holds the overboard prefab that the player skin adapter instantiates, and an animator.
 */
using UnityEngine;

namespace Skins
{
    public class OverboardSkin : MonoBehaviour
    {
        public GameObject SkinnedOverbordPrefab;

        public Animator Animator;
    }
}
