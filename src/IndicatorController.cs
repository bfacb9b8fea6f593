/*
 * Positions a fixed ring of pooled direction indicators at the end of each game segment that needs
 * a player action. Two cursors walk the pool in the same order and wrap at PoolSize. One picks the
 * object for the next placement; the other marks the indicator the player must act on next, which
 * is drawn with the light sprite and tint while the rest use the unlit ones. Awake builds the
 * pool, SetWorldParameters supplies the tints, and PlayingUpdate repaints after each
 * EnlightNextIndicator.
 */
using System;
using FendaVex;
using CUtils;
using UnityEngine;
using Random = UnityEngine.Random;

public class IndicatorController : MonoBehaviour
{
    public int PoolSize;
    public IndicatorScript IndicatorPrefab;

    private Color _tintLightColor;
    private Color _tintNoLightColor;
    public Sprite IndicatorLightSprite;
    public Sprite IndicatorNoLightSprite;
    /// <summary>
    /// Ring buffer of PoolSize indicators, filled once in Awake; every other method indexes it with
    /// values below PoolSize.
    /// </summary>
    private IndicatorScript[] _indicatorPool;
    /// <summary>
    /// Next pool slot to place. With PoolSize 3, placements use slots 0, 1, 2, then 0 again, so
    /// more than PoolSize pending indicators reuse the oldest.
    /// </summary>
    private int _indicatorPoolIndex;
    private int _actionIndicatorIndex;
    /// <summary>
    /// Cleared by EnlightNextIndicator and set by RefreshIndicatorColors, so PlayingUpdate repaints
    /// once per advance rather than every frame.
    /// </summary>
    private Boolean _isCurrentIndexAlreadyLight;
    private Boolean _hasFirstSegmentBeenCreated;

    private static readonly int PerfectIndicatorAnimationHash =
        Animator.StringToHash("PerfectIndicatorAnimation");

    private static readonly Vector3 SpawningPoint = new Vector3(-3000, -3000, -3000);
    private static readonly Vector3 Vector3Zero = Vector3.zero;
    private static readonly Quaternion QuaternionIdentity = Quaternion.identity;

    void Awake()
    {
        Init();
    }

    public void SetWorldParameters(Color tintLightColor, Color tintNoLightColor)
    {
        _tintLightColor = tintLightColor;
        _tintNoLightColor = tintNoLightColor;
        RefreshIndicatorColors();
    }

    public void PrepareGameSegment(FendaVex.GameSegment gameSegment)
    {
        // Segments without a user action get no indicator and do not move the placement cursor.
        if (gameSegment.UserAction == GameUtils.UserAction.None)
        {
            return ;
        }

        // The arrow points in the direction the player will travel after performing the segment's
        // action, not along the segment itself.
        var nextDirection = GameUtils.GetDirectionAfterAction(gameSegment.Direction, gameSegment.UserAction);

        PutIndicator(gameSegment.EndPoint, nextDirection);
        _hasFirstSegmentBeenCreated = true;
    }

    public void StartPerfectAnimationForCurrentIndicator()
    {
        // Sub-sprites take the main sprite's current color first, so the perfect animation starts
        // in whichever tint, lit or unlit, the indicator already shows.
        _indicatorPool[_actionIndicatorIndex].SetSubSpritesColor(_indicatorPool[_actionIndicatorIndex].IndicatorSprite.color);
        _indicatorPool[_actionIndicatorIndex].GetComponent<Animator>().Play(PerfectIndicatorAnimationHash);
    }

    public void EnlightNextIndicator()
    {
        IncreaseActionIndicatorIndex();
        _isCurrentIndexAlreadyLight = false;
    }

    public void Reset()
    {
        _indicatorPoolIndex = 0;
        _actionIndicatorIndex = 0;
        _hasFirstSegmentBeenCreated = false;
        _isCurrentIndexAlreadyLight = false;
        
        // Unlike Init, the pool is kept, and each object is parked and deactivated instead of
        // recreated.
        for (int i = 0; i < this.PoolSize; i++)
        {
            var indicator = _indicatorPool[i];
            indicator.transform.position = SpawningPoint;
            indicator.transform.rotation = QuaternionIdentity;
            indicator.gameObject.SetActive(false);
        }
    }

    public void PlayingUpdate()
    {
        if (!_isCurrentIndexAlreadyLight && _hasFirstSegmentBeenCreated)
        {
            RefreshIndicatorColors();
        }
    }

    public void SetItemVisibility(bool visible)
    {
        for (int i = 0; i < this.PoolSize; i++)
        {
            _indicatorPool[i].gameObject.SetActive(visible);
        }
    }

    public void SetItemVisibilityForIndex(bool visible, int idx)
    {
        _indicatorPool[idx].gameObject.SetActive(visible);
    }

    # region Private methods

    private void Init()
    {
        _indicatorPoolIndex = 0;
        _actionIndicatorIndex = 0;
        _hasFirstSegmentBeenCreated = false;
        _isCurrentIndexAlreadyLight = false;
        CreateAndFillPool();
    }

    private void CreateAndFillPool()
    {
        _indicatorPool = new IndicatorScript[this.PoolSize];

        for (int i = 0; i < this.PoolSize; i++)
        {
            // Each object starts parented to this controller and parked, with the unlit sprite in
            // white, and stays inactive until GetNextIndicator takes it.
            var indicator = Instantiate(this.IndicatorPrefab, SpawningPoint, QuaternionIdentity, transform);
            indicator.SetSpriteAndColor(IndicatorNoLightSprite, CUtils.ColorUtils.White);
            _indicatorPool[i] = indicator;
            indicator.gameObject.SetActive(false);
        }
    }

    private IndicatorScript GetNextIndicator()
    {
        var indicator = _indicatorPool[_indicatorPoolIndex];
        _indicatorPoolIndex++;
        if (_indicatorPoolIndex >= PoolSize)
        {
            _indicatorPoolIndex = 0;
        }
        indicator.gameObject.SetActive(true);
        return indicator;
    }

    private void IncreaseActionIndicatorIndex()
    {
        this._actionIndicatorIndex++;
        if (this._actionIndicatorIndex >= this.PoolSize)
        {
            this._actionIndicatorIndex = 0;
        }
    }

    private void PutIndicator(Vector3 placementPoint, FendaVex.GameUtils.Direction direction)
    {
        var indicator = GetNextIndicator();
        indicator.IndicatorSprite.enabled = true;


		indicator.gameObject.SetActive(true);
        PutIndicator(indicator.gameObject, placementPoint, direction);
    }

    /// <summary>
    /// Turns the object around the Y axis by the direction and places it at the point's X and Z,
    /// with Y at minus half its scale height; a local Y scale of 0.2 gives Y -0.1. An unknown
    /// direction only logs and leaves the rotation at zero.
    /// </summary>
    private static void PutIndicator(GameObject indicator, Vector3 placementPoint, FendaVex.GameUtils.Direction direction)
    {
        indicator.transform.position = Vector3Zero;
        indicator.transform.rotation = QuaternionIdentity;
        var rotation = 0f;
        switch (direction)
        {
            case GameUtils.Direction.Forward:
                rotation = 0; //So it has to point fordwards, so no rotation is needed
                break;
            case GameUtils.Direction.Rigth:
                rotation = 90; //So it has to point to the right, so 90ᵒ rotation is needed
                break;
            case GameUtils.Direction.Left:
                rotation = -90; //So it has to point to the left 90ᵒ rotation is needed
                break;
            case GameUtils.Direction.Back:
                rotation = 180; //So it has to point backwards, so 180ᵒ rotation is needed
                break;
            default:
                Debug.Log("Unknown direction used for indicator placement");
                break;
        }

        indicator.transform.rotation = Quaternion.Euler(0, rotation, 0);
        indicator.transform.position = new Vector3(placementPoint.x, -indicator.transform.localScale.y / 2,
            placementPoint.z);
    }
	
	private void RefreshIndicatorColors()
	{
        for (int i = 0; i < PoolSize; i++)
        {
            _indicatorPool[i].SetSpriteAndColor(IndicatorNoLightSprite, _tintNoLightColor);
        }
        var indicator = _indicatorPool[this._actionIndicatorIndex];
        indicator.SetSpriteAndColor(IndicatorLightSprite, _tintLightColor);
        _isCurrentIndexAlreadyLight = true;
    }

    # endregion
}
