// Stand-in for the Unity engine, not Unity: only the members that the game's scripts, the example
// and the tests call, doing the engine's part plainly so that the game runs here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class HideInInspector : Attribute
    {
    }

    public class Object
    {
        public string name;
        internal bool _destroyed;

        public static implicit operator bool(Object _o) => !ReferenceEquals(_o, null) && !_o._destroyed;

        /// <summary>
        /// Only a GameObject can be cloned here, and only its own components, by shallow copy.
        /// Unity also clones the children and runs Awake on the copy.
        /// </summary>
        public static T Instantiate<T>(T _original) where T : Object
        {
            GameObject _from = (GameObject)(Object)_original, _g = new GameObject(_from.name + "(Clone)");
            _g.activeSelf = _from.activeSelf;
            _g._components = _from._components.Select(_c => _c._copy(_g)).ToList();
            _g.transform = (Transform)_g._components[0];
            return _g as T;
        }

        /// <summary>
        /// The object is cast to GameObject, so destroying a component throws InvalidCastException;
        /// Unity removes just that component.
        /// </summary>
        public static void Destroy(Object _obj, float _t = 0f)
        {
            _engine._destroys.Add((_engine._now + _t, (GameObject)_obj));
        }

        public static Object FindObjectOfType(Type _type)
        {
            return _engine._objects.Where(_g => _g.activeSelf).SelectMany(_g => _g._components).FirstOrDefault(_type.IsInstanceOfType);
        }
    }

    public class GameObject : Object
    {
        internal List<Component> _components = new List<Component>();
        public Transform transform;
        public bool activeSelf { get; internal set; } = true;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            transform = AddComponent<Transform>();
            _engine._objects.Add(this);
        }

        /// <summary>
        /// Only the flag changes here, whereas Unity also runs OnEnable or OnDisable.
        /// </summary>
        public void SetActive(bool _value) => activeSelf = _value;

        public T GetComponent<T>() => _components.OfType<T>().FirstOrDefault();

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>
        /// Unlike Unity, adding a component here runs neither its Awake nor its OnEnable.
        /// </summary>
        public Component AddComponent(Type _type)
        {
            Component _c = (Component)Activator.CreateInstance(_type);
            _c.gameObject = this;
            // As the engine's serialization does: null public lists and arrays become empty ones.
            foreach (FieldInfo _f in _type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(_f => _f.GetValue(_c) == null))
            {
                if (_f.FieldType.IsArray)
                {
                    _f.SetValue(_c, Array.CreateInstance(_f.FieldType.GetElementType(), 0));
                }
                else if (_f.FieldType.IsGenericType && _f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                {
                    _f.SetValue(_c, Activator.CreateInstance(_f.FieldType));
                }
            }
            _components.Add(_c);
            return _c;
        }

        public static GameObject Find(string _name) => _engine._objects.FirstOrDefault(_g => _g.activeSelf && _g.name == _name);

        internal void _destroy()
        {
            _destroyed = true;
            _components.ForEach(_c => _c._destroyed = true);
            _engine._objects.Remove(this);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal Component _copy(GameObject _to)
        {
            Component _c = (Component)MemberwiseClone();
            _c.gameObject = _to;
            return _c;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator _routine) => _engine._start(this, _routine, null);

        public void StartCoroutine(string _method, object _value = null)
        {
            MethodInfo _m = GetType().GetMethod(_method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            _engine._start(this, (IEnumerator)_m.Invoke(this, _value == null ? null : new[] { _value }), _method);
        }

        // Stops only the coroutines started with that name, as the engine does.
        public void StopCoroutine(string _method) => _engine._routines.RemoveAll(_r => _r._owner == this && _r._method == _method);
    }

    public class Transform : Component
    {
        private Transform _parent;
        public Vector3 localPosition, eulerAngles;

        /// <summary>
        /// Only the parent's position is added here; Unity also applies the parent's rotation and
        /// scale.
        /// </summary>
        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 _p = position;
                _parent = value;
                position = _p;
            }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 _a, Vector3 _b) => new Vector3(_a.x + _b.x, _a.y + _b.y, _a.z + _b.z);
        public static Vector3 operator -(Vector3 _a, Vector3 _b) => new Vector3(_a.x - _b.x, _a.y - _b.y, _a.z - _b.z);

        public static Vector3 Lerp(Vector3 _a, Vector3 _b, float _t)
        {
            _t = Math.Clamp(_t, 0f, 1f);
            return new Vector3(_a.x + (_b.x - _a.x) * _t, _a.y + (_b.y - _a.y) * _t, _a.z + (_b.z - _a.z) * _t);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }
    }

    public struct Bounds
    {
        public Vector3 size;
    }

    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int _seed) => _random = new System.Random(_seed);
        public static int Range(int _min, int _max) => _max <= _min ? _min : _random.Next(_min, _max);
        public static float Range(float _min, float _max) => _min + (float)_random.NextDouble() * (_max - _min);
    }

    // Ints by key, kept in a file outside the repository so that a second run sees them.
    public static class PlayerPrefs
    {
        private static readonly string _file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "_generate_stage.prefs");
        private static Dictionary<string, int> _keys;

        private static Dictionary<string, int> _all()
        {
            _keys ??= File.Exists(_file) ? File.ReadAllLines(_file).Select(_l => _l.Split('=')).ToDictionary(_p => _p[0], _p => int.Parse(_p[1])) : new Dictionary<string, int>();
            return _keys;
        }

        public static bool HasKey(string _key) => _all().ContainsKey(_key);
        public static int GetInt(string _key) => _all().TryGetValue(_key, out int _v) ? _v : 0;

        public static void SetInt(string _key, int _value)
        {
            _all()[_key] = _value;
            File.WriteAllLines(_file, _keys.Select(_p => _p.Key + "=" + _p.Value));
        }

        public static void DeleteAll()
        {
            _all().Clear();
            File.Delete(_file);
        }
    }

    public enum RigidbodyConstraints
    {
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public bool useGravity = true;
        public Vector3 velocity;
        public RigidbodyConstraints constraints;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public void SetColor(string _property, Color _color) => _colors[_property] = _color;
        public Color GetColor(string _property) => _colors.GetValueOrDefault(_property);
    }

    public class Renderer : Component
    {
        public Material material;
        public Bounds bounds;
    }

    public class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any active camera is returned here, whereas Unity returns the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => (Camera)Object.FindObjectOfType(typeof(Camera));
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> _bools = new Dictionary<string, bool>();
        public string _state; // the state last played

        public void SetBool(string _name, bool _value) => _bools[_name] = _value;
        public bool GetBool(string _name) => _bools.GetValueOrDefault(_name);
        /// <summary>
        /// The layer and time are ignored here; only the state name is kept.
        /// </summary>
        public void Play(string _name, int _layer, float _time) => _state = _name;
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public List<AudioClip> _played = new List<AudioClip>(); // the clips played

        public void PlayOneShot(AudioClip _clip) => _played.Add(_clip);
    }

    public static class Resources
    {
        // A prefab here is a text file in Resources/ that names the components of one object, a type a line.
        public static Object Load(string _path, Type _type)
        {
            // Unity loads a serialized asset and returns null when it is missing. Here a list of
            // component types is read instead, no field values are set, _type is ignored, and a
            // missing file throws.
            GameObject _g = new GameObject(_path);
            _engine._objects.Remove(_g);
            foreach (string _line in File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", _path + ".prefab")))
            {
                _g.AddComponent(AppDomain.CurrentDomain.GetAssemblies().Select(_a => _a.GetType(_line.Trim())).First(_t => _t != null));
            }
            return _g;
        }
    }

    public static class RenderSettings
    {
        public static Color ambientLight;
    }

    public static class Time
    {
        public static float time => (float)_engine._now;
        public static float deltaTime;
        public static float timeScale = 1f;
    }

    public static class Mathf
    {
        public static int RoundToInt(float _f) => (int)Math.Round(_f);

        public static float SmoothStep(float _from, float _to, float _t)
        {
            _t = Math.Clamp(_t, 0f, 1f);
            _t = -2f * _t * _t * _t + 3f * _t * _t;
            return _to * _t + _from * (1f - _t);
        }
    }

    public class WaitForSeconds
    {
        internal float _seconds;

        public WaitForSeconds(float _seconds) => this._seconds = _seconds;
    }

    public class WaitForEndOfFrame
    {
    }

    public static class Application
    {
        public static string bundleIdentifier = "";

        /// <summary>
        /// Prints the address instead of opening it.
        /// </summary>
        public static void OpenURL(string _url) => Console.WriteLine("open " + _url);
    }

    // Stand-in only: the frames, the coroutines, the delayed Destroys and the scenes that the engine runs.
    public static class _engine
    {
        internal class _routine
        {
            public MonoBehaviour _owner;
            public string _method;
            public IEnumerator _body;
            public double _at;
            public int _frame;
        }

        internal static List<GameObject> _objects = new List<GameObject>();
        internal static List<_routine> _routines = new List<_routine>();
        internal static List<(double _at, GameObject _g)> _destroys = new List<(double, GameObject)>();
        internal static double _now;
        private static int _frame;
        public static Dictionary<string, Action> _scenes = new Dictionary<string, Action>();

        internal static void _call(MonoBehaviour _m, string _method)
        {
            _m.GetType().GetMethod(_method, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(_m, null);
        }

        internal static void _start(MonoBehaviour _owner, IEnumerator _body, string _method)
        {
            _routine _r = new _routine { _owner = _owner, _body = _body, _method = _method };
            _routines.Add(_r);
            _step(_r);
        }

        // Runs a coroutine to its next yield: WaitForSeconds waits game time, anything else one frame.
        private static void _step(_routine _r)
        {
            if (!_r._body.MoveNext())
            {
                _routines.Remove(_r);
                return;
            }
            _r._at = _now + ((_r._body.Current as WaitForSeconds)?._seconds ?? 0);
            _r._frame = _frame;
        }

        public static void _frames(int _n)
        {
            for (int i = 0; i < _n; i++)
            {
                Time.deltaTime = 0.02f * Time.timeScale;
                _now += Time.deltaTime;
                _frame++;
                // Only FixedUpdate runs each frame here; Unity also calls Update and LateUpdate.
                foreach (MonoBehaviour _m in _objects.Where(_g => _g.activeSelf).SelectMany(_g => _g._components).OfType<MonoBehaviour>().ToList())
                {
                    if (_m && _m.enabled)
                    {
                        _call(_m, "FixedUpdate");
                    }
                }
                foreach (_routine _r in _routines.ToList())
                {
                    // Only a destroyed owner ends its coroutines here; in Unity, deactivating the
                    // owner's object also stops them.
                    if (!_r._owner)
                    {
                        _routines.Remove(_r);
                    }
                    else if (_routines.Contains(_r) && _r._frame < _frame && _now + 1e-6 >= _r._at)
                    {
                        _step(_r);
                    }
                }
                foreach (var _d in _destroys.Where(_d => _d._at <= _now + 1e-6).ToList())
                {
                    _destroys.Remove(_d);
                    _d._g._destroy();
                }
            }
        }

        public static void _seconds(float _s) => _frames((int)Math.Round(_s / 0.02));
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static string _active;

        public static Scene GetActiveScene() => new Scene { name = _active };

        // Destroys the loaded scene's objects, builds the new one, then calls every Awake and every Start.
        public static void LoadScene(string _name)
        {
            // Unity finishes loading a scene in the next frame and skips Awake on inactive
            // objects; here loading is immediate, and Awake runs on inactive objects too.
            _engine._objects.ToList().ForEach(_g => _g._destroy());
            _engine._routines.Clear();
            _engine._destroys.Clear();
            _active = _name;
            _engine._scenes[_name]();
            List<MonoBehaviour> _all = _engine._objects.SelectMany(_g => _g._components).OfType<MonoBehaviour>().ToList();
            _all.ForEach(_m => _engine._call(_m, "Awake"));
            _all.ForEach(_m => _engine._call(_m, "Start"));
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color;
        public bool raycastTarget = true;
        public Transform rectTransform => transform;
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1f;
    }

    public class Button : Behaviour
    {
        public bool interactable = true;
    }
}
