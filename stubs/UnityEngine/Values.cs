// Stand-in for the Unity engine's value types and static services (Color, vectors, Mathf, Random, Time, Input, Debug, Application).
// Not Unity: plain versions of what the game scripts call; the host sets Input and reads Debug and Application.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color black => new Color(0, 0, 0);
        public static Color white => new Color(1, 1, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f);
        public static Color yellow => new Color(1, 0.92156863f, 0.015686275f);
        public static Color cyan => new Color(0, 1, 1);
        public static Color green => new Color(0, 1, 0);
        public static Color clear => new Color(0, 0, 0, 0);
        // Unity compares colours within a small epsilon
        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 9.99999944E-11f;
        }
        public static bool operator !=(Color x, Color y) => !(x == y);
        public override bool Equals(object o) => o is Color c && this == c;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        public override string ToString() => $"RGBA({r:F3}, {g:F3}, {b:F3}, {a:F3})";
    }

    [StructLayout(LayoutKind.Sequential)]
    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static bool operator ==(Vector3 a, Vector3 b)
        {
            var d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z < 9.99999944E-11f;
        }
        public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
        public override bool Equals(object o) => o is Vector3 v && this == v;
        public override int GetHashCode() => (x, y, z).GetHashCode();
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public static Quaternion identity => new Quaternion { w = 1 };
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        /// <summary>Stand-in only: the host may seed it for a repeatable run.</summary>
        public static System.Random Source = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : Source.Next(min, max);
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { B, D, F, G, Q, R, T, Escape, LeftControl, LeftShift, RightControl, RightShift }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static readonly HashSet<string> buttonsPressed = new HashSet<string>();
        public static Vector3 mousePosition { get; set; }

        public static bool GetKey(KeyCode key) => held.Contains(key) || pressed.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressed.Contains(key);
        public static bool GetButtonDown(string button) => buttonsPressed.Contains(button);

        /// <summary>Stand-in only: the key goes down in the next frame (GetKeyDown true in that frame only).</summary>
        public static void Press(KeyCode key) => pressed.Add(key);
        /// <summary>Stand-in only: a key held down or let go.</summary>
        public static void Hold(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        /// <summary>Stand-in only: a button ("Fire1") pressed in the next frame.</summary>
        public static void PressButton(string button) => buttonsPressed.Add(button);

        internal static void EndFrame() { pressed.Clear(); buttonsPressed.Clear(); }
        internal static void Clear() { EndFrame(); held.Clear(); mousePosition = Vector3.zero; }
    }

    public static class Debug
    {
        /// <summary>Stand-in only: every exception or error logged, for the host to read (plain messages are not kept).</summary>
        public static readonly List<string> Errors = new List<string>();
        public static void Log(object message) { }
        public static void LogError(object message) { Errors.Add(message?.ToString()); Console.Error.WriteLine(message); }
        public static void LogException(Exception e) => LogError(e);
    }

    public static class Application
    {
        /// <summary>Stand-in only: true once the game asked to quit.</summary>
        public static bool HasQuit { get; internal set; }
        public static void Quit() => HasQuit = true;
        public static string persistentDataPath => System.IO.Path.Combine(System.IO.Path.GetTempPath(), "PaintBattle");
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        int index;
        internal Scene(int index) { this.index = index; }
        public int buildIndex => index;
        public GameObject[] GetRootGameObjects() =>
            index == SceneManager.activeIndex ? System.Linq.Enumerable.ToArray(Engine.Roots()) : new GameObject[0];
    }

    public static class SceneManager
    {
        internal static int activeIndex;
        /// <summary>Stand-in only: the build index the game last asked to load (scenes are not written, so it is only recorded).</summary>
        public static int? LastLoadedIndex { get; internal set; }
        public static Scene GetActiveScene() => new Scene(activeIndex);
        public static Scene GetSceneByBuildIndex(int index) => new Scene(index);
        public static void LoadScene(int index) { LastLoadedIndex = index; Engine.pendingScene = index; }
    }
}

// the scripts import this namespace and use none of it; one type makes it exist
namespace UnityEngine.Animations { public class PositionConstraint : Behaviour { } }
