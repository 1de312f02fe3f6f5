// Stand-in for the Unity engine: the frame loop, time, the keyboard set by the host, and scene loading.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Component> components = new List<Component>();
        private static readonly List<MonoBehaviour> _toAwake = new List<MonoBehaviour>();
        private static readonly List<MonoBehaviour> _toStart = new List<MonoBehaviour>();
        private static readonly List<(MonoBehaviour owner, IEnumerator routine, float due)> _coroutines = new();

        internal static void Add(Component component)
        {
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                _toAwake.Add(behaviour);
            }
        }

        // One frame in Unity's order.
        public static void Frame()
        {
            foreach (var behaviour in _toAwake.Where(b => b.gameObject.activeInHierarchy).ToList())
            {
                _toAwake.Remove(behaviour);
                _toStart.Add(behaviour);
                Send(behaviour, "Awake");
            }

            foreach (var behaviour in _toStart.Where(b => b.enabled && b.gameObject.activeInHierarchy).ToList())
            {
                _toStart.Remove(behaviour);
                Send(behaviour, "Start");
            }

            // FixedUpdate and the physics step run exactly once per frame in this stub, whereas
            // Unity runs them zero or more times per frame according to its fixed timestep.
            Broadcast("FixedUpdate");
            Physics2D.Step();
            Broadcast("Update");
            foreach (var coroutine in _coroutines.Where(c => c.due <= Time.time).ToList())
            {
                _coroutines.Remove(coroutine);
                if (!coroutine.owner.destroyed)
                {
                    Resume(coroutine.owner, coroutine.routine);
                }
            }

            Broadcast("LateUpdate");
            Input.down.Clear();
            Time.time += Time.deltaTime;
        }

        // Sets a serialized field by name, as Unity's scene loading does.
        public static void Set(Object target, string field, object value) =>
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)!.SetValue(target, value);

        // Destroys every object, kept ones too, for a fresh start.
        public static void Reset()
        {
            SceneManager.DestroyScene(true);
            _coroutines.Clear();
            Physics2D.touching.Clear();
        }

        internal static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine.MoveNext())
            {
                _coroutines.Add((owner, routine, Time.time + ((routine.Current as WaitForSeconds)?.seconds ?? 0)));
            }
        }

        internal static void Send(GameObject gameObject, string message, params object[] args)
        {
            foreach (var behaviour in gameObject.components.OfType<MonoBehaviour>().ToList())
            {
                Send(behaviour, message, args);
            }
        }

        private static void Broadcast(string message)
        {
            foreach (var behaviour in components.OfType<MonoBehaviour>().Where(b => !_toAwake.Contains(b) && !_toStart.Contains(b)).ToList())
            {
                Send(behaviour, message);
            }
        }

        private static void Send(MonoBehaviour behaviour, string message, params object[] args)
        {
            if (behaviour.destroyed || !behaviour.gameObject.activeInHierarchy || !behaviour.enabled && message != "Awake") return;

            behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                ?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, args, null);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 seconds in this stub, whereas Unity's deltaTime is the measured length of
        /// each frame.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>
        /// Returns whatever the host last set, or 0 for an axis never set; Unity reads the input
        /// devices through its configured axes instead.
        /// </summary>
        public static float GetAxisRaw(string axisName) => _axes.GetValueOrDefault(axisName);

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        // The host's side: the keyboard.
        public static void SetAxis(string axisName, float value) => _axes[axisName] = value;

        public static void PressKey(KeyCode key) => down.Add(key);
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static Scene _active;

        public static Scene GetActiveScene() => _active;

        /// <summary>
        /// Unlike Unity, which returns an AsyncOperation and finishes loading on later frames, this
        /// stub changes scene at once: it destroys the non-kept root objects and only renames the
        /// active scene.
        /// </summary>
        public static void LoadSceneAsync(string sceneName)
        {
            DestroyScene(false);
            _active.name = sceneName;
        }

        internal static void DestroyScene(bool all)
        {
            foreach (var root in Engine.components.OfType<Transform>().Where(t => t.parent == null && (all || !t.gameObject.kept)).ToList())
            {
                Object.Destroy(root.gameObject);
            }
        }
    }
}
