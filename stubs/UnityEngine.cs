// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement) and its TextMeshPro
// package (TMPro): only the members the game's scripts call, written from those callers. Host.cs
// runs the frames and scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    // Held as Euler angles in degrees.
    public struct Quaternion
    {
        public Vector3 eulerAngles;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct LayerMask
    {
        int mask;
        public static implicit operator int(LayerMask layers) => layers.mask;
        public static implicit operator LayerMask(int mask) => new LayerMask { mask = mask };
    }

    public class SerializeField : Attribute { }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class Object
    {
        public string name;

        /// <summary>
        /// Only a null check: Unity's operator also gives false for an object that has been
        /// destroyed, while here a destroyed object still tests true.
        /// </summary>
        public static implicit operator bool(Object obj) => !(obj is null);

        // Copies the prefab with its components and their field values into the scene.
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var copy = (GameObject)original.MemberwiseClone();
            copy.prefab = false;
            copy.components = original.components.Select(c => (Component)c.MemberwiseClone()).ToList();
            copy.components.ForEach(c => c.gameObject = copy);
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Host.objects.Add(copy);
            copy.Wake();
            return copy;
        }

        // Takes effect at the end of the frame.
        public static void Destroy(Object obj) => Host.doomed.Add((GameObject)obj);

        public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;

        public static T[] FindObjectsOfType<T>() where T : Object =>
            Host.objects.Where(o => o.activeSelf).SelectMany(o => o.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf { get; private set; } = true;
        internal bool prefab, kept, dead;
        internal List<Component> components = new List<Component>();

        // A prefab stays out of the running scene; Instantiate gives a live copy.
        public GameObject(string name, bool prefab = false)
        {
            this.name = name;
            this.prefab = prefab;
            AddComponent<Transform>();
            if (!prefab) Host.objects.Add(this);
        }

        public Transform transform => GetComponent<Transform>();

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            Wake();
            return component;
        }

        /// <summary>
        /// Only records the flag and runs any pending Awake; Unity also sends OnEnable and
        /// OnDisable to the object's behaviours, which this stub never calls.
        /// </summary>
        public void SetActive(bool value)
        {
            activeSelf = value;
            Wake();
        }

        // Awake runs once, when a behaviour is on an active object in the scene.
        internal void Wake()
        {
            if (!activeSelf || prefab) return;
            foreach (var b in components.OfType<MonoBehaviour>().Where(b => !b.awake).ToArray())
            {
                b.awake = true;
                b.Send("Awake");
            }
        }

        internal void Send(string message, object argument)
        {
            foreach (var b in components.OfType<MonoBehaviour>().ToArray()) b.Send(message, argument);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public bool enabled = true;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;
        public void Rotate(float x, float y, float z) => rotation.eulerAngles += new Vector3(x, y, z);
    }

    public class MonoBehaviour : Component
    {
        internal bool awake, started;

        public void StartCoroutine(IEnumerator routine) => Host.Step(new Host.Routine { owner = this, steps = routine });

        public static void print(object message) => Console.Error.WriteLine(message);

        // Engine messages are found by name, private or not.
        internal void Send(string message, params object[] arguments)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (method != null) Host.Guard(() => method.Invoke(this, arguments));
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = new Color(1, 1, 1, 1);
    }

    public class AudioClip : Object
    {
        public float length;
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
    }

    // The stand-in's sound: a clip's name on standard output.
    public class AudioSource : Component
    {
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null) Console.Error.WriteLine("PlayOneShot was called with a null AudioClip");
            else Console.WriteLine("sound: " + clip.name);
        }
    }

    public class Rigidbody2D : Component
    {
        public float gravityScale = 1;
        internal float fall;
    }

    // A box of the given size around its transform's position.
    public class Collider2D : Component
    {
        public Vector2 size = new Vector2(1, 1);
        public bool isTrigger;

        // How far a point lies from this box grown by half a width and height.
        internal double Distance(Vector3 point, float halfWidth, float halfHeight)
        {
            var at = transform.position;
            double dx = Math.Max(Math.Abs(point.x - at.x) - size.x / 2 - halfWidth, 0);
            double dy = Math.Max(Math.Abs(point.y - at.y) - size.y / 2 - halfHeight, 0);
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }

    public class Collision2D
    {
        public GameObject gameObject { get; internal set; }
    }

    public static class Physics2D
    {
        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask) =>
            Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0 && c.Distance(point, 0, 0) < radius);
    }

    // Orthographic, half-height 5, a 16:9 view.
    public class Camera : Component
    {
        /// <summary>
        /// Gives the first camera on an active object whatever its tag; Unity's Camera.main returns
        /// the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        /// <summary>
        /// Ignores the camera's own size and aspect and always assumes a half-height of 5 and a
        /// 16:9 view, where Unity uses the camera's settings.
        /// </summary>
        public Vector3 WorldToViewportPoint(Vector3 point)
        {
            var at = transform.position;
            return new Vector3((point.x - at.x) / (10 * 16 / 9f) + 0.5f, (point.y - at.y) / 10 + 0.5f, point.z - at.z);
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    public enum KeyCode { Space, Mouse0 }

    // Holds what the host pressed for the current frame only.
    public static class Input
    {
        public static bool GetKeyDown(KeyCode key) => Host.pressed.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        // Both ends included.
        public static float Range(float min, float max) => min + (max - min) * (float)random.NextDouble();

        // max left out.
        public static int Range(int min, int max) => random.Next(min, max);
    }

    public static class Mathf
    {
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        /// <summary>
        /// Math.Clamp throws when min is greater than max, whereas Unity's Mathf.Clamp does not
        /// throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Only sets the flag that ends the host's loop; in a built Unity player the application
        /// closes.
        /// </summary>
        public static void Quit() => Host.quit = true;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => Host.pending = sceneName;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Component
    {
        public string text;
    }
}
