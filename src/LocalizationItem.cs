/*
 * One key/value translation pair, read by JsonUtility from each items entry.
 */
using System;

[Serializable]
public class LocalizationItem
{
    public string key;
    public string value;
}
