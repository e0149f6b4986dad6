// Stand-ins for the outside services and plug-ins the game calls (not the real ones): Unity Analytics, Unity Ads, Google Analytics,
// NativeShare, the native audio bridge, the loading spinner (bl_LoadingEffect) and JSONObject. Each keeps what it is sent, for the host and tests.
using Newtonsoft.Json.Linq;
using UnityEngine;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /** Unity Analytics stand-in: keeps each custom event with its parameters. */
    public static class Analytics
    {
        public static readonly List<(string name, IDictionary<string, object> data)> sent = new List<(string, IDictionary<string, object>)>();

        public static AnalyticsResult CustomEvent(string customEventName) => CustomEvent(customEventName, null);

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            sent.Add((customEventName, eventData));
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    /** Unity Ads stand-in: supported, ready once initialized; an ad "shown" always plays to the end. */
    public static class Advertisement
    {
        public static bool isSupported => true;
        public static bool isInitialized { get; internal set; }
        public static void Initialize(string gameId) => isInitialized = true;
        /// <summary>
        /// The placement id is ignored, so any id counts as ready once initialized. Unity Ads
        /// answers per placement.
        /// </summary>
        public static bool IsReady(string placementId) => isInitialized;
        public static void Show(string placementId, ShowOptions options) => options?.resultCallback?.Invoke(ShowResult.Finished);
    }
}

/** Google Analytics plug-in stand-in: a behaviour whose instance is set when it wakes; keeps the screens and events logged. */
public class GoogleAnalyticsV4 : MonoBehaviour
{
    public static GoogleAnalyticsV4 instance;
    public readonly List<string> logged = new List<string>();

    void Awake()
    {
        if (instance != null) { Destroy(gameObject); return; }
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void LogScreen(string title) => logged.Add("Screen: " + title);
    public void LogEvent(string eventCategory, string eventAction, string eventLabel, long value) =>
        logged.Add(eventCategory + ": " + eventAction + ": " + eventLabel + ": " + value);
}

/** NativeShare plug-in stand-in: shows what would be shared on the screen. */
public class NativeShare
{
    public void Share(string text, string title) => EnginePlayer.Notices.Add("Share: " + title + " — " + text);
}

/** Stand-in for the iOS / Android native audio player plug-in; the editor path never calls it. */
public static class PhNativeAudioBridge
{
    public static string PlayerErrorMsgIfAny() => "No native audio player in the editor";
    public static double PendingDuration() => 0;
    public static double TotalDuration() => 0;
    public static double PlayedDuration() => 0;
    public static void PlayAudioStream(string url) { }
    public static void PauseAudio() { }
    public static void ResumeAudio() { }
    public static void StopAndCleanAudio() { }
}

/** Loading spinner plug-in stand-in: only whether it spins. */
public class bl_LoadingEffect : MonoBehaviour
{
    public bool isLoading;
}

/** JSONObject plug-in stand-in: a parsed JSON value with its keys, members and string value (Newtonsoft.Json parses). */
public class JSONObject
{
    readonly JToken token;

    public JSONObject(string json) : this(JToken.Parse(json)) { }
    JSONObject(JToken token) { this.token = token; }

    public List<string> keys => token is JObject o ? o.Properties().Select(p => p.Name).ToList() : new List<string>();
    public JSONObject this[string key] => token is JObject o && o[key] != null ? new JSONObject(o[key]) : null;
    public string str => token.Type == JTokenType.String ? (string)token : null;
}
