/*
 * Boots the game, then reads console lines as commands until input ends, quit is typed or the
 * engine asks to quit. Each command feeds input or advances frames through Engine and returns a
 * line to print. Render walks the active object tree into text, which the scene command prints.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The start: boots the game as the engine would and runs the frame loop on typed commands.
/// </summary>
public static class Program
{
    private const string Usage = "commands: wait S | key NAME | hold NAME | release NAME | mouse X Y | button NAME | scene | quit";

    public static void Main()
    {
        Boot();
        Console.WriteLine("Main menu loaded. " + Usage);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Blank lines are skipped. A missing argument throws IndexOutOfRangeException and a
            // bad number throws FormatException; both print the usage instead of ending the loop.
            if (words.Length == 0) continue;
            if (words[0] == "quit") break;
            try
            {
                Console.WriteLine(Run(words));
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                Console.WriteLine(Usage);
            }
        }
    }

    /// <summary>
    /// Registers prefabs and scenes, loads the tuning and the save (or starts one), then loads Main.
    /// </summary>
    public static void Boot()
    {
        // Prefabs and scenes are registered before Main is loaded, since building Main loads the
        // Menus prefabs from Resources. A failed save load starts a new save.
        Prefabs.Register();
        Scenes.Register();
        Tuning.Init();
        if (!SaveManager.Load())
        {
            SaveManager.Init();
        }
        UnityEngine.SceneManagement.SceneManager.LoadScene("Main");
    }

    public static string Run(string[] words)
    {
        switch (words[0])
        {
            case "wait":
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return $"t={Time.time:0.00}";
            case "key":
                InputFeed.Tap(words[1]);
                // A tap advances two frames' worth of time, while hold, release, mouse and button
                // advance exactly one step.
                Engine.Run(2 * Engine.FrameTime);
                return "pressed " + words[1];
            case "hold":
                InputFeed.Hold(words[1]);
                Engine.Step();
                return "holding " + words[1];
            case "release":
                InputFeed.Release(words[1]);
                Engine.Step();
                return "released " + words[1];
            case "mouse":
                InputFeed.MoveMouse(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture));
                Engine.Step();
                return $"mouse at {words[1]} {words[2]}";
            case "button":
                // Names repeat across menus, such as Back, so only active objects count, and the
                // first enabled, interactable Button among them is clicked.
                Button button = Engine.Objects.Where(go => go.name == words[1] && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.interactable);
                if (button == null) return "no active, interactable button " + words[1];
                button.onClick.Invoke();
                Engine.Step();
                return "clicked " + words[1];
            case "scene":
                return Render();
            default:
                return Usage;
        }
    }

    /// <summary>The text renderer: active objects as a tree with position, texts, fills and buttons.</summary>
    public static string Render()
    {
        var text = new StringBuilder();
        // Only parentless, active, unhidden roots are drawn; an empty scene gives an empty string.
        foreach (GameObject root in Engine.Objects.Where(go => go.transform.parent == null && go.activeInHierarchy && go.hideFlags == HideFlags.None))
        {
            Render(root.transform, 0, text);
        }
        return text.ToString().TrimEnd();
    }

    private static void Render(Transform t, int depth, StringBuilder text)
    {
        // Indents two spaces per depth. UI objects show anchoredPosition and others show their
        // world position with z dropped. A fill is printed only below 1, so full images add
        // nothing.
        text.Append(' ', depth * 2).Append(t.name).Append(' ').Append(t is RectTransform rt ? rt.anchoredPosition.ToString() : ((Vector2)t.position).ToString());
        TMP_Text label = t.GetComponent<TMP_Text>();
        if (label != null) text.Append(" \"").Append(label.text).Append('"');
        Image image = t.GetComponent<Image>();
        if (image != null && image.fillAmount < 1f) text.Append($" fill={image.fillAmount:0.00}");
        Button button = t.GetComponent<Button>();
        if (button != null) text.Append(button.interactable ? " [button]" : " [button, not interactable]");
        text.AppendLine();
        foreach (Transform child in t)
        {
            // Children are checked with activeSelf alone, since the parent is already active in
            // the hierarchy.
            if (child.gameObject.activeSelf) Render(child, depth + 1, text);
        }
    }
}
