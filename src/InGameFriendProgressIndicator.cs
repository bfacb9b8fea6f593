using UnityEngine;
using UnityEngine.UI;

public class InGameFriendProgressIndicator : MonoBehaviour
{	
    private static readonly int MaterialTexture = Shader.PropertyToID("_Texture");
    
    public GameObject ImageQuad;
    
    public MeshRenderer ImageMeshRenderer;

    public Material MaskCircleMaterialPrefab;

    private Material _material;

    /// <summary>
    /// A null sprite clears the material; otherwise a new material copy is made each call so
    /// markers do not share a texture. The previous copy is destroyed.
    /// </summary>
    public void SetSprite(Sprite sprite)
    {
        Destroy(_material);
        if (sprite == null)
        {
            ImageMeshRenderer.material = null;
            return;
        }
        Material material = Instantiate(MaskCircleMaterialPrefab);
        material.SetTexture(MaterialTexture, sprite.texture);
        ImageMeshRenderer.material = _material = material;      
    }

    public void SetImageYRotation(float rotationY)
    {
        ImageQuad.gameObject.transform.rotation = Quaternion.Euler(90, rotationY, 0);
    }

    /// <summary>
    /// Clears the image and restores its rotation so a reused marker shows nothing stale.
    /// </summary>
    public void Reset()
    {
        Destroy(_material);
        ImageMeshRenderer.material = null;
        SetImageYRotation(0);
    }
}
