// A stand-in for the Unity engine, written from the calls that the game's scripts make: the members
// they use, a scene and a frame loop. It has no renderer and no physics engine: bodies move by their
// velocity only, and contacts are delivered by the host with GameObject.SendMessage.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
    /// <summary>The host's side: the scene's objects, its builders, the keys and the frame loop.</summary>
    public static class Engine {
        public static readonly List<GameObject> objects = new();
        public static readonly Dictionary<string, Action> scenes = new();
        public static readonly HashSet<KeyCode> held = new(), down = new();
        public static bool quitting;
        public static int frame;
        internal static readonly List<(MonoBehaviour script, string method, float due)> invokes = new();
        internal static string loading;

        public static List<T> all<T>() => objects.SelectMany(o => o.components.OfType<T>()).ToList();

        /// <summary>Runs one frame of Time.deltaTime; true when it ended by loading a scene.</summary>
        public static bool step() {
            // Scripts instantiated during the frame are not in this list, so they start in the next one.
            var scripts = all<MonoBehaviour>();
            foreach (var s in scripts.Where(s => !s.started && s.gameObject.activeInHierarchy)) {
                s.started = true;
                call(s, "Start");
            }
            // FixedUpdate runs exactly once per frame here, where Unity may run it zero or several
            // times a frame to keep its fixed step.
            each(scripts, "FixedUpdate");
            foreach (var body in all<Rigidbody2D>().Where(b => b.gameObject.activeInHierarchy))
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            each(scripts, "Update");
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList()) {
                invokes.Remove(i);
                call(i.script, i.method);
            }
            each(scripts, "LateUpdate");
            frame++;
            down.Clear();
            if (loading == null) return false;
            var name = loading;
            loading = null;
            objects.Clear();
            invokes.Clear();
            scenes[name]();
            return true;
        }

        static void each(List<MonoBehaviour> scripts, string method) {
            foreach (var s in scripts.Where(s => s.started)) call(s, method);
        }

        internal static void call(MonoBehaviour script, string method, object value = null) {
            var m = script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m == null || !script.gameObject.activeInHierarchy) return;
            try {
                m.Invoke(script, m.GetParameters().Length == 0 ? null : new[] { value });
            } catch (TargetInvocationException e) {
                // As in Unity, a script's exception is reported and the frame goes on.
                Console.Error.WriteLine(e.InnerException);
            }
        }
    }

    public class Object {
        public string name;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation) {
            var copy = new GameObject(original.name) { tag = original.tag };
            foreach (var c in original.components.Where(c => c is not Transform)) {
                var component = (Component)c.MemberwiseClone();
                component.gameObject = copy;
                copy.components.Add(component);
            }
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            copy.transform.localScale = original.transform.localScale;
            return copy;
        }
    }

    public class GameObject : Object {
        internal readonly List<Component> components = new();
        public readonly Transform transform;
        public string tag = "Untagged";
        bool active = true;

        /// <summary>Makes an object in the current scene; a prefab made this way is taken out of Engine.objects.</summary>
        public GameObject(string name) {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy => active;
        /// <summary>
        /// Only a flag: no OnEnable or OnDisable is called, unlike Unity.
        /// </summary>
        public void SetActive(bool value) => active = value;
        public bool CompareTag(string tag) => this.tag == tag;
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new() {
            var c = new T { gameObject = this };
            components.Add(c);
            return c;
        }

        /// <summary>
        /// Any tag string is accepted and an unmatched one gives null, where Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.objects.FirstOrDefault(o => o.active && o.tag == tag);

        public void SendMessage(string methodName, object value) {
            foreach (var s in components.OfType<MonoBehaviour>().ToList()) Engine.call(s, methodName, value);
        }
    }

    public class Component : Object {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component {
        internal bool started;

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }

    public class Transform : Component {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public void Rotate(Vector3 eulers) => rotation.eulerAngles += eulers;
    }

    public struct Quaternion {
        public Vector3 eulerAngles;
    }

    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);

        public static float Distance(Vector2 a, Vector2 b) => MathF.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => a + (b - a) * Math.Clamp(t, 0, 1);
        public override string ToString() => FormattableString.Invariant($"({x:0.##}, {y:0.##})");
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    public static class Mathf {
        public static float PingPong(float t, float length) => length - Math.Abs(t % (2 * length) - length);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
    }

    public static class Time {
        /// <summary>
        /// Fixed at 0.02 s, where Unity's deltaTime varies with the frame rate.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => Engine.frame * deltaTime;
    }

    public enum KeyCode { R, UpArrow, LeftArrow, RightArrow, Escape }

    public static class Input {
        /// <summary>
        /// axisName is ignored and the arrow keys give exactly -1, 0 or 1 at once, where Unity's
        /// configured axes are smoothed.
        /// </summary>
        public static float GetAxis(string axisName) => (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0);
        public static bool GetKey(KeyCode key) => Engine.held.Contains(key);
        public static bool GetKey(string name) => GetKey(Enum.Parse<KeyCode>(name, true));
        public static bool GetKeyDown(KeyCode key) => Engine.down.Contains(key);
    }

    public static class Application {
        public static void Quit() => Engine.quitting = true;
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component {
        /// <summary>
        /// Velocity changes only by AddForce or assignment: no gravity acts, unlike Unity's
        /// Rigidbody2D with its default gravity scale.
        /// </summary>
        public Vector2 velocity;
        public float mass = 1;

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) =>
            velocity += force * ((mode == ForceMode2D.Force ? Time.deltaTime : 1) / mass);
    }

    public class Animator : Component {
        readonly Dictionary<string, int> integers = new();

        public void SetInteger(string name, int value) => integers[name] = value;
        public int GetInteger(string name) => integers.GetValueOrDefault(name);
    }

    public class AudioSource : Component {
        public AudioClip clip;
        public float volume = 1;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, where Unity turns it false once a non-looping clip
        /// ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    /// <summary>A named blank placeholder with no samples.</summary>
    public class AudioClip : Object { }

    public class SpriteRenderer : Component {
        public bool enabled = true;
    }

    public class Collider2D : Component { }

    public class Collision2D {
        public Collider2D collider;
    }
}

namespace UnityEngine.UI {
    public class Text : Component {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement {
    public static class SceneManager {
        /// <summary>At the end of the frame the scene's objects and Invokes are dropped and the scene is built anew.</summary>
        public static void LoadScene(string sceneName) => Engine.loading = sceneName;
    }
}
