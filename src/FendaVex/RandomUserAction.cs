/*
 * Produces player actions for a track from a seeded Random, so the same seed and the same call
 * sequence give the same actions. Each action has a weight clamped to 0..1, and Next picks among
 * actions in proportion to those weights. After a pick it lowers the chosen weight and raises the
 * others, so turns alternate and a jump needs a turn before it.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace FendaVex
{
	public class RandomUserAction
	{
		private const float MinAvailableDurationAfterUserAction = 0.01f;

		private readonly System.Random _random;
		private readonly List<WeightedUserAction> _weightedActions;
		private readonly WeightedUserAction _turnLeftWeightedAction;
		private readonly WeightedUserAction _turnRightWeightedAction;
		private readonly WeightedUserAction _jumpWeightedAction;

		private int _totalWeight;

		public RandomUserAction(int seed, GameUtils.Direction startDirection)
		{
			_random = new System.Random(seed);

			// Starting forward, only a left turn can come first; starting left, only a right turn.
			// Jump starts at 0 and becomes possible after the first turn.
			switch (startDirection)
			{
				case GameUtils.Direction.Forward:
					_turnLeftWeightedAction = new WeightedUserAction(GameUtils.UserAction.TurnLeft, 1, 1);
					_turnRightWeightedAction = new WeightedUserAction(GameUtils.UserAction.TurnRight, 0, 1);
					break;
				case GameUtils.Direction.Left:
					_turnLeftWeightedAction = new WeightedUserAction(GameUtils.UserAction.TurnLeft, 0, 1);
					_turnRightWeightedAction = new WeightedUserAction(GameUtils.UserAction.TurnRight, 1, 1);
					break;
				default:
					throw new ArgumentException("Unsupported start direction. Expected Forward or Left.");
			}
			_jumpWeightedAction = new WeightedUserAction(GameUtils.UserAction.Jump, 0, 1);

			_weightedActions = new List<WeightedUserAction>
			{
				_turnLeftWeightedAction,
				_turnRightWeightedAction,
				_jumpWeightedAction
			};
		}

		public GameUtils.UserAction Next(float availableDurationAfterAction, bool allowJump)
		{
			// Returns None without changing any weight when less than 0.01 of duration remains.
			if (availableDurationAfterAction < MinAvailableDurationAfterUserAction)
			{
				return GameUtils.UserAction.None;
			}

			WeightedUserAction weightedAction;

			if (allowJump)
			{
				// Random.Next excludes its upper bound, so this draws 1..total. The two turn
				// weights always sum to 1 (one turn is lowered as the other is raised), so total
				// is never 0.
				int weightedIndex = _random.Next(1, GetTotalWeight() + 1);
				weightedAction = GetWeightedUserAction(weightedIndex);
			}
			else
			{
				// Jump is zeroed only for this draw. SetWeight clamps to the same bounds the
				// weight already had, so restoring it gives back the exact value.
				int currentJumpWeight = _jumpWeightedAction.GetWeight();
				_jumpWeightedAction.SetWeight(0);
				
				int weightedIndex = _random.Next(1, GetTotalWeight() + 1);
				weightedAction = GetWeightedUserAction(weightedIndex);
				
				_jumpWeightedAction.SetWeight(currentJumpWeight);
			}
			
			// Example: picking left leaves left 0, right 1 and jump 1. A following jump drops jump
			// to 0 until the next turn.
			weightedAction.Decrease();
			switch (weightedAction.GetUserAction())
			{
				case GameUtils.UserAction.TurnLeft:
					_turnRightWeightedAction.Increase();
					_jumpWeightedAction.Increase();
					break;
				case GameUtils.UserAction.TurnRight:
					_turnLeftWeightedAction.Increase();
					_jumpWeightedAction.Increase();
					break;
				case GameUtils.UserAction.Jump:
				case GameUtils.UserAction.None:
					break;
				default:
					throw new ArgumentException("Unsupported action. Found: " + weightedAction.GetUserAction());
			}
			return weightedAction.GetUserAction();
		}

		/// <summary>
		/// Gives each action a contiguous range in list order (left, right, jump), as wide as its
		/// weight. With weights 0, 1, 1, index 1 is right and index 2 is jump. A zero weight covers
		/// no range.
		/// </summary>
		private WeightedUserAction GetWeightedUserAction(int weightedIndex)
		{
			int pos = 1;
			foreach (WeightedUserAction weightedAction in _weightedActions)
			{
				if (pos <= weightedIndex && weightedIndex < pos + weightedAction.GetWeight())
				{
					return weightedAction;
				}
				pos += weightedAction.GetWeight();
			}
			throw new ArgumentException("No weighted action found for weight: " + weightedIndex);
		}

		private int GetTotalWeight()
		{
			int totalWeight = 0;
			foreach (WeightedUserAction weightedAction in _weightedActions)
			{
				totalWeight += weightedAction.GetWeight();
			}
			return totalWeight;
		}

		/// <summary>
		/// The weight stays within 0..maxWeight; Increase and Decrease do nothing at the bounds.
		/// </summary>
		private class WeightedUserAction
		{
			private readonly GameUtils.UserAction _userAction;
			private readonly int _maxWeight;

			private int _weight;

			public WeightedUserAction(GameUtils.UserAction userAction, int initialWeight, int maxWeight)
			{
				_userAction = userAction;
				_weight = initialWeight;
				_maxWeight = maxWeight;
			}

			public void Increase()
			{
				if (_weight < _maxWeight)
				{
					_weight += 1;
				}

			}

			public void Decrease()
			{
				if (_weight > 0)
				{
					_weight -= 1;
				}

			}

			public int GetWeight()
			{
				return _weight;
			}

			public void SetWeight(int newWeight)
			{
				_weight = Math.Max(0, Math.Min(newWeight, _maxWeight));
			}

			public GameUtils.UserAction GetUserAction()
			{
				return _userAction;
			}
		}
	}
}
