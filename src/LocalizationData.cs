/*
 * Root object JsonUtility fills from a language file's "items" array.
 */
using System;

[Serializable]
public class LocalizationData
{
    public LocalizationItem[] items;
}
