/*
 * Runs a player action tied to a game segment, given the player mover, the camera controller, the
 * level and whether the input was perfect. A direction change turns the player and may rotate or
 * zoom the camera, depending on the level's camera movement type. A jump makes the player jump for
 * a stored time. Both actions play a perfect animation when flagged, then light the next
 * indicator.
 */
using UnityEngine;

namespace FendaVex {
  internal abstract class CAction {
    public readonly GameSegment GameSegment;

    public abstract void Execute(PlayerMover playerMover, CameraControler cameraControler, Level level,
      bool isPerfect);

    internal CAction(GameSegment gameSegment) {
      GameSegment = gameSegment;
    }
  }

  internal class ChangeDirectionAction : CAction {
    private readonly GameUtils.Direction _newDirection;
    private readonly GameUtils.UserAction _userAction;

    public ChangeDirectionAction(GameSegment gameSegment, GameUtils.Direction newDirection, GameUtils.UserAction userAction) : base(gameSegment) {
      _newDirection = newDirection;
      _userAction = userAction;
    }

    public override void Execute(PlayerMover playerMover, CameraControler cameraControler, Level level, bool isPerfect) {
      // The perfect animation is started before EnlightNextIndicator, so it targets the indicator
      // that was current before that call.
      if (isPerfect) {
        ApplicationGraph.GetIndicatorController().StartPerfectAnimationForCurrentIndicator();
      }

      ApplicationGraph.GetIndicatorController().EnlightNextIndicator();
      playerMover.ChangeDirection(_newDirection, _userAction);
      // Both rotate types pass the new direction, and both zoom types zoom. Any other camera
      // movement type leaves the camera untouched.
      if (level.CameraMovementType == Level.CameraMovementTypeEnum.Rotate) {
        cameraControler.StartRotateCamera(_newDirection);
      } else if (level.CameraMovementType == Level.CameraMovementTypeEnum.ReverseRotate) {
        cameraControler.StartRotateCamera(_newDirection);
      } else if (level.CameraMovementType == Level.CameraMovementTypeEnum.Zoom ||
                 level.CameraMovementType == Level.CameraMovementTypeEnum.ReverseZoom) {
        cameraControler.StartZoomCamera();
      }
    }
  }

  internal class JumpAction : CAction {
    private readonly float _jumpTime;
    public JumpAction(GameSegment gameSegment, float jumpTime) :base(gameSegment) {
      _jumpTime = jumpTime;
    }

    public override void Execute(PlayerMover playerMover, CameraControler cameraControler, Level level, bool isPerfect) {
      playerMover.Jump(_jumpTime);
      if (isPerfect) {
        ApplicationGraph.GetIndicatorController().StartPerfectAnimationForCurrentIndicator();
      }
      ApplicationGraph.GetIndicatorController().EnlightNextIndicator();
    }
  }
}
