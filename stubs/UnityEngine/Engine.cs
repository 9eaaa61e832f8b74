// Stand-in for the Unity engine (not Unity's code): the frame loop, script messages, coroutines,
// scenes, time, input, screen, cameras, labels and JSON, written from what the game's scripts
// call. Engine is what the host drives it by; Unity has no such class.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Advertisements;

namespace UnityEngine
{
    public static class Engine
    {
        internal class Routine
        {
            public MonoBehaviour owner;
            public string name;
            public IEnumerator body;
            public int frame;
            public float until;
            public bool done;
        }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Routine> coroutines = new List<Routine>();
        internal static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static object levelToLoad;
        static float fixedTime;

        public static int frameCount { get; private set; }
        public static bool quit { get; internal set; }
        /// <summary>What GUI.Label drew in the last frame.</summary>
        public static readonly List<string> labels = new List<string>();
        /// <summary>Exceptions thrown by the scripts; like Unity, the frame goes on after logging them.</summary>
        public static readonly List<Exception> errors = new List<Exception>();

        /// <summary>Registers a scene under the next build index.</summary>
        public static void AddScene(string name, Action build) => scenes.Add((name, build));

        /// <summary>Leaves a built object out of the scene, as a prefab that Instantiate copies.</summary>
        public static void MakePrefab(GameObject prefab)
        {
            foreach (Transform t in Hierarchy(prefab.transform)) objects.Remove(t.gameObject);
        }

        /// <summary>Destroys everything and starts again from no scene, time 0.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToArray()) Kill(o);
            destroyQueue.Clear();
            coroutines.Clear();
            scenes.Clear();
            labels.Clear();
            errors.Clear();
            levelToLoad = null;
            quit = false;
            frameCount = 0;
            fixedTime = Time.time = 0;
            Time.timeScale = 1;
            Input.Lift();
            Physics2D.Reset();
            Advertisement.Reset();
        }

        public static void Log(Exception e)
        {
            errors.Add(e);
            Console.Error.WriteLine(e);
        }

        /// <summary>One frame of 1/60 s: starts, fixed steps, updates, coroutines, GUI, end of frame.</summary>
        public static void Frame()
        {
            frameCount++;
            Time.deltaTime = Time.unscaledDeltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Advertisement.Tick();
            Starts();
            for (fixedTime += Time.deltaTime; fixedTime >= Time.fixedDeltaTime; fixedTime -= Time.fixedDeltaTime)
            {
                Send("FixedUpdate");
                Physics2D.Step();
                Starts();
            }
            Send("Update");
            Resume(false);
            labels.Clear();
            Send("OnGUI");
            Resume(true);
            foreach (Object o in destroyQueue.ToArray()) Kill(o);
            destroyQueue.Clear();
            int index = levelToLoad == null ? -1 : Index(levelToLoad);
            if (levelToLoad != null && index < 0) Log(new ArgumentException($"No scene {levelToLoad} in the build"));
            levelToLoad = null;
            if (index >= 0)
            {
                foreach (GameObject o in objects.Where(o => o.transform.parent == null && !o.kept).ToArray()) Kill(o);
                scenes[index].build();
                Application.Loaded(index);
                foreach (MonoBehaviour script in Scripts(objects.ToArray())) Invoke(script, "OnLevelWasLoaded", index);
            }
            Input.EndFrame();
        }

        /// <summary>A scene's build index, from its index or name; -1 for none.</summary>
        internal static int Index(object level) => level is int i ? (i < scenes.Count ? i : -1) : scenes.FindIndex(s => s.name == (string)level);

        public static string SceneName(int index) => scenes[index].name;

        /// <summary>Enabled scripts of active objects, in creation order.</summary>
        static IEnumerable<MonoBehaviour> Scripts(IEnumerable<GameObject> among) =>
            among.Where(o => !o.destroyed && o.activeInHierarchy).SelectMany(o => o.components.OfType<MonoBehaviour>().ToArray()).Where(s => !s.destroyed && s.enabled);

        /// <summary>Components of a type on active objects, in creation order.</summary>
        internal static IEnumerable<T> Active<T>() where T : Component =>
            objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<T>());

        internal static IEnumerable<Transform> Hierarchy(Transform root) => new[] { root }.Concat(root.children.ToArray().SelectMany(Hierarchy));

        static void Starts()
        {
            for (bool again = true; again;)
            {
                again = false;
                foreach (MonoBehaviour script in Scripts(objects.ToArray()).Where(s => !s.started).ToArray())
                {
                    script.started = again = true;
                    Invoke(script, "Start", null);
                }
            }
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour script in Scripts(objects.ToArray()).Where(s => s.started).ToArray()) Invoke(script, message, null);
        }

        /// <summary>Sends a message to every script on one object, as a collision does.</summary>
        internal static void SendTo(GameObject target, string message)
        {
            // Scripts that take a parameter in their collision or trigger message get null here,
            // unlike Unity, which passes a Collision2D or the other Collider2D.
            foreach (MonoBehaviour script in Scripts(new[] { target }).ToArray()) Invoke(script, message, null);
        }

        static MethodInfo Method(Type type, string name)
        {
            if (!methods.TryGetValue((type, name), out MethodInfo method))
            {
                for (Type t = type; method == null && t != null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                methods[(type, name)] = method;
            }
            return method;
        }

        internal static object Invoke(MonoBehaviour script, string name, object argument)
        {
            MethodInfo method = Method(script.GetType(), name);
            if (method == null) return null;
            try
            {
                return method.Invoke(script, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Log(e.InnerException);
                return null;
            }
        }

        internal static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Log(e); }
        }

        internal static void StartCoroutine(MonoBehaviour owner, string name, object argument)
        {
            if (!(Invoke(owner, name, argument) is IEnumerator body)) return;
            Routine routine = new Routine { owner = owner, name = name, body = body };
            coroutines.Add(routine);
            Step(routine);
        }

        static void Step(Routine routine)
        {
            routine.frame = frameCount;
            try
            {
                routine.done = !routine.body.MoveNext();
            }
            catch (Exception e)
            {
                Log(e);
                routine.done = true;
            }
            if (routine.body.Current is WaitForSeconds wait) routine.until = Time.time + wait.seconds;
        }

        /// <summary>Resumes the coroutines that wait for the frame's end, or else those whose wait is over.</summary>
        static void Resume(bool endOfFrame)
        {
            coroutines.RemoveAll(r => r.done || !r.owner);
            foreach (Routine routine in coroutines.ToArray())
            {
                object wait = routine.body.Current;
                if (routine.done || !routine.owner || (wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (endOfFrame || (routine.frame < frameCount && !(wait is WaitForSeconds && Time.time < routine.until))) Step(routine);
            }
        }

        static void Kill(Object o)
        {
            if (o is GameObject gameObject)
            {
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (GameObject part in Hierarchy(gameObject.transform).Select(t => t.gameObject))
                {
                    objects.Remove(part);
                    part.destroyed = true;
                    part.components.ForEach(c => c.destroyed = true);
                }
            }
            else if (o is Component component)
            {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
            }
        }
    }

    public static class Time
    {
        public static float time, deltaTime, timeScale = 1;
        /// <summary>
        /// Each frame counts as this fixed 1/60 s, whatever the real time or targetFrameRate,
        /// unlike Unity, which measures each frame's length.
        /// </summary>
        public static float unscaledDeltaTime = 1f / 60;
        public static float fixedDeltaTime = 0.02f;
    }

    public enum KeyCode { Escape }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();

        public static Touch[] touches { get; private set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);

        /// <summary>Holds one touch at a screen position until Lift.</summary>
        public static void Hold(Vector2 position) => touches = new[] { new Touch { position = position } };
        public static void Lift() => touches = new Touch[0];
        /// <summary>GetKeyDown is true for the next frame only.</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        internal static void EndFrame() => pressed.Clear();
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 800 by 480 unless set, unlike Unity, where these give the real screen or window
        /// size.
        /// </summary>
        public static int width = 800, height = 480;
    }

    public static class Application
    {
        public static string persistentDataPath;
        public static int targetFrameRate;
        public static int loadedLevel { get; private set; }
        public static string loadedLevelName { get; private set; }

        /// <summary>At the end of the frame, every object not kept by DontDestroyOnLoad goes and the scene is built.</summary>
        public static void LoadLevel(int index) => Engine.levelToLoad = index;
        public static void LoadLevel(string name) => Engine.levelToLoad = name;

        internal static void Loaded(int index)
        {
            loadedLevel = index;
            loadedLevelName = Engine.SceneName(index);
        }

        /// <summary>Builds the scene at once, on top of the loaded one.</summary>
        public static void LoadLevelAdditive(string name) => Engine.scenes[Engine.Index(name)].build();

        public static void Quit() => Engine.quit = true;
    }

    public static class QualitySettings
    {
        static int level = 5;

        public static int GetQualityLevel() => level;
        /// <summary>
        /// applyExpensiveChanges is ignored and the index is stored as given, with no settings
        /// changing, unlike Unity, which applies the quality level's settings.
        /// </summary>
        public static void SetQualityLevel(int index, bool applyExpensiveChanges) => level = index;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main => Engine.Active<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");
    }

    public static class GUI
    {
        /// <summary>
        /// The rectangle is ignored and only the text is kept for the frame, unlike Unity, which
        /// draws the label at that position.
        /// </summary>
        public static void Label(Rect position, string text) => Engine.labels.Add(text);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class WaitForEndOfFrame { }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// System.Text.Json writes public properties as well as public fields and leaves out
        /// private fields marked SerializeField, unlike Unity's JsonUtility, which writes
        /// serializable fields only.
        /// </summary>
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);

        /// <summary>Fields missing from the JSON keep their defaults; text that isn't JSON throws ArgumentException.</summary>
        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException(e.Message, e);
            }
        }
    }
}
