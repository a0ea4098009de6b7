// Stand-in for the Unity engine's services and assets (not the engine): time, screen, input,
// saved settings, resources, audio, particles, lines, sprites and the camera, with only the
// members that the game's scripts and the host call. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        /// <summary>
        /// A fixed sixtieth of a second, where Unity gives the real time since the last frame.
        /// </summary>
        public static float unscaledDeltaTime => 1f / 60f;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1080 by 1920 portrait screen, where Unity reports the actual display or window
        /// size.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    public static class Application
    {
        public static int targetFrameRate;
        /// <summary>
        /// Only sets a flag for the host to read and closes nothing, unlike Unity, which shuts the
        /// player down.
        /// </summary>
        public static void Quit() => Engine.QuitRequested = true;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public enum KeyCode { None, Escape }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>This frame's input, set by the host (or a test) and cleared after the frame.</summary>
    public static class Input
    {
        static bool held, down, up, escape;
        static Vector2 delta;
        public static Vector3 mousePosition { get; private set; }
        public static Touch[] touches { get; set; } = new Touch[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static bool GetKeyDown(KeyCode key) => key == KeyCode.Escape && escape;
        /// <summary>
        /// Gives the raw pixel movement for the two mouse axes and 0 for any other name, where
        /// Unity scales mouse axes by their configured sensitivity and throws for an axis that is
        /// not set up.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse X" ? delta.x : axisName == "Mouse Y" ? delta.y : 0;

        public static void MoveMouse(Vector2 position)
        {
            delta = delta + (position - (Vector2)mousePosition);
            mousePosition = position;
        }

        public static void SetMouseButton(bool pressed)
        {
            if (pressed && !held) down = true;
            if (!pressed && held) up = true;
            held = pressed;
        }

        public static void PressEscape() => escape = true;

        internal static void EndFrame()
        {
            down = up = escape = false;
            delta = Vector2.zero;
            touches = touches.Where(t => t.phase != TouchPhase.Ended && t.phase != TouchPhase.Canceled)
                .Select(t => new Touch { position = t.position, phase = TouchPhase.Stationary }).ToArray();
        }
    }

    /// <summary>
    /// Kept in a plain text file, one key a line (key, type, value split by tabs), written on every
    /// Set. The file is named by the GAME_PREFS environment variable, by default ~/.game-prefs.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, (string type, string value)> values;

        static readonly string FilePath = Environment.GetEnvironmentVariable("GAME_PREFS")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-prefs");

        static Dictionary<string, (string type, string value)> Values
        {
            get
            {
                if (values != null) return values;
                values = new Dictionary<string, (string, string)>();
                if (File.Exists(FilePath))
                    foreach (var parts in File.ReadAllLines(FilePath).Select(l => l.Split('\t', 3)).Where(p => p.Length == 3))
                        values[parts[0]] = (parts[1], parts[2]);
                return values;
            }
        }

        /// <summary>
        /// Rewrites the whole file on every Set, where Unity keeps changes in memory until Save is
        /// called or the application quits.
        /// </summary>
        static void Set(string key, string type, string value)
        {
            Values[key] = (type, value);
            File.WriteAllLines(FilePath, values.Select(kv => kv.Key + "\t" + kv.Value.type + "\t" + kv.Value.value));
        }

        static string Get(string key, string type) => Values.TryGetValue(key, out var v) && v.type == type ? v.value : null;

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));
        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));
        public static void SetString(string key, string value) => Set(key, "string", value);
        public static int GetInt(string key) => int.TryParse(Get(key, "int"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : 0;
        public static float GetFloat(string key) => float.TryParse(Get(key, "float"), NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : 0;
        public static string GetString(string key) => Get(key, "string") ?? "";
    }

    /// <summary>
    /// Loads from the Resources folder beside the build output, by path without extension; "prefabs/..."
    /// are the host's prefabs.
    /// </summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out var found)) return found;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            Object asset = null;
            if (path.StartsWith("prefabs/") && Engine.Prefabs.TryGetValue(path.Substring(8), out var build))
                asset = new GameObject(path.Substring(8), build);
            else if (File.Exists(file + ".svg"))
                asset = new TextAsset { text = File.ReadAllText(file + ".svg") };
            else if (File.Exists(file + ".png"))
            {
                byte[] b = File.ReadAllBytes(file + ".png");
                int BigEndian(int at) => b[at] << 24 | b[at + 1] << 16 | b[at + 2] << 8 | b[at + 3];
                // Reads only the width and height from the PNG header, and the pixels stay at
                // their default, unlike Unity, which imports the image's pixels.
                asset = new Texture2D(BigEndian(16), BigEndian(20));
            }
            else if (File.Exists(file + ".wav"))
                asset = new AudioClip { length = WavLength(File.ReadAllBytes(file + ".wav")) };
            else if (File.Exists(file + ".mat"))
                asset = new Material();
            if (asset != null) asset.name = asset is GameObject ? path.Substring(8) : path;
            return loaded[path] = asset;
        }

        /// <summary>Seconds of sound: the data chunk's size over the format's bytes a second.</summary>
        static float WavLength(byte[] b)
        {
            int byteRate = 0;
            for (int at = 12; at + 8 <= b.Length; at += 8 + BitConverter.ToInt32(b, at + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(b, at, 4);
                if (id == "fmt ") byteRate = BitConverter.ToInt32(b, at + 16);
                if (id == "data") return byteRate == 0 ? 0 : BitConverter.ToInt32(b, at + 4) / (float)byteRate;
            }
            return 0;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; internal set; }
    }

    public class Material : Object { }

    public class Texture2D : Object
    {
        readonly Color[] pixels;
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
        }

        public Color GetPixel(int x, int y) => pixels[y * width + x];
        public void SetPixel(int x, int y, Color color) => pixels[y * width + x] = color;
        /// <summary>
        /// Does nothing, where Unity uploads the changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Ignores the rect, pivot and pixels per unit and keeps only the texture's name, unlike
        /// Unity's sprite, which holds them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { name = texture?.name };
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        /// <summary>
        /// Frees nothing and always reports success.
        /// </summary>
        public bool UnloadAudioData() => true;
    }

    /// <summary>Plays for the clip's length of game time; Pause keeps the place, Stop ends it.</summary>
    public class AudioSource : Behaviour
    {
        float endTime, pausedLeft = -1;
        public AudioClip clip;
        public float volume = 1;
        /// <summary>
        /// True until the clip's length of game time has passed since Play, where Unity follows the
        /// actual playback.
        /// </summary>
        public bool isPlaying => clip && Time.time < endTime;

        public void Play()
        {
            endTime = Time.time + (pausedLeft >= 0 ? pausedLeft : clip ? clip.length : 0);
            pausedLeft = -1;
        }

        public void Pause()
        {
            if (isPlaying) pausedLeft = endTime - Time.time;
            endTime = 0;
        }

        public void Stop()
        {
            endTime = 0;
            pausedLeft = -1;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public float nearClipPlane = 0.3f;

        /// <summary>
        /// The first active object that has a Camera, without Unity's check for an enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c);

        Vector3 Direction(Vector3 screen)
        {
            float t = Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2), aspect = (float)Screen.width / Screen.height;
            return transform.rotation * new Vector3((2 * screen.x / Screen.width - 1) * t * aspect, (2 * screen.y / Screen.height - 1) * t, 1);
        }

        /// <summary>The point at screen.z along the view axis, under the pixel screen.x, screen.y.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 screen) => transform.position + Direction(screen) * screen.z;

        public Ray ScreenPointToRay(Vector3 screen)
        {
            var d = Direction(screen);
            return new Ray(transform.position + d * nearClipPlane, d);
        }
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;
        public GradientColorKey(Color col, float time) { color = col; this.time = time; }
    }

    public struct GradientAlphaKey
    {
        public float alpha;
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys { get; private set; } = new GradientColorKey[0];
        public GradientAlphaKey[] alphaKeys { get; private set; } = new GradientAlphaKey[0];

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys)
        {
            this.colorKeys = (GradientColorKey[])colorKeys.Clone();
            this.alphaKeys = (GradientAlphaKey[])alphaKeys.Clone();
        }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];
        Gradient gradient = new Gradient();
        public float startWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        /// <summary>Takes a copy of the keys, as the engine does.</summary>
        public Gradient colorGradient
        {
            get => gradient;
            set
            {
                gradient = new Gradient();
                gradient.SetKeys(value.colorKeys, value.alphaKeys);
            }
        }
    }

    public class ParticleSystemRenderer : Renderer
    {
        public float maxParticleSize;
    }

    /// <summary>Keeps the particles it is given; it simulates nothing.</summary>
    public class ParticleSystem : Component
    {
        Particle[] kept = new Particle[0];
        internal int maxParticles;
        internal float simulationSpeed = 1;
        internal MinMaxCurve startLifetime, startSpeed, rateOverTime;

        public struct Particle
        {
            public Vector3 position;
            public float startSize, rotation;
            public Color startColor;
        }

        public struct MinMaxCurve
        {
            public float constant;
            public MinMaxCurve(float constant) { this.constant = constant; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public int maxParticles { get => ps.maxParticles; set => ps.maxParticles = value; }
            public MinMaxCurve startLifetime { get => ps.startLifetime; set => ps.startLifetime = value; }
            public MinMaxCurve startSpeed { get => ps.startSpeed; set => ps.startSpeed = value; }
            public float simulationSpeed { get => ps.simulationSpeed; set => ps.simulationSpeed = value; }
        }

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            public MinMaxCurve rateOverTime { get => ps.rateOverTime; set => ps.rateOverTime = value; }
        }

        public MainModule main => new MainModule { ps = this };
        public EmissionModule emission => new EmissionModule { ps = this };
        public int particleCount => kept.Length;

        /// <summary>
        /// Advances nothing, unlike Unity, which runs the particles forward by the given time.
        /// </summary>
        public void Simulate(float t) { }

        public void SetParticles(Particle[] particles, int size) => kept = particles.Take(size).ToArray();

        public int GetParticles(Particle[] particles)
        {
            Array.Copy(kept, particles, Math.Min(kept.Length, particles.Length));
            return kept.Length;
        }
    }
}
