/*
 * Loads stored consumables on Awake, then returns the stored consumable for a type's storage name,
 * or adds a new instance when none exists.
 */
using UnityEngine;

public class ConsumablesManager : MonoBehaviour
{
    ConsumableFile _consumableFile;

    void Awake ()
    {
        _consumableFile = ConsumableFile.LoadFromFile ();
    }

    public T GetOrCreateConsumable<T> () where T : Consumable, new ()
    {
        // A fresh instance supplies the storage name used as the lookup key, and is returned only
        // if that key is absent.
        T consumable = new T ();
        if (_consumableFile.Consumables.ContainsKey (consumable.GetStorageName ()))
        {
            return _consumableFile.Consumables[consumable.GetStorageName ()] as T;
        }
        _consumableFile.AddConsumable (consumable);
        return consumable;
    }
}
