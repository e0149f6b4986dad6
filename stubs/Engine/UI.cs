// Stand-in for Unity's UI, events and scene manager (not Unity): only the members the game calls; nothing is drawn.
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public abstract class UnityEventBase
    {
        internal abstract UnityEventBase CloneFor(Dictionary<Object, Object> map);
    }

    public class UnityEvent : UnityEventBase
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        /** Calls set up with the scene (target, method, argument), which Instantiate points at the copy, as Unity's persistent calls. */
        readonly List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();

        public int persistentCount => persistent.Count;
        public string PersistentMethodName(int index) => persistent[index].method;

        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveAllListeners() => listeners.Clear();
        public void AddPersistentCall(Object target, string method, object argument = null) => persistent.Add((target, method, argument));

        public void Invoke()
        {
            foreach (var (target, method, argument) in persistent.ToList())
            {
                var m = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).First(x => x.Name == method);
                try { m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { argument }); }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            foreach (var call in listeners.ToList())
            {
                try { call(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal override UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)Activator.CreateInstance(GetType());
            foreach (var (target, method, argument) in persistent)
                copy.persistent.Add((map.TryGetValue(target, out var t) ? t : target, method, argument is Object o && map.TryGetValue(o, out var a) ? a : argument));
            return copy;
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = new Color(1f, 1f, 1f, 1f);
    }

    public class Text : Graphic
    {
        /// <summary>
        /// A plain field here, so null stays null, unlike Unity's Text, whose setter stores an
        /// empty string for null.
        /// </summary>
        public string text = string.Empty;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        /// <summary>
        /// A plain field here, so any value is kept, unlike Unity's Image, which clamps fillAmount
        /// to the range 0 to 1.
        /// </summary>
        public float fillAmount = 1f;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// A plain field in this stub: setting it neither clamps it to the slider's range nor
        /// raises onValueChanged, as Unity's Slider does.
        /// </summary>
        public float value;
    }

    public class LayoutElement : Behaviour
    {
        public float preferredHeight = -1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    /** Loads and unloads happen at the start of the next frame, through the builders the host registers in EnginePlayer.SceneBuilders. */
    public static class SceneManager
    {
        public static int sceneCount => EnginePlayer.scenes.Count;
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => EnginePlayer.QueueSceneOp(sceneName, mode, false);

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            EnginePlayer.QueueSceneOp(sceneName, LoadSceneMode.Additive, true);
            return new AsyncOperation();
        }
    }
}
