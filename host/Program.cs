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

    // A fresh engine, the data assets, the scene builders, a seeded Random, then the boot scene and its first frame.
    public static void Boot(int seed = 1)
    {
        Player.Reset();
        PlayFab.PlayFabStandInServer.Reset();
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

    // A tap on the visible UI button whose object path ends with the given name.
    public static bool Click(string name)
    {
        UIButton button = UnityEngine.Object.FindObjectsOfType<UIButton>().FirstOrDefault(b => Shown(b) && Path(b.transform).EndsWith(name));
        if (button == null)
        {
            throw new ArgumentException("no visible button " + name);
        }
        return button.Click();
    }

    // The visible texts by object path, the open UI elements and the buttons that can be clicked.
    public static string Screen()
    {
        StringBuilder sb = new StringBuilder();
        IEnumerable<(Component, string)> texts = UnityEngine.Object.FindObjectsOfType<TMP_Text>().Select(x => ((Component)x, x.text))
            .Concat(UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Select(x => ((Component)x, x.text)));
        foreach ((Component c, string text) in texts.Where(x => Shown(x.Item1) && !string.IsNullOrEmpty(x.Item2)).OrderBy(x => Path(x.Item1.transform)))
        {
            sb.AppendLine("  " + Path(c.transform) + ": " + text);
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
  click NAME                       the visible UI button whose object path ends with NAME
  tap X Y | drag X1 Y1 X2 Y2       touch at world points
  key NAME                         press a key for a frame (e.g. Escape)
  pause | resume | screen | quit | help";

    public static int Main(string[] args)
    {
        int seed = int.TryParse(Environment.GetEnvironmentVariable("IONIC_SEED"), out int s) ? s : 1;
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
                HostGame.Wait(float.Parse(w[1], CultureInfo.InvariantCulture));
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
