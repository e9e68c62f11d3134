// The start: plays the host's part. It builds the scenes, then reads commands from standard input, one a line
// (click NAME [N], key KEY, wait SECONDS, focus off), and after each prints the screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Spine;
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
            if (button.name == name && Shown(button.transform) && index-- == 0) return button;
        }
        return null;
    }

    // "--- t=SECONDS", a line "dialog NAME" for each visible dialog, "NAME: text" for each active Text outside hidden dialogs,
    // "buttons: NAME ..." that click reaches, "image NAME SPRITE" for each image shown, and the runner and world while a run is on.
    public static string ScreenText() {
        StringBuilder screen = new StringBuilder();
        screen.Append("--- t=").Append(Time.time.ToString("0.00", CultureInfo.InvariantCulture)).Append('\n');
        foreach (GameDialog dialog in Object.FindObjectsOfType<GameDialog>()) {
            if (dialog.dialogVisible) screen.Append("dialog ").Append(dialog.name).Append('\n');
        }
        foreach (Text text in Object.FindObjectsOfType<Text>()) {
            if (text.enabled && !InHiddenDialog(text.transform)) screen.Append(text.name).Append(": ").Append(text.text).Append('\n');
        }
        List<string> buttons = new List<string>();
        foreach (Button button in Object.FindObjectsOfType<Button>()) {
            if (Shown(button.transform) && !buttons.Contains(button.name)) buttons.Add(button.name);
        }
        screen.Append("buttons: ").Append(string.Join(" ", buttons)).Append('\n');
        foreach (Image image in Object.FindObjectsOfType<Image>()) {
            if (image.enabled && image.sprite != null && Shown(image.transform)) screen.Append("image ").Append(image.name).Append(' ').Append(image.sprite.name).Append('\n');
        }
        GameWorldController world = MainController.i != null ? MainController.i.gameWorldController : null;
        if (world != null && world.gameObject.activeInHierarchy) WorldText(screen, world, MainController.i.characterController);
        return screen.ToString();
    }

    // "runner X,Y ANIMATION [sword]", then "world: NAME X,Y | ..." for what lies in the camera's view, left to right.
    static void WorldText(StringBuilder screen, GameWorldController world, CharacterController runner) {
        // Track 0 plays the run, slide or fall; a jump (track 1) or an attack (track 2) plays over it while it lasts.
        string animation = "-";
        for (int i = 0; i < 3; i++) {
            TrackEntry track = runner.skeletonAnimation.state.GetCurrent(i);
            if (track != null && (i == 0 || track.animation.Duration > 0)) animation = track.animation.name;
        }
        screen.Append("runner ").Append(Position(runner.transform)).Append(' ').Append(animation);
        screen.Append(runner.swordAnimation.gameObject.activeSelf ? " sword\n" : "\n");
        Camera camera = Camera.main;
        float left = camera.transform.position.x - camera.orthographicSize * camera.aspect;
        float right = camera.transform.position.x + camera.orthographicSize * camera.aspect;
        List<Movable> seen = new List<Movable>();
        foreach (AbstractContainer container in new AbstractContainer[] { world.obstacleContainer, world.raisedGroundContainer, world.groundContainer }) {
            for (int i = 0; i < container.transform.childCount; i++) {
                Movable movable = container.transform.GetChild(i).GetComponent<Movable>();
                Ground ground = movable as Ground;
                if (movable == null || !movable.gameObject.activeInHierarchy || ground != null && !ground.damagedGroundColliders.activeSelf) continue;
                if (movable.getRightBoundPosition() > left && movable.getLeftBoundPosition() < right) seen.Add(movable);
            }
        }
        seen.Sort((a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
        List<string> names = new List<string>();
        foreach (Movable movable in seen) names.Add((movable is Ground ? "Hole" : movable.name.Replace("(Clone)", "")) + " " + Position(movable.transform));
        screen.Append("world: ").Append(string.Join(" | ", names)).Append('\n');
    }

    static string Position(Transform t) {
        return t.position.x.ToString("0.0", CultureInfo.InvariantCulture) + "," + t.position.y.ToString("0.0", CultureInfo.InvariantCulture);
    }

    // A button or picture can be seen and clicked unless it is scaled to zero or inside a hidden dialog.
    static bool Shown(Transform t) {
        Vector3 scale = t.lossyScale;
        return scale.x != 0 && scale.y != 0 && !InHiddenDialog(t);
    }

    static bool InHiddenDialog(Transform t) {
        for (; t != null; t = t.parent) {
            GameDialog dialog = t.GetComponent<GameDialog>();
            if (dialog != null && !dialog.dialogVisible) return true;
        }
        return false;
    }
}
