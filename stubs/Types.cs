// A stand-in for the Unity engine, not Unity itself: the value types, input, time, settings, sound
// and asset types that the game's scripts call. Sound is printed as `sound CLIP`.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
    }

    /// <summary>Keeps the Euler angles that it was made from.</summary>
    public struct Quaternion
    {
        internal Vector3 euler;
        public static Quaternion identity => default;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { euler = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public static float Repeat(float t, float length) => t - MathF.Floor(t / length) * length;
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
    }

    public enum KeyCode { Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow }

    public static class Input
    {
        /// <summary>The key that the host holds down for the current frame.</summary>
        public static KeyCode? key;
        public static bool GetKey(KeyCode k) => key == k;
        public static bool GetKeyDown(KeyCode k) => key == k;
    }

    public static class Application
    {
        public static bool quit;
        public static void Quit() { quit = true; Console.WriteLine("quit"); }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    /// <summary>Integer settings in a text file of key=value lines; Save writes it, the next start reads it.</summary>
    public static class PlayerPrefs
    {
        private static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".maze-playerprefs");
        private static Dictionary<string, int> prefs;

        public static string path { get => file; set { file = value; prefs = null; } }

        private static Dictionary<string, int> Prefs => prefs ??= File.Exists(file)
            ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]))
            : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void Save() => File.WriteAllLines(file, Prefs.Select(p => p.Key + "=" + p.Value));
    }

    /// <summary>A blank placeholder clip: only its name.</summary>
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1;
        public bool loop;
        public AudioClip clip;

        public void Play() => Console.WriteLine("sound " + clip.name + (loop ? " (loop)" : ""));
        public void PlayOneShot(AudioClip c) => Console.WriteLine("sound " + c.name);
        public void Stop() => Console.WriteLine("sound stop");
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
    }

    public class Collider : Component { }
    public class ScriptableObject : Object { }
    public class Texture2D : Object { }
    public class SerializeField : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The switch happens at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.next = sceneName;
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
