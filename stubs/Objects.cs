// Stand-in for the Unity engine: not Unity's code. Objects, game objects, components, behaviours,
// coroutines, and the hierarchy of transforms.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Method)] public class RPC : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HideInInspector : Attribute { }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => !(o is null) && !o.destroyed;
        public static bool operator ==(Object a, Object b) => a is null || a.destroyed ? b is null || b.destroyed : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object o) { Destroy(o, 0); }
        public static void Destroy(Object o, float t)
        {
            if (o) Peer.Current.toDestroy.Add((o, Time.time + t));
        }

        internal virtual void DestroyNow() { destroyed = true; }

        /// <summary>
        /// Only game objects can be instantiated here, and passing a component fails the cast;
        /// Unity clones the component's game object and returns the copied component.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            ((GameObject)original).Copy(position, rotation, null);
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal readonly Peer peer;
        internal bool inScene = true;
        bool isActive = true;
        public string tag = "Untagged";
        public int layer;

        public GameObject(string name)
        {
            this.name = name;
            peer = Peer.Current;
            peer.objects.Add(this);
            AddComponent<Transform>();
        }

        public bool active
        {
            get => isActive;
            // Deactivating stops coroutines as in Unity, but no OnDisable or OnEnable is sent
            // here.
            set
            {
                if (isActive == value) return;
                isActive = value;
                if (!value) foreach (var b in components.OfType<MonoBehaviour>()) b.StopAllCoroutines();
            }
        }

        public Transform transform => (Transform)components[0];
        public Rigidbody rigidbody => GetComponent<Rigidbody>();
        public Collider collider => GetComponent<Collider>();
        public Renderer renderer => GetComponent<Renderer>();
        public Animation animation => GetComponent<Animation>();
        public NetworkView networkView => GetComponent<NetworkView>();
        public ParticleEmitter particleEmitter => GetComponent<ParticleEmitter>();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (inScene)
            {
                peer.toAwake.Add(c);
                if (!peer.loading && active) peer.AwakePending();
            }
            return c;
        }

        public Component GetComponent(Type type) => components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.destroyed);
        public T GetComponent<T>() where T : Component => (T)GetComponent(typeof(T));

        /// <summary>
        /// Inactive children are included here, unlike Unity, whose default leaves them out.
        /// </summary>
        public T[] GetComponentsInChildren<T>() where T : Component => Tree().SelectMany(o => o.components).OfType<T>().ToArray();

        internal void SendMessage(string message, object[] args, bool require)
        {
            bool got = false;
            foreach (var c in components.ToList()) got |= Peer.Send(c, message, args);
            if (require && !got) Peer.Current.Error($"SendMessage {message} has no receiver!");
        }

        /// <summary>A physics message: disabled behaviours don't get it.</summary>
        internal void Notify(string message, object arg)
        {
            foreach (var c in components.ToList())
                if (!(c is Behaviour b && !b.enabled)) Peer.Send(c, message, arg);
        }

        /// <summary>The object and all below it, parents first.</summary>
        internal IEnumerable<GameObject> Tree() =>
            new[] { this }.Concat(transform.children.SelectMany(t => t.gameObject.Tree()));

        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var o in Peer.Current.objects.Where(o => o.name == parts[0] && !o.destroyed))
            {
                var t = o.transform;
                for (int i = 1; i < parts.Length && t != null; i++)
                    t = t.children.FirstOrDefault(c => c.name == parts[i] && !c.destroyed);
                if (t != null && t.gameObject.active) return t.gameObject;
            }
            return null;
        }

        /// <summary>
        /// An undefined tag just gives null here, unlike Unity, which throws.
        /// </summary>
        public static GameObject FindWithTag(string tag) =>
            Peer.Current.objects.FirstOrDefault(o => o.tag == tag && o.active && !o.destroyed);

        /// <summary>
        /// No OnDestroy message is sent to the destroyed components, unlike Unity.
        /// </summary>
        internal override void DestroyNow()
        {
            foreach (var o in Tree().ToList()) o.Gone();
            transform.parent = null;
            peer.objects.Remove(this);
        }

        internal void Gone()
        {
            destroyed = true;
            foreach (var c in components) c.destroyed = true;
            foreach (var b in components.OfType<MonoBehaviour>()) b.StopAllCoroutines();
            peer.objects.Remove(this);
        }

        /// <summary>Copies the hierarchy and every component's serialized fields, pointing references
        /// into the hierarchy at their copies; then beforeAwake, then Main and Awake.</summary>
        internal GameObject Copy(Vector3 position, Quaternion rotation, Action<GameObject> beforeAwake)
        {
            var peer = Peer.Current;
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component, Component)>();
            GameObject Clone(GameObject source, Transform parent)
            {
                var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, isActive = source.isActive };
                map[source] = copy;
                foreach (var c in source.components)
                {
                    var cc = c is Transform ? copy.transform : (Component)Activator.CreateInstance(c.GetType());
                    if (!(c is Transform)) { cc.gameObject = copy; copy.components.Add(cc); }
                    map[c] = cc;
                    pairs.Add((c, cc));
                }
                copy.transform.localPosition = source.transform.localPosition;
                copy.transform.localRotation = source.transform.localRotation;
                if (parent != null) copy.transform.SetParent(parent, false);
                foreach (var child in source.transform.children) Clone(child.gameObject, copy.transform);
                return copy;
            }
            var root = Clone(this, null);
            root.name = name + "(Clone)";
            root.transform.position = position;
            root.transform.rotation = rotation;
            object Remap(object v) => v is Object o && map.TryGetValue(o, out var m) ? m : v;
            foreach (var (src, dst) in pairs.Where(p => !(p.Item1 is Transform)))
                for (var t = src.GetType(); t != typeof(Component) && t != null; t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        // Readonly and [NonSerialized] public fields are copied too, though Unity
                        // skips them. Apart from arrays, reference values such as lists are shared
                        // with the source instead of copied as Unity's serialization does.
                        if (!f.IsPublic && !f.IsDefined(typeof(SerializeField))) continue;
                        var value = f.GetValue(src);
                        if (value is Array a)
                        {
                            var b = (Array)a.Clone();
                            for (int i = 0; i < b.Length; i++) b.SetValue(Remap(b.GetValue(i)), i);
                            value = b;
                        }
                        f.SetValue(dst, Remap(value));
                    }
            foreach (var (_, dst) in pairs.Where(p => !(p.Item2 is Transform))) peer.toAwake.Add(dst);
            beforeAwake?.Invoke(root);
            peer.AwakePending();
            return root;
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public Transform transform => gameObject.transform;
        public Rigidbody rigidbody => gameObject.rigidbody;
        public Collider collider => gameObject.collider;
        public Renderer renderer => gameObject.renderer;
        public Animation animation => gameObject.animation;
        public NetworkView networkView => gameObject.networkView;
        public ParticleEmitter particleEmitter => gameObject.particleEmitter;
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
        public void SendMessage(string message, SendMessageOptions options) =>
            gameObject.SendMessage(message, new object[0], options == SendMessageOptions.RequireReceiver);

        internal override void DestroyNow()
        {
            // Destroying a Transform destroys its whole game object here, whereas Unity refuses
            // and logs an error.
            if (this is Transform) { gameObject.DestroyNow(); return; }
            destroyed = true;
            gameObject.components.Remove(this);
            (this as MonoBehaviour)?.StopAllCoroutines();
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here, so changing it sends no OnEnable or OnDisable, unlike Unity's
        /// property.
        /// </summary>
        public bool enabled = true;
    }

    public class Coroutine
    {
        internal IEnumerator routine;
        internal float until;
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout = true;
        internal bool started;
        readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.active)
            {
                Peer.Current.Error($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine { routine = routine };
            if (Advance(c)) routines.Add(c);
            return c;
        }

        public void StopAllCoroutines() { routines.Clear(); }

        bool Advance(Coroutine c)
        {
            bool more = false;
            Peer.Guard(() => more = c.routine.MoveNext());
            if (!more) return false;
            // Any yielded value other than WaitForSeconds, including another Coroutine, just waits
            // about one frame here.
            c.until = Time.time + (c.routine.Current is WaitForSeconds w ? w.seconds : Time.deltaTime / 2);
            return true;
        }

        internal void RunCoroutines()
        {
            foreach (var c in routines.ToList())
                if (c.until <= Time.time + 1e-4f && routines.Contains(c) && !destroyed && gameObject.active && !Advance(c))
                    routines.Remove(c);
        }
    }
}
