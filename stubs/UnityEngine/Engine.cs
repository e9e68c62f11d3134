// Stand-in for Unity's engine services (UnityEngine: Time, Input, Debug, Application, Screen, Camera, Gizmos,
// Resources, SceneManager, JsonUtility's neighbours) and the placeholders for art and sound, written for this
// project from the game's calls. Nothing is drawn or heard: sprites have a size, clips a length.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine {
    public static class Time {
        /// <summary>
        /// Every frame lasts the host's fixed FrameTime, and time is the frame count times that
        /// step, unlike Unity, where both come from the real clock.
        /// </summary>
        public static float deltaTime { get { return Host.FrameTime; } }
        public static float time { get { return (float)preciseTime; } }
        public static int frameCount { get; private set; }
        internal static double preciseTime;

        internal static void Advance() {
            frameCount++;
            preciseTime = frameCount * (double)Host.FrameTime;
        }

        internal static void Reset() {
            frameCount = 0;
            preciseTime = 0;
        }
    }

    public enum KeyCode {
        None,
        W,
        S,
        K,
        UpArrow,
        DownArrow,
        Escape
    }

    public static class Input {
        static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool mousePressed;
        static bool mouseDown;

        public static int touchCount { get { return 0; } }

        public static bool GetKey(KeyCode key) {
            return down.Contains(key);
        }

        /// <summary>
        /// A key is down here only for the one frame after it was pressed, so GetKey answers like
        /// GetKeyDown, unlike Unity, where GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKeyDown(KeyCode key) {
            return down.Contains(key);
        }

        public static bool GetMouseButton(int button) {
            return button == 0 && mouseDown;
        }

        internal static void Press(KeyCode key) {
            pressed.Add(key);
        }

        internal static void PressMouse() {
            mousePressed = true;
        }

        internal static void BeginFrame() {
            down = pressed;
            pressed = new HashSet<KeyCode>();
            mouseDown = mousePressed;
            mousePressed = false;
        }

        internal static void EndFrame() {
            down.Clear();
            mouseDown = false;
        }

        internal static void Clear() {
            pressed.Clear();
            down.Clear();
            mousePressed = mouseDown = false;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine("ERROR: " + message);
        }

        public static void LogException(Exception e) {
            Console.Error.WriteLine("EXCEPTION: " + e);
        }
    }

    public enum SystemLanguage {
        English,
        German,
        French,
        Spanish,
        Italian,
        Portuguese,
        Unknown
    }

    public static class Application {
        internal static string persistentPath = ".";

        public static string persistentDataPath { get { return persistentPath; } }
        /// <summary>
        /// Stored only; unlike Unity, setting it does not limit how often frames run.
        /// </summary>
        public static int targetFrameRate { get; set; }

        public static void Quit() {
            Host.quitRequested = true;
        }

        public static SystemLanguage systemLanguage {
            get {
                // Languages other than these six give Unknown, where Unity would name many more.
                switch (CultureInfo.CurrentCulture.TwoLetterISOLanguageName) {
                    case "en": return SystemLanguage.English;
                    case "de": return SystemLanguage.German;
                    case "fr": return SystemLanguage.French;
                    case "es": return SystemLanguage.Spanish;
                    case "it": return SystemLanguage.Italian;
                    case "pt": return SystemLanguage.Portuguese;
                    default: return SystemLanguage.Unknown;
                }
            }
        }
    }

    // Answers the one Java call the game makes, java/util/Locale getDefault().toString(), from the machine's culture.
    public class AndroidJavaObject {
        internal string value;

        public T Call<T>(string methodName) {
            return (T)(object)value;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject {
        public AndroidJavaClass(string className) {
        }

        public T CallStatic<T>(string methodName) where T : AndroidJavaObject, new() {
            T locale = new T();
            locale.value = CultureInfo.CurrentCulture.Name.Replace('-', '_');
            return locale;
        }
    }

    public static class Screen {
        public static int width { get; internal set; } = 1920;
        public static int height { get; internal set; } = 1080;
    }

    public class Camera : Behaviour {
        public float orthographicSize = 5;
        /// <summary>
        /// A fixed ratio here, not worked out from the screen size as Unity does.
        /// </summary>
        public float aspect = 16f / 9f;

        public static Camera main {
            get {
                foreach (Camera c in Object.FindObjectsOfType<Camera>()) {
                    if (c.enabled && c.tag == "MainCamera") return c;
                }
                return null;
            }
        }
    }

    public static class Gizmos {
        public static Color color { get; set; }

        public static void DrawCube(Vector3 center, Vector3 size) {
        }
    }

    public class AsyncOperation {
        public float progress { get; internal set; }
        public bool isDone { get; internal set; }
    }

    public static class Resources {
        public static Object Load(string path) {
            return Host.LoadResource(path);
        }

        public static AsyncOperation UnloadUnusedAssets() {
            // Nothing is unloaded; the operation comes back already done, where Unity's finishes
            // later.
            AsyncOperation done = new AsyncOperation();
            done.progress = 1;
            done.isDone = true;
            return done;
        }
    }

    public class Sprite : Object {
        public Bounds bounds;

        public Sprite(string name, float width, float height) {
            this.name = name;
            bounds = new Bounds(Vector3.zero, new Vector3(width, height, 0));
        }
    }

    public class Renderer : Behaviour {
        public Bounds bounds;
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer {
    }

    public class Mesh : Object {
        public Bounds bounds;
    }

    public class MeshFilter : Component {
        public Mesh sharedMesh;
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public class AudioClip : Object {
        public float length;

        public AudioClip(string name, float length) {
            this.name = name;
            this.length = length;
        }

        public bool LoadAudioData() {
            return true;
        }
    }

    // Plays nothing; it is "playing" from Play until Stop or until its clip's length has passed.
    public class AudioSource : Behaviour {
        public AudioClip clip;
        public bool mute;
        public float volume = 1;
        public float pitch = 1;
        double stopsAt = -1;

        public bool isPlaying { get { return Time.preciseTime < stopsAt; } }

        public void Play() {
            stopsAt = Time.preciseTime + (clip == null ? 0 : clip.length);
        }

        public void Stop() {
            stopsAt = -1;
        }
    }

    public class WindZone : Component {
        public float windMain;
    }
}

namespace UnityEngine.SceneManagement {
    public enum LoadSceneMode {
        Single,
        Additive
    }

    public static class SceneManager {
        // Builds the host-registered scene over the next frames, replacing the current one.
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) {
            AsyncOperation operation = new AsyncOperation();
            // The mode is not passed on, so Additive also replaces the current scene, unlike
            // Unity, which keeps it.
            Host.StartSceneLoad(sceneBuildIndex, operation);
            return operation;
        }
    }
}
