/*
 * Plays the player's animator states by name and remembers the last state and speed, so that an
 * animator supplied later through SetAnimator resumes them. With an overboard, Run and Jump are
 * ignored and SetAnimator does not replay the state. Animator speed follows player speed relative
 * to 40, scaled by the time factor.
 */
using System;
using FendaVex;
using CTime;
using UnityEngine;

public class PlayerAnimationController : MonoBehaviour
{
    private const string RunAnimationName = "Run";
    private const string IdleAnimationName = "Idle";
    private const string JumpAnimationName = "Jump";
    private const string RearAnimationName = "Rear";

    private const float PlayerSpeedReference = 40f;

    private Animator _animator;
    private bool _hasOverboard;

    private string _currentAnimation = IdleAnimationName;
    private float _currentAnimatorSpeed = 1f;

    public void Run()
    {
        // While on an overboard, Run does not change the played animation or the remembered one.
        if (_hasOverboard)
        {
            return;
        }
        if (_animator != null)
        {
            _animator.Play(RunAnimationName);
        }
        _currentAnimation = RunAnimationName;
    }

    public void Idle()
    {
        if (_animator != null)
        {
            _animator.Play(IdleAnimationName);
        }
        _currentAnimation = IdleAnimationName;
    }

    public void Jump()
    {
        if (_hasOverboard)
        {
            return;
        }
        if (_animator != null)
        {
            _animator.Play(JumpAnimationName);
        }
        _currentAnimation = JumpAnimationName;
    }

    public void Rear()
    {
        if (_animator != null)
        {
            _animator.Play(RearAnimationName);
        }
        _currentAnimation = RearAnimationName;
    }

    public void SetAnimator(Animator animator, bool hasOverboard)
    {
        _animator = animator;
        _hasOverboard = hasOverboard;
        // Without an overboard, the animator must be non-null, because it is played here without a
        // null check.
        if (!hasOverboard)
        {
            _animator.Play(_currentAnimation);
            _animator.speed = _currentAnimatorSpeed;
        }
    }

    private void SyncAnimatorSpeed()
    {
        float currentPlayerSpeed = GameController.Instance.GetCurrentPlayerSpeed();
        // Example: player speed 60 with time factor 1 gives animator speed 1.5, and speed 20 with
        // factor 0.5 gives 0.25.
        float result = currentPlayerSpeed / PlayerSpeedReference;
        result *= TimeController.GetTimeFactor();
        // The animator is written only when the computed speed actually changes.
        if (_currentAnimatorSpeed.Equals(result))
        {
            return;
        }

        _currentAnimatorSpeed = result;
        if (_animator != null)
        {
            _animator.speed = _currentAnimatorSpeed;
        }
    }
}
