using UnityEngine;

namespace ApplicationDomain
{
    /// <summary>
    /// Sits on a platform prefab and hands out the renderer whose material the controllers set.
    /// </summary>
    public class PlatformScript : MonoBehaviour
    {
        public MeshRenderer MeshRenderer;
    }
}
