// Stands in for UnityEngine's small services and value types: Debug, PlayerPrefs, Application,
// Screen, Random, Color, Vector2, Vector3, CanvasGroup, Texture, Texture2D.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    // Kept as JSON in PlayerPrefs.json under persistentDataPath, read on each get, written on each set.
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Read() =>
            File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Read().ContainsKey(key);
        /// <summary>
        /// The file is written on every set, unlike Unity, which keeps changes in memory until Save
        /// or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Dictionary<string, string> all = Read();
            all[key] = value;
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(all));
        }
    }

    public enum RuntimePlatform { WindowsEditor, IPhonePlayer, WindowsPlayer, Android }

    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "PersistentData");
                Directory.CreateDirectory(path);
                return path;
            }
        }
        /// <summary>
        /// The platform is always Android here, unlike Unity, which reports the real platform.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        /// <summary>
        /// The URL is only printed, whereas Unity opens it.
        /// </summary>
        public static void OpenURL(string url) => Console.Out.WriteLine("[OpenURL] " + url);
        public static void Quit() => PlayerLoop.QuitRequested = true;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is a fixed 1080 by 1920 here, unlike Unity, which gives the real screen size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        public static int Range(int min, int max) => min >= max ? min : random.Next(min, max);
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => default;
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y) : this(x, y, 0) { }
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1;
        public bool blocksRaycasts { get; set; } = true;
        public bool interactable { get; set; } = true;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Keeps the encoded image bytes; the size comes from the PNG or JPEG header.
    public class Texture2D : Texture
    {
        byte[] encoded;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        public bool LoadImage(byte[] data)
        {
            if (!ReadSize(data, out int w, out int h)) return false;
            encoded = data;
            width = w;
            height = h;
            return true;
        }
        /// <summary>
        /// Returns the bytes given to LoadImage unchanged, so JPEG data stays JPEG, unlike Unity,
        /// which encodes the pixels as PNG.
        /// </summary>
        public byte[] EncodeToPNG() => encoded;

        static bool ReadSize(byte[] d, out int w, out int h)
        {
            w = h = 0;
            if (d == null || d.Length < 24) return false;
            if (d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
            {
                w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
                h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
                return true;
            }
            if (d[0] != 0xFF || d[1] != 0xD8) return false;
            for (int i = 2; i + 8 < d.Length;)
            {
                if (d[i] != 0xFF) { i++; continue; }
                byte m = d[i + 1];
                if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                {
                    h = d[i + 5] << 8 | d[i + 6];
                    w = d[i + 7] << 8 | d[i + 8];
                    return true;
                }
                if (m == 0xD8 || m == 0x01 || (m >= 0xD0 && m <= 0xD7) || m == 0xFF) { i += m == 0xFF ? 1 : 2; continue; }
                i += 2 + (d[i + 2] << 8 | d[i + 3]);
            }
            return false;
        }
    }
}
