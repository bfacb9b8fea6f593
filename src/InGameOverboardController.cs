/*
 * Places a hoverboard pickup in a run at the point matching the progress needed to unlock the
 * cosmos universe, only for users who haven't unlocked it and only in the world that holds that
 * point. ComputeOverboardTime must run first for the world: it finds that world and turns the
 * target level and its progress into a time along the segments. PrepareOverboardForSegment then
 * spawns the indicator in the segment spanning that time and relays its catch event through
 * HasCatchedOverboard. Reset removes the indicator so a later run can place it again.
 */
using System;
using System.Collections.Generic;
using FendaVex;
using Score;
using UnityEngine;

public class InGameOverboardController : MonoBehaviour
{
    public HoverboardIndicator indicator;
    
    private GameObject _indicatorObject;

    /// <summary>
    /// Looked up once in Awake; its ProgressNeededToUnlock drives every placement.
    /// </summary>
    private Universe _unlockedUniverse;
    /// <summary>
    /// Null until ComputeOverboardTime gets past its first two checks; PrepareOverboardForSegment
    /// reads its Id.
    /// </summary>
    private World _overboardWorld;

    private float _overboardTimeWithinWorld;
    
    public delegate void OnHasCatchedOverboard();
    public event OnHasCatchedOverboard HasCatchedOverboard;
    
    void Awake()
    {
        Init();
    }
    void Init()
    {   
        _unlockedUniverse = GameModels.GetUniverseById("COSMOS_UNIVERSE");
    }

    public void PrepareOverboardForSegment(GameSegment gameSegment, World world)
    {
        if (User.UserManager.GetInstance().HasUnlockedUniverse(_unlockedUniverse.Id)) return;
        
        if(world.UniverseId != _unlockedUniverse.ProgressNeededToUnlock.universeId) return;
        
        if(world.Id != _overboardWorld.Id) return;
        
        // Only one indicator exists at a time; Reset clears it.
        if (_indicatorObject != null) return;
        
        // The segment must hold the time in [StartTime, EndTime), which also keeps segmentLength
        // above zero for the division below.
        if (gameSegment.StartTime > _overboardTimeWithinWorld || gameSegment.EndTime <= _overboardTimeWithinWorld) return;

        var segmentLength = gameSegment.EndTime - gameSegment.StartTime;
        
        // For example, a segment from 40 to 50 with the time at 45 puts the indicator halfway
        // between StartPoint and EndPoint.
        var position = Vector3.Lerp(gameSegment.StartPoint, gameSegment.EndPoint, (_overboardTimeWithinWorld - gameSegment.StartTime) / segmentLength);

        _indicatorObject = Instantiate(indicator.gameObject, position,indicator.gameObject.transform.rotation);
        
        // Keeps x and z from the lerp but replaces y with half the hoverboard mesh height plus
        // 0.2.
        var positionVector = new Vector3(position.x,_indicatorObject.GetComponent<HoverboardIndicator>().hoverboard.GetComponent<MeshRenderer>().bounds.size.y*0.5f+0.2f,position.z);
        
        _indicatorObject.transform.position = positionVector; 
        /// Tweak the 0.2f for popyup indicator animation
        
        _indicatorObject.GetComponent<HoverboardIndicator>().HasCatchedOverboard += InternalOnHasCatchedOverboard;
    }

    public void Reset(World world = null)
    {
        if (_indicatorObject != null)
        { 
            // Unsubscribes before destroying, so the destroyed indicator keeps no handler of this
            // controller.
            _indicatorObject.GetComponent<HoverboardIndicator>().HasCatchedOverboard -= InternalOnHasCatchedOverboard;
            
            Destroy(_indicatorObject);

            _indicatorObject = null;
        }
    }

    public void ComputeOverboardTime(List<GameSegment> gameSegments, World world)
    {
        if (User.UserManager.GetInstance().HasUnlockedUniverse(_unlockedUniverse.Id)) return;
        
        if(world.UniverseId != _unlockedUniverse.ProgressNeededToUnlock.universeId) return;
        
        _overboardWorld = GetWorldFromProgress(_unlockedUniverse.ProgressNeededToUnlock);
        
        if(world.Id != _overboardWorld.Id) return;
        
        var progressObject = _unlockedUniverse.ProgressNeededToUnlock;
        
        // Levels are counted across the whole universe, so subtracting the world's first level
        // index gives the target level's place in this world: target 7 and first 5 give 2, the
        // third checkpoint.
        var firstLevelIndex = GameModels.GetLevelIndexWithinUniverse(world.Levels[0]);
        
        var levelIndex = progressObject.levelIndex;
        
        var gapBetweenLevels = levelIndex - firstLevelIndex;
        
        var checkPointGameSegment = GetCheckPointGameSegment(gameSegments, gapBetweenLevels);
        
        var lastGameSegment = GetLastGameSegmentOfLevel(checkPointGameSegment);
        
        // Both ends are segment midpoints; midpoints 40 and 60 with levelProgress 0.25 give 45.
        var startLevelTime = (checkPointGameSegment.StartTime + checkPointGameSegment.EndTime) / 2;
        
        var endLevelTime = (lastGameSegment.StartTime + lastGameSegment.EndTime) / 2;
        
        var levelTimeLength = endLevelTime - startLevelTime;

        _overboardTimeWithinWorld = startLevelTime + levelTimeLength * progressObject.levelProgress;
    }
    
    private static World GetWorldFromProgress(Score.UniverseProgressScore progress)
    {
        var universe = GameModels.GetUniverseById(progress.universeId);

        var i = 0;

        // Counts levels through the worlds in order, so levelIndex is universe-wide; an index past
        // the last level throws.
        foreach (var world in universe.Worlds)
        {
            foreach (var level in world.Levels)
            {
                if (i == progress.levelIndex)
                {
                    return world;
                }

                i++;
            }
        }

        throw new ArgumentException("World not found.");
    }

    private static GameSegment GetLastGameSegmentOfLevel(GameSegment checkPointGameSegment)
    {
        if(checkPointGameSegment.SegmentType != GameSegment.Type.CheckPoint)
            throw new ArgumentException("GameSegment type expected was CheckPoint. Found: " + checkPointGameSegment.SegmentType);
        
        // Follows the next links until the chain ends or another checkpoint starts, returning the
        // last segment of this checkpoint's level.
        while (checkPointGameSegment.GetNextGameSegment() != null && checkPointGameSegment.GetNextGameSegment().SegmentType != GameSegment.Type.CheckPoint)
        {
            checkPointGameSegment = checkPointGameSegment.GetNextGameSegment();
        }

        return checkPointGameSegment;
    }
    
    private static GameSegment GetCheckPointGameSegment(IEnumerable<GameSegment> gameSegments, int targetCheckPointIndex)
    {
        var currentIndex = 0;

        foreach (var localGameSegment in gameSegments)
        {
            // Only checkpoint segments count towards the index; a negative or too large index
            // throws below.
            if (localGameSegment.SegmentType != GameSegment.Type.CheckPoint)
            {
                continue;
            }

            if (currentIndex == targetCheckPointIndex)
            {
                return localGameSegment;
            }

            currentIndex++;
        }

        throw new ArgumentException("No check point found for index: " + targetCheckPointIndex);
    }

    private void InternalOnHasCatchedOverboard()
    {
        if (HasCatchedOverboard != null)
        {
            HasCatchedOverboard();
        }
    }
}
