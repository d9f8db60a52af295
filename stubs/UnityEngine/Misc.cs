// Stand-in for Unity's engine services and small components: Time, Input, Screen, Application, Debug, PlayerPrefs, JsonUtility, Resources, Camera, Physics2D and the rest.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Input
    {
        private static bool down, up;

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Only button 0 is tracked in this stub; Unity also reports the other mouse buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;

        internal static void Press(bool pressed)
        {
            down = pressed;
            up = !pressed;
        }

        internal static void EndFrame() => down = up = false;

        internal static void Clear()
        {
            down = up = false;
            mousePosition = default;
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;

        /// <summary>
        /// The fullscreen argument is ignored here; Unity also applies the fullscreen mode.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;
        private static string dataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn");

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
            // Unity has no setter for persistentDataPath; this stub allows one and otherwise uses
            // a folder under the system temp path.
            set => dataPath = value;
        }

        internal static void Log(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString() ?? "Null", "", LogType.Log);
        public static void LogWarning(object message) => Write(message?.ToString() ?? "Null", "", LogType.Warning);
        public static void LogError(object message) => Write(message?.ToString() ?? "Null", "", LogType.Error);
        public static void LogException(Exception exception) => Write(exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "", LogType.Exception);

        /// <summary>
        /// Logs go to standard error, and Log, LogWarning and LogError pass an empty stack trace to
        /// logMessageReceived, where Unity by default passes the caller's trace.
        /// </summary>
        private static void Write(string condition, string stackTrace, LogType type)
        {
            Console.Error.WriteLine(type == LogType.Log ? condition : type + ": " + condition + (stackTrace == "" ? "" : "\n" + stackTrace));
            Application.Log(condition, stackTrace, type);
        }
    }

    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values;
        private static string file => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);

        private static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    foreach (string line in File.Exists(file) ? File.ReadAllLines(file) : new string[0])
                    {
                        string[] parts = line.Split('\t');
                        values[parts[0]] = parts[1] == "int" ? int.Parse(parts[2], CultureInfo.InvariantCulture) : (object)float.Parse(parts[2], CultureInfo.InvariantCulture);
                    }
                }
                return values;
            }
        }

        private static void Set(string key, object value)
        {
            Values[key] = value;
            File.WriteAllLines(file, values.Select(pair => pair.Key + "\t" + (pair.Value is int ? "int" : "float") + "\t" + Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
        }
    }

    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions
        {
            IncludeFields = true,
            TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { PublicFieldsOnly } }
        };

        /// <summary>
        /// Only public fields are read and written here; Unity's JsonUtility also covers private
        /// fields marked SerializeField.
        /// </summary>
        private static void PublicFieldsOnly(JsonTypeInfo info)
        {
            for (int i = info.Properties.Count - 1; i >= 0; i--)
                if (!(info.Properties[i].AttributeProvider is FieldInfo))
                    info.Properties.RemoveAt(i);
        }

        public static T FromJson<T>(string json)
        {
            try
            {
                return JsonSerializer.Deserialize<T>(json, options);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        public static string ToJson(object obj) => obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), options);
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            if (typeof(T) == typeof(TextAsset))
            {
                string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
                return File.Exists(file) ? (T)(Object)new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) } : null;
            }
            GameObject prefab = Host.Prefab(path);
            return prefab is T t ? t : prefab?.GetComponent<T>();
        }
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public float aspect => (float)Screen.width / Screen.height;

        public static Camera main
        {
            get
            {
                foreach (Component c in Host.components)
                    if (c is Camera cam && cam && cam.enabled && cam.gameObject.activeInHierarchy && cam.gameObject.tag == "MainCamera")
                        return cam;
                return null;
            }
        }

        /// <summary>
        /// Every camera is treated as orthographic and unrotated here; Unity also handles rotation
        /// and perspective projection.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * h * aspect, c.y + (p.y / Screen.height - 0.5f) * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            float h = orthographicSize * 2;
            return new Vector3(((p.x - c.x) / (h * aspect) + 0.5f) * Screen.width, ((p.y - c.y) / h + 0.5f) * Screen.height, p.z - c.z);
        }
    }

    public struct LayerMask
    {
        internal static readonly string[] names = new string[32];

        public int value;

        static LayerMask() => ResetLayers();

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        public static int NameToLayer(string layerName) => Array.IndexOf(names, layerName);

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string n in layerNames)
                if (NameToLayer(n) >= 0)
                    mask |= 1 << NameToLayer(n);
            return mask;
        }

        internal static void ResetLayers()
        {
            Array.Clear(names);
            names[0] = "Default";
            names[1] = "TransparentFX";
            names[2] = "Ignore Raycast";
            names[4] = "Water";
            names[5] = "UI";
        }
    }

    public class Collider2D : Behaviour
    {
        internal virtual bool Contains(Vector2 point) => false;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);

        internal override bool Contains(Vector2 point)
        {
            Vector3 s = transform.lossyScale, p = transform.position;
            return Math.Abs(point.x - p.x) <= Math.Abs(size.x * s.x) / 2
                && Math.Abs(point.y - p.y) <= Math.Abs(size.y * s.y) / 2;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only whether origin lies inside an enabled collider is tested, with direction and
        /// distance ignored, and the first match in component order is returned; Unity casts along
        /// the ray and returns the nearest hit.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            foreach (Component c in Host.components)
                if (c is Collider2D col && col && col.enabled && col.gameObject.activeInHierarchy
                    && (layerMask & (1 << col.gameObject.layer)) != 0 && col.Contains(origin))
                    return new RaycastHit2D { collider = col };
            return default;
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Play and Stop do nothing in this stub; Unity starts and stops emitting particles.
        /// </summary>
        public void Play(bool withChildren = true)
        {
        }

        public void Stop(bool withChildren = true)
        {
        }
    }

    public class TextMesh : Component
    {
        public string text = "";
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Does nothing here; Unity plays the named clip.
        /// </summary>
        public void Play(string animation)
        {
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
    }

    public class SpriteRenderer : Behaviour
    {
    }

    public class AudioClip : Object
    {
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame
    {
    }

    public sealed class WaitForFixedUpdate
    {
    }
}
