// Stand-in for the Unity engine: not Unity's code. A Peer is one running copy of the game (the host's
// side, not Unity API): its scene, PlayerPrefs, input, screen, GUI record, log and network end.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class GuiEntry
    {
        public string kind;
        public Rect rect;
        public string text;
        public override string ToString() => $"{kind} [{rect.x},{rect.y},{rect.width},{rect.height}] \"{text}\"";
    }

    public class Peer
    {
        public static readonly List<Peer> All = new List<Peer>();
        public static Peer Current;
        public static Action<string> OnLog;
        static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public readonly int number;
        public readonly List<GameObject> objects = new List<GameObject>();
        public readonly List<GameObject> prefabs = new List<GameObject>();
        public readonly Dictionary<string, object> prefs = new Dictionary<string, object>();
        public readonly List<string> log = new List<string>();
        public readonly List<string> errors = new List<string>();
        public List<GuiEntry> gui = new List<GuiEntry>();
        public int loadedLevel;
        internal int levelToLoad = -1;
        internal bool loading;
        internal readonly List<Component> toAwake = new List<Component>();
        internal readonly List<(Object, float)> toDestroy = new List<(Object, float)>();
        internal readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
        // input
        internal readonly HashSet<string> held = new HashSet<string>();
        internal readonly HashSet<string> released = new HashSet<string>();
        internal readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal Vector3 mouse = new Vector3(400, 300, 0);
        internal Vector2? click;
        internal string typed;
        internal bool enter;
        internal object focus;
        // network
        internal Session session;
        internal Session connecting;
        internal int player;
        internal bool queueRunning = true;
        internal int sceneViews;
        internal readonly Queue<NetMessage> inbox = new Queue<NetMessage>();

        Peer(int number) { this.number = number; }

        public static void RegisterScene(int index, Action builder) { scenes[index] = builder; }

        /// <summary>Forgets every peer, scene, session and setting: a fresh process.</summary>
        public static void Reset()
        {
            All.Clear(); scenes.Clear(); Current = null;
            Time.time = 0; Network.Reset(); Physics.Reset(); Random.Reset();
        }

        /// <summary>Starts another copy of the game on the given scene.</summary>
        public static Peer Start(int scene)
        {
            var peer = new Peer(All.Count + 1);
            All.Add(peer);
            var previous = Current;
            Current = peer;
            peer.Load(scene);
            Current = previous ?? peer;
            return peer;
        }

        /// <summary>Runs one frame of every peer.</summary>
        public static void Step()
        {
            Time.time += Time.deltaTime;
            foreach (var peer in All.ToList())
            {
                Current = peer;
                peer.Frame();
            }
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--) Step();
        }

        // ---- host input ----
        public void Hold(string button) { held.Add(button); }
        public void Release(string button) { if (held.Remove(button)) released.Add(button); }
        public void Press(string button) { released.Add(button); }
        public void Axis(string name, float value) { axes[name] = value; }
        /// <summary>Mouse at a screen point, top-left origin.</summary>
        public void Mouse(float x, float y) { mouse = new Vector3(x, Screen.height - y, 0); }
        public void Click(float x, float y) { click = new Vector2(x, y); }
        public void Type(string text) { typed = (typed ?? "") + text; }
        public void Enter() { enter = true; }

        public IEnumerable<GameObject> Visible() => objects.Where(o => o.active && !o.destroyed &&
            (o.GetComponent<TextMesh>() != null || (o.GetComponent<Renderer>() is Renderer r && r.enabled)));

        public void Log(string line)
        {
            log.Add(line);
            OnLog?.Invoke(All.Count > 1 ? $"[peer {number}] {line}" : line);
        }

        public void Error(string line) { errors.Add(line); Log(line); }

        /// <summary>Takes an object and its children out of the scene: a prefab, which gets no messages.</summary>
        public GameObject Prefab(GameObject go)
        {
            foreach (var o in go.Tree()) { objects.Remove(o); o.inScene = false; }
            prefabs.Add(go);
            return go;
        }

        internal void Load(int index)
        {
            foreach (var o in objects.ToList()) o.Gone();
            objects.Clear(); prefabs.Clear(); touching.Clear(); toDestroy.Clear();
            sceneViews = 0;
            loadedLevel = index;
            loading = true;
            try { scenes[index](); }
            finally { loading = false; }
            foreach (var view in objects.SelectMany(o => o.components).OfType<NetworkView>())
                view.viewID = new NetworkViewID(++sceneViews, 0);
            // No OnLevelWasLoaded message follows the load, unlike Unity.
            AwakePending();
        }

        internal void AwakePending()
        {
            var list = toAwake.ToList();
            toAwake.Clear();
            foreach (var c in list.Where(c => c.gameObject.inScene && !c.destroyed))
            {
                // Main is not a Unity message. Awake also runs here on an inactive object, with no
                // OnEnable after it, whereas Unity waits until the object is active.
                Send(c, "Main");
                Send(c, "Awake");
            }
        }

        void Frame()
        {
            var all = objects.ToList();
            foreach (var b in Behaviours(all).Where(b => !b.started && b.enabled))
            {
                b.started = true;
                Send(b, "Start");
            }
            // FixedUpdate and the physics step run once per frame here, not at Unity's fixed
            // timestep, which can run them zero or several times in a frame.
            ForEnabled(all, "FixedUpdate");
            Physics.Step(this);
            Network.Process(this);
            ForEnabled(all, "Update");
            foreach (var b in Behaviours(all)) b.RunCoroutines();
            ForEnabled(all, "LateUpdate");
            gui = new List<GuiEntry>();
            GUI.BeginFrame(this);
            // OnGUI runs once per frame here, whereas Unity calls it once per GUI event, at least
            // for layout and for repaint.
            ForEnabled(all, "OnGUI");
            click = null; typed = null; enter = false; released.Clear();
            if (!GUI.focusSeen) focus = null;
            EndOfFrame();
        }

        void EndOfFrame()
        {
            var due = toDestroy.Where(d => d.Item2 <= Time.time + 1e-4f).ToList();
            foreach (var d in due) { toDestroy.Remove(d); d.Item1.DestroyNow(); }
            if (levelToLoad >= 0)
            {
                int level = levelToLoad;
                levelToLoad = -1;
                Load(level);
            }
        }

        IEnumerable<MonoBehaviour> Behaviours(List<GameObject> all) =>
            all.Where(o => o.active && !o.destroyed).SelectMany(o => o.components.ToList()).OfType<MonoBehaviour>();

        void ForEnabled(List<GameObject> all, string message)
        {
            foreach (var b in Behaviours(all).Where(b => b.enabled && b.started && !b.destroyed && b.gameObject.active))
                Send(b, message);
        }

        /// <summary>Sends a message to every component of every active scene object.</summary>
        internal void Broadcast(string message)
        {
            foreach (var o in objects.Where(o => o.active).ToList())
                o.SendMessage(message, new object[0], false);
        }

        internal static MethodInfo Method(Type type, string name, int count)
        {
            if (!methods.TryGetValue((type, name, count), out var m))
            {
                for (var t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
                methods[(type, name, count)] = m;
            }
            return m;
        }

        /// <summary>Calls a method by name; an exception is logged and kept, as the engine does.</summary>
        internal static bool Send(object target, string name, params object[] args)
        {
            var m = Method(target.GetType(), name, args.Length);
            if (m == null) return false;
            Guard(() => m.Invoke(target, args));
            return true;
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e)
            {
                while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
                Current.Error($"{e.GetType().Name}: {e.Message}\n{e.StackTrace}");
            }
        }
    }
}
