/*
 * Moves the player's rigidbody each physics step while the game is Playing. Horizontally, it
 * either advances along the current direction at the controller's speed or glides over a set time
 * toward a corrected position. Vertically, it adds a sine-shaped jump above YReference. Callers
 * set position and direction before play, then call ChangeDirection, Jump and FixPosition during
 * play. Turning runs as a coroutine that lerps facing. After each move it reports a loss if the
 * player is at reference height with no hit from a 30-unit downward raycast, or is more than 0.1
 * below YReference.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using FendaVex;
using CTime;
using UnityEngine;

public class PlayerMover : MonoBehaviour
{
	public float JumpHeight;
	public float YReference;
	public PlayerAnimationController AnimationController;

	public enum PlayerAnimationState
	{
		Idle, Jump, Run
	}

	private readonly Vector3 Vector3Down = Vector3.down;

	private GameUtils.Direction _direction;
	private Vector3 _directionVector; //No speed taken into account
	private Rigidbody _playerRigidBody;

	//------------ Jump variables
	private bool _isJumping;
	/// <summary>
	/// Total length of the current jump, kept to turn the remaining time into progress.
	/// </summary>
	private float _totalJumpDuration;
	private float _remainingJumpDuration;

	//------------ Fix position variables
	private bool _isFixingPosition;
	private float _remainingFixingPositionDuration;
	/// <summary>
	/// Horizontal offset still to be applied by the current position fix.
	/// </summary>
	private Vector3 _remainingFixingPosition;

	//------------ Rotation variables
	private Vector3 _currentRotationDirectionVector;
	/// <summary>
	/// Handle to the running rotation coroutine so a new turn can cancel it.
	/// </summary>
	private IEnumerator _playerRotationCoroutine = null;

	/// <summary>
	/// Length of a turn animation, in the same units as TimeController's delta time.
	/// </summary>
	private float DEFAULT_ROTATION_DURATION = 0.12f;

	private void Awake()
	{
		_playerRigidBody = GetComponent<Rigidbody>();
	}

	private void FixedUpdate()
	{
		// Outside Playing, the body does not move and no loss check runs.
		if (GameController.Instance.GetCurrentGameState() != GameUtils.State.Playing)
		{
			return;
		}

		Vector3 playerRigidBodyPosition = _playerRigidBody.position;

		float fixedDeltaTime = TimeController.GetFixedDeltaTime();

		//------------ Decrease remaining durations
		_remainingFixingPositionDuration -= fixedDeltaTime;

		//------------ Handle fixing position
		if (_isFixingPosition && _remainingFixingPositionDuration <= 0)
		{
			_isFixingPosition = false;

			// When the fix time runs out, any leftover offset is applied at once, and normal
			// forward motion also resumes in this same step.
			playerRigidBodyPosition = playerRigidBodyPosition + _remainingFixingPosition;
		}

		if (_isFixingPosition)
		{
			// Forward motion is paused while fixing. Example: offset (1,0,0) over 0.1 with steps
			// of 0.02. The first step has 0.08 left and moves 0.25, leaving 0.75. The next has
			// 0.06 left and again moves 0.25. Equal steps continue until the time expires.
			Vector3 positionToAdd = fixedDeltaTime * _remainingFixingPosition / _remainingFixingPositionDuration;
			playerRigidBodyPosition = playerRigidBodyPosition + positionToAdd;
			_remainingFixingPosition = _remainingFixingPosition - positionToAdd;
		}
		else
		{
			playerRigidBodyPosition = playerRigidBodyPosition + _directionVector * fixedDeltaTime *
				GameController.Instance.GetCurrentPlayerSpeed();
		}


		//------------ Decrease remaining duration
		_remainingJumpDuration -= fixedDeltaTime;

		//-------------- Handle jump
		if (_isJumping && _remainingJumpDuration <= 0)
		{
			// Landing snaps Y exactly to YReference so the loss checks below see reference height.
			_isJumping = false;

			//Fix player position by resetting Y to Y reference
			playerRigidBodyPosition.y = YReference;

			//Set state to running
			SetAnimationState(PlayerAnimationState.Run);
		}

		if (_isJumping)
		{
			//Calculate diff value [0,1] with remainingDuration and usedDuration
			float diffValue = 1 - (_remainingJumpDuration) / (_totalJumpDuration);

			//Use this diff value to calculate the height
			float heightDiff = (float)Math.Sin(Mathf.PI * diffValue);

			//Get the result height by multiplying th diff height from a base height
			float resultHeightDiff = JumpHeight * heightDiff;

			//Add Y value to the reference one
			playerRigidBodyPosition.y = YReference + resultHeightDiff;
		}

		//-------------- Move the player
		_playerRigidBody.MovePosition(playerRigidBodyPosition);

		//-------------- Check if the player is still over a wall or under it
		if (Math.Abs(playerRigidBodyPosition.y - YReference) < 0.02f &&
		    !Physics.Raycast(playerRigidBodyPosition, Vector3Down, 30f))
		{
			GameController.Instance.PlayerLost();
		}
		else if (playerRigidBodyPosition.y < YReference - 0.1f)
		{
			GameController.Instance.PlayerLost();
		}
	}

	public void SetAnimationState(PlayerAnimationState animationState)
	{
		switch (animationState)
		{
			case PlayerAnimationState.Idle:
				AnimationController.Idle();

				break;
			case PlayerAnimationState.Run:
				AnimationController.Run();

				break;

			case PlayerAnimationState.Jump:
				AnimationController.Jump();

				break;
		}
	}
    
	public GameUtils.Direction GetCurrentDirection()
	{
		return _direction;
	}

	/// <summary>
	/// Returns the transform position, which may lag the rigidbody target set by MovePosition.
	/// </summary>
	public Vector3 GetCurrentPlayerPosition()
	{
		return transform.position;
	}

	public void InitPosition(Vector3 initialPosition)
	{
		transform.position = initialPosition;
		// Clears leftover physics velocity so it does not carry into the new start.
		GetComponent<Rigidbody>().velocity = Vector3.zero;
	}

	public void InitDirection(GameUtils.Direction initDirection)
	{
		_direction = initDirection;
		_directionVector = GameUtils.GetVectorFromDirection(initDirection);

		// Sets the start vector that the next turn lerps from.
		_currentRotationDirectionVector = _directionVector;

		SetAnimationState(PlayerAnimationState.Idle);

		// Facing snaps immediately here; only ChangeDirection animates.
		transform.rotation = Quaternion.LookRotation(_directionVector, transform.up);
	}

	public void ChangeDirection(GameUtils.Direction newDirection, GameUtils.UserAction userAction)
	{
		_direction = newDirection;
		_directionVector = GameUtils.GetVectorFromDirection(newDirection);

		StartRotation(_directionVector);

		SetAnimationState(PlayerAnimationState.Run);

		switch (userAction)
		{
			case GameUtils.UserAction.TurnLeft:
				break;
			case GameUtils.UserAction.TurnRight:
				break;
		}
	}

	public void StartGame()
	{
		SetAnimationState(PlayerAnimationState.Run);
	}

	/// <summary>
	/// Calling this mid-jump restarts the arc from the current time with the new duration.
	/// </summary>
	public void Jump(float duration)
	{
		_isJumping = true;
		_totalJumpDuration = duration;
		_remainingJumpDuration = duration;

		SetAnimationState(PlayerAnimationState.Jump);
	}

	public void FixPosition(Vector3 targetPosition, float duration)
	{
		// Y is dropped so a fix only moves the player horizontally and never fights the jump
		// height.
		Vector3 relativePosition = targetPosition - _playerRigidBody.position;
		relativePosition = new Vector3(relativePosition.x, 0, relativePosition.z);

		_isFixingPosition = true;
		_remainingFixingPosition = relativePosition;
		_remainingFixingPositionDuration = duration;
	}
	
	/// <summary>
	/// A new turn cancels the running one; it starts from the partly rotated vector left in
	/// _currentRotationDirectionVector.
	/// </summary>
	public void StartRotation(Vector3 finalVectorDirection)
	{
		if (_playerRotationCoroutine != null)
		{
			StopCoroutine(_playerRotationCoroutine);
			_playerRotationCoroutine = null;
		}

		_playerRotationCoroutine = RoutineRotatePlayer(finalVectorDirection, DEFAULT_ROTATION_DURATION);
		StartCoroutine(_playerRotationCoroutine);
	}

	private IEnumerator RoutineRotatePlayer(Vector3 finalDirection, float animationDurationInSec)
	{
		Vector3 startPositionVector = Vector3.Normalize(_currentRotationDirectionVector);
		Vector3 endPositionVector = Vector3.Normalize(finalDirection);

		// Starting at minus one delta means the first iteration uses t = 0 and shows the start
		// direction. Example: duration 0.12 with deltas of 0.02 gives t = 0, 0.02, and so on,
		// until t reaches 0.12, where Lerp is clamped at the end direction.
		float animationTime = 0f - TimeController.GetDeltaTime();

		while (animationTime < animationDurationInSec)
		{
			animationTime = animationTime + TimeController.GetDeltaTime();

			_currentRotationDirectionVector =
				Vector3.Lerp(startPositionVector, endPositionVector, animationTime / animationDurationInSec);

			this.transform.rotation = Quaternion.LookRotation(_currentRotationDirectionVector, this.transform.up);

			yield return null;
		}
	}
}
