using System;
using System.Runtime.CompilerServices;
using UnityEngine;

/// <summary>
/// Consumable class from which all of our consumable inherit from.
/// This class manages the amounts of consumable that the player owns
/// When the value changes, it invokes an event that can be listened to
/// in oder to chain up with UI or logic change
/// </summary>
[Serializable]
public abstract class Consumable
{
    /// <summary>
    /// Key under which ConsumableFile stores this consumable. Each subclass needs a distinct key or
    /// it replaces another entry.
    /// </summary>
    public abstract string GetStorageName();

    /// <summary>
    /// Handlers are not serialized, so a deserialized instance has none until they are attached
    /// again.
    /// </summary>
    [field: NonSerialized]
    public event OnConsumableAmountChanged AmountChangedEvent;

    public int CurrentAmount { get; private set; }

    /// <summary>
    /// No bounds check, so a negative value can take the amount below zero. The event fires even
    /// for a change of 0.
    /// </summary>
    public void AddToAmount(int value)
    {
        int oldValue = CurrentAmount;
        CurrentAmount += value;
        if (AmountChangedEvent != null)
        {
            AmountChangedEvent.Invoke(this, oldValue, CurrentAmount);
        }
    }

    public void SetAmount(int newValue)
    {
        int oldValue = CurrentAmount;
        CurrentAmount = newValue;
        if (AmountChangedEvent != null)
        {
            AmountChangedEvent.Invoke(this, oldValue, CurrentAmount);
        }
    }

    /// <summary>
    /// Spends one unit. At zero or below it returns false and neither changes the amount nor raises
    /// the event.
    /// </summary>
    public bool Consume()
    {
        if (CurrentAmount <= 0)
        {
            return false;
        }
        SetAmount(CurrentAmount - 1);
        return true;
    }
}
