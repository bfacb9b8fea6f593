/*
 * Holds per-world appearance settings that are edited in the inspector and has no behavior of its
 * own. It covers sprites and tints for the world-selection screen in its available and locked
 * states, the in-game gradient and platform tints, and platform colors under the Cosmos heading.
 */
using UnityEngine;
using CUtils;
using Skins;
using User;

public class WorldSkinManager : MonoBehaviour
{
    public string worldId;
    [Space(10)]
    [Header("World Selection")]
    public Sprite titleIconSprite;
    public Color titleIconTintColor = ColorUtils.White;
    public Color titleColor = ColorUtils.White;
    public Sprite availableBackgroundSprite;
    public Color availableBackgroundTintColor = ColorUtils.White;
    /// <summary>
    /// With no initializer, this color starts as all zeros, which is fully transparent black.
    /// </summary>
    public Color availableIndexColor;

    public Sprite lockedBackgroundSprite;
    public Color lockedBackgroundTintColor = ColorUtils.White;
    public Sprite padlockSprite;
    public Color padlockTintColor = ColorUtils.White;
    /// <summary>
    /// Like the available index color, this starts fully transparent unless it is set in the
    /// inspector.
    /// </summary>
    public Color lockedIndexColor;

    public Material platformMaterial;
    /// <summary>
    /// A second platform material kept separately for Android.
    /// </summary>
    public Material PlatformMaterialAndroid;

    public Color ingameGradientTopColor = ColorUtils.Red;
    public Color ingameGradientBottomColor = ColorUtils.Green;
    public Color ingameLockedPlatformTintColor = ColorUtils.Grey;
    public Color ingameUnlockedPlatformTintColor = ColorUtils.White;

    [Space(10)]
    [Header("Cosmos Universe")]
    public Color bottomPlatformColor = ColorUtils.Red;
    public Color topPlatformColor = ColorUtils.Blue;
    public Color borderPlatformColor = ColorUtils.White;
}
