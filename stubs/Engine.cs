// Stand-in for the Unity engine (UnityEngine MonoBehaviour, coroutines, the frame loop, Time, Application, Screen, Debug, GUI): not the real engine; only what the game's scripts call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using TMPro;
using UnityEngine.UI;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        /// <summary>Runs the routine at once to its first yield; refused while the object is inactive.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal int yieldFrame;
        internal double until;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSecondsRealtime(float time) { seconds = time; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    /// <summary>
    /// The host's handle on the stand-in: Frame() runs one frame, Render() tells what the screen
    /// shows, Reset() forgets the world.
    /// </summary>
    public static class Engine
    {
        const double Epsilon = 1e-6;
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<string> guiLabels = new List<string>();
        internal static readonly List<string> oneShots = new List<string>();
        static double clock, fixedClock;

        sealed class Callbacks { public MethodInfo Start, Update, FixedUpdate, OnGUI, OnTriggerEnter2D; }
        static readonly Dictionary<Type, Callbacks> callbacks = new Dictionary<Type, Callbacks>();

        static Callbacks Of(MonoBehaviour b)
        {
            Type type = b.GetType();
            if (!callbacks.TryGetValue(type, out Callbacks c))
            {
                callbacks[type] = c = new Callbacks
                {
                    Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    OnGUI = Find(type, "OnGUI", 0),
                    OnTriggerEnter2D = Find(type, "OnTriggerEnter2D", 1),
                };
            }
            return c;
        }

        static MethodInfo Find(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && !x.IsGenericMethod && x.GetParameters().Length == parameters);
                if (m != null) { return m; }
            }
            return null;
        }

        /// <summary>Like the engine, an exception in a script callback is logged and the frame goes on.</summary>
        static object Call(MethodInfo method, MonoBehaviour target)
        {
            if (method == null) { return null; }
            try { return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogError(e); return null; }
        }

        static bool Runs(MonoBehaviour b) => !b.destroyed && b.enabled && b.gameObject != null && b.gameObject.activeInHierarchy;

        static bool Alive(MonoBehaviour b) => !b.destroyed && b.gameObject != null && b.gameObject.activeInHierarchy;

        static MonoBehaviour[] Behaviours() => Object.live.OfType<MonoBehaviour>().ToArray();

        public static void Frame()
        {
            Input.BeginFrame();
            Time.frameCount++;
            // Each frame advances the clock by a fixed step, 1/targetFrameRate, or 1/60 second
            // when no rate is set. Unity instead measures the real time between frames. At a
            // target of 30, every frame adds exactly 1/30 second.
            double dt = Application.targetFrameRate > 0 ? 1.0 / Application.targetFrameRate : 1.0 / 60;
            clock += dt;
            // In this stub realtimeSinceStartup is the same simulated clock as time, while Unity's
            // is wall-clock time. There is no time scale either, so deltaTime always equals
            // unscaledDeltaTime.
            Time.time = Time.realtimeSinceStartup = (float)clock;
            Time.deltaTime = Time.unscaledDeltaTime = (float)dt;

            double step = (double)(decimal)Time.fixedDeltaTime;
            while (step > 0 && fixedClock + step <= clock + Epsilon)
            {
                fixedClock += step;
                foreach (MonoBehaviour b in Behaviours())
                {
                    if (b.started && Runs(b)) { Call(Of(b).FixedUpdate, b); }
                }
                Resume(c => c.waitingOn is WaitForFixedUpdate);
            }

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started || !Runs(b)) { continue; }
                b.started = true;
                if (Call(Of(b).Start, b) is IEnumerator routine) { b.StartCoroutine(routine); }
            }

            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b)) { Call(Of(b).Update, b); }
            }

            // Here WaitForSecondsRealtime waits on the same simulated clock as WaitForSeconds. In
            // Unity it counts real time, and WaitForSeconds counts scaled time.
            Resume(c => c.yieldFrame < Time.frameCount && (c.waitingOn is WaitForSeconds || c.waitingOn is WaitForSecondsRealtime
                ? clock + Epsilon >= c.until
                : c.waitingOn is Coroutine other ? other.done
                : !(c.waitingOn is WaitForEndOfFrame || c.waitingOn is WaitForFixedUpdate)));

            guiLabels.Clear();
            foreach (MonoBehaviour b in Behaviours())
            {
                if (b.started && Runs(b)) { Call(Of(b).OnGUI, b); }
            }

            Resume(c => c.waitingOn is WaitForEndOfFrame);
        }

        /// <summary>Steps, once each, the coroutines that were waiting when the phase began and are ready.</summary>
        static void Resume(Func<Coroutine, bool> ready)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) { continue; }
                if (!Alive(c.owner)) { Stop(c); continue; }
                if (ready(c)) { Step(c); }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: the routine is null."); return null; }
            if (!Alive(owner))
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        /// <summary>Runs to the next yield; a yielded IEnumerator runs nested, then the outer one goes on.</summary>
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogError(e); Stop(c); return; }
                if (c.done) { return; }
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) { Stop(c); return; }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator inner) { c.stack.Push(inner); continue; }
                c.waitingOn = y;
                c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws) { c.until = clock + ws.seconds; }
                else if (y is WaitForSecondsRealtime wr) { c.until = clock + wr.seconds; }
                return;
            }
        }

        static void Stop(Coroutine c)
        {
            c.done = true;
            c.stack.Clear();
            coroutines.Remove(c);
        }

        /// <summary>After a deactivation, a reparenting or a Destroy: drops the coroutines whose owner no longer runs.</summary>
        internal static void OnHierarchyChanged()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!Alive(c.owner)) { Stop(c); }
            }
        }

        /// <summary>Forgets every object, coroutine, label and key, and puts clock, screen and settings back.</summary>
        public static void Reset()
        {
            Object.live.Clear();
            foreach (Coroutine c in coroutines) { c.done = true; }
            coroutines.Clear();
            guiLabels.Clear();
            oneShots.Clear();
            Input.Clear();
            Resources.ClearCache();
            clock = fixedClock = 0;
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Application.targetFrameRate = -1;
            Application.quitRequested = false;
            Screen.SetResolution(1920, 1080, false);
            GUI.depth = 0;
            Random.InitState(0);
        }

        /// <summary>What the screen shows, one item a line (see the design document).</summary>
        public static string Render()
        {
            var sb = new StringBuilder();
            sb.Append("-- screen ").Append(Screen.width).Append('x').Append(Screen.height)
              .Append(Screen.fullScreen ? " full screen" : " windowed").Append(" --");
            var sounds = new List<string>();
            foreach (GameObject root in Object.live.OfType<GameObject>().Where(g => g.transform.parent == null).ToArray())
            {
                Walk(root, sb, sounds);
            }
            foreach (string clip in sounds) { sb.Append("\n♪ ").Append(clip); }
            foreach (string clip in oneShots) { sb.Append("\n♪ ").Append(clip).Append(" (once)"); }
            oneShots.Clear();
            foreach (string label in guiLabels) { sb.Append('\n').Append(label); }
            return sb.ToString();
        }

        static void Walk(GameObject go, StringBuilder sb, List<string> sounds)
        {
            if (!go.activeSelf) { return; }
            foreach (Component c in go.components)
            {
                if (c is Image image && image.enabled && image.sprite != null)
                {
                    sb.Append("\n[").Append(image.sprite.name).Append(']');
                    Vector3 p = go.transform.position;
                    int x = (int)Math.Round(p.x), y = (int)Math.Round(p.y);
                    if (x != 0 || y != 0) { sb.Append(" @ (").Append(x).Append(", ").Append(y).Append(')'); }
                }
                else if (c is TMP_Text text && text.enabled && !string.IsNullOrEmpty(text.text))
                {
                    sb.Append('\n').Append(text.Shown());
                }
                else if (c is AudioSource source && source.isPlaying)
                {
                    sounds.Add(source.clip.name);
                }
            }
            foreach (Transform child in go.transform.children) { Walk(child.gameObject, sb, sounds); }
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor, WebGLPlayer }

    public static class Application
    {
        static string s_persistentDataPath;

        /// <summary>
        /// Always reports LinuxPlayer, unlike Unity, which reports the platform the game actually
        /// runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>Set by Quit(); the host ends its loop when it sees it.</summary>
        public static bool quitRequested { get; set; }
        public static void Quit() => quitRequested = true;

        /// <summary>Where ES3 writes: SAVE_DIR if set, else ./saves.</summary>
        public static string persistentDataPath
        {
            // Unity gives a fixed folder for each application instead. Here the path is chosen on
            // the first read and kept, and setting the property replaces it.
            get => s_persistentDataPath ??= Environment.GetEnvironmentVariable("SAVE_DIR") is string dir && dir != ""
                ? dir : Path.Combine(Environment.CurrentDirectory, "saves");
            set => s_persistentDataPath = value;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; }

        /// <summary>
        /// Takes effect at once, unlike Unity, where a resolution change happens only after the
        /// current frame ends. Width and height also start at a fixed 1920 by 1080, not the real
        /// window size.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>Writes to standard error so that standard output stays the screen.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(Text(message));
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + Text(message));
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + Text(message));
        static string Text(object message) => message == null ? "Null" : message.ToString();
    }

    public static class GUI
    {
        /// <summary>
        /// The value is stored, but nothing in this stub reads it, unlike Unity, where it orders
        /// the OnGUI drawing of different scripts. Label, below, ignores its position and keeps
        /// only the text.
        /// </summary>
        public static int depth { get; set; }
        /// <summary>Collects the label; Render shows those of the last OnGUI.</summary>
        public static void Label(Rect position, string text) => Engine.guiLabels.Add(text);
    }
}
