/*
 * Keeps a camera following the player at a fixed offset and uses coroutines to animate two things:
 * rotation around the player's vertical axis and orthographic zoom. LateUpdate moves the camera by
 * the player's horizontal movement since the last applied position, but leaves this to the rotate
 * and zoom coroutines while they run. Direction requests aim at absolute angles.
 * _currentRotationAngle adds up every rotation applied, and each request turns by the difference
 * to its target. Starting a rotation or zoom stops any running one of the same kind.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Serialization;
using GameUtils = FendaVex.GameUtils;

public class CameraControler : MonoBehaviour
{
    public const float DefaultBaseCameraHeight = 35f;
    public const float DefaultCameraZoomStep = 10f;

    private GameObject player;
    private bool _isInit;
    private bool _isCameraRotating;
    private bool _isCameraZooming;
    /// <summary>
    /// Set once a reverse is applied or started. It blocks further reverses until ResetRotateCamera
    /// clears it.
    /// </summary>
    private bool _isCameraReversed;
    private IEnumerator _cameraZoomCoroutine;

    private const float _cameraZoomTimeInSec = 0.4f;
    private const float _cameraRotationTimeInSec = 0.3f;
    private const float _cameraRotationToReverseTimeInSec = 0.5f;
    private const int _cameraRotationStep = 35;
    
    /// <summary>
    /// The player position last applied to the camera. Follow methods move the camera by the change
    /// from this point on x and z only.
    /// </summary>
    private Vector3 lastPlayerPosition;
    /// <summary>
    /// Only 0 or 1 is ever assigned. The height is base plus level times step, so level 1 with the
    /// defaults gives 35 + 10 = 45.
    /// </summary>
    private int _currentCameraZoomLevel = 1;
    private float _currentBaseCameraHeight = DefaultBaseCameraHeight;
    private float _currentCameraZoomStep = DefaultCameraZoomStep;
    /// <summary>
    /// The sum in degrees of every rotation applied around the player since Init.
    /// </summary>
    private float _currentRotationAngle;
    /// <summary>
    /// The target angle used in place of 0 for direction requests while the camera is reversed.
    /// </summary>
    private int _reverseBaseRotation = 135;
    private IEnumerator rotateCoroutine;
    /// <summary>
    /// Set when an instant reverse is requested before Init has run, so that Init applies it
    /// afterwards.
    /// </summary>
    private bool _shouldReverseAtInit;

    private Camera _mainCamera;

    private static readonly int MaterialTopColor = Shader.PropertyToID("_TopColor");
    private static readonly int MaterialBottomColor = Shader.PropertyToID("_BottomColor");

    private static readonly Vector3 CameraPositionFenroVioDash = new Vector3(0, 90, -10);

    void Awake()
    {
        Init();
    }

    private void Init()
    {
        _isCameraRotating = false;
        _isCameraZooming = false;
        _isCameraReversed = false;

        // The game controller and its player object must already exist when this Awake runs.
        player = FendaVex.GameController.Instance.Unicorn.gameObject;
        lastPlayerPosition = player.transform.position;
        _mainCamera = Camera.main;

        _currentCameraZoomLevel = 1;
        // Places the camera 30 units along +x and 30 along -z from the player, at the zoom level 1
        // height (45 with defaults), then aims it at the player.
        gameObject.transform.position =
            player.transform.position + new Vector3(30, GetHeightForCameraZoomLevel(_currentCameraZoomLevel), -30);
        gameObject.transform.LookAt(player.transform.position);

        _currentRotationAngle = 0;

        _isInit = true;

        // Applies a reverse that was requested before initialisation. Because _isInit is now true,
        // the instant path runs.
        if (_shouldReverseAtInit)
        {
            MoveCameraToReversePosition(true);
        }
    }

    void LateUpdate()
    {
        // While a coroutine runs, it applies the player movement itself each frame before its own
        // rotate or zoom step.
        if (_isCameraRotating || _isCameraZooming)
        {
            return;
        }

        ApplyPlayerMovementToCamera();
    }

    public void InitSkyboxColor(Color topSkyboxColor, Color bottomSkyboxColor)
    {
        // The current universe skin's material is set first, so the two gradient colours land on
        // that material.
        GetComponent<Skybox>().material = ApplicationGraph.GetUniverseManager().GetCurrentUniverseSkin().skyboxMaterial;

        GetComponent<Skybox>().material.SetColor(MaterialTopColor, topSkyboxColor);
        GetComponent<Skybox>().material.SetColor(MaterialBottomColor, bottomSkyboxColor);
    }

    public void UpdateZoomParameters(float newBaseCameraHeight, float newCameraZoomStep)
    {
        _currentBaseCameraHeight = newBaseCameraHeight;
        _currentCameraZoomStep = newCameraZoomStep;
        // Changing the base height or step starts a zoom animation back to level 1 using the new
        // values.
        ResetZoomCamera();
    }

    public void StartRotateCamera(GameUtils.Direction direction)
    {
        var angle = GetAngleForDirection(direction);
        StartRotateCamera(angle, _cameraRotationTimeInSec, true);
    }

    private void StartRotateCamera(float angleToRotate, float duration, bool useInterpolator)
    {
        // Stops an unfinished rotation. The new delta is worked out from _currentRotationAngle,
        // which already includes the part turned so far.
        if(rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
            rotateCoroutine = null;
        }

        rotateCoroutine = RoutineRotateCamera(angleToRotate, duration, useInterpolator);
        StartCoroutine(rotateCoroutine);
    }

    public void FreeRotateAndZoom(float angleToRotate, float rotateDuration, int targetZoom, float zoomDuration)
    {
        StartRotateCamera(angleToRotate, rotateDuration, false);
        // targetZoom becomes the final orthographic size directly, and the zoom level is recorded
        // as 0 whatever that size is.
        StartZoomCamera(targetZoom, 0, zoomDuration);
    }

    public void MoveCameraToReversePosition(bool isInstant, Vector3 playerTransform)
    {
        if (_isCameraReversed)
        {
            return;
        }

        if (isInstant)
        {
            // An instant reverse before Init only records the request and returns, leaving
            // _isCameraReversed false until Init repeats the call.
            if (!_isInit)
            {
                _shouldReverseAtInit = true;
                return;
            }

            // Swings the camera 180 degrees about a vertical axis through the given position, at
            // the camera's own height.
            gameObject.transform.RotateAround(new Vector3(playerTransform.x,
                    gameObject.transform.position.y, playerTransform.z), new Vector3(0, 1, 0),
                180);
            _currentRotationAngle += 180;
        }
        else
        {
            if(rotateCoroutine != null)
            {
                StopCoroutine(rotateCoroutine);
                rotateCoroutine = null;
            }
            
            // The animated reverse replaces any running rotation with an eased 180 degree turn
            // over 0.5 seconds.
            rotateCoroutine = RoutineRotateCamera(180, _cameraRotationToReverseTimeInSec, true);
            StartCoroutine(rotateCoroutine);
        }

        _isCameraReversed = true;
    }
    public void MoveCameraToReversePosition(bool isInstant = false)
    {
        MoveCameraToReversePosition(isInstant, player.transform.position);
    }

    public void ResetRotateCamera()
    {
        // The flag is cleared before the angle is computed, so Forward aims at absolute 0 and not
        // at _reverseBaseRotation. For example, after a reverse that left the total at 180, the
        // delta is -180.
        _isCameraReversed = false;

        var angle = GetAngleForDirection(GameUtils.Direction.Forward);
        
        if(rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
            rotateCoroutine = null;
        }
        
        rotateCoroutine = RoutineRotateCamera(angle, _cameraRotationTimeInSec, true);
        StartCoroutine(rotateCoroutine);
    }

    public void StartZoomCamera()
    {
        var newZoomLevel = DetermineNewZoomLevel();
        var newCameraZoom = GetHeightForCameraZoomLevel(newZoomLevel);

        StartZoomCamera(newCameraZoom, newZoomLevel, _cameraZoomTimeInSec);
    }

    private void StartZoomCamera(float targetZoom, int finalZoomLevel, float zoomDuration)
    {
        if (_cameraZoomCoroutine != null)
        {
            StopCoroutine(_cameraZoomCoroutine);
            _cameraZoomCoroutine = null;
        }

        _cameraZoomCoroutine = RoutineZoomCamera(targetZoom, finalZoomLevel, zoomDuration);
        StartCoroutine(_cameraZoomCoroutine);
    }

    public void ResetZoomCamera()
    {
        if (_cameraZoomCoroutine != null)
        {
            StopCoroutine(_cameraZoomCoroutine);
            _cameraZoomCoroutine = null;
        }

        _cameraZoomCoroutine = RoutineZoomCamera(GetHeightForCameraZoomLevel(1), 1, _cameraZoomTimeInSec);

        StartCoroutine(_cameraZoomCoroutine);
    }

    private IEnumerator RoutineZoomCamera(float finalCameraHeight, int finalCameraLevel,
        float animationDurationInSec)
    {
        _isCameraZooming = true;
        // Starting at minus one frame time means the first pass adds deltaTime and begins at t =
        // 0.
        var animationTime = -Time.deltaTime;
        // Zoom animates the main camera's orthographic size, not this object's height.
        var startCameraHeight = _mainCamera.orthographicSize;

        // The level is recorded at the start, so a zoom stopped midway still counts as being at
        // its target level when DetermineNewZoomLevel toggles.
        _currentCameraZoomLevel = finalCameraLevel;

        while (animationTime < animationDurationInSec)
        {
            animationTime += Time.deltaTime;
            var heightToMove = finalCameraHeight - startCameraHeight;

            // Nothing is animated when the size already equals the target. The flag is still
            // cleared after the loop.
            if (startCameraHeight.Equals(finalCameraHeight))
            {
                break;
            }

            ApplyPlayerMovementToCamera();

            // The frame that passes the duration snaps to the exact target. For example, with
            // start 45, target 35 and duration 0.4, the size at 0.2 s is 45 - 10 × 0.5 = 40.
            if (animationTime > animationDurationInSec)
            {
                _mainCamera.orthographicSize = finalCameraHeight;
            }
            else
            {
                _mainCamera.orthographicSize = startCameraHeight + heightToMove * animationTime / animationDurationInSec;
            }

            yield return null;
        }

        _isCameraZooming = false;
    }

    private IEnumerator RoutineRotateCamera(float totalAngleRotationInDegrees, float animationDurationInSec, bool useInterpolator)
    {
        _isCameraRotating = true;
        var animationTime = -Time.deltaTime;
        float alreadyRotatedAngle = 0;

        while (animationTime < animationDurationInSec)
        {
            animationTime += Time.deltaTime;
            float angleToRotate;
            
            if (animationTime > animationDurationInSec)
            {
                // The frame that passes the duration turns by whatever remains, so the total
                // turned equals totalAngleRotationInDegrees exactly.
                angleToRotate = totalAngleRotationInDegrees - alreadyRotatedAngle;
            }
            else
            {
                var t = animationTime / animationDurationInSec;
                var smoothstep = 0f;
                if (useInterpolator)
                {
                    // Smoothstep easing: t = 0.25 gives 0.15625 and t = 0.5 gives 0.5. Each frame
                    // turns by the eased total minus what has already been turned.
                    smoothstep = t * t * (3f - 2f * t);
                }
                else
                {
                    smoothstep = t;
                }
                angleToRotate = (totalAngleRotationInDegrees * smoothstep) - alreadyRotatedAngle;
            }

            ApplyPlayerMovementToCamera();

            // The camera follows the player first, so the pivot is the player's current x and z at
            // the camera's height.
            gameObject.transform.RotateAround(new Vector3(player.transform.position.x,
                    gameObject.transform.position.y, player.transform.position.z), new Vector3(0, 1, 0),
                angleToRotate);

            alreadyRotatedAngle += angleToRotate;
            _currentRotationAngle += angleToRotate;
            
            yield return null;
        }

        _isCameraRotating = false;
        rotateCoroutine = null;
    }

    public void ResetCameraToStartPosition()
    {
        // Moves the camera by the offset from the last followed position to the fixed point (0,
        // 2.5, 0) on x and z, keeping its height, then treats that point as the last player
        // position.
        var startPlayerPosition = new Vector3(0, 2.5f, 0);
        transform.position =
            transform.position + new Vector3(startPlayerPosition.x, lastPlayerPosition.y, startPlayerPosition.z) -
            lastPlayerPosition;
        lastPlayerPosition = startPlayerPosition;
    }

    public void ResetCameraToPosition(Vector3 player)
    {
        transform.position =
            transform.position + new Vector3(player.x, lastPlayerPosition.y, player.z) -
            lastPlayerPosition;
        lastPlayerPosition = player;
    }

    public void ApplyPlayerMovementToCamera()
    {
        // Following stops once the game has ended, leaving the camera where it is.
        if (FendaVex.GameController.Instance.GetCurrentGameState() == FendaVex.GameUtils.State.Ended)
        {
            return;
        }
        
        // Reads the Rigidbody position. Using the previous y in the target vector cancels vertical
        // movement, so only x and z changes move the camera.
        var leaderPos = player.GetComponent<Rigidbody>().position;

        transform.position =
            transform.position + new Vector3(leaderPos.x, lastPlayerPosition.y, leaderPos.z) -
            lastPlayerPosition;
        lastPlayerPosition = leaderPos;
    }

    /// <summary>
    /// Returns the signed turn from the accumulated angle to an absolute target: 0 for Forward and
    /// Back, plus or minus 35 for Right and Left, and targets based on 135 for Forward, Left and
    /// Right while reversed. For example, when reversed with a total of 180, Left gives 135 + 35 -
    /// 180 = -10.
    /// </summary>
    private float GetAngleForDirection(GameUtils.Direction? direction)
    {
        float result;

        if (direction != null)
        {
            switch (direction.Value)
            {
                case GameUtils.Direction.Forward:
                    if (_isCameraReversed)
                    {
                        result = _reverseBaseRotation - _currentRotationAngle;
                    }
                    else
                    {
                        result = -_currentRotationAngle;
                    }

                    break;
                case GameUtils.Direction.Back:
                    result = -_currentRotationAngle;
                    break;
                case GameUtils.Direction.Left:
                    if (_isCameraReversed)
                    {
                        result = _reverseBaseRotation + _cameraRotationStep - _currentRotationAngle;
                    }
                    else
                    {
                        result = -_cameraRotationStep - _currentRotationAngle;
                    }

                    break;
                case GameUtils.Direction.Rigth:
                    if (_isCameraReversed)
                    {
                        result = _reverseBaseRotation - _cameraRotationStep - _currentRotationAngle;
                    }
                    else
                    {
                        result = _cameraRotationStep - _currentRotationAngle;
                    }

                    break;
                default:
                    result = 0;
                    break;
            }
        }
        else
        {
            result = 0;
        }

        // Wrapping into the range -180 to 180 chooses the shorter turn. For example, when not
        // reversed with a total of -170, Right gives 35 + 170 = 205, which wraps to -155.
        if (result > 180)
        {
            result -= 360;
        }

        if (result < -180)
        {
            result += 360;
        }

        return result;
    }

    private float GetHeightForCameraZoomLevel(int zoomLevel)
    {
        return _currentBaseCameraHeight + zoomLevel * _currentCameraZoomStep;
    }

    /// <summary>
    /// Toggles between levels 0 and 1. Any other level goes to 0.
    /// </summary>
    private int DetermineNewZoomLevel()
    {
        if (_currentCameraZoomLevel == 0)
        {
            return 1;
        }

        if (_currentCameraZoomLevel == 1)
        {
            return 0;
        }

        return 0;
    }
}
