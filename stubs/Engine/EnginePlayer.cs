// Stand-in for the Unity player loop (not Unity): scenes, Awake / Start / Update, coroutines, audio time and deferred Destroy,
// driven frame by frame by the host (example/) or a test through Tick(dt).
using System.Collections;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EnginePlayer
    {
        internal class SceneData
        {
            public string name;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        internal class Routine
        {
            public IEnumerator body;
            public object waitFor;
            public float resumeAt;
            public int yieldedFrame;
            public bool begun, done;
            public Routine inner;
        }

        /** Code that builds each scene, by the name the game loads it with (registered by the host). */
        public static readonly Dictionary<string, Action> SceneBuilders = new Dictionary<string, Action>();
        /** What the player would show outside the game's own screens (opened addresses, shares), for the host to print. */
        public static readonly List<string> Notices = new List<string>();

        internal static readonly List<SceneData> scenes = new List<SceneData>();
        static readonly SceneData keptScene = new SceneData { name = "DontDestroyOnLoad" };
        static readonly List<(string name, LoadSceneMode mode, bool unload)> sceneOps = new List<(string, LoadSceneMode, bool)>();
        static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        internal static SceneData buildingScene;
        internal static bool building => buildingScene != null;
        static int frame;

        public static IEnumerable<string> LoadedScenes => scenes.Select(s => s.name);

        /** Forgets every scene and object and the stand-ins' state, as a fresh start of the player. */
        public static void Reset()
        {
            foreach (var go in AllObjects().ToList()) MarkDestroyed(go);
            scenes.Clear(); keptScene.roots.Clear(); sceneOps.Clear(); destroyQueue.Clear(); Notices.Clear();
            Time.time = 0f;
            PlayerPrefs.Reload();
            Analytics.Analytics.sent.Clear();
            Firebase.Analytics.FirebaseAnalytics.logged.Clear();
            Firebase.Auth.FirebaseAuth.DefaultInstance.SignOut();
            Facebook.Unity.AccessToken.CurrentAccessToken = null;
            Advertisements.Advertisement.isInitialized = false;
            Purchasing.StandInStore.paid = false;
            GoogleAnalyticsV4.instance = null;
        }

        /** One frame: pending scene loads, Awake, Start, Update, coroutines, audio, then the destroys that are due. */
        public static void Tick(float deltaTime)
        {
            frame++;
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            ApplySceneOps();
            foreach (var go in AllScenes.SelectMany(s => s.roots).ToList()) AwakeTree(go);
            var behaviours = ActiveBehaviours().ToList();
            foreach (var mb in behaviours.Where(b => !b.started))
            {
                mb.started = true;
                Call(mb, "Start");
            }
            foreach (var mb in behaviours.Where(b => !b.destroyed && b.isActiveAndEnabled)) Call(mb, "Update");
            // Coroutines run here only for enabled behaviours on active objects, and they are
            // kept, not stopped, while that does not hold. Unity keeps running them when only the
            // behaviour is disabled, and stops them for good when the object is deactivated.
            foreach (var mb in ActiveBehaviours().Where(b => b.routines.Count > 0).ToList())
                foreach (var r in mb.routines.ToList())
                {
                    if (mb.destroyed || !mb.gameObject.activeInHierarchy) break;
                    if (!Step(mb, r)) mb.routines.Remove(r);
                }
            foreach (var audio in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<AudioSource>().ToList())
                audio.Advance(deltaTime);
            foreach (var item in destroyQueue.Where(d => d.at <= Time.time).ToList())
            {
                destroyQueue.Remove(item);
                Remove(item.obj);
            }
        }

        /** Sends OnApplicationPause to every active behaviour, as the player does when the app goes to the background and back. */
        public static void SendApplicationPause(bool paused)
        {
            foreach (var mb in ActiveBehaviours().ToList()) Call(mb, "OnApplicationPause", paused);
        }

        static IEnumerable<SceneData> AllScenes => scenes.Append(keptScene).ToList();

        static IEnumerable<GameObject> ObjectsOf(IEnumerable<SceneData> of) =>
            of.SelectMany(s => s.roots).ToList().SelectMany(r => r.transform.Walk()).Select(t => t.gameObject);

        public static IEnumerable<GameObject> AllObjects() => ObjectsOf(AllScenes);

        /** Objects of one loaded scene (its roots and their children). */
        public static IEnumerable<GameObject> SceneObjects(string sceneName) => ObjectsOf(AllScenes.Where(s => s.name == sceneName));

        /** Takes a just-made object out of the scene so that it serves as a prefab: never updated, only instantiated. */
        public static GameObject AsPrefab(GameObject go)
        {
            SceneOf(go)?.roots.Remove(go);
            go.scene = null;
            return go;
        }

        static IEnumerable<MonoBehaviour> ActiveBehaviours() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(b => b.enabled && b.awoken && !b.destroyed);

        internal static object Call(MonoBehaviour mb, string message, params object[] args)
        {
            var m = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, args.Select(a => a.GetType()).ToArray());
            if (m == null) return null;
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        //------------------------------------------------- Scenes

        internal static void QueueSceneOp(string name, LoadSceneMode mode, bool unload) => sceneOps.Add((name, mode, unload));

        /** Carries out the scene loads and unloads asked for since the last frame. */
        public static void ApplySceneOps()
        {
            var ops = sceneOps.ToList();
            sceneOps.Clear();
            foreach (var (name, mode, unload) in ops)
            {
                if (unload)
                {
                    foreach (var s in scenes.Where(s => s.name == name).ToList()) { scenes.Remove(s); s.roots.ToList().ForEach(MarkDestroyed); }
                    continue;
                }
                if (!SceneBuilders.TryGetValue(name, out var build))
                {
                    Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                    continue;
                }
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var s in scenes) s.roots.ToList().ForEach(MarkDestroyed);
                    scenes.Clear();
                }
                var scene = new SceneData { name = name };
                scenes.Add(scene);
                buildingScene = scene;
                try { build(); }
                finally { buildingScene = null; }
                foreach (var root in scene.roots.ToList()) AwakeTree(root);
            }
        }

        internal static SceneData SceneOf(GameObject go)
        {
            var t = go.transform;
            while (t.parentT != null) t = t.parentT;
            return t.gameObject.scene;
        }

        internal static void AddRoot(GameObject go)
        {
            var scene = buildingScene ?? scenes.FirstOrDefault();
            if (scene == null) scenes.Add(scene = new SceneData { name = "Untitled" });
            scene.roots.Add(go);
            go.scene = scene;
        }

        internal static void KeepAcrossLoads(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            // A child object is ignored silently here, while Unity warns that DontDestroyOnLoad
            // only works on root objects.
            if (go == null || go.transform.parent != null) return;
            SceneOf(go)?.roots.Remove(go);
            keptScene.roots.Add(go);
            go.scene = keptScene;
        }

        internal static void AwakeTree(GameObject go)
        {
            if (building || SceneOf(go) == null || !go.activeInHierarchy) return;
            foreach (var t in go.transform.Walk())
                foreach (var mb in t.gameObject.components.OfType<MonoBehaviour>().ToList())
                    if (!mb.awoken && t.gameObject.activeInHierarchy && !mb.destroyed)
                    {
                        mb.awoken = true;
                        Call(mb, "Awake");
                    }
        }

        //------------------------------------------------- Destroy

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (!ReferenceEquals(obj, null)) destroyQueue.Add((obj, Time.time + delay));
        }

        static void Remove(Object obj)
        {
            if (obj.destroyed) return;
            if (!(obj is GameObject || obj is Component)) { obj.destroyed = true; return; } // an asset, such as a texture
            // Destroying a Transform here destroys its whole GameObject, unlike Unity, which
            // refuses to destroy a Transform and logs an error.
            if (obj is Component c && !(obj is Transform))
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                return;
            }
            var go = obj as GameObject ?? ((Component)obj).gameObject;
            if (go.transform.parentT != null) go.transform.parentT.children.Remove(go.transform);
            else SceneOf(go)?.roots.Remove(go);
            MarkDestroyed(go);
        }

        /// <summary>
        /// Only flags objects and drops their coroutines; no OnDisable or OnDestroy message is
        /// sent. Unity sends OnDestroy to the behaviours of destroyed objects, including when their
        /// scene is unloaded.
        /// </summary>
        static void MarkDestroyed(GameObject go)
        {
            foreach (var t in go.transform.Walk())
            {
                t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components)
                {
                    c.destroyed = true;
                    if (c is MonoBehaviour mb) mb.routines.Clear();
                }
            }
        }

        //------------------------------------------------- Instantiate

        internal static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name, false) { active = source.active };
            map[source] = go;
            map[source.transform] = go.transform;
            // Of the source Transform only localScale is carried over, while Unity's Instantiate
            // copies the whole transform.
            go.transform.localScale = source.transform.localScale;
            foreach (var c in source.components.Skip(1))
            {
                var copy = (Component)Activator.CreateInstance(c.GetType());
                copy.gameObject = go;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in source.transform.children)
            {
                var childCopy = CloneTree(child.gameObject, map);
                childCopy.transform.parentT = go.transform;
                go.transform.children.Add(childCopy.transform);
            }
            return go;
        }

        /** Copies the serialized fields (public or [SerializeField]), pointing references inside the original at their copies. */
        internal static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (var type = from.GetType(); type != typeof(Component) && !(from is Transform); type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    var value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out var mapped)) value = mapped;
                    else if (value is UnityEventBase e) value = e.CloneFor(map);
                    f.SetValue(to, value);
                }
        }

        //------------------------------------------------- Coroutines

        internal static Coroutine Begin(MonoBehaviour owner, IEnumerator body)
        {
            var r = new Routine { body = body };
            if (Step(owner, r)) owner.routines.Add(r);
            return new Coroutine { routine = r };
        }

        /** Runs the routine on when what it waits for is over; false once it has finished. */
        static bool Step(MonoBehaviour owner, Routine r)
        {
            if (r.inner != null)
            {
                if (Step(owner, r.inner)) return true;
                r.inner = null;
            }
            else if (!Ready(r)) return true;
            r.begun = true;
            try
            {
                if (!r.body.MoveNext()) return !(r.done = true);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return !(r.done = true);
            }
            r.waitFor = r.body.Current;
            r.yieldedFrame = frame;
            if (r.waitFor is WaitForSeconds w) r.resumeAt = Time.time + w.seconds;
            if (r.waitFor is IEnumerator nested)
            {
                r.inner = new Routine { body = nested };
                if (!Step(owner, r.inner)) { r.inner = null; return Step(owner, r); }
            }
            return true;
        }

        static bool Ready(Routine r)
        {
            switch (r.waitFor)
            {
                case null: return !r.begun || r.yieldedFrame < frame;
                case WaitForSeconds _: return Time.time >= r.resumeAt;
                case WWW www: return www.isDone;
                case AsyncOperation op: return op.isDone;
                case Coroutine c: return c.routine.done;
                default: return r.yieldedFrame < frame;
            }
        }
    }
}
