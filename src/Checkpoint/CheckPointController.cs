/*
 * Places pooled checkpoint and start/end platform objects along the track and styles them for the
 * current universe skin. Awake builds two pools from the skin's prefabs and parks them inactive at
 * a far-off spawn point. PrepareGameSegment takes each checkpoint segment and uses a start/end
 * platform when the level is null or has index 0, and a regular checkpoint otherwise. It hands out
 * the next pooled object round-robin and sets that object's trigger level, tint colors and
 * platform material. Reset parks and deactivates everything, and ResetPool rebuilds the pools only
 * when the universe skin has changed. SetCheckpointMaterialAndColors must run before any platform
 * is placed, because placement writes colors onto the material it copies.
 */
using System;
using ApplicationDomain;
using FendaVex;
using UnityEngine;

namespace Checkpoint
{
public class CheckPointController : MonoBehaviour
{
    /// <summary>
    /// Pool sizes limit how many objects of each kind can be on the track at once. With one
    /// checkpoint object, placing a new checkpoint moves the previous one; the two start/end
    /// objects alternate.
    /// </summary>
    private const int PoolSize = 1, StartEndPointPoolSize = 2;
    public const float CheckPointRadius = 11f;

    private Material _checkpointPlatformMaterial, _startEndPlatformMaterial, _startEndSpriteMaterial;
    private Color _checkpointOffColor, _checkpointOnColor;

    public Color bottomPlatformColor, topPlatformColor, borderPlatformColor;

    private int _poolIndex;
    private GameObject[] _pool;

    private int _startEndPointPoolIndex;
    private GameObject[] _startEndPointpool;

    /// <summary>
    /// Skin the pools were built from; ResetPool compares its universeID with the current skin's to
    /// decide whether to rebuild.
    /// </summary>
    private UniverseSkinManager _universeSkinUsedToCreatePool;

    private static readonly Quaternion QuaternionIdentity = Quaternion.identity;

    private static readonly int MaterialScreenTopColor = Shader.PropertyToID("_ScreenTopColor");
    private static readonly int MaterialScreenBottomColor = Shader.PropertyToID("_ScreenBottomColor");
    private static readonly int MaterialBorderColor = Shader.PropertyToID("_BorderColor");
    /// <summary>
    /// Far-off position where inactive pooled objects are parked, away from the track.
    /// </summary>
    private static readonly Vector3 SpawningPoint = new Vector3(-3000f, -3000f, -3000f);

    private void Awake()
    {
        Init();
    }

    public void SetCheckpointMaterialAndColors(Material platformMaterial, Color offSpriteColor, Color onSpriteColor)
    {
        // Copies the material so the colors set during placement change this copy, which all
        // placed platforms then share, rather than the passed-in asset.
        _checkpointPlatformMaterial = new Material(platformMaterial);

        _checkpointOffColor = offSpriteColor;
        _checkpointOnColor = onSpriteColor;
    }

    public void PrepareGameSegment(GameSegment gameSegment, World world, Level level)
    {
        // Only checkpoint segments get a platform; every other segment type is ignored.
        if (gameSegment.SegmentType != GameSegment.Type.CheckPoint)
        {
            return;
        }

        var directionVector = GameUtils.GetVectorFromDirection(gameSegment.Direction);

        // The platform sits at the segment midpoint: start (0,0,0) and end (0,0,22) give (0,0,11).
        // Its height is later forced to 0.
        var center = Vector3.Lerp(gameSegment.StartPoint, gameSegment.EndPoint, 0.5f);

        // A null level gets the end sprite and texture, and a level with index 0 gets the start
        // ones; any other level gets a regular checkpoint.
        if (level == null || level.Index == 0)
        {
            PutStartOrEndPoint(center, level, world, directionVector);
        }
        else
        {
            PutCheckPoint(center, level, directionVector);
        }
    }

    public void Reset()
    {
        // Parks every pooled object at the spawn point with identity rotation, clears its trigger
        // visuals and deactivates it. Both indexes restart at 0, so the next placement reuses the
        // first slot.
        _poolIndex = 0;

        for (var i = 0; i < PoolSize; i++)
        {
            var platform = _pool[i];
            platform.transform.position = SpawningPoint;
            platform.transform.rotation = QuaternionIdentity;
            var checkpoint = platform.GetComponent<CheckpointContainerScript>();
            var checkpointTrigger = checkpoint.CheckpointPlain.GetComponent<CheckPointTrigger>();
            checkpointTrigger.ResetTrigger();

            platform.SetActive(false);
        }

        _startEndPointPoolIndex = 0;

        for (var i = 0; i < StartEndPointPoolSize; i++)
        {
            var platform = _startEndPointpool[i];
            platform.transform.position = SpawningPoint;
            platform.transform.rotation = QuaternionIdentity;
            var checkpoint = platform.GetComponent<StartEndPlatformScript>();
            var checkpointTrigger = checkpoint.Platform.GetComponent<StartEndPointTrigger>();
            checkpointTrigger.ResetTrigger();

            platform.SetActive(false);
        }
    }

    public void SetItemVisibility(bool visible)
    {
        // Toggles every pooled object at once, including ones never placed, which stay at the
        // spawn point.
        foreach (var platform in _pool)
        {
            platform.SetActive(visible);
        }

        foreach (var platform in _startEndPointpool)
        {
            platform.SetActive(visible);
        }
    }

    public void ResetPool()
    {
        var newUniverseSkin = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin();
        // If the universe is unchanged, the existing pools are kept. Otherwise the old objects are
        // destroyed and fresh pools are built from the new skin's prefabs. The indexes are not
        // reset, but they stay in range because the pool sizes are constant.
        if (_universeSkinUsedToCreatePool != null && newUniverseSkin.universeID.Equals(_universeSkinUsedToCreatePool.universeID))
        {
            return;
        }

        foreach (var checkPoint in _pool)
        {
            Destroy(checkPoint);
        }

        foreach (var startEndPoint in _startEndPointpool)
        {
            Destroy(startEndPoint);
        }

        CreateAndFillPool();
    }

    private void PutCheckPoint(Vector3 center, Level level, Vector3 direction)
    {
        var checkPointToUse = GetNextCheckPoint();

        var checkpointScript = checkPointToUse.GetComponent<CheckpointContainerScript>();
        // Colors must be set before ResetTrigger, which applies the off tint to the sprite and the
        // index text.
        var checkpointTrigger = checkpointScript.CheckpointPlain.GetComponent<CheckPointTrigger>();
        checkpointTrigger.offTint = _checkpointOffColor;
        checkpointTrigger.onTint = _checkpointOnColor;
        checkpointTrigger.SetLevel(level);
        checkpointTrigger.ResetTrigger();

        var platformScript = checkpointScript.CheckpointPlatform.GetComponent<PlatformScript>();
        // Setting colors on the shared copy restyles every renderer that uses it, not just this
        // platform. If SetCheckpointMaterialAndColors was never called, the material is null and
        // SetColor throws.
        platformScript.MeshRenderer.sharedMaterial = _checkpointPlatformMaterial;
        platformScript.MeshRenderer.sharedMaterial.SetColor(MaterialScreenTopColor, topPlatformColor);
        platformScript.MeshRenderer.sharedMaterial.SetColor(MaterialScreenBottomColor, bottomPlatformColor);
        platformScript.MeshRenderer.sharedMaterial.SetColor(MaterialBorderColor, borderPlatformColor);

        // Placed at ground height y = 0, then turned so its forward axis points along the segment
        // direction.
        checkPointToUse.transform.position = new Vector3(center.x, 0f, center.z);
        checkPointToUse.transform.LookAt(checkPointToUse.transform.position + direction);
    }

    private void PutStartOrEndPoint(Vector3 center, Level level, World world, Vector3 direction)
    {
        var checkPointToUse = GetNextStartEndPoint();

        var startEndPlatformScript = checkPointToUse.GetComponent<StartEndPlatformScript>();
        var trigger = startEndPlatformScript.Platform.GetComponent<StartEndPointTrigger>();
        // The on color is passed first, then the off color.
        trigger.SetTintColors(_checkpointOnColor, _checkpointOffColor);
        // A non-null level (the first level, index 0) uses the start sprite and a null level uses
        // the end sprite; the trail texture below follows the same rule.
        trigger.Sprite = level != null ? ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().StartPlatformSprite : ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().EndPlatformSprite;

        //platform
        trigger.MeshRenderer.sharedMaterial = _checkpointPlatformMaterial;
        trigger.MeshRenderer.sharedMaterial.SetColor(MaterialScreenTopColor, topPlatformColor);
        trigger.MeshRenderer.sharedMaterial.SetColor(MaterialScreenBottomColor, bottomPlatformColor);
        trigger.MeshRenderer.sharedMaterial.SetColor(MaterialBorderColor, borderPlatformColor);

        //trail
        startEndPlatformScript.CheckpointTrailParticles.GetComponent<ParticleSystemRenderer>().trailMaterial.SetTexture("_MaskTexture", level != null ? ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().StartPlatformTexture : ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().EndPlatformTexture);

        // SetLevel stores -1 for a null level and then checks whether the world has a next one;
        // ResetTrigger then shows the off state.
        trigger.SetLevel(level, world);
        trigger.ResetTrigger();

        checkPointToUse.transform.position = new Vector3(center.x, 0f, center.z);
        checkPointToUse.transform.LookAt(checkPointToUse.transform.position + direction);
    }

    private void Init()
    {
        _poolIndex = 0;
        _startEndPointPoolIndex = 0;

        CreateAndFillPool();
    }

    /// <summary>
    /// Round-robin: returns the slot at the current index and advances the index, wrapping at
    /// PoolSize, so with PoolSize 1 it always returns slot 0. The object is activated before it is
    /// handed out.
    /// </summary>
    private GameObject GetNextCheckPoint()
    {
        var checkPointToUse = _pool[_poolIndex];

        _poolIndex++;

        if (_poolIndex >= PoolSize)
        {
            _poolIndex = 0;
        }

        checkPointToUse.SetActive(true);

        return checkPointToUse;
    }

    /// <summary>
    /// Same round-robin over two slots: successive calls return slot 0, 1, 0, 1 and so on.
    /// </summary>
    private GameObject GetNextStartEndPoint()
    {
        var checkPointToUse = _startEndPointpool[_startEndPointPoolIndex];

        _startEndPointPoolIndex++;

        if (_startEndPointPoolIndex >= StartEndPointPoolSize)
        {
            _startEndPointPoolIndex = 0;
        }

        checkPointToUse.SetActive(true);

        return checkPointToUse;
    }

    private void CreateAndFillPool()
    {
        // Remembers the skin so ResetPool can tell whether a rebuild is needed.
        _universeSkinUsedToCreatePool = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin();

        var checkpointPrefab = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().checkpointPrefab;
        var endPrefab = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().endPrefab;

        _pool = new GameObject[PoolSize];
        for (var i = 0; i < PoolSize; i++)
        {
            // Each instance is parented to this controller and starts inactive at the spawn point.
            var checkPoint = Instantiate(checkpointPrefab, SpawningPoint, QuaternionIdentity, transform);
            _pool[i] = checkPoint;
            checkPoint.SetActive(false);
        }

        _startEndPointpool = new GameObject[StartEndPointPoolSize];
        for (var i = 0; i < StartEndPointPoolSize; i++)
        {
            // Start and end platforms are both built from the skin's endPrefab.
            var checkPoint = Instantiate(endPrefab, SpawningPoint, QuaternionIdentity, transform);
            _startEndPointpool[i] = checkPoint;
            checkPoint.SetActive(false);
        }
    }
}
}
