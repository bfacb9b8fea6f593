// The start: does the Unity player's part for the game in src/. It registers the scenes and
// prefabs of host/Layouts, loads the first scene and runs frames as the typed commands ask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Application.persistentDataPath = Environment.GetEnvironmentVariable("GAME_DATA") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".music-runner");
        Console.WriteLine("Host started; saved data in " + Application.persistentDataPath);
        Start();
        string line;
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
        {
            if (!Command(line)) Console.WriteLine("Unknown command: " + line);
        }
        return 0;
    }

    /// <summary>Registers the layouts and loads the first scene, as the player does at launch.</summary>
    public static void Start()
    {
        Engine.RegisterScene(GameSceneConstants.StartApplicationSceneName, Layouts.StartApplicationScene.Build);
        Engine.RegisterScene(GameSceneConstants.LaunchSceneName, Layouts.LaunchScene.Build);
        Engine.RegisterScene(GameSceneConstants.UniverseSelectionSceneName, Layouts.UniverseSelectionScene.Build);
        Engine.RegisterScene(GameSceneConstants.HomeSceneName, Layouts.HomeScene.Build);
        Engine.RegisterScene(GameSceneConstants.GameSceneName, Layouts.GameScene.Build);
        Engine.RegisterAsset("mainassetsbundle/ApplicationGraph", Layouts.ApplicationGraphPrefab.Build);
        Engine.RegisterAsset("mainassetsbundle/SettingsMenu", Layouts.SettingsMenuPrefab.Build);
        Engine.LoadNow(GameSceneConstants.StartApplicationSceneName, LoadSceneMode.Single);
        Engine.Frame();
    }

    /// <summary>Runs one typed command; false if it is not one.</summary>
    public static bool Command(string line)
    {
        string[] parts = line.Trim().Split(new[] { ' ' }, 2);
        string argument = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "":
                return true;
            case "wait":
                Engine.Run(float.Parse(argument, System.Globalization.CultureInfo.InvariantCulture));
                return true;
            case "tap":
                Input.Tap(new Vector2(Screen.width / 2f, Screen.height / 2f));
                GameObject area = ActiveObjects("TouchArea").LastOrDefault();
                if (area != null) Press(area);
                Engine.Frame();
                return true;
            case "click":
                Click(argument);
                Engine.Frame();
                return true;
            case "back":
                Input.PressKey(KeyCode.Escape);
                Engine.Frame();
                return true;
            case "popup":
                if (!MNPopup.Choose(argument)) Console.WriteLine("No popup action " + argument);
                Engine.Frame();
                return true;
            case "show":
                Show();
                return true;
            case "quit":
                Application.Quit();
                return true;
        }
        return false;
    }

    /// <summary>Presses the active object of that name, or the Nth of them ("NAME N").</summary>
    public static void Click(string name)
    {
        int n = 1;
        int space = name.LastIndexOf(' ');
        if (space > 0 && int.TryParse(name.Substring(space + 1), out n)) name = name.Substring(0, space);
        else n = 1;
        GameObject target = ActiveObjects(name).Skip(n - 1).FirstOrDefault();
        if (target == null) Console.WriteLine("No active object " + name);
        else Press(target);
    }

    /// <summary>The active objects of that name, in the order they were made: later ones are drawn on top.</summary>
    private static IEnumerable<GameObject> ActiveObjects(string name)
    {
        return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name && t.gameObject.activeInHierarchy).Select(t => t.gameObject);
    }

    /// <summary>
    /// A finger on the object: pointer down, up and click, each going to the nearest object from
    /// it up its parents that handles it, as Unity's event system does.
    /// </summary>
    private static void Press(GameObject target)
    {
        var data = new PointerEventData(EventSystem.current) { position = new Vector2(Screen.width / 2f, Screen.height / 2f), pointerPress = target };
        foreach (IPointerDownHandler handler in Handlers<IPointerDownHandler>(target)) Engine.Guard(() => handler.OnPointerDown(data));
        foreach (IPointerUpHandler handler in Handlers<IPointerUpHandler>(target)) Engine.Guard(() => handler.OnPointerUp(data));
        foreach (IPointerClickHandler handler in Handlers<IPointerClickHandler>(target)) Engine.Guard(() => handler.OnPointerClick(data));
    }

    private static T[] Handlers<T>(GameObject target)
    {
        for (Transform t = target.transform; t != null; t = t.parent)
        {
            T[] handlers = t.GetComponents<Component>().OfType<T>().ToArray();
            if (handlers.Length > 0) return handlers;
        }
        return new T[0];
    }

    public static void Show()
    {
        for (int i = 0; i < SceneManager.sceneCount; i++) Console.WriteLine("scene " + SceneManager.GetSceneAt(i).name);
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.isActiveAndEnabled && t.color.a > 0 && !string.IsNullOrEmpty(t.text))) Console.WriteLine("text " + text.name + ": " + text.text);
        foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.isActiveAndEnabled)) Console.WriteLine("button " + button.name + (button.interactable ? "" : " (disabled)"));
        if (MNPopup.Current != null) Console.WriteLine("popup " + MNPopup.Current.title + ": " + MNPopup.Current.message + " [" + string.Join(" | ", MNPopup.Current.actions.Select(a => a.Key)) + "]");
    }
}
