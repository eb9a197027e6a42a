// Stand-in for Unity's value types and services (vectors, Debug, Time, Application, Screen, assets, attributes).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine.AddressableAssets;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float magnitude => MathF.Sqrt(x * x + y * y);

        public void Normalize()
        {
            var m = magnitude;
            if (m > 0) this = this / m;
        }

        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return a + (b - a) * t;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        /// <summary>
        /// Each component must match exactly here, whereas Unity's == treats vectors within about
        /// 1e-5 of each other as equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object other) => other is Vector3 v && this == v;
        public override int GetHashCode() => HashCode.Combine(x, y, z);
    }

    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float x, float y, float width, float height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public Vector2 min => new Vector2(x, y);
        public Vector2 max => new Vector2(x + width, y + height);
    }

    public struct Color
    {
    }

    public struct Resolution
    {
        public int width;
        public int height;
        public int refreshRate;
    }

    public enum SystemLanguage
    {
        ChineseTraditional,
        English,
        Japanese
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    /// <summary>Each log is one line on standard output.</summary>
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogWarning(object message) => Log($"[Warning] {message}");
        public static void LogError(object message) => Log($"[Error] {message}");
        public static void LogErrorFormat(string format, params object[] args) => LogError(string.Format(format, args));
    }

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>The player's version, as the start sets it.</summary>
        public static string version { get; set; }

        public static SystemLanguage systemLanguage { get; } = CultureInfo.CurrentUICulture.Name switch
        {
            "zh-TW" or "zh-HK" or "zh-Hant" => SystemLanguage.ChineseTraditional,
            var n when n.StartsWith("ja") => SystemLanguage.Japanese,
            _ => SystemLanguage.English
        };

        /// <summary>Under the user's ApplicationData, as Unity's is on desktops, unless the start sets another.</summary>
        public static string persistentDataPath
        {
            get => _persistentDataPath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                "unity3d", "ZALRORA", "Launcher");
            set => _persistentDataPath = value;
        }

        /// <summary>
        /// Only logs the URL, whereas Unity opens it with the system's handler, such as a browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log($"[OpenURL] {url}");
    }

    /// <summary>The display: a few fixed modes (one size at two refresh rates); what is set is kept.</summary>
    public static class Screen
    {
        public static Resolution[] resolutions => new[]
        {
            new Resolution { width = 1280, height = 720, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 60 },
            new Resolution { width = 1920, height = 1080, refreshRate = 120 },
            new Resolution { width = 2560, height = 1440, refreshRate = 60 }
        };

        /// <summary>
        /// Always the third fixed mode, 1920x1080 at 120; Unity reports the desktop's actual mode.
        /// </summary>
        public static Resolution currentResolution => resolutions[2];
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        private static bool _fullScreen;

        public static bool fullScreen
        {
            get => _fullScreen;
            set
            {
                _fullScreen = value;
                Debug.Log($"[Screen] {width}x{height} {(value ? "full screen" : "windowed")}");
            }
        }

        /// <summary>
        /// Takes effect at once, whereas in Unity the switch happens when the current frame ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    public static class Caching
    {
        /// <summary>
        /// Deletes the Addressables cache folder and always returns true, whereas Unity clears its
        /// own cache and returns false when that cache is in use.
        /// </summary>
        public static bool ClearCache()
        {
            if (Directory.Exists(Addressables.CachePath)) Directory.Delete(Addressables.CachePath, true);
            return true;
        }
    }

    public class Texture2D : Object
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        public int width { get; }
        public int height { get; }

        /// <summary>Reads the size from a PNG's header; the pixels are not needed.</summary>
        internal static Texture2D FromPng(byte[] data)
        {
            var isPng = data.Length >= 24 && data.Take(4).SequenceEqual(new byte[] { 0x89, 0x50, 0x4E, 0x47 });
            return isPng ? new Texture2D(ReadInt(data, 16), ReadInt(data, 20)) : new Texture2D(0, 0);
        }

        private static int ReadInt(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
    }

    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        /// <summary>
        /// The pivot is ignored and the sprite takes the texture's name, whereas Unity keeps the
        /// pivot on the sprite.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { rect = rect, name = texture.name };
    }

    public class TextAsset : Object
    {
        public TextAsset(string text) => this.text = text;

        public string text { get; }
    }

    public class AssetBundle : Object
    {
    }

    public class WWWForm
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}
