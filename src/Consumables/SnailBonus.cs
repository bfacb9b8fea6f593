/*
 * Snail-bonus consumable; its storage name is the key ConsumableFile uses.
 */
using System;
using UnityEngine;

namespace Consumables
{
[Serializable]
public class SnailBonus : Consumable
{
    private const string StorageName = "SnailBonusStorage";

    public override string GetStorageName()
    {
        return StorageName;
    }
}
}
