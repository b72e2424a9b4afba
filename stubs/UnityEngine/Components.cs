// Stand-in for the Unity engine's built-in components and assets (audio, camera, rendering, physics, textures, microphone, resources).
// Not Unity: nothing is drawn or heard; each keeps the state the scripts set, so the host can read what the screen and speakers show.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name) { this.name = name; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>Stand-in only: every clip this source played, in order.</summary>
        [NonSerialized] public List<AudioClip> Played = new List<AudioClip>();
        public void Play() { isPlaying = true; Played.Add(clip); }
        public void PlayOneShot(AudioClip oneShot) => Played.Add(oneShot);
        internal override void Cloned(Func<Object, Object> map) => Played = new List<AudioClip>();
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public class Camera : Behaviour
    {
        public static Camera main =>
            Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
    }

    public class Canvas : Behaviour { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Material(string name) { this.name = name; }
        public Material(Material source) { name = source.name; color = source.color; }
    }

    public class Renderer : Component
    {
        public Material[] materials = new Material[0];
        // each renderer has its own material instances, as Renderer.materials gives in Unity
        internal override void Cloned(Func<Object, Object> map) => materials = materials.Select(m => new Material(m)).ToArray();
    }

    public class TrailRenderer : Renderer
    {
        public Color startColor = Color.white;
        public Color endColor = Color.white;
        /// <summary>Stand-in only: how many times the trail was cleared.</summary>
        [NonSerialized] public int Cleared;
        public void Clear() => Cleared++;
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class CapsuleCollider : Component
    {
        public float radius = 0.5f;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Animator : Behaviour { }

    public enum TextureFormat { RGBA32 }

    public class Texture2D : Object
    {
        Color32[] pixels;
        public int width { get; }
        public int height { get; }
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = false)
        {
            this.width = width; this.height = height;
            pixels = new Color32[width * height];
        }
        public Color32[] GetPixels32() => (Color32[])pixels.Clone();
        public void SetPixels32(Color32[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Texture2D.SetPixels32: the array is not width * height long");
            pixels = (Color32[])colors.Clone();
        }
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) =>
            new Sprite { texture = texture, name = texture.name };
    }

    public static class Microphone
    {
        /// <summary>The recording devices; stand-in: none unless the host says this machine has one.</summary>
        public static string[] devices { get; set; } = new string[0];
    }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        /// <summary>Stand-in only: the host registers a prefab under its Resources name.</summary>
        public static void Add(string path, GameObject prefab) => prefabs[path] = Engine.MakePrefab(prefab);
        public static GameObject Load(string path) => prefabs.TryGetValue(path, out var p) ? p : null;
    }
}
