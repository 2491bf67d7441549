// Stand-in for Unity, Unity UI and TextMeshPro: objects, input, prefs and scenes, only what Pibbot and its host
// (example/) call. Nothing is drawn; the host runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Component
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class MonoBehaviour : Component
    {
    }

    public class Transform
    {
        public GameObject gameObject;
        public Transform parent;
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Vector3 forward => rotation * new Vector3(0, 0, 1);
        public Vector3 up => rotation * new Vector3(0, 1, 0);

        public void Rotate(Vector3 eulers)
        {
            rotation = rotation * Quaternion.Euler(eulers);
        }
    }

    public class GameObject
    {
        // The loaded scene's objects, in creation order
        public static readonly List<GameObject> All = new List<GameObject>();

        public string name;
        public string tag = "Untagged";
        public int layer;
        public bool activeSelf = true;
        public Transform transform;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            All.Add(this);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            activeSelf = value;
        }

        public static GameObject Find(string name) => All.FirstOrDefault(g => g.activeInHierarchy && g.name == name);

        /// <summary>
        /// Unity calls Awake and OnEnable as soon as a component is added to an active object; this
        /// stub calls nothing, and Host sends Start at the next frame.
        /// </summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => GetComponents<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        // Calls the method, private ones too, on each component that has it
        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // When no component has the method, this stub does nothing, while Unity's default
                // requires a receiver and logs an error.
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public static class Time
    {
        public static float deltaTime = 0.02f;
    }

    public enum KeyCode
    {
        Space,
        UpArrow,
        DownArrow,
        LeftArrow,
        RightArrow
    }

    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), last = new HashSet<KeyCode>();

        public static bool anyKey => held.Count > 0;

        // The host: the keys held in the frame to come
        public static void Hold(IEnumerable<KeyCode> keys)
        {
            last = held;
            held = new HashSet<KeyCode>(keys);
        }

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);

        /// <summary>
        /// Unity smooths keyboard axes over several frames and rejects unknown axis names; here the
        /// value is at once -1, 0 or 1, and every name but Vertical reads the right and left
        /// arrows.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Vertical" ? Axis(KeyCode.UpArrow, KeyCode.DownArrow) : Axis(KeyCode.RightArrow, KeyCode.LeftArrow);

        static float Axis(KeyCode plus, KeyCode minus) => (GetKey(plus) ? 1 : 0) - (GetKey(minus) ? 1 : 0);
    }

    // Ints kept in a text file, one key=value a line
    public static class PlayerPrefs
    {
        public static string path = Environment.GetEnvironmentVariable("PIBBOT_PREFS") ?? "PlayerPrefs.txt";

        static Dictionary<string, int> Load() => File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1])) : new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue) => Load().TryGetValue(key, out int value) ? value : defaultValue;

        public static void SetInt(string key, int value)
        {
            Dictionary<string, int> prefs = Load();
            prefs[key] = value;
            File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
        }

        public static void DeleteAll()
        {
            File.Delete(path);
        }
    }

    public class ParticleSystem : Component
    {
        /// <summary>
        /// Plays nothing in this stub; Unity starts emitting particles.
        /// </summary>
        public void Play()
        {
        }
    }

    public class Material
    {
        public string name;
    }

    public class Renderer : Component
    {
        public Material material;
        public Material[] materials = new Material[1];
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // The host loads it once the frame is over
        public static int? requested;

        public static void LoadScene(int sceneBuildIndex)
        {
            requested = sceneBuildIndex;
        }
    }
}

namespace UnityEngine.Serialization
{
    // Keeps a renamed field bound to the name that scenes saved it under
    public class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName)
        {
        }
    }
}

namespace UnityEngine.UI
{
    public class Button : Component
    {
        public bool interactable = true;
        public Action onClick;
    }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.Component
    {
        public string text = "";
        public UnityEngine.Color color = new UnityEngine.Color(1, 1, 1);
    }
}
