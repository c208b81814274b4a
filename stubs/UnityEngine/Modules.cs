// Stand-in for the rest of UnityEngine that the scripts call: Time, Input, Cursor, Screen, Camera,
// Application, PlayerPrefs, JsonUtility, Debug, audio, Animator, particles, sprites, plain physics
// (Rigidbody, box colliders, Physics.Raycast) and AsyncOperation. No renderer, no physics engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        static double time;
        static float frameDelta;
        internal static bool inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>Scaled frame time; inside FixedUpdate it is fixedDeltaTime, as in Unity.</summary>
        public static float deltaTime => inFixedStep ? fixedDeltaTime : frameDelta;
        public static double timeAsDouble => time;

        internal static void Advance(float delta)
        {
            frameDelta = delta;
            time += delta;
        }

        internal static void Reset()
        {
            time = 0;
            frameDelta = 0;
            timeScale = 1f;
            inFixedStep = false;
        }
    }

    public enum KeyCode { Tab, CapsLock }

    /// <summary>Buttons and axes by name (Fire1, Fire2, Cancel, Inventory, Horizontal, Vertical, and the
    /// KeyCode names), set by the host. Down and up are true in the one frame after the change.</summary>
    public static class Input
    {
        static readonly Dictionary<string, float> held = new Dictionary<string, float>();
        static readonly Dictionary<string, int> down = new Dictionary<string, int>(), up = new Dictionary<string, int>();
        static readonly HashSet<string> releaseAfterFrame = new HashSet<string>();

        public static void Hold(string name, float value = 1f)
        {
            if (!held.TryGetValue(name, out float old) || old != value) down[name] = Engine.frame + 1;
            held[name] = value;
        }

        public static void Release(string name)
        {
            if (held.Remove(name)) up[name] = Engine.frame + 1;
        }

        /// <summary>Held for one frame, then released.</summary>
        public static void Press(string name, float value = 1f)
        {
            Hold(name, value);
            releaseAfterFrame.Add(name);
        }

        internal static void EndFrame()
        {
            foreach (string name in releaseAfterFrame) Release(name);
            releaseAfterFrame.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            releaseAfterFrame.Clear();
        }

        public static bool GetButton(string name) => held.TryGetValue(name, out float v) && v != 0;
        public static bool GetButtonDown(string name) => down.TryGetValue(name, out int f) && f == Engine.frame;
        public static bool GetButtonUp(string name) => up.TryGetValue(name, out int f) && f == Engine.frame;
        public static float GetAxisRaw(string name) => held.TryGetValue(name, out float v) ? v : 0f;
        /// <summary>
        /// GetAxis returns the raw value here with no smoothing, unlike Unity, where keyboard axes
        /// ease toward the held value over a few frames.
        /// </summary>
        public static float GetAxis(string name) => GetAxisRaw(name);
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
        public static CursorLockMode lockState { get; set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Always 1920 by 1080 in this stub, unlike Unity, which reports the real window size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public enum SystemLanguage { English, Russian, Unknown }

    public static class Application
    {
        /// <summary>Set by Quit; the host stops its loop on it.</summary>
        public static bool quitRequested { get; set; }
        public static void Quit() => quitRequested = true;

        /// <summary>
        /// Only Russian or English here, whereas Unity reports the player's actual system language
        /// among many more.
        /// </summary>
        public static SystemLanguage systemLanguage =>
            CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ru" ? SystemLanguage.Russian : SystemLanguage.English;
    }

    /// <summary>Kept in a JSON file so that it survives a restart; tests point FilePath at their own.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "cat-game", "PlayerPrefs.json");

        public static string FilePath { get => path; set { path = value; values = null; } }

        static Dictionary<string, string> Values =>
            values ??= File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();

        static void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            File.WriteAllText(path, JsonSerializer.Serialize(Values));
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;

        /// <summary>
        /// Each set writes the whole JSON file at once in this stub, whereas Unity keeps changes in
        /// memory until PlayerPrefs.Save or quit.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// System.Text.Json with IncludeFields serializes public properties as well as public
        /// fields and skips private [SerializeField] fields, unlike Unity's JsonUtility.
        /// </summary>
        static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };
        public static string ToJson(object obj) => JsonSerializer.Serialize(obj, obj.GetType(), options);
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, options);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Out.WriteLine(message);
        /// <summary>
        /// Draws nothing here; Unity draws the ray in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// isPlaying stays true until Stop in this stub, while Unity clears it when the clip ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>The state last given to Play.</summary>
        public string currentState { get; private set; } = "";

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetTrigger(string name) => bools[name] = true;
        public void ResetTrigger(string name) => bools[name] = false;
        /// <summary>
        /// Only records the name; no states, transitions or animation run, unlike Unity's Animator.
        /// </summary>
        public void Play(string stateName) => currentState = stateName;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Sprite : Object { }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
    }

    public class Camera : Behaviour
    {
        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;

        public static Camera main =>
            Engine.Live().Where(g => g.activeInHierarchy && g.tag == "MainCamera").Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        /// <summary>For an orthographic camera: pixels from the bottom left, z the distance in front.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = position - transform.position;
            float height = orthographicSize * 2f, width = height * Screen.width / Screen.height;
            return new Vector3((p.x / width + 0.5f) * Screen.width, (p.y / height + 0.5f) * Screen.height, p.z);
        }
    }

    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public float mass { get; set; } = 1f;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void MovePosition(Vector3 position) => transform.position = position;

        /// <summary>
        /// Velocity changes at once here, while Unity applies added force during the next physics
        /// step.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            float dt = Time.fixedDeltaTime;
            velocity += mode switch
            {
                ForceMode.Force => force * dt / mass,
                ForceMode.Acceleration => force * dt,
                ForceMode.Impulse => force / mass,
                _ => force,
            };
        }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        public override Bounds bounds => new Bounds(transform.position + center, size);
    }

    public class BoxCollider2D : Component
    {
        public Vector2 offset { get; set; }
        public Vector2 size { get; set; } = Vector2.one;
        public Bounds bounds => new Bounds(transform.position + (Vector3)offset, size);
    }

    public static class Physics
    {
        /// <summary>
        /// Moves bodies by velocity only, with no gravity, drag or collision, unlike Unity's
        /// physics step.
        /// </summary>
        internal static void Simulate()
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
                if (body.velocity != Vector3.zero) body.position += body.velocity * Time.fixedDeltaTime;
        }

        /// <summary>The nearest enabled box the ray enters within maxDistance; a box holding the origin is passed over.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            float best = float.MaxValue;
            foreach (Collider c in Engine.Colliders())
            {
                Bounds b = c.bounds;
                if (b.Contains(ray.origin)) continue;
                float near = 0f, far = maxDistance;
                bool miss = false;
                for (int axis = 0; axis < 3 && !miss; axis++)
                {
                    float o = axis == 0 ? ray.origin.x : axis == 1 ? ray.origin.y : ray.origin.z;
                    float d = axis == 0 ? ray.direction.x : axis == 1 ? ray.direction.y : ray.direction.z;
                    float lo = axis == 0 ? b.min.x : axis == 1 ? b.min.y : b.min.z, hi = axis == 0 ? b.max.x : axis == 1 ? b.max.y : b.max.z;
                    if (Math.Abs(d) < 1e-7f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                    miss = near > far;
                }
                if (!miss && near < best)
                {
                    best = near;
                    hitInfo = new RaycastHit { collider = c, distance = near, point = ray.origin + ray.direction * near };
                }
            }
            return hitInfo.collider != null;
        }
    }

    public class AsyncOperation
    {
        public bool isDone { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public Scene(int buildIndex) { this.buildIndex = buildIndex; }
        public int buildIndex { get; }
        public bool isLoaded => Engine.loaded.Contains(buildIndex);
    }

    /// <summary>The host registers what each build index holds; loading builds it into that scene and
    /// unloading destroys it.</summary>
    public static class SceneManager
    {
        public static void Register(int buildIndex, Action build) => Engine.registered[buildIndex] = build;

        /// <summary>
        /// Ignores the mode and builds the scene before returning, with isDone already true,
        /// whereas Unity loads over later frames.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            Engine.LoadScene(sceneBuildIndex);
            return new AsyncOperation { isDone = true };
        }

        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(buildIndex);

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.isLoaded) return null;
            Engine.UnloadScene(scene.buildIndex);
            return new AsyncOperation { isDone = true };
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (UnityAction call in listeners.ToList()) call(); }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Behaviour
    {
        public string text { get; set; } = "";
    }

    public class Slider : Behaviour
    {
        float v;
        public float value { get => v; set => v = Mathf.Clamp01(value); }
    }

    public class Button : Behaviour
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        public Vector2 position { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
}
