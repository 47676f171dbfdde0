// Host: the Unity player's part -- boots the game, runs the frame loop and hands it typed player/platform commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using DoozyUI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

// What the tests use to build and drive the game the same way as the program.
public static class HostGame
{
    public const float Step = 1f / 30f;
    public static GameAssets assets;

    public static bool QuitRequested => Application.quitRequested;

    // A fresh engine, the server read back from its file, the data assets, the scene builders, a seeded Random, then the boot scene and its first frame.
    public static void Boot(int seed = 1)
    {
        Player.Reset();
        PlayFab.PlayFabStandInServer.Load();
        assets = GameAssets.Build();
        Scenes.Register(assets);
        UnityEngine.Random.InitState(seed);
        SceneManager.LoadScene(Scenes.Boot);
        Frames(1);
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n && !QuitRequested; i++)
        {
            Player.Frame(Step);
        }
    }

    public static void Wait(float seconds) => Frames(Mathf.CeilToInt(seconds / Step));

    // What a button wired in the inspector does: a public method on the live component of that type.
    public static object Call(string typeName, string methodName, params string[] args)
    {
        MonoBehaviour target = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>()
            .Where(b => b.GetType().Name == typeName || b.GetType().BaseType?.Name == typeName)
            .OrderBy(b => b.GetType().Name == typeName ? 0 : 1).FirstOrDefault();
        if (target == null)
        {
            throw new ArgumentException("no live " + typeName);
        }
        foreach (MethodInfo m in target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == methodName))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (args.Length > ps.Length || ps.Skip(args.Length).Any(p => !p.HasDefaultValue))
            {
                continue;
            }
            object[] values;
            try
            {
                values = ps.Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            }
            catch (Exception)
            {
                continue;
            }
            try
            {
                return m.Invoke(target, values);
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }
        throw new ArgumentException("no " + typeName + "." + methodName + " taking (" + string.Join(", ", args) + ")");
    }

    static object Parse(string s, Type t) => t.IsEnum ? Enum.Parse(t, s, true)
        : t == typeof(System.Numerics.BigInteger) ? System.Numerics.BigInteger.Parse(s) : Convert.ChangeType(s, t, CultureInfo.InvariantCulture);

    // A touch at a world point: down on one frame, up on the next (a drag moves over frames in between).
    public static void Tap(Vector2 world) => Drag(world, world);

    public static void Drag(Vector2 from, Vector2 to)
    {
        Vector3 a = Camera.main.WorldToScreenPoint(from);
        Vector3 b = Camera.main.WorldToScreenPoint(to);
        Input.SetMouse(a, true, true, false);
        Frames(1);
        for (int i = 1; i <= 5 && from != to; i++)
        {
            Input.SetMouse(Vector3.Lerp(a, b, i / 5f), false, true, false);
            Frames(1);
        }
        Input.SetMouse(b, false, false, true);
        Frames(1);
    }

    public static void Key(KeyCode key)
    {
        Input.PressKey(key);
        Frames(1);
    }

    // A tap on the visible UI button whose object path ends with the given name; "NAME #N" takes the Nth such button
    // in the order they were made (e.g. the towers menu's buttons, in the tower collection's order).
    public static bool Click(string name)
    {
        int hash = name.LastIndexOf(" #");
        int n = hash > 0 ? int.Parse(name.Substring(hash + 2)) : 1;
        name = hash > 0 ? name.Substring(0, hash) : name;
        UIButton button = UnityEngine.Object.FindObjectsOfType<UIButton>().Where(b => Shown(b) && Path(b.transform).EndsWith(name)).Skip(n - 1).FirstOrDefault();
        if (button == null)
        {
            throw new ArgumentException("no visible button " + name);
        }
        return button.Click();
    }

    // The player types into the visible text field whose object path ends with the given name.
    public static void Type(string name, string text)
    {
        TMP_Text field = UnityEngine.Object.FindObjectsOfType<TMP_Text>().FirstOrDefault(x => Shown(x) && Path(x.transform).EndsWith(name));
        if (field == null)
        {
            throw new ArgumentException("no visible text field " + name);
        }
        field.text = text;
    }

    // The visible texts by object path, the tappable things in the level, the open UI elements and the buttons that can be clicked.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        IEnumerable<(Component, string)> texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(x => ((Component)x, x.text))
            .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(x => ((Component)x, x.text)));
        foreach ((Component c, string text) in texts.Where(x => Shown(x.Item1) && !string.IsNullOrEmpty(x.Item2)).OrderBy(x => Path(x.Item1.transform)))
        {
            sb.AppendLine("  " + Path(c.transform) + ": " + text);
        }
        // The tappable things the player sees in the level (enemies, coins, slots) at their world points, with their bars' fill.
        foreach (Collider2D c in UnityEngine.Object.FindObjectsOfType<Collider2D>().Where(x => x.enabled && Shown(x) && x.GetComponentInChildren<SpriteRenderer>() != null).OrderBy(x => Path(x.transform)))
        {
            string bars = string.Concat(c.GetComponentsInChildren<HealthBarController>().Select(b => " " + b.name + " " + Math.Round(b.blood.transform.localScale.x * 100) + "%"));
            sb.AppendLine(FormattableString.Invariant($"  {Path(c.transform)} at ({c.transform.position.x:0.00}, {c.transform.position.y:0.00}){bars}"));
        }
        IEnumerable<string> open = UnityEngine.Object.FindObjectsOfType<UIElement>().Where(e => e.isVisible && Shown(e))
            .Select(e => e.elementName + (e.elementCategory == "" ? "" : "/" + e.elementCategory));
        sb.AppendLine("  open: " + string.Join(", ", open));
        IEnumerable<string> buttons = UnityEngine.Object.FindObjectsOfType<UIButton>().Where(b => Shown(b) && b.Interactable).Select(b => Path(b.transform));
        sb.AppendLine("  buttons: " + string.Join(", ", buttons));
        return sb.ToString();
    }

    // Active, and under no disabled canvas.
    static bool Shown(Component c)
    {
        for (Transform t = c.transform; t != null; t = t.parent)
        {
            if (t.GetComponent<Canvas>() is Canvas canvas && !canvas.enabled)
            {
                return false;
            }
        }
        return c.gameObject.activeInHierarchy;
    }

    static string Path(Transform t) => t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
}

public static class Program
{
    const string Help = @"commands, one per line (# comments):
  frames N | wait SECONDS          run frames of 1/30 s
  call Type.Method [args]          a public handler on the live component of that type (a wired button)
  click NAME [#N]                  the visible UI button whose object path ends with NAME (the Nth of them)
  tap X Y | drag X1 Y1 X2 Y2       touch at world points
  key NAME                         press a key for a frame (e.g. Escape)
  type NAME TEXT                   type TEXT into the visible text field whose object path ends with NAME
  pause | resume | screen | quit | help";

    public static int Main(string[] args)
    {
        int seed = int.TryParse(Environment.GetEnvironmentVariable("IONIC_SEED"), out int s) ? s : 1;
        PlayFab.PlayFabStandInServer.freeRubies = long.TryParse(Environment.GetEnvironmentVariable("IONIC_FREE_RUBIES"), out long rubies) ? rubies : 0;
        HostGame.Boot(seed);
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        string line;
        while (!HostGame.QuitRequested && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#"))
            {
                continue;
            }
            Console.WriteLine("> " + line);
            string url = Application.lastOpenedURL;
            try
            {
                if (!Run(line.Split(' ', StringSplitOptions.RemoveEmptyEntries)))
                {
                    break;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e.Message);
            }
            if (Application.lastOpenedURL != url)
            {
                Console.WriteLine("the browser opens " + Application.lastOpenedURL);
            }
        }
        if (HostGame.QuitRequested)
        {
            Console.WriteLine("the game quit");
        }
        // Quitting, the game asking to quit and the end of the input all close the app.
        Player.ApplicationQuit();
        return 0;
    }

    static bool Run(string[] w)
    {
        switch (w[0])
        {
            case "frames":
                HostGame.Frames(int.Parse(w[1]));
                break;
            case "wait":
                HostGame.Wait(F(w[1]));
                break;
            case "call":
                int dot = w[1].LastIndexOf('.');
                object result = HostGame.Call(w[1].Substring(0, dot), w[1].Substring(dot + 1), w.Skip(2).ToArray());
                if (result != null)
                {
                    Console.WriteLine("= " + result);
                }
                break;
            case "tap":
                HostGame.Tap(new Vector2(F(w[1]), F(w[2])));
                break;
            case "drag":
                HostGame.Drag(new Vector2(F(w[1]), F(w[2])), new Vector2(F(w[3]), F(w[4])));
                break;
            case "click":
                Console.WriteLine(HostGame.Click(string.Join(" ", w.Skip(1))) ? "clicked" : "not clickable");
                break;
            case "key":
                HostGame.Key((KeyCode)Enum.Parse(typeof(KeyCode), w[1], true));
                break;
            case "type":
                HostGame.Type(w[1], string.Join(" ", w.Skip(2)));
                break;
            case "pause":
            case "resume":
                Player.ApplicationPause(w[0] == "pause");
                break;
            case "screen":
                Console.Write(HostGame.Screen());
                break;
            case "quit":
                return false;
            default:
                Console.WriteLine(Help);
                break;
        }
        return true;
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);
}
