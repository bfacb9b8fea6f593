/*
 * Stores the first-launch flag and the launch count as JSON under Application.persistentDataPath.
 * A lazily created singleton loads the file once, getters read the in-memory copy, and every
 * setter rewrites the whole file immediately.
 */
using System;
using System.IO;
using UnityEngine;

[System.Serializable]
public class LaunchPersistenceFile
{
	public bool isFirstLaunch;

	public int numberOfApplicationLaunch;

	public LaunchPersistenceFile()
	{
		isFirstLaunch = true;
		numberOfApplicationLaunch = 0;
	}

	public static LaunchPersistenceFile loadFromFile(string path)
	{
		// A missing or unreadable file, malformed JSON, or JSON parsing to null all fall back to
		// the defaults: first launch, zero launches.
		if (File.Exists(path))
		{
			try
			{
				LaunchPersistenceFile persistenceFile = JsonUtility.FromJson<LaunchPersistenceFile>(File.ReadAllText(path));

				if (persistenceFile != null)
				{
					return persistenceFile;
				}
			}
			catch (Exception)
			{
			}
		}

		return new LaunchPersistenceFile();
	}

	public void saveToFile(string path)
	{
		File.WriteAllText(path, JsonUtility.ToJson(this));
	}
}

public class LaunchPersistence
{
	private static LaunchPersistence _sInstance;

	private LaunchPersistence()
	{
		persistenceFile = LaunchPersistenceFile.loadFromFile(FilePath);
	}

	public static LaunchPersistence GetInstance()
	{
		// The first call creates the instance and reads the file; later calls reuse it.
		return _sInstance ?? (_sInstance = new LaunchPersistence());
	}

	public void incrementApplicationLaunch()
	{
		// Goes through the setter, so every increment is written to disk at once.
		setNumberOfApplicationLaunch(getNumberOfApplicationLaunch() + 1);
	}

	public bool getIsFirstLaunch()
	{
		return persistenceFile.isFirstLaunch;
	}

	public void setIsFirstLaunch(bool value)
	{
		persistenceFile.isFirstLaunch = value;
		persistenceFile.saveToFile(FilePath);
	}

	public int getNumberOfApplicationLaunch()
	{
		return persistenceFile.numberOfApplicationLaunch;
	}

	public void setNumberOfApplicationLaunch(int numberOfApplicationLaunch)
	{
		persistenceFile.numberOfApplicationLaunch = numberOfApplicationLaunch;
		persistenceFile.saveToFile(FilePath);
	}

	//--------------------
	// PRIVATE
	//--------------------

	private readonly static string FilePath = Application.persistentDataPath + "/launchPersistenceData.dat";

	private LaunchPersistenceFile persistenceFile;
}
