// The start: plays the host's part. It builds the scenes, then reads commands from standard input, one a line
// (click NAME [N], key KEY, wait SECONDS, focus off), and after each prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program {
    public static int Main(string[] args) {
        string data = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CoinsRunner");
        Directory.CreateDirectory(data);
        Host.Reset();
        Host.DataPath = data;
        Scenes.Start();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null) {
            if (line.Trim().Length == 0) continue;
            string error = Command(line);
            if (error != null) Console.WriteLine("error: " + error);
            Console.Write(ScreenText());
        }
        return 0;
    }

    // Runs one command; answers an error message, or null.
    public static string Command(string line) {
        string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        float seconds;
        int index = 0;
        switch (words[0]) {
            case "click":
                if (words.Length < 2 || words.Length > 3 || words.Length == 3 && !int.TryParse(words[2], out index)) return "usage: click NAME [N]";
                Button button = FindButton(words[1], index);
                if (button == null) return "no active button " + words[1] + (words.Length == 3 ? " " + index : "");
                Host.PressMouse();
                if (button.interactable) button.onClick.Invoke();
                Host.RunFrame();
                return null;
            case "key":
                KeyCode key;
                if (words.Length != 2 || !Enum.TryParse(words[1], out key)) return "usage: key W|UpArrow|S|DownArrow|K|Escape";
                Host.PressKey(key);
                Host.RunFrame();
                return null;
            case "wait":
                if (words.Length != 2 || !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) || seconds < 0) return "usage: wait SECONDS";
                Host.Run(seconds);
                return null;
            case "focus":
                if (words.Length != 2 || words[1] != "off") return "usage: focus off";
                Host.SendFocus(false);
                Host.RunFrame();
                return null;
            default:
                return "unknown command " + words[0] + " (click, key, wait, focus)";
        }
    }

    public static Button FindButton(string name, int index) {
        foreach (Button button in Object.FindObjectsOfType<Button>()) {
            if (button.name == name && !InHiddenDialog(button.transform) && index-- == 0) return button;
        }
        return null;
    }

    // "--- t=SECONDS", a line "dialog NAME" for each visible dialog, "NAME: text" for each active Text outside hidden dialogs.
    public static string ScreenText() {
        StringBuilder screen = new StringBuilder();
        screen.Append("--- t=").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        foreach (GameDialog dialog in Object.FindObjectsOfType<GameDialog>()) {
            if (dialog.dialogVisible) screen.Append("dialog ").Append(dialog.name).Append('\n');
        }
        foreach (Text text in Object.FindObjectsOfType<Text>()) {
            if (text.enabled && !InHiddenDialog(text.transform)) screen.Append(text.name).Append(": ").Append(text.text).Append('\n');
        }
        return screen.ToString();
    }

    static bool InHiddenDialog(Transform t) {
        for (; t != null; t = t.parent) {
            GameDialog dialog = t.GetComponent<GameDialog>();
            if (dialog != null && !dialog.dialogVisible) return true;
        }
        return false;
    }
}
