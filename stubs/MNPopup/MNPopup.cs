// Stand-in for the native popup plugin (MNPopup): prints the title, message and actions, and runs
// the action that the host's `popup` command picks (MNPopup.Choose).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MNPopup
{
    public static MNPopup Current { get; private set; }
    public readonly string title, message;
    public readonly List<KeyValuePair<string, Action>> actions = new List<KeyValuePair<string, Action>>();

    public MNPopup(string title, string message) { this.title = title; this.message = message; }
    public void AddAction(string name, Action callback) { actions.Add(new KeyValuePair<string, Action>(name, callback)); }
    public void Show()
    {
        Current = this;
        Debug.Log("[popup] " + title + ": " + message + " [" + string.Join(" | ", actions.Select(a => a.Key)) + "]");
    }

    /// <summary>Runs the named action of the popup on screen and closes it; false if there is none.</summary>
    public static bool Choose(string action)
    {
        MNPopup popup = Current;
        if (popup == null) return false;
        var chosen = popup.actions.FirstOrDefault(a => string.Equals(a.Key, action, StringComparison.OrdinalIgnoreCase));
        if (chosen.Key == null && popup.actions.Count > 0) return false;
        Current = null;
        if (chosen.Value != null) chosen.Value();
        return true;
    }
}
