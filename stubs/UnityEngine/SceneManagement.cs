// Stand-in for UnityEngine.SceneManagement: scenes are built by host-registered builders; loads, async loads and unloads by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public struct Scene
    {
        internal SceneData data;

        public string name
        {
            get { return data == null ? null : data.name; }
        }

        public bool isLoaded
        {
            get { return data != null && data.loaded; }
        }
    }

    public class SceneManager
    {
        private sealed class Operation
        {
            public AsyncOperation op;
            public string name;
            public LoadSceneMode mode;
            public bool unload;
            public int createdFrame;
        }

        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static readonly List<Operation> operations = new List<Operation>();
        private static readonly List<KeyValuePair<string, LoadSceneMode>> pendingLoads = new List<KeyValuePair<string, LoadSceneMode>>();

        // Host-facing: build creates the scene's GameObjects; they get Awake/OnEnable after it returns, in creation order.
        public static void RegisterScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        // Outside a frame the scene loads at once; inside a frame it loads after that frame ends (as in Unity).
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Engine.inFrame)
            {
                pendingLoads.Add(new KeyValuePair<string, LoadSceneMode>(sceneName, mode));
            }
            else
            {
                Load(sceneName, mode);
            }
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            if (!builders.ContainsKey(sceneName))
            {
                LogMissing(sceneName);
                return null;
            }
            Operation o = new Operation { op = new AsyncOperation(), name = sceneName, mode = mode, createdFrame = Time.frameCount };
            operations.Add(o);
            return o.op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            if (Find(sceneName) == null)
            {
                Debug.LogError("Scene to unload is invalid: " + sceneName);
                return null;
            }
            Operation o = new Operation { op = new AsyncOperation(), name = sceneName, unload = true, createdFrame = Time.frameCount };
            operations.Add(o);
            return o.op;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { data = Engine.ActiveScene };
        }

        public static Scene GetSceneByName(string name)
        {
            return new Scene { data = Find(name) };
        }

        private static SceneData Find(string name)
        {
            foreach (SceneData s in Engine.scenes)
            {
                if (s.name == name && s.loaded && !ReferenceEquals(s, Engine.ddolScene))
                {
                    return s;
                }
            }
            return null;
        }

        private static void LogMissing(string name)
        {
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                LogMissing(name);
                return;
            }
            if (mode == LoadSceneMode.Single)
            {
                foreach (SceneData s in Engine.scenes.ToArray())
                {
                    if (!ReferenceEquals(s, Engine.ddolScene))
                    {
                        Unload(s);
                    }
                }
            }
            SceneData scene = new SceneData { name = name };
            Engine.scenes.Add(scene);
            if (mode == LoadSceneMode.Single || Engine.activeScene == null)
            {
                Engine.activeScene = scene;
            }
            SceneData previous = Engine.buildScene;
            Engine.buildScene = scene;
            Engine.BeginDefer();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                Engine.buildScene = previous;
                Engine.EndDefer();
            }
        }

        internal static void Unload(SceneData scene)
        {
            scene.loaded = false;
            Engine.scenes.RemoveAll(s => ReferenceEquals(s, scene));
            if (ReferenceEquals(Engine.activeScene, scene))
            {
                Engine.activeScene = null;
                foreach (SceneData s in Engine.scenes)
                {
                    if (!ReferenceEquals(s, Engine.ddolScene))
                    {
                        Engine.activeScene = s;
                        break;
                    }
                }
            }
            foreach (GameObject go in Engine.gameObjects.ToArray())
            {
                if (!go.destroyed && ReferenceEquals(go.scene, scene) && go.transformRef.parentRef == null)
                {
                    Engine.DestroyNow(go);
                }
            }
        }

        // Called at the start of each frame: an operation advances on a frame after the one that created it.
        internal static void ProcessOperations()
        {
            while (operations.Count > 0)
            {
                Operation o = operations[0];
                if (o.createdFrame >= Time.frameCount)
                {
                    return;
                }
                if (o.unload)
                {
                    SceneData s = Find(o.name);
                    if (s != null)
                    {
                        Unload(s);
                    }
                }
                else
                {
                    if (o.op.progress < 0.9f)
                    {
                        // Progress jumps to 0.9 on the first frame the operation is processed,
                        // where Unity's rises while the scene loads in the background.
                        o.op.progress = 0.9f;
                    }
                    if (!o.op.allowSceneActivation)
                    {
                        return;
                    }
                    Load(o.name, o.mode);
                }
                operations.RemoveAt(0);
                o.op.progress = 1f;
                o.op.isDone = true;
            }
        }

        internal static void ProcessPendingLoads()
        {
            while (pendingLoads.Count > 0)
            {
                KeyValuePair<string, LoadSceneMode> load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                Load(load.Key, load.Value);
            }
        }

        internal static void ResetState()
        {
            operations.Clear();
            pendingLoads.Clear();
        }
    }
}
