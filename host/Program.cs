// The start: does the Unity player's part for the game in src/.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".music-runner");
        Console.WriteLine("Host started; saved data in " + Application.persistentDataPath);
        return 0;
    }
}
