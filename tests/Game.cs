// Test helper: the game as the start joins it (the example's scenes, the stand-in's frames at a fixed step),
// against the server stand-in on loopback in this process, with PlayerPrefs in a temporary file.
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using QuisicalServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Game
{
    public const float Step = 1f / 30f;
    public static readonly GameServer Server;
    static readonly string prefsFile = Path.Combine(Path.GetTempPath(), "quisical-tests-" + Environment.ProcessId + ".json");
    static readonly List<(FieldInfo field, object value)> statics = new List<(FieldInfo, object)>();

    static Game()
    {
        Environment.SetEnvironmentVariable("IXVENEX_SECRET", "secret-of-the-tests"); // signed with the setting on both sides
        // Binding to port 0 makes the system pick a free port. The probe is stopped so the server
        // can bind that port itself.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        Server = GameServer.Start(port);
        // These are set before the class constructors run below, so a static that reads them while
        // initialising gets the test values.
        Environment.SetEnvironmentVariable("IXVENEX_SERVER", Server.BaseUrl);
        Environment.SetEnvironmentVariable("QUISICAL_PREFS", prefsFile);
        Environment.SetEnvironmentVariable("QUISICAL_DEVICE_ID", "device-1");
        Scenes.Register();
        // Open generic types are skipped because their static fields can't be read or set.
        foreach (var type in typeof(Landing).Assembly.GetTypes().Where(t => !t.ContainsGenericParameters))
        {
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);
            // Only writable, non-const statics are snapshotted, right after their constructors
            // ran. Start puts these values back.
            foreach (var f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => !f.IsLiteral && !f.IsInitOnly))
                statics.Add((f, f.GetValue(null)));
        }
    }

    /** A fresh start of the game (as a new process would be), optionally keeping the saved data, then its first frames. */
    public static void Start(string scene = "PhLanding", bool keepPrefs = false, bool skipLogin = true)
    {
        // Without a new process, this reset plus the snapshot restore is what makes each Start
        // begin as a first launch.
        EnginePlayer.Reset();
        // File.Delete does nothing when the file isn't there, so a first Start needs no check.
        if (!keepPrefs) File.Delete(prefsFile);
        foreach (var (field, value) in statics) field.SetValue(null, value);
        SceneManager.LoadScene(scene);
        Run(0.2f);
        // The skip button is pressed only if the screen has one.
        if (skipLogin && GameScreen.Press("actSkip")) Run(0.1f);
    }

    /** Lets that much game time pass, a frame at a time. */
    public static void Run(float seconds)
    {
        // Runs about seconds / Step frames. With float accumulation, Run(0.2f) gives 6 or 7
        // frames, and Run(Step) gives exactly one.
        for (float t = 0; t < seconds; t += Step)
        {
            EnginePlayer.Tick(Step);
            // Game time advances by Step, but real time only by about a millisecond, so work that
            // takes real time needs Until.
            Thread.Sleep(1);
        }
    }

    /** Runs frames until the condition holds (network replies come in real time). */
    public static void Until(Func<bool> done, float seconds = 60f)
    {
        // The condition is checked before each frame, so one that already holds costs no frame.
        // The limit is game time: 60 s is 1800 frames.
        for (float t = 0; !done(); t += Step)
        {
            Assert.True(t < seconds, "timed out; screen:\n" + GameScreen.Render());
            EnginePlayer.Tick(Step);
            Thread.Sleep(2);
        }
    }

    public static void Press(string label)
    {
        Assert.True(GameScreen.Press(label), "no button '" + label + "' on:\n" + GameScreen.Render());
        Run(0.2f);
    }

    public static bool Shows(string fragment) => GameScreen.Render().Contains(fragment);

    /// <summary>
    /// Returns null when no active object of that name has a Text.
    /// </summary>
    public static string Text(string name) => EnginePlayer.AllObjects().Where(g => g.name == name && g.activeInHierarchy)
        .Select(g => g.GetComponent<Text>()).FirstOrDefault(t => t != null)?.text;

    public static T Find<T>() where T : Component => EnginePlayer.AllObjects().Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);

    /** From the landing screen through a language, an era and a topic to the first song playing. */
    public static QuizMain NewGame(string language = "English", string era = "80s", string topic = "Pop Hits")
    {
        Press("actStart");
        Until(() => Shows("[" + language + "]"));
        Press(language);
        Press(era);
        Press("eraNext");
        Until(() => Shows("[" + topic + "]"));
        Press(topic);
        Until(() => QuizMain.curState == QuizMain.ScreenState.AUDIO_PLAYING);
        return Find<QuizMain>();
    }

    /// <summary>
    /// Reads the private qnIndex by reflection, so renaming that field breaks every caller. Uses
    /// the last level fetched.
    /// </summary>
    public static QnsModel.Branch Question(QuizMain quiz) =>
        QnsModel.cachedData.Last().questions[(int)typeof(QuizMain).GetField("qnIndex", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(quiz)];

    /** Presses the right (or a wrong) answer to the song playing, then lets the answer's flashing end. */
    public static void Answer(QuizMain quiz, bool right)
    {
        int correct = Question(quiz).correctOptionId;
        // Option ids are 0 to 3 and buttons are btn1 to btn4. With correct id 3, the right answer
        // is "btn4" and the wrong one is (3+1)%4 = 0, "btn1".
        Press("btn" + ((right ? correct : (correct + 1) % 4) + 1));
        // 2.2 s outlasts the answer's flashing, so the next song can start.
        Run(2.2f);
    }

    public static string Get(string path) => new HttpClient().GetStringAsync(Server.BaseUrl + path).Result;
}
