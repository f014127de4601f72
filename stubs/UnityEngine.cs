// Stand-in for the Unity engine (UnityEngine and the namespaces the scripts import): not the
// engine, only the members the scripts, the host and the other stand-ins call. PlayerLoop is the
// stand-in's own: the part of the Unity player that loads scenes and calls Awake, Start, Update
// and coroutines, driven frame by frame by the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Copies the original's GameObject tree with its components' values; references inside the
        /// tree point at the copies. Returns the copy of the original.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent = null) where T : Object
        {
            var root = original as GameObject ?? ((Component)(Object)original).gameObject;
            var copies = new Dictionary<Object, Object>();
            var copy = Copy(root, copies);
            foreach (var component in copies.Values.OfType<Component>())
            {
                RemapReferences(component, copies);
            }

            copy.transform.SetParent(parent);
            foreach (var gameObject in copies.Values.OfType<GameObject>())
            {
                PlayerLoop.Add(gameObject);
            }

            return (T)copies[original];
        }

        private static GameObject Copy(GameObject original, Dictionary<Object, Object> copies)
        {
            // The copy keeps the original's name, unlike Unity, which adds "(Clone)" to the
            // instantiated root's name.
            var copy = new GameObject(original.name, false);
            copies[original] = copy;
            foreach (var component in original.Components)
            {
                // Every field, private ones too, is copied shallowly, so lists and other
                // non-Object references are shared with the original, unlike Unity, which copies
                // through serialization and gives the copy its own serialized lists.
                var componentCopy = (Component)component.MemberwiseClone();
                copies[component] = componentCopy;
                copy.Components.Add(componentCopy);
            }

            var transform = (Transform)copies[original.transform];
            transform.Children = new List<Transform>();
            foreach (var child in original.transform.Children)
            {
                Copy(child.gameObject, copies).transform.SetParent(transform);
            }

            return copy;
        }

        private static void RemapReferences(object target, Dictionary<Object, Object> copies)
        {
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public |
                                                     BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetValue(target) is Object value && copies.TryGetValue(value, out var copy))
                    {
                        field.SetValue(target, copy);
                    }
                    else if (field.GetValue(target) is Object[] values)
                    {
                        var remapped = (Object[])values.Clone();
                        for (var i = 0; i < remapped.Length; i++)
                        {
                            if (remapped[i] != null && copies.TryGetValue(remapped[i], out var item)) remapped[i] = item;
                        }

                        field.SetValue(target, remapped);
                    }
                }
            }
        }

        /// <summary>
        /// Takes a GameObject and its children out of the scene.
        /// </summary>
        public static void Destroy(Object obj)
        {
            // Only a GameObject is destroyed, and at once, while any other Object is left alone.
            // Unity also destroys components and assets, and waits until after the current Update
            // loop.
            if (obj is GameObject gameObject)
            {
                PlayerLoop.Remove(gameObject);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object => PlayerLoop.Objects
            .SelectMany(x => x.Components).OfType<T>().ToArray();
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool Destroyed;

        public GameObject(string name = "GameObject", params Type[] components) : this(name, true)
        {
            // Only the transform is added and any other listed component type is ignored, unlike
            // Unity, which adds them all.
            AddComponent(components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform));
            PlayerLoop.Add(this);
        }

        internal GameObject(string name, bool _)
        {
            this.name = name;
        }

        public Transform transform => (Transform)Components[0];

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        private Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            Components.Add(component);
            PlayerLoop.Awake(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            Components.OfType<T>().Concat(transform.Children.SelectMany(x => x.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        internal List<Transform> Children = new List<Transform>();
        public Transform parent { get; private set; }
        /// <summary>
        /// Position is stored as is and does not follow the parent, unlike Unity, where moving a
        /// parent moves its children.
        /// </summary>
        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);

        public void SetParent(Transform newParent)
        {
            parent?.Children.Remove(this);
            parent = newParent;
            parent?.Children.Add(this);
        }
    }

    public class RectTransform : Transform
    {
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool Awoken;
        internal bool Started;

        public void StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
    }

    public class ScriptableObject : Object
    {
    }

    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        /// <summary>
        /// This gives the first camera found, whatever its tag, unlike Unity, which looks for an
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();

        private float HalfWidth => orthographicSize * Screen.width / Screen.height;

        /// <summary>
        /// Orthographic projection only: pixels from the bottom-left corner, z the distance from the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var camera = transform.position;
            return new Vector3((position.x - camera.x + HalfWidth) / (2f * HalfWidth) * Screen.width,
                (position.y - camera.y + orthographicSize) / (2f * orthographicSize) * Screen.height,
                position.z - camera.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var camera = transform.position;
            return new Vector3(position.x / Screen.width * 2f * HalfWidth - HalfWidth + camera.x,
                position.y / Screen.height * 2f * orthographicSize - orthographicSize + camera.y,
                position.z + camera.z);
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam.WorldToScreenPoint(worldPoint);
    }

    public static class Screen
    {
        /// <summary>
        /// Both stay 0 until SetResolution is called, unlike Unity, where they hold the window size
        /// from the start.
        /// </summary>
        public static int width { get; private set; }
        public static int height { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
    }

    public enum KeyCode
    {
        Space
    }

    /// <summary>
    /// Answers what the host pressed for the current frame; PressKey and Click are the host's.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
        private static bool _mouseDown;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);

        /// <summary>
        /// Only the left button (0) can report a press here, while Unity reports the other buttons
        /// too.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && _mouseDown;

        public static void PressKey(KeyCode key) => _keysDown.Add(key);

        public static void Click(Vector3 position)
        {
            mousePosition = position;
            _mouseDown = true;
        }

        internal static void EndFrame()
        {
            _keysDown.Clear();
            _mouseDown = false;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        private readonly Color[] _pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
        }

        // Coordinates outside the texture repeat, as with the default wrap mode.
        private int Index(int x, int y) => (y % height + height) % height * width + (x % width + width) % width;

        public void SetPixel(int x, int y, Color color) => _pixels[Index(x, y)] = color;

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        /// <summary>
        /// Uploads to the graphics card in the engine; here the pixels are already in place.
        /// </summary>
        public void Apply()
        {
        }
    }

    public class Renderer : Component
    {
        private Material _material;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        /// <summary>
        /// This gives a new, empty Material on first use, while Unity gives a per-renderer copy of
        /// the shared material.
        /// </summary>
        public Material material => _material ??= new Material();
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class AudioSource : Behaviour
    {
        public float volume { get; set; } = 1f;
    }

    public class TextAsset : Object
    {
        public TextAsset(string text)
        {
            this.text = text;
        }

        public string text { get; }
    }

    public static class Resources
    {
        /// <summary>
        /// Reads a text asset from the Resources folder beside the binaries; null when it is missing.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            var file = Directory.Exists(folder) ? Directory.GetFiles(folder, path + ".*").FirstOrDefault() : null;
            // Only TextAssets are made and any other T gives null, while Unity loads any asset
            // type.
            return file == null ? null : new TextAsset(File.ReadAllText(file)) as T;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName { get; set; }
        public string menuName { get; set; }
    }

    /// <summary>
    /// The player's loop: the build's scene list, LoadScene at the next frame, and Awake, Start,
    /// Update and coroutines as Unity calls them. A GameObject made while no scene is loaded
    /// belongs to none: it is an asset, such as a prefab, never updated itself.
    /// </summary>
    public static class PlayerLoop
    {
        private static readonly List<(MonoBehaviour Owner, IEnumerator Routine, float ResumeAt)> _coroutines =
            new List<(MonoBehaviour, IEnumerator, float)>();
        private static bool _sceneLoaded;
        private static bool _building;
        private static int? _sceneToLoad;

        /// <summary>
        /// Builds the objects of the scene at each build index.
        /// </summary>
        public static Action[] Scenes { get; set; } = Array.Empty<Action>();

        internal static List<GameObject> Objects { get; } = new List<GameObject>();

        internal static void LoadScene(int sceneBuildIndex) => _sceneToLoad = sceneBuildIndex;

        /// <summary>
        /// Destroys the loaded scene and starts the clock again, so what is made next is an asset.
        /// </summary>
        public static void Reset()
        {
            Unload();
            _sceneLoaded = false;
            _sceneToLoad = null;
            Time.time = 0f;
        }

        public static void Frame(float deltaTime)
        {
            if (_sceneToLoad is int index)
            {
                _sceneToLoad = null;
                Unload();
                _sceneLoaded = _building = true;
                Scenes[index]();
                _building = false;
                foreach (var component in Behaviours().ToList()) Awake(component);
            }

            // Start runs for disabled behaviours too, unlike Unity, which waits until a behaviour
            // is enabled.
            foreach (var behaviour in Behaviours().Where(x => !x.Started).ToList())
            {
                behaviour.Started = true;
                Call(behaviour, "Start");
            }

            foreach (var behaviour in Behaviours().ToList())
            {
                if (!behaviour.gameObject.Destroyed && behaviour.enabled) Call(behaviour, "Update");
            }

            // A coroutine started during this frame that yielded null resumes in this same pass,
            // unlike Unity, where yield return null resumes after the next frame's Update.
            foreach (var coroutine in _coroutines.ToList())
            {
                if (Time.time < coroutine.ResumeAt || !_coroutines.Remove(coroutine)) continue;
                Resume(coroutine.Owner, coroutine.Routine);
            }

            Input.EndFrame();
            Time.time += deltaTime;
        }

        private static IEnumerable<MonoBehaviour> Behaviours() =>
            Objects.SelectMany(x => x.Components).OfType<MonoBehaviour>();

        private static void Unload()
        {
            foreach (var gameObject in Objects.ToList()) Remove(gameObject);
            _coroutines.Clear();
        }

        internal static void Add(GameObject gameObject)
        {
            if (!_sceneLoaded) return;
            Objects.Add(gameObject);
            foreach (var component in gameObject.Components) Awake(component);
        }

        internal static void Remove(GameObject gameObject)
        {
            gameObject.Destroyed = true;
            Objects.Remove(gameObject);
            _coroutines.RemoveAll(x => x.Owner.gameObject == gameObject);
            foreach (var child in gameObject.transform.Children) Remove(child.gameObject);
        }

        internal static void Awake(Component component)
        {
            if (_building || !(component is MonoBehaviour behaviour) || behaviour.Awoken ||
                !Objects.Contains(component.gameObject)) return;
            behaviour.Awoken = true;
            Call(behaviour, "Awake");
        }

        internal static void StartCoroutine(MonoBehaviour owner, IEnumerator routine) => Resume(owner, routine);

        private static void Resume(MonoBehaviour owner, IEnumerator routine)
        {
            if (!routine.MoveNext()) return;
            var wait = routine.Current is WaitForSeconds seconds ? seconds.Seconds : 0f;
            _coroutines.Add((owner, routine, Time.time + wait));
        }

        private static void Call(MonoBehaviour behaviour, string method)
        {
            for (var type = behaviour.GetType(); type != typeof(MonoBehaviour); type = type.BaseType)
            {
                var info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic |
                                                  BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (info == null) continue;
                // An exception in the called method leaves Frame wrapped in
                // TargetInvocationException, unlike Unity, which logs it and goes on with the
                // other scripts.
                info.Invoke(behaviour, null);
                return;
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// Takes effect at the next frame, which destroys the old scene's objects first.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) => PlayerLoop.LoadScene(sceneBuildIndex);
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent<T0, T1>
    {
    }
}

namespace UnityEngine.Profiling
{
    public class CustomSampler
    {
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAsAttribute : Attribute
    {
    }
}
