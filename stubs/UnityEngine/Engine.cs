// Stand-in for the Unity engine (not Unity's code): maths, time, input, the state-only components
// and assets, PlayerPrefs, the application, logging and the web request. No drawing, no sound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public float sqrMagnitude => x * x + y * y;
        public override string ToString() => string.Format("({0:F1}, {1:F1})", x, y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public Vector3(float x, float y) : this(x, y, 0f) { }
        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);
        public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    /// <summary>A rotation; Euler angles in degrees, applied about z, then x, then y, as in Unity.</summary>
    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        public static Quaternion Euler(float x, float y, float z)
        {
            double hx = x * Mathf.Deg2Rad / 2, hy = y * Mathf.Deg2Rad / 2, hz = z * Mathf.Deg2Rad / 2;
            double cx = Math.Cos(hx), sx = Math.Sin(hx), cy = Math.Cos(hy), sy = Math.Sin(hy), cz = Math.Cos(hz), sz = Math.Sin(hz);
            return new Quaternion((float)(cy * sx * cz + sy * cx * sz), (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz), (float)(cy * cx * cz + sy * sx * sz));
        }

        public Vector3 eulerAngles
        {
            get
            {
                double ex = Math.Asin(Math.Clamp(-2 * (y * z - w * x), -1, 1));
                double ey = Math.Atan2(2 * (x * z + w * y), 1 - 2 * (x * x + y * y));
                double ez = Math.Atan2(2 * (x * y + w * z), 1 - 2 * (x * x + z * z));
                return new Vector3(Degrees(ex), Degrees(ey), Degrees(ez));
            }
        }

        static float Degrees(double radians) => (float)((radians * Mathf.Rad2Deg % 360 + 360) % 360);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1f, 1f, 1f);
        public static Color black => new Color(0f, 0f, 0f);
        public static Color red => new Color(1f, 0f, 0f);
        public static Color green => new Color(0f, 1f, 0f);
        public static Color Lerp(Color x, Color y, float t)
        {
            t = Mathf.Clamp01(t);
            return new Color(x.r + (y.r - x.r) * t, x.g + (y.g - x.g) * t, x.b + (y.b - x.b) * t, x.a + (y.a - x.a) * t);
        }
        public override string ToString() => string.Format("RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180), Rad2Deg = (float)(180 / Math.PI);
        public static float Abs(float f) => Math.Abs(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Clamp01(float f) => f < 0f ? 0f : f > 1f ? 1f : f;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static float value => (float)generator.NextDouble();
        /// <summary>The maximum is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : generator.Next(min, max);
        /// <summary>
        /// The maximum is never returned here, though Unity's float Range can return it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)generator.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float time => Host.time;
        /// <summary>The frame's seconds, scaled by timeScale.</summary>
        public static float deltaTime => Host.deltaTime;
        public static float realtimeSinceStartup => Host.realtime;
        public static int frameCount => Host.frameCount;
        public static float timeScale { get { return Host.timeScale; } set { Host.timeScale = value; } }
    }

    public static class Screen
    {
        /// <summary>
        /// Settable and fixed at 1080 by 1920, while Unity's Screen.width and height are read-only
        /// and report the real display.
        /// </summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum KeyCode { None, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow }

    public struct Touch
    {
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>The input state that the host sets (Host.SetTouches, SetMouse, SetKey).</summary>
    public static class Input
    {
        internal static Touch[] touches = new Touch[0];
        internal static bool mouseHeld;
        internal static Vector3 mouse;
        internal static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        /// <summary>
        /// Only button 0 can read as held; Unity also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static Vector3 mousePosition => mouse;
        public static bool GetKey(KeyCode key) => keys.Contains(key);
    }

    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
            // Besides printing, errors and exceptions are collected in Host.Errors, which Unity's
            // Debug does not do.
            Host.Errors.Add(message + "");
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
            Host.Errors.Add(exception.ToString());
        }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static void SetInt(string key, int value) => values[key] = value;
        public static string GetString(string key, string defaultValue = "") => values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetString(string key, string value) => values[key] = value;
        public static void DeleteAll() => values.Clear();
        /// <summary>
        /// Writes nothing, where Unity stores the preferences on disk.
        /// </summary>
        public static void Save() { }
    }

    public enum RuntimePlatform { OSXEditor, OSXPlayer, WindowsPlayer, WindowsEditor, IPhonePlayer, Android, LinuxPlayer, LinuxEditor }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum ConnectionTesterStatus { Error = -2, Undetermined = -1, PublicIPIsConnectable = 0 }

    public static class Application
    {
        /// <summary>False unless the host sets it.</summary>
        public static bool isEditor { get; set; }
        /// <summary>
        /// Settable and Android by default; Unity's Application.platform is read-only and reports
        /// where the game runs.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Any available network counts as a local network, so carrier data is never reported,
        /// unlike Unity.
        /// </summary>
        public static NetworkReachability internetReachability
            => NetworkInterface.GetIsNetworkAvailable() ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;
    }

    public static class Network
    {
        /// <summary>The test's first answer: undetermined while a network is up, an error without one.</summary>
        public static ConnectionTesterStatus TestConnection()
            => Application.internetReachability == NetworkReachability.NotReachable ? ConnectionTesterStatus.Error : ConnectionTesterStatus.Undetermined;
    }

    public static class Resources
    {
        /// <summary>Assets are plain objects here, collected with the rest.</summary>
        public static void UnloadUnusedAssets() => GC.Collect();
    }

    public class Sprite : Object { }
    public class Texture : Object { }
    public class RuntimeAnimatorController : Object { }
    /// <summary>
    /// length is a writable field of one second by default, where Unity reads a clip's length from
    /// its audio data and does not let it be set.
    /// </summary>
    public class AudioClip : Object { public float length = 1f; }

    public class Material : Object
    {
        readonly Dictionary<string, object> values;
        public Material() { values = new Dictionary<string, object>(); }
        public Material(Material source) { values = new Dictionary<string, object>(source.values); name = source.name; }
        public void SetFloat(string property, float value) => values[property] = value;
        public float GetFloat(string property) => values.TryGetValue(property, out object v) ? (float)v : 0f;
        public void SetColor(string property, Color value) => values[property] = value;
        public Color GetColor(string property) => values.TryGetValue(property, out object v) ? (Color)v : default(Color);
        public void SetTexture(string property, Texture value) => values[property] = value;
        public Texture GetTexture(string property) => values.TryGetValue(property, out object v) ? (Texture)v : null;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool ownMaterial;

        /// <summary>This renderer's own copy of its material, made on first use, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!ownMaterial) sharedMaterial = sharedMaterial ? new Material(sharedMaterial) : new Material();
                ownMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownMaterial = true; }
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    /// <summary>Keeps its parameters; no state machine runs (a trigger reads as a set bool).</summary>
    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// An unknown parameter reads as false or zero here without the warning Unity logs.
        /// </summary>
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && (bool)v;
        public void SetInteger(string name, int value) => parameters[name] = value;
        public int GetInteger(string name) => parameters.TryGetValue(name, out object v) ? (int)v : 0;
        public void SetTrigger(string name) => parameters[name] = true;
    }

    /// <summary>Plays nothing; a clip counts as playing for its length of game time.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        float playingUntil = float.NegativeInfinity;
        public bool isPlaying => Time.time < playingUntil;
        public void Play() => PlayOneShot(clip);
        public void PlayOneShot(AudioClip oneShot) => playingUntil = Math.Max(playingUntil, Time.time + (oneShot ? oneShot.length : 0f));
    }

    /// <summary>Emits nothing; it plays for its duration of game time from Play.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        public int maxParticles = 10;
        float startedAt = float.NegativeInfinity;
        public bool isPlaying => Time.time - startedAt < duration;
        public float time => isPlaying ? Time.time - startedAt : 0f;
        /// <summary>
        /// Reports maxParticles for the whole duration, where Unity counts the particles actually
        /// alive.
        /// </summary>
        public int particleCount => isPlaying ? maxParticles : 0;
        public void Play() => startedAt = Time.time;
    }

    /// <summary>A perspective camera looking along +z.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        /// <summary>
        /// Finds any camera, where Unity's Camera.main takes the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => (Camera)Object.FindObjectOfType(typeof(Camera));

        public Ray ScreenPointToRay(Vector3 position)
        {
            float half = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (2f * position.x / Screen.width - 1f) * half * Screen.width / Screen.height;
            float y = (2f * position.y / Screen.height - 1f) * half;
            // Uses only the camera's position and ignores its rotation, unlike Unity's
            // ScreenPointToRay.
            return new Ray(transform.position, new Vector3(x, y, 1f));
        }
    }

    /// <summary>A real HTTP GET in the background (HttpClient, which honours http_proxy and
    /// HttpClient.DefaultProxy).</summary>
    public class WWW
    {
        volatile bool done;

        public string url { get; }
        public string error { get; private set; }
        /// <summary>Case-insensitive keys; empty when the request failed.</summary>
        public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public bool isDone => done;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(Fetch);
        }

        async Task Fetch()
        {
            try
            {
                using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
                using (HttpResponseMessage response = await client.GetAsync(url))
                {
                    foreach (var header in response.Headers.Concat(response.Content.Headers))
                        responseHeaders[header.Key] = string.Join(", ", header.Value);
                    if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                responseHeaders.Clear();
                error = e.Message;
            }
            done = true;
        }
    }
}
