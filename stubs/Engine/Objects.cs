// Stand-in for the Unity engine (not Unity): objects, components, transforms and behaviours, with only the members the game calls.
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class Object
    {
        string _name;
        internal bool destroyed;
        public virtual string name { get => _name; set => _name = value; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o == null && destroyed;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj) => EnginePlayer.ScheduleDestroy(obj, 0f);
        public static void Destroy(Object obj, float t) => EnginePlayer.ScheduleDestroy(obj, t);
        public static void DontDestroyOnLoad(Object target) => EnginePlayer.KeepAcrossLoads(target);

        public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
        /// <summary>
        /// This stub ignores position and rotation, while Unity places the clone there.
        /// </summary>
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Instantiate(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            var source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            var clone = EnginePlayer.CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from) EnginePlayer.CopyFields(from, (Component)pair.Value, map);
            if (parent != null) clone.transform.SetParent(parent, false);
            else EnginePlayer.AddRoot(clone);
            EnginePlayer.AwakeTree(clone);
            return (T)map[original];
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal EnginePlayer.SceneData scene;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool register)
        {
            this.name = name;
            var t = new RectTransform();
            t.gameObject = this;
            components.Add(t);
            if (register) EnginePlayer.AddRoot(this);
        }

        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (active == value) return;
            active = value;
            if (value) EnginePlayer.AwakeTree(this);
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        /// <summary>
        /// This includes components on inactive objects and destroyed components. Unity's
        /// GetComponentsInChildren&lt;T&gt;() leaves out inactive objects.
        /// </summary>
        public T[] GetComponentsInChildren<T>() => transform.Walk().SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            if (!EnginePlayer.building) EnginePlayer.AwakeTree(this);
            return c;
        }

        /// <summary>
        /// This matches the object name only, while Unity also reads a slash in the name as a
        /// hierarchy path.
        /// </summary>
        public static GameObject Find(string name) =>
            EnginePlayer.AllObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (var mb in components.OfType<MonoBehaviour>().ToList())
            {
                var m = mb.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                if (m == null) continue;
                received = true;
                m.Invoke(mb, null);
            }
            if (!received) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<EnginePlayer.Routine> routines = new List<EnginePlayer.Routine>();

        public Coroutine StartCoroutine(IEnumerator routine) => EnginePlayer.Begin(this, routine);
        public void StopAllCoroutines() => routines.Clear();
    }

    public class Transform : Component, IEnumerable
    {
        internal Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localScale = Vector3.one;
        public Quaternion rotation = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public void SetParent(Transform p) => SetParent(p, true);

        /// <summary>
        /// This stub ignores worldPositionStays; Unity adjusts the local transform to keep the
        /// world position when it is true.
        /// </summary>
        public void SetParent(Transform p, bool worldPositionStays)
        {
            var scene = EnginePlayer.SceneOf(gameObject);
            if (parentT != null) parentT.children.Remove(this);
            else scene?.roots.Remove(gameObject);
            gameObject.scene = null;
            parentT = p;
            if (p != null) p.children.Add(this);
            else if (scene != null) { scene.roots.Add(gameObject); gameObject.scene = scene; }
        }

        internal IEnumerable<Transform> Walk()
        {
            yield return this;
            foreach (var child in children.ToList())
                foreach (var t in child.Walk()) yield return t;
        }
    }

    public class RectTransform : Transform { }

    public sealed class Coroutine
    {
        internal EnginePlayer.Routine routine;
    }
}
