// The user's actions, one a line: frames N, click PATH, hover PATH, type PATH TEXT, select PATH VALUE,
// toggle PATH on|off, key NAME, mouse X Y down|up|move [left|right], wheel D, show PATH, quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class Actions
{
    /// <summary>Plays one action; returns false on quit.</summary>
    public static bool Run(string line)
    {
        string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0 || words[0].StartsWith("#")) return true;
        string rest = words.Length > 2 ? words[2] : "";
        if (words.Length > 1 && words[0] != "mouse" && words[0] != "key" && words[0] != "frames")
        {
            // A path may hold spaces ("UI Root/..."): it is the longest leading part that names an active object.
            string args = line.Trim().Substring(words[0].Length).Trim();
            for (int end = args.Length; end > 0; end = args.LastIndexOf(' ', end - 1))
                if (GameObject.Find(args.Substring(0, end)) != null) { words[1] = args.Substring(0, end); rest = args.Substring(end).Trim(); break; }
        }
        switch (words[0])
        {
            case "quit":
                return false;
            case "frames":
                EngineLoop.Frames(int.Parse(words[1]));
                return true;
            case "click":
                UICamera.Click(Find(words[1]));
                break;
            case "hover":
                UICamera.Hover(Find(words[1]));
                break;
            case "type":
                Find(words[1]).GetComponent<UIInput>().value = rest;
                break;
            case "select":
                UIPopupList list = Find(words[1]).GetComponent<UIPopupList>();
                list.value = list.items.Find(item => item.Trim() == rest) ?? rest;   // localized items may end in a space
                break;
            case "toggle":
                Find(words[1]).GetComponent<UIToggle>().value = rest == "on";
                break;
            case "key":
                Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
                break;
            case "mouse":
                string[] yWhat = words[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                string what = yWhat.Length > 1 ? yWhat[1] : "move";
                Input.SetMousePosition(new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture),
                                                   float.Parse(yWhat[0], CultureInfo.InvariantCulture), 0));
                if (what != "move") Input.SetMouseButton(yWhat.Length > 2 && yWhat[2] == "right" ? 1 : 0, what == "down");
                UICamera.Pointer(what == "move" ? (bool?)null : what == "down");
                break;
            case "wheel":
                // The mouse wheel turned by D for one frame ("Mouse ScrollWheel" axis).
                Input.SetAxis("Mouse ScrollWheel", float.Parse(words[1], CultureInfo.InvariantCulture));
                EngineLoop.Frame();
                Input.SetAxis("Mouse ScrollWheel", 0f);
                return true;
            case "show":
                foreach (string text in Show(words[1])) Console.WriteLine("  " + text);
                return true;
            default:
                Console.WriteLine("unknown action: " + line);
                return true;
        }
        EngineLoop.Frame();
        return true;
    }

    /// <summary>The texts of the active labels under a path (not those faded out: a widget on the way up at alpha 0).</summary>
    public static List<string> Show(string path)
    {
        List<string> texts = new List<string>();
        foreach (UILabel label in Find(path).GetComponentsInChildren<UILabel>())
            if (label.enabled && Array.TrueForAll(label.GetComponentsInParent<UIWidget>(), w => w.alpha > 0.001f)) texts.Add(label.text);
        return texts;
    }

    static GameObject Find(string path)
    {
        GameObject go = GameObject.Find(path);
        if (go == null) throw new ArgumentException("no active object at " + path);
        return go;
    }
}
