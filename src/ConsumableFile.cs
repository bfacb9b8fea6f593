/*
 * Keeps every consumable in a dictionary keyed by its storage name and writes the whole dictionary
 * to one binary file under the persistent data path. Each amount change on a registered consumable
 * triggers a full save. The save handler is attached in AddConsumable, or in PlugEvent after
 * loading.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// This class hold the information on where and how the consumable shoudl be saved and loaded.
/// </summary>
[Serializable]
public class ConsumableFile
{
    public ConsumableFile()
    {
        Consumables = new Dictionary<string, Consumable>();
    }

    public static ConsumableFile LoadFromFile()
    {
        if (File.Exists(Application.persistentDataPath + "/consumablesData.dat"))
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (FileStream file = File.Open(Application.persistentDataPath + "/consumablesData.dat", FileMode.Open))
            {
                var consumableFile = (ConsumableFile) bf.Deserialize(file);
                // Consumable's event field is not serialized, so loaded consumables have no
                // subscribers until the handler is reattached here.
                consumableFile.PlugEvent();
                return consumableFile;
            }
        }

        return new ConsumableFile(); // No save file ? Return ad default one
    }

    public Dictionary<string, Consumable> Consumables { get; set; }

    public void SaveToFile()
    {
        BinaryFormatter bf = new BinaryFormatter();
        // File.Create overwrites any previous save.
        using (FileStream file = File.Create(Application.persistentDataPath + "/consumablesData.dat"))
        {
            bf.Serialize(file, this);
        }
    }

    public void AddConsumable(Consumable newConsumable)
    {
        // A consumable with the same storage name replaces the stored one, and the file is saved
        // immediately.
        Consumables[newConsumable.GetStorageName()] = newConsumable;
        Consumables[newConsumable.GetStorageName()].AmountChangedEvent += OnConsumableValueChanged;
        SaveToFile();
    }

    private void PlugEvent()
    {
        foreach (var consumable in Consumables.Values)
        {
            consumable.AmountChangedEvent += OnConsumableValueChanged;
        }
    }

    private void OnConsumableValueChanged(Consumable consumable, int oldValue, int newValue)
    {
        SaveToFile();
    }
}
