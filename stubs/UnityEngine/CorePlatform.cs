// Stand-in for UnityEngine (engine core): PlayerPrefs, Application, SystemInfo, Screen, Input, Resources. File-backed prefs, host-set input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public sealed class PlayerPrefs
    {
        private static string loadedFrom;
        private static Dictionary<string, int> ints = new Dictionary<string, int>();
        private static Dictionary<string, float> floats = new Dictionary<string, float>();
        private static Dictionary<string, string> strings = new Dictionary<string, string>();

        private sealed class Store
        {
            public Dictionary<string, int> ints { get; set; }
            public Dictionary<string, float> floats { get; set; }
            public Dictionary<string, string> strings { get; set; }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.DataDir, "playerprefs.json"); }
        }

        private static void EnsureLoaded()
        {
            string path = FilePath;
            if (path == loadedFrom)
            {
                return;
            }
            loadedFrom = path;
            ints = new Dictionary<string, int>();
            floats = new Dictionary<string, float>();
            strings = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                return;
            }
            try
            {
                Store s = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                ints = s.ints ?? ints;
                floats = s.floats ?? floats;
                strings = s.strings ?? strings;
            }
            catch (Exception e)
            {
                Debug.LogWarning("PlayerPrefs file unreadable, starting empty: " + e.Message);
            }
        }

        private static void Write()
        {
            string path = FilePath;
            string tmp = path + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(new Store { ints = ints, floats = floats, strings = strings }, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, path, true);
        }

        private static void Remove(string key)
        {
            ints.Remove(key);
            floats.Remove(key);
            strings.Remove(key);
        }

        public static void SetInt(string key, int value)
        {
            EnsureLoaded();
            Remove(key);
            ints[key] = value;
            // Each change rewrites the file at once, through a temporary file that then replaces
            // it, whereas Unity keeps changes in memory until Save or application quit; the other
            // setters and both deletes do the same.
            Write();
        }

        public static void SetFloat(string key, float value)
        {
            EnsureLoaded();
            Remove(key);
            floats[key] = value;
            Write();
        }

        public static void SetString(string key, string value)
        {
            EnsureLoaded();
            Remove(key);
            strings[key] = value ?? "";
            Write();
        }

        public static int GetInt(string key)
        {
            return GetInt(key, 0);
        }

        public static int GetInt(string key, int defaultValue)
        {
            EnsureLoaded();
            return ints.TryGetValue(key, out int v) ? v : defaultValue;
        }

        public static float GetFloat(string key)
        {
            return GetFloat(key, 0f);
        }

        public static float GetFloat(string key, float defaultValue)
        {
            EnsureLoaded();
            return floats.TryGetValue(key, out float v) ? v : defaultValue;
        }

        public static string GetString(string key)
        {
            return GetString(key, "");
        }

        public static string GetString(string key, string defaultValue)
        {
            EnsureLoaded();
            return strings.TryGetValue(key, out string v) ? v : defaultValue;
        }

        public static bool HasKey(string key)
        {
            EnsureLoaded();
            return ints.ContainsKey(key) || floats.ContainsKey(key) || strings.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            EnsureLoaded();
            Remove(key);
            Write();
        }

        public static void DeleteAll()
        {
            EnsureLoaded();
            ints.Clear();
            floats.Clear();
            strings.Clear();
            Write();
        }

        public static void Save()
        {
            EnsureLoaded();
            Write();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    public class Application
    {
        // Host-facing: set by Quit() and the last URL given to OpenURL().
        public static bool quitRequested;
        public static string lastOpenedURL;

        /// <summary>
        /// Settable here so the host can choose the platform; in Unity this property is read-only
        /// and reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        // Folder from IONIC_DATA_DIR (default ~/.ionic-host); holds playerprefs.json and device-id.
        internal static string DataDir
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("IONIC_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".ionic-host");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string persistentDataPath
        {
            // Unlike Unity's platform-chosen folders, both paths are subfolders of the data
            // folder, created if missing on every read.
            get { return Directory.CreateDirectory(Path.Combine(DataDir, "persistent")).FullName; }
        }

        public static string dataPath
        {
            get { return Directory.CreateDirectory(Path.Combine(DataDir, "data")).FullName; }
        }

        public static void Quit()
        {
            // Only sets the flag for the host to see; Unity's Quit shuts the player down.
            quitRequested = true;
        }

        public static void OpenURL(string url)
        {
            // Nothing is opened here; Unity hands the URL to the system.
            lastOpenedURL = url;
        }
    }

    public sealed class SystemInfo
    {
        // Generated once per data folder and kept in the file "device-id" there.
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Application.DataDir, "device-id");
                if (File.Exists(path))
                {
                    string id = File.ReadAllText(path).Trim();
                    if (id.Length > 0)
                    {
                        return id;
                    }
                }
                string created = Guid.NewGuid().ToString("N");
                File.WriteAllText(path, created);
                return created;
            }
        }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public sealed class Screen
    {
        // Host-facing setters: the screen size the orthographic camera maths uses.
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27,
        Space = 32,
        Q = 113
    }

    public class Input
    {
        private static readonly bool[] buttonDown = new bool[3];
        private static readonly bool[] buttonHeld = new bool[3];
        private static readonly bool[] buttonUp = new bool[3];
        private static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; private set; }

        // Host-facing: mouse state (button 0) for the next frame; buttons are cleared after that frame.
        public static void SetMouse(Vector3 screenPosition, bool down, bool held, bool up)
        {
            mousePosition = screenPosition;
            buttonDown[0] = down;
            buttonHeld[0] = held;
            buttonUp[0] = up;
        }

        // Host-facing: the key counts as pressed (GetKeyDown) during the next frame.
        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static void EndFrame()
        {
            for (int i = 0; i < 3; i++)
            {
                buttonDown[i] = false;
                // Held state is cleared too, so unlike Unity, where GetMouseButton stays true
                // while the button is down, the host must call SetMouse again for every frame the
                // button should count as held.
                buttonHeld[i] = false;
                buttonUp[i] = false;
            }
            keysDown.Clear();
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button >= 0 && button < 3 && buttonDown[button];
        }

        public static bool GetMouseButton(int button)
        {
            return button >= 0 && button < 3 && buttonHeld[button];
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button >= 0 && button < 3 && buttonUp[button];
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }
    }

    public sealed class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        // Host-facing: makes an asset loadable under a Resources path.
        public static void Register(string path, Object asset)
        {
            assets[path] = asset;
        }

        internal static void Clear()
        {
            assets.Clear();
        }

        public static Object Load(string path)
        {
            return assets.TryGetValue(path, out Object o) && o != null ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded and the operation is already done when returned, while Unity's
            // completes over later frames.
            return new AsyncOperation { progress = 1f, isDone = true };
        }
    }
}
