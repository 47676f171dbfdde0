// Stand-in for UnityEngine (engine core): the player loop (host-facing Player), lifecycle messages, coroutines, Time, Debug. No renderer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Host-facing: the host drives the engine through these calls.
    public static class Player
    {
        public static void Frame(float deltaTime)
        {
            Engine.inFrame = true;
            try
            {
                Time.Advance(deltaTime);
                SceneManager.ProcessOperations();
                Engine.RunStarts();
                foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                {
                    if (mb.started && mb.enabledCalled && !mb.destroyed)
                    {
                        Engine.Send(mb, "Update");
                    }
                }
                Engine.RunInvokes();
                Engine.RunCoroutines();
                foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
                {
                    if (mb.started && mb.enabledCalled && !mb.destroyed)
                    {
                        Engine.Send(mb, "LateUpdate");
                    }
                }
                Input.EndFrame();
                Engine.ProcessDestroyQueue();
            }
            finally
            {
                Engine.inFrame = false;
            }
            SceneManager.ProcessPendingLoads();
        }

        public static void ApplicationPause(bool paused)
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
            {
                if (mb.awoken && !mb.destroyed && mb.go.IsLive && mb.go.activeInHierarchy)
                {
                    Engine.Send(mb, "OnApplicationPause", paused);
                }
            }
        }

        /// <summary>
        /// Only OnApplicationQuit is sent here, and every object stays alive. A Unity player goes
        /// on after this message to disable and destroy its objects, calling OnDisable and
        /// OnDestroy.
        /// </summary>
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in Engine.behaviours.ToArray())
            {
                if (mb.awoken && !mb.destroyed && mb.go.IsLive && mb.go.activeInHierarchy)
                {
                    Engine.Send(mb, "OnApplicationQuit");
                }
            }
        }

        // Objects created inside build are assets/prefabs: no lifecycle, not found by FindObjectOfType, in no scene.
        public static void BuildAssets(Action build)
        {
            Engine.assetDepth++;
            try
            {
                build();
            }
            finally
            {
                Engine.assetDepth--;
            }
        }

        // Destroys everything (no callbacks) and clears scenes, queues, Time, Input, Resources. Keeps scene builders.
        public static void Reset()
        {
            foreach (GameObject go in Engine.gameObjects)
            {
                go.destroyed = true;
                foreach (Component c in go.components)
                {
                    c.destroyed = true;
                }
            }
            foreach (ScriptableObject so in Engine.scriptables)
            {
                so.destroyed = true;
            }
            Engine.gameObjects.Clear();
            Engine.behaviours.Clear();
            Engine.scriptables.Clear();
            Engine.startQueue.Clear();
            Engine.destroyQueue.Clear();
            Engine.coroutines.Clear();
            Engine.invokes.Clear();
            Engine.pending.Clear();
            Engine.scenes.Clear();
            Engine.activeScene = null;
            Engine.ddolScene = null;
            Engine.buildScene = null;
            Engine.deferDepth = 0;
            Engine.assetDepth = 0;
            SceneManager.ResetState();
            Resources.Clear();
            Time.Reset();
            Input.EndFrame();
            Application.quitRequested = false;
            Application.lastOpenedURL = null;
            Debug.errorCount = 0;
        }
    }

    internal sealed class SceneData
    {
        public string name;
        public bool loaded = true;
    }

    internal static class Engine
    {
        internal sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public float due;
            public float rate;
            public bool removed;
        }

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
        internal static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        internal static readonly List<GameObject> pending = new List<GameObject>();
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene;
        internal static SceneData ddolScene;
        internal static SceneData buildScene;
        internal static int deferDepth;
        internal static int assetDepth;
        internal static bool inFrame;
        private static readonly Dictionary<(Type, string, int), MethodInfo> methodCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static SceneData ActiveScene
        {
            get
            {
                if (activeScene == null)
                {
                    activeScene = new SceneData { name = "Untitled" };
                    scenes.Add(activeScene);
                }
                return activeScene;
            }
        }

        internal static SceneData DontDestroyScene
        {
            get
            {
                if (ddolScene == null)
                {
                    ddolScene = new SceneData { name = "DontDestroyOnLoad" };
                    scenes.Add(ddolScene);
                }
                return ddolScene;
            }
        }

        internal static void Register(GameObject go)
        {
            gameObjects.Add(go);
            if (assetDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            go.scene = buildScene ?? ActiveScene;
            if (deferDepth > 0)
            {
                go.deferred = true;
                pending.Add(go);
            }
        }

        internal static void AttachComponent(GameObject go, Component c)
        {
            go.Attach(c);
            if (c is MonoBehaviour mb && !go.isAsset)
            {
                behaviours.Add(mb);
            }
        }

        internal static void AddPending(GameObject go)
        {
            foreach (GameObject p in pending)
            {
                if (ReferenceEquals(p, go))
                {
                    return;
                }
            }
            pending.Add(go);
        }

        internal static void BeginDefer()
        {
            deferDepth++;
        }

        internal static void EndDefer()
        {
            deferDepth--;
            if (deferDepth > 0)
            {
                return;
            }
            GameObject[] list = pending.ToArray();
            pending.Clear();
            foreach (GameObject go in list)
            {
                go.deferred = false;
            }
            foreach (GameObject go in list)
            {
                UpdateActivation(go);
            }
        }

        internal static void UpdateActivation(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed && ReferenceEquals(mb.go, go))
                {
                    UpdateBehaviour(mb);
                }
            }
            foreach (Transform child in go.transformRef.children.ToArray())
            {
                UpdateActivation(child.gameObject);
            }
        }

        internal static void UpdateBehaviour(MonoBehaviour mb)
        {
            GameObject go = mb.go;
            bool objectActive = go.IsLive && go.activeInHierarchy;
            if (objectActive && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                objectActive = go.IsLive && go.activeInHierarchy && !mb.destroyed;
            }
            bool shouldEnable = objectActive && mb.enabledFlag && !mb.destroyed;
            if (shouldEnable && !mb.enabledCalled)
            {
                mb.enabledCalled = true;
                Send(mb, "OnEnable");
                if (!mb.started && !mb.startQueued)
                {
                    mb.startQueued = true;
                    startQueue.Add(mb);
                }
            }
            else if (!shouldEnable && mb.enabledCalled)
            {
                mb.enabledCalled = false;
                Send(mb, "OnDisable");
            }
            if (!objectActive)
            {
                StopCoroutines(mb);
            }
        }

        internal static MethodInfo FindMethod(Type type, string name, int paramCount)
        {
            (Type, string, int) key = (type, name, paramCount);
            if (methodCache.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == name && m.GetParameters().Length == paramCount && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            methodCache[key] = found;
            return found;
        }

        internal static void Send(MonoBehaviour mb, string message, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), message, args.Length);
            if (m != null)
            {
                // The invoked method's return value is dropped. So a Start declared as IEnumerator
                // only creates its enumerator and never runs its body, whereas Unity runs such a
                // Start as a coroutine.
                Call(mb, m, args.Length == 0 ? null : args);
            }
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        internal static void RunStarts()
        {
            MonoBehaviour[] list = startQueue.ToArray();
            startQueue.Clear();
            foreach (MonoBehaviour mb in list)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.enabledCalled)
                {
                    continue;
                }
                mb.started = true;
                Send(mb, "Start");
            }
        }

        internal static void RunInvokes()
        {
            foreach (InvokeEntry e in invokes.ToArray())
            {
                if (e.removed)
                {
                    continue;
                }
                if (e.owner.destroyed)
                {
                    e.removed = true;
                    continue;
                }
                if (Time.time >= e.due)
                {
                    if (e.rate > 0f)
                    {
                        e.due += e.rate;
                    }
                    else
                    {
                        e.removed = true;
                    }
                    Call(e.owner, e.method, null);
                }
            }
            invokes.RemoveAll(e => e.removed);
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry e in invokes)
            {
                if (ReferenceEquals(e.owner, owner) && (name == null || e.name == name))
                {
                    e.removed = true;
                }
            }
            invokes.RemoveAll(e => e.removed);
        }

        internal static void RunCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done)
                {
                    continue;
                }
                if (c.owner.destroyed || !c.owner.go.IsLive || !c.owner.go.activeInHierarchy)
                {
                    c.done = true;
                    continue;
                }
                bool ready = Time.frameCount >= c.resumeFrame && Time.time >= c.waitUntil
                    && (c.waitOp == null || c.waitOp.isDone) && (c.waitCoroutine == null || c.waitCoroutine.done);
                if (ready)
                {
                    StepCoroutine(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
        }

        internal static void StepCoroutine(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (c.done)
                {
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                    }
                    continue;
                }
                object y = top.Current;
                c.waitOp = null;
                c.waitCoroutine = null;
                c.waitUntil = 0f;
                c.resumeFrame = Time.frameCount + 1;
                if (y is IEnumerator nested)
                {
                    c.stack.Push(nested);
                    continue;
                }
                // Only WaitForSeconds, AsyncOperation, Coroutine and nested IEnumerator yields are
                // told apart. Any other value, null included, resumes on the next frame's
                // coroutine pass, whereas Unity resumes WaitForEndOfFrame later in the same frame
                // and WaitForFixedUpdate after the next physics step.
                if (y is WaitForSeconds w)
                {
                    c.waitUntil = Time.time + w.seconds;
                }
                else if (y is AsyncOperation op)
                {
                    c.waitOp = op;
                }
                else if (y is Coroutine other)
                {
                    c.waitCoroutine = other;
                }
                return;
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in coroutines)
            {
                if (ReferenceEquals(c.owner, mb))
                {
                    c.done = true;
                }
            }
        }

        internal static IEnumerable<Object> FindAll(Type type)
        {
            if (typeof(Component).IsAssignableFrom(type) || type.IsInterface || type == typeof(Object))
            {
                foreach (GameObject go in gameObjects.ToArray())
                {
                    if (go.destroyed || go.isAsset || go.scene == null || !go.scene.loaded || !go.activeInHierarchy)
                    {
                        continue;
                    }
                    foreach (Component c in go.components.ToArray())
                    {
                        if (!c.destroyed && type.IsInstanceOfType(c))
                        {
                            yield return c;
                        }
                    }
                }
            }
            if (!typeof(Component).IsAssignableFrom(type))
            {
                foreach (ScriptableObject so in scriptables.ToArray())
                {
                    if (!so.destroyed && type.IsInstanceOfType(so))
                    {
                        yield return so;
                    }
                }
            }
        }

        internal static void ProcessDestroyQueue()
        {
            if (destroyQueue.Count == 0)
            {
                return;
            }
            List<Object> due = new List<Object>();
            destroyQueue.RemoveAll(kv =>
            {
                if (kv.Value <= Time.time)
                {
                    due.Add(kv.Key);
                    return true;
                }
                return false;
            });
            foreach (Object o in due)
            {
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
            {
                return;
            }
            if (obj is GameObject go)
            {
                DestroyGameObject(go);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not allowed.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c);
            }
            else
            {
                // A ScriptableObject is only marked destroyed and dropped from the list, with no
                // messages sent. Unity calls its OnDisable and OnDestroy when it is destroyed.
                obj.destroyed = true;
                scriptables.RemoveAll(s => ReferenceEquals(s, obj));
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.enabledCalled)
                {
                    mb.enabledCalled = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                StopCoroutines(mb);
                CancelInvokes(mb, null);
                behaviours.RemoveAll(b => ReferenceEquals(b, mb));
            }
            c.destroyed = true;
            if (c.go != null)
            {
                c.go.components.RemoveAll(x => ReferenceEquals(x, c));
            }
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<MonoBehaviour> tree = new List<MonoBehaviour>();
            CollectBehaviours(go, tree);
            foreach (MonoBehaviour mb in tree)
            {
                if (mb.enabledCalled && !mb.destroyed)
                {
                    mb.enabledCalled = false;
                    Send(mb, "OnDisable");
                }
            }
            foreach (MonoBehaviour mb in tree)
            {
                if (mb.awoken && !mb.destroyed)
                {
                    Send(mb, "OnDestroy");
                }
            }
            if (go.destroyed)
            {
                return;
            }
            Transform t = go.transformRef;
            if (t.parentRef != null)
            {
                t.parentRef.children.RemoveAll(x => ReferenceEquals(x, t));
                t.parentRef = null;
            }
            MarkDestroyed(go);
            gameObjects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        private static void CollectBehaviours(GameObject go, List<MonoBehaviour> list)
        {
            foreach (Component c in go.components)
            {
                if (c is MonoBehaviour mb)
                {
                    list.Add(mb);
                }
            }
            foreach (Transform child in go.transformRef.children)
            {
                CollectBehaviours(child.gameObject, list);
            }
        }

        private static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
                if (c is MonoBehaviour mb)
                {
                    StopCoroutines(mb);
                    CancelInvokes(mb, null);
                }
            }
            foreach (Transform child in go.transformRef.children)
            {
                MarkDestroyed(child.gameObject);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            unscaledDeltaTime = dt;
            // The scaled step is never clamped here. Unity caps deltaTime at
            // Time.maximumDeltaTime, so a long host step such as 2 seconds is counted in full here
            // but cut short in Unity.
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            time = 0f;
            unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Debug
    {
        // Host-facing: true silences Log (warnings and errors still go to stderr).
        public static bool quiet;
        // Host-facing: number of LogError and LogException calls so far.
        public static int errorCount;

        public static void Log(object message)
        {
            if (!quiet)
            {
                Console.Error.WriteLine(message);
            }
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            errorCount++;
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            errorCount++;
            Console.Error.WriteLine("Exception: " + exception);
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal string methodName;
        internal bool done;
        internal int resumeFrame;
        internal float waitUntil;
        internal AsyncOperation waitOp;
        internal Coroutine waitCoroutine;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// This stub has no completed event and no priority, both of which Unity's AsyncOperation
    /// provides.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }
}
