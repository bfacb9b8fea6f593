/*
 * Shared game rules. It converts level points to a 0 to 3 star rating and maps headings and player
 * actions to unit vectors and new headings. Values outside the enums throw ArgumentException.
 */
using System;
using UnityEngine;

namespace FendaVex
{
    /// <summary>
    /// Multi-purpose utility methods for logic of the game.
    /// </summary>
    public static class GameUtils
    {
        public const float MaxNumberOfPointsPerLevel = 100;
        
        public enum State
        {
            ReadyToPlay,
            PlayScheduled,
            Playing,
            Frozen,
            Ended
        }

        /// <summary>
        /// With a 100-point maximum: below 33.33 gives 0, below 66.67 gives 1, 100 or more gives 3,
        /// and anything else gives 2. For example, 80 and 99.9 both give 2.
        /// </summary>
        public static int ConvertPointsEarnedToStars(float pointsEarned)
        {
            if (pointsEarned < MaxNumberOfPointsPerLevel / 3f)
            {
                return 0;
            }
            if (pointsEarned < 2 * MaxNumberOfPointsPerLevel / 3f)
            {
                return 1;
            }

            if (pointsEarned >= MaxNumberOfPointsPerLevel)
            {
                return 3;
            }

            return 2;
        }

        /// <summary>
        /// Headings on the horizontal plane. Each maps to a Unity unit vector, so distance along a
        /// segment is speed times time.
        /// </summary>
        public enum Direction
        {
            Left,
            Rigth,
            Forward,
            Back
        }

        public enum UserAction
        {
            TurnLeft,
            TurnRight,
            Jump,
            None
        }

        /// <summary>
        /// Converts a direction into a vector, neccesary for in game movement
        /// </summary>
        public static Vector3 GetVectorFromDirection(Direction direction)
        {
            switch (direction)
            {
                case Direction.Left:
                    return Vector3.left;
                case Direction.Back:
                    return Vector3.back;
                case Direction.Rigth:
                    return Vector3.right;
                case Direction.Forward:
                    return Vector3.forward;
                default:
                    throw new ArgumentException("Unsupported direction. Found:" + direction);
            };
        }

        /// <summary>
        /// Jump and None keep the heading; the two turns rotate it a quarter turn.
        /// </summary>
        public static Direction GetDirectionAfterAction(Direction currentDirection, UserAction userAction)
        {
            switch (userAction)
            {
                case UserAction.Jump:
                case UserAction.None:
                    return currentDirection;
                case UserAction.TurnLeft:
                    return GetLeftDirection(currentDirection);
                case UserAction.TurnRight:
                    return GetRightDirection(currentDirection);
                default:
                    throw new ArgumentException("Unsupported user action. Found: " + userAction);
            };
        }

        /// <summary>
        /// Turning left cycles Forward, Left, Back, Rigth, Forward, so four left turns restore the
        /// starting heading.
        /// </summary>
        private static Direction GetLeftDirection(Direction currentDirection)
        {
            switch (currentDirection)
            {
                case Direction.Left:
                    return Direction.Back;
                case Direction.Back:
                    return Direction.Rigth;
                case Direction.Rigth:
                    return Direction.Forward;
                case Direction.Forward:
                    return Direction.Left;
                default:
                    throw new ArgumentException("Unsupported direction. Found:" + currentDirection);
            };
        }
        
        /// <summary>
        /// The reverse cycle, Forward, Rigth, Back, Left, so a left turn followed by a right turn
        /// restores the heading.
        /// </summary>
        private static Direction GetRightDirection(Direction currentDirection)
        {
            switch (currentDirection)
            {
                case Direction.Left:
                    return Direction.Forward;
                case Direction.Forward:
                    return Direction.Rigth;
                case Direction.Rigth:
                    return Direction.Back;
                case Direction.Back:
                    return Direction.Left;
                default:
                    throw new ArgumentException("Unsupported direction. Found:" + currentDirection);
            };
        }
    }
}
