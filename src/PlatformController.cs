/*
 * Keeps a fixed pool of platform objects made from the current universe skin's prefab and lays out
 * game segments with them. The pool is reused in a ring, so each new platform reuses the oldest
 * one. Placing a platform stretches and rotates it so that it spans a segment's start and end
 * points at floor level. ResetPool rebuilds the pool only when the universe skin has changed.
 */
using global::ApplicationDomain;
using UnityEngine;
using FendaVex;

public class PlatformController : MonoBehaviour
{
    // Quaternion
    private static readonly Quaternion QuaternionIdentity = Quaternion.identity;

    // Position and length and width
    private const float PlatformWidth = 1f;
    /// <summary>
    /// Added to the scale, positive or negative by the parity of the pool index, to separate
    /// overlapping platforms; at 0 the scale is unchanged.
    /// </summary>
    private const float ZfightingEpsilon = 0f;

    // Default vector3
    private static readonly Vector3 SpawningPoint = new Vector3(-3000f, -3000f, -3000f);
    private static readonly Vector3 Vector3Zero = Vector3.zero;
    private static readonly Vector3 Vector3One = Vector3.one;

    // Color
    private static readonly int MaterialTopColor = Shader.PropertyToID("_ScreenTopColor");
    private static readonly int MaterialBottomColor = Shader.PropertyToID("_ScreenBottomColor");
    private static readonly int MaterialBorderColor = Shader.PropertyToID("_BorderColor");

    // Material
    private Material _platformMaterial;

    public int PoolSize;
    private GameObject[] _platformPool;
    private int _platformPoolIndex;

    public Color bottomPlatformColor, topPlatformColor, borderPlatformColor;

    private UniverseSkinManager _universeSkinUsedToCreatePool = null;

    // Use this for initialization
    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Returns every platform to the parking point with unit scale, but leaves their active state
    /// as it is.
    /// </summary>
    public void Reset()
    {
        _platformPoolIndex = 0;
        for (var i = 0; i < PoolSize; i++)
        {
            _platformPool[i].transform.position = SpawningPoint;
            _platformPool[i].transform.rotation = QuaternionIdentity;
            _platformPool[i].transform.localScale = Vector3One;
        }
    }

    public void PrepareGameSegment(FendaVex.GameSegment gameSegment, FendaVex.Level currentLevel)
    {
        if (gameSegment.SegmentType == FendaVex.GameSegment.Type.Platform || gameSegment.SegmentType == FendaVex.GameSegment.Type.SmallPlatform)
        {
            // Small platforms take their width from the level; regular ones use width 1.
            var platformWidth = gameSegment.SegmentType == FendaVex.GameSegment.Type.SmallPlatform ? currentLevel.SmallPlatformRelativeWidth : PlatformWidth;
            PutPlatform(gameSegment.StartPoint, gameSegment.EndPoint, platformWidth);
        }
    }

    public void PutPlatform(Vector3 startPoint, Vector3 endPoint, float platformWidth)
    {
        var platform = GetNextPlatform();
        PutPlatform(platform, startPoint, endPoint, platformWidth);
    }

    public void SetPlatformMaterial(Material material)
    {
        // The copy keeps SetColor calls in PutPlatform from changing the source material asset.
        _platformMaterial = new Material(material);
    }

    public void SetItemVisibility(bool visible)
    {
        foreach (var platform in _platformPool)
        {
            platform.SetActive(visible);
        }
    }

    private void Init()
    {
        _platformPoolIndex = 0;
        CreateAndFillPool();
    }

    public void ResetPool()
    {

        var currentUniverseSkin = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin();
        // The same universe id keeps the existing pool; only a skin change destroys and recreates
        // it.
        if(_universeSkinUsedToCreatePool != null && currentUniverseSkin.universeID.Equals(_universeSkinUsedToCreatePool.universeID)){
            return;
        }


        // Remove the pool
        for (var i = 0; i < PoolSize; i++)
        {
            Destroy(_platformPool[i]);
        }

        // Recreate pool
        CreateAndFillPool();

    }

	private void CreateAndFillPool()
	{
        _universeSkinUsedToCreatePool = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin();

        var platformObject = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().platformPrefab;
		_platformPool = new GameObject[PoolSize];
		for (var i = 0; i < PoolSize; i++)
		{
			// Instances are parented to this controller, parked far from play at the spawning
			// point and inactive until GetNextPlatform hands them out.
			var platformInstance = Instantiate(platformObject, SpawningPoint, QuaternionIdentity, transform);
            _platformPool[i] = platformInstance;
			platformInstance.SetActive(false);
		}
	}

    private GameObject GetNextPlatform()
    {
        var platform = _platformPool[_platformPoolIndex];
        _platformPoolIndex++;
        // Ring order: with PoolSize 3, successive calls return slots 0, 1, 2, 0, so the fourth
        // platform moves the first one.
        if (_platformPoolIndex >= PoolSize)
        {
            _platformPoolIndex = 0;
        }
        platform.gameObject.SetActive(true);
        return platform;
    }

    private void PutPlatform(GameObject platform, Vector3 startPoint, Vector3 endPoint, float platformWidth)
    {
        // To avoid z-fighting
        var epsilon = _platformPoolIndex % 2 == 0 ? ZfightingEpsilon : -ZfightingEpsilon;
        var platformScript = platform.GetComponent<PlatformScript>();
        platformScript.MeshRenderer.sharedMaterial = _platformMaterial;
        platform.transform.position = Vector3Zero;
        platform.transform.rotation = QuaternionIdentity;
        // The transform is reset before the bounds are read, so the measured height and depth are
        // the mesh's own size at unit scale.
        platform.transform.localScale = Vector3One;

        var planeBounds = platform.GetComponent<MeshRenderer>();

        // The colours are set on a shared material, so they apply to every renderer using it, not
        // just this platform.
        planeBounds.sharedMaterial.SetColor(MaterialTopColor, topPlatformColor);
        planeBounds.sharedMaterial.SetColor(MaterialBottomColor, bottomPlatformColor);
        planeBounds.sharedMaterial.SetColor(MaterialBorderColor, borderPlatformColor);

        var floorHeight = planeBounds.bounds.size.y;

        var floorDepth = planeBounds.bounds.size.z;


        var dirToLook = startPoint - endPoint;

        var distance = Vector3.Distance(startPoint, endPoint);

        // World length = distance + platformWidth * floorDepth. For example floorDepth 1, distance
        // 10 and width 1 give z scale 11, reaching half a unit past each end.
        platform.transform.localScale =
            new Vector3(platformWidth + epsilon, PlatformWidth + epsilon, distance / floorDepth + platformWidth + epsilon);

        // Start and end must differ: with zero distance this division yields NaN components.
        var normalizedDir = dirToLook / distance;

        // LookAt aims at a world point, and the platform sits at the origin here, so looking at
        // the unit direction turns it along the segment, pointing from end toward start.
        platform.transform.LookAt(normalizedDir);

        Vector3 pointToLookPosition = Vector3.Lerp(startPoint, endPoint, 0.5f);

        // The platform is centred on the segment's midpoint in x and z and lowered by half its
        // measured height, which puts its top at y = 0 when the mesh is centred on its pivot.
        platform.transform.position = new Vector3(pointToLookPosition.x,-floorHeight / 2.0f,pointToLookPosition.z);
    }
}
