// Stand-in for the Unity engine: not Unity's code. The immediate-mode GUI as a record of what each frame
// drew, input, the screen, media placeholders, settings, the log and the application.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Texture2D : Object { public Texture2D(string name) { this.name = name; } }
    public class GUISkin : Object { public GUISkin(string name) { this.name = name; } }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    public enum EventType { Layout, Repaint, KeyDown }
    public enum KeyCode { None, Return = 13 }

    public class Event
    {
        public EventType type;
        public KeyCode keyCode;
        public static Event current { get; internal set; } = new Event();
    }

    public static class GUI
    {
        static Peer peer;
        static Vector2 offset;
        internal static bool focusSeen;
        public static bool changed;
        public static GUISkin skin = new GUISkin("default skin");
        public delegate void WindowFunction(int id);

        internal static void BeginFrame(Peer p)
        {
            peer = p;
            focusSeen = false;
            changed = false;
            Event.current = new Event { type = p.enter ? EventType.KeyDown : EventType.Repaint, keyCode = p.enter ? KeyCode.Return : KeyCode.None };
        }

        static Rect Draw(string kind, Rect r, string text)
        {
            var at = new Rect(r.x + offset.x, r.y + offset.y, r.width, r.height);
            peer.gui.Add(new GuiEntry { kind = kind, rect = at, text = text });
            return at;
        }

        static bool Clicked(Rect at) => peer.click is Vector2 c && at.Contains(c);

        public static void Label(Rect r, string text) { Draw("Label", r, text); }
        public static void Label(Rect r, Texture2D image) { Draw("Label", r, image ? image.name : ""); }
        public static void Box(Rect r, string text) { Draw("Box", r, text); }
        public static bool Button(Rect r, string text) => Clicked(Draw("Button", r, text));
        public static bool Button(Rect r, Texture2D image) => Clicked(Draw("Button", r, image ? image.name : ""));

        public static int Toolbar(Rect r, int selected, Texture2D[] images)
        {
            var at = Draw("Toolbar", r, string.Join("|", images.Select(i => i ? i.name : "")) + " selected " + selected);
            if (!Clicked(at) || images.Length == 0) return selected;
            int cell = Math.Min(images.Length - 1, (int)((peer.click.Value.x - at.x) * images.Length / at.width));
            changed = true;
            return cell;
        }

        public static string TextField(Rect r, string text)
        {
            var at = Draw("TextField", r, text);
            var id = (at.x, at.y);
            if (Clicked(at)) peer.focus = id;
            if (!id.Equals(peer.focus)) return text;
            focusSeen = true;
            if (peer.typed == null) return text;
            changed = true;
            peer.gui[peer.gui.Count - 1].text = text + peer.typed;
            return text + peer.typed;
        }

        public static Rect Window(int id, Rect r, WindowFunction func, string title)
        {
            Draw("Window", r, title);
            var saved = offset;
            offset = new Vector2(offset.x + r.x, offset.y + r.y);
            try { func(id); }
            finally { offset = saved; }
            return r;
        }

        public static void UnfocusWindow() { peer.focus = null; }
    }

    public static class Input
    {
        public static bool GetButton(string name) => Peer.Current.held.Contains(name);
        public static bool GetButtonUp(string name) => Peer.Current.released.Contains(name);
        public static float GetAxis(string name) => Peer.Current.axes.TryGetValue(name, out var v) ? v : 0;
        public static Vector3 mousePosition => Peer.Current.mouse;
    }

    public static class Screen
    {
        /// <summary>
        /// This stub has a fixed 800 x 600 screen; Unity reports the real window size.
        /// </summary>
        public static int width => 800;
        public static int height => 600;
        public static bool showCursor = true;
    }

    public static class QualitySettings { public static int maxQueuedFrames = 2; }

    public static class Debug
    {
        public static void Log(object message) { Peer.Current.Log(message?.ToString()); }
    }

    public static class Application
    {
        public static int loadedLevel => Peer.Current.loadedLevel;
        public static void LoadLevel(int index) { Peer.Current.levelToLoad = index; }
        /// <summary>
        /// This stub only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Peer.Current.Log("OpenURL " + url); }
    }

    /// <summary>
    /// This stub keeps values per peer in memory; Unity saves them so they persist between runs.
    /// </summary>
    public static class PlayerPrefs
    {
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => Peer.Current.prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) { Peer.Current.prefs[key] = value; }
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Peer.Current.prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) { Peer.Current.prefs[key] = value; }
    }

    public class Renderer : Component { public bool enabled = true; }
    public class TextMesh : Component { public string text = ""; }

    /// <summary>Playing a clip puts the bones below back in the pose they had when the model was made.</summary>
    public class Animation : Behaviour
    {
        public string playing;
        readonly List<(Transform, Vector3, Quaternion)> pose = new List<(Transform, Vector3, Quaternion)>();
        void Awake()
        {
            foreach (var t in gameObject.GetComponentsInChildren<Transform>().Skip(1)) pose.Add((t, t.localPosition, t.localRotation));
        }
        /// <summary>
        /// In this stub, Play snaps the bones back to the stored pose and always returns true.
        /// Unity plays the named clip over time and returns false when it cannot play.
        /// </summary>
        public bool Play(string clip)
        {
            playing = clip;
            foreach (var (t, p, r) in pose) { t.localPosition = p; t.localRotation = r; }
            return true;
        }
        public void Stop() { playing = null; }
        public bool IsPlaying(string clip) => playing == clip;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float until = -1;
        public bool isPlaying => clip != null && Time.time < until;
        public void Play() { until = Time.time + (clip ? clip.length : 0); }
        public void Stop() { until = -1; }
        /// <summary>
        /// Both methods do nothing in this stub; Unity plays the clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
    }

    public struct Particle
    {
        public Vector3 position, velocity;
        public float energy, startEnergy, size;
    }

    public class ParticleEmitter : Component
    {
        public int emitted;
        public Particle[] particles = new Particle[0];
        /// <summary>
        /// This stub only counts calls and creates no particles, unlike Unity's Emit.
        /// </summary>
        public void Emit() { emitted++; }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;

        public static Camera main => Peer.Current.objects.Where(o => o.tag == "MainCamera" && o.active)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c && c.enabled);

        /// <summary>A ray from the camera through a screen point (bottom-left origin).</summary>
        public Ray ScreenPointToRay(Vector3 p)
        {
            float t = (float)Math.Tan(fieldOfView * Math.PI / 360);
            float aspect = (float)Screen.width / Screen.height;
            var d = new Vector3((2 * p.x / Screen.width - 1) * t * aspect, (2 * p.y / Screen.height - 1) * t, 1);
            return new Ray(transform.position, transform.rotation * d);
        }
    }
}
