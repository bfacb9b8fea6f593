/*
 * Keeps a fixed pool of friend markers, built once in Awake, parked at (-3000,-3000,-3000) and
 * kept alive across scene loads. Each PrepareInGameFriendProgressIndicator call takes the next
 * marker in round-robin order, gives it the friend's picture, and sets it on the ground at the
 * friend's progress point, turned by the friend's segment direction. Reset parks every marker,
 * clears its picture and restarts the round-robin at the first marker. SetItemVisibility shows or
 * hides the whole pool. Because the pool wraps, placing more than PoolSize markers reuses the
 * earliest ones.
 */
using FendaVex;
using UnityEngine;
using UnityEngine.UI;

public class InGameFriendProgressController : MonoBehaviour
{
    /// <summary>
    /// Parking spot for markers not in use, applied when they are created and again on Reset.
    /// </summary>
    private static readonly Vector3 SpawningPoint = new Vector3(-3000,-3000,-3000);
    private static readonly Vector3 Vector3Zero = Vector3.zero;
    private static readonly Quaternion QuaternionIdentity = Quaternion.identity;
    
    /// <summary>
    /// Read in Awake to size the pool, so it must be set before then. It is also the most markers
    /// that can be placed at once before older ones get reused.
    /// </summary>
    public int PoolSize;

    public GameObject ScoreIndicatorPrefab;

    private InGameFriendProgressIndicator[] _scoreIndicatorPool;

    /// <summary>
    /// Next slot to hand out, kept in the range 0 to PoolSize - 1 by GetNextIndicator.
    /// </summary>
    private int _scoreIndicatorPoolIndex;

    void Awake()
    {
        Init();
    }

    void OnDestroy()
    {
        // The markers are root objects kept with DontDestroyOnLoad, not children of this object,
        // so they have to be destroyed explicitly here. The null check skips any that Unity has
        // already destroyed.
        foreach (InGameFriendProgressIndicator indicator in _scoreIndicatorPool)
        {
            if (indicator != null)
            {
                Destroy(indicator.gameObject);
            }
        }
    }
	
    void Init()
    {
        _scoreIndicatorPoolIndex = 0;
        CreateAndFillPool();
    }

    void CreateAndFillPool()
    {
        _scoreIndicatorPool = new InGameFriendProgressIndicator[PoolSize];
        for (int i = 0; i < PoolSize; i++)
        {
            // Created with no parent, so their lifetime is separate from this controller.
            GameObject scoreIndicatorGameObject = Instantiate(ScoreIndicatorPrefab, SpawningPoint, QuaternionIdentity);
            // Markers survive scene loads, so the pool is only built once per instance and
            // destroyed with it.
            DontDestroyOnLoad(scoreIndicatorGameObject);
            _scoreIndicatorPool[i] = scoreIndicatorGameObject.GetComponent<InGameFriendProgressIndicator>();
        }
    }

    /// <summary>
    /// The marker's rotation depends on both the segment's own direction and the direction after
    /// the segment's user action. The second one only matters when the first is Left.
    /// </summary>
    public void PrepareInGameFriendProgressIndicator(Score.InGameFriendProgress progress, Level currentLevel) {
        GameSegment progressGameSegment = progress.GameSegment;
        GameUtils.Direction currentDirection = progressGameSegment.Direction;
        GameUtils.Direction nextDirection = GameUtils.GetDirectionAfterAction(progressGameSegment.Direction, progressGameSegment.UserAction);
        PutIndicator(progress.Point, currentDirection, nextDirection, progress.FacebookFriend.pictureSprite, currentLevel);
    }

    public void Reset()
    {
        // Placement starts over from the first marker after a reset.
        _scoreIndicatorPoolIndex = 0;
        for (int i = 0; i < PoolSize; i++)
        {
            _scoreIndicatorPool[i].transform.position = SpawningPoint;
            _scoreIndicatorPool[i].transform.rotation = QuaternionIdentity;
            // Destroys the marker's material copy and puts its image rotation back to 0.
            _scoreIndicatorPool[i].Reset();
        }
    }
    
    /// <summary>
    /// Covers parked markers too, not only the ones already placed.
    /// </summary>
    public void SetItemVisibility(bool visible)
    {
        foreach (InGameFriendProgressIndicator indicator in _scoreIndicatorPool)
        {
            indicator.gameObject.SetActive(visible);
        }
    }

    InGameFriendProgressIndicator GetNextIndicator()
    {
        // With PoolSize 3, successive calls return slots 0, 1, 2, 0, 1 and so on.
        InGameFriendProgressIndicator indicatorToReturn = _scoreIndicatorPool[_scoreIndicatorPoolIndex];
        _scoreIndicatorPoolIndex++;
        if (_scoreIndicatorPoolIndex >= PoolSize)
        {
            _scoreIndicatorPoolIndex = 0;
        }
        return indicatorToReturn;
    }
    
    void PutIndicator(Vector3 placementPoint, GameUtils.Direction currentDirection, GameUtils.Direction nextDirection, Sprite friendSprite, Level currentLevel)
    {
        InGameFriendProgressIndicator indicatorToReturn = GetNextIndicator();
        // The picture is set before placement, on the marker that was just taken from the pool.
        indicatorToReturn.SetSprite(friendSprite);
        PutIndicator(indicatorToReturn, placementPoint, currentDirection, nextDirection, currentLevel);
    }

    void PutIndicator(InGameFriendProgressIndicator indicator, Vector3 placementPoint, GameUtils.Direction currentDirection, GameUtils.Direction nextDirection, Level currentLevel)
    {
        GameObject indicatorGameObject = indicator.gameObject;
        indicatorGameObject.transform.position = Vector3Zero;
        indicatorGameObject.transform.rotation = QuaternionIdentity;
        float y = 0;
        float imageY = 0;
        // Forward, Rigth and Back all give a yaw of 90. Left gives 180 in every sub-case except
        // one: when the next direction is Forward on a level whose camera movement is Reverse, the
        // yaw is 0. imageY is 0 in every branch.
        switch (currentDirection)
        {
            case GameUtils.Direction.Forward:
                y = 90;
                imageY = 0;
                break;
            case GameUtils.Direction.Rigth:
                y = 90;
                imageY = 0;
                break;
            case GameUtils.Direction.Left:
                switch (nextDirection)
                {
                    case GameUtils.Direction.Forward:
                        y = 180;
                        if (currentLevel.CameraMovementType == Level.CameraMovementTypeEnum.Reverse)
                        {
                            y = 0;
                        }
                        imageY = 0;
                        break;
                    case GameUtils.Direction.Rigth:
                        y = 180;
                        imageY = 0;
                        break;
                    case GameUtils.Direction.Left:
                        y = 180;
                        imageY = 0;
                        break;
                    case GameUtils.Direction.Back:
                        y = 180;
                        imageY = 0;
                        break;
                }
                break;
            case GameUtils.Direction.Back:
                y = 90;
                imageY = 0;
                break;
            default:
                // An unlisted direction is only logged. y stays 0, so the marker gets no yaw.
                Debug.Log("Unknown direction used for indicator placement");
                break;
        }
        indicatorGameObject.transform.rotation = Quaternion.Euler(0, y, 0);
        // Only x and z come from the progress point. The height is the negative of the marker's
        // own Y scale plus 0.1, so a scale of 1 puts it at -0.9.
        indicatorGameObject.transform.position = new Vector3(placementPoint.x, -indicator.transform.localScale.y + 0.1f, placementPoint.z);
        // SetImageYRotation sets the image quad's world rotation, so with 0 it ends up at (90, 0,
        // 0) whatever yaw the marker itself has.
        indicator.SetImageYRotation(imageY);
    }
}
