/*
 * Holds the per-universe prefabs, sprites, textures and colors assigned in the inspector, keyed by
 * universeID for UniverseAllSkinManager's lookup.
 */
using CUtils;
using UnityEngine;

public class UniverseSkinManager : MonoBehaviour
{
    /// <summary>
    /// Has to equal the looked-up id exactly, case included.
    /// </summary>
    public string universeID;

    [Space(10)]
    [Header("Universe Selection")]
    public GameObject platformPrefab;
    public GameObject checkpointPrefab;
    public GameObject endPrefab;
    public Material skyboxMaterial;
    public GameObject playerPrefab;
    public Sprite StartPlatformSprite;
    public Sprite EndPlatformSprite;
    public Texture StartPlatformTexture;
    public Texture EndPlatformTexture;
    public GameObject ParticlesPrefab;

    [Space(10)]
    [Header("Universe Selection Card")]
    public Sprite SelectionBackground;
    /// <summary>
    /// Red and blue apply only until values are set in the inspector.
    /// </summary>
    public Color levelSelectionGradientCenterColor = ColorUtils.Red;
    public Color levelSelectionGradientBorderColor = ColorUtils.Blue;
}
