/*
 * Skip-level consumable, saved under its own storage name key.
 */
using System;

namespace Consumables
{
[Serializable]
public class SkipLevel : Consumable
{
    private const string StorageName = "SkipLevelStorage";

    public override string GetStorageName()
    {
        return StorageName;
    }
}
}
