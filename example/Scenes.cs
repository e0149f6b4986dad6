// The host's scenes and prefabs: what the Unity project's scene files would hold, built in code for each scene the game loads.
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Register maps each scene name the game loads to a method that builds that scene's objects in
/// code. The builders share a few helpers. Screen puts a script on a new root and adds one handler
/// button per name. Btn makes a button that calls a method of its target, as an inspector OnClick
/// entry would. Fill gives each public object field that is still unset a child named after it, so
/// explicit assignments must come before Fill or before the Screen call that runs it.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        var builders = EnginePlayer.SceneBuilders;
        builders["PhLanding"] = LandingScene;
        // The login popup is only a screen with two handler buttons and a message label; Label
        // returns the Text, not the popup.
        builders["PhLoginPopUp"] = () => Label(Screen<PhLoginPopUp>("actFacebookLogin", "actSkip").transform, "message", "Sign in to keep your coins on all your devices");
        builders["PhGameBuilder"] = GameBuilderScene;
        builders["QuizMain"] = QuizScene;
        builders["GameOver"] = GameOverScene;
        builders["IxvenexStore"] = StoreScene;
        // The coin test and settings scenes need nothing beyond what Fill gives them, e.g.
        // IxvenexSettings' txtMusic becomes a child Text named txtMusic.
        builders["CoinsTest"] = () => Screen<CoinsTest>("updatePoints", "resetData", "actLandingPage");
        builders["IxvenexSettings"] = () => Screen<IxvenexSettings>("actMusic", "actClose");
    }

    //------------------------------------------------- Scenes

    static void LandingScene()
    {
        // The landing screen's handler buttons come first. Then come the other objects the landing
        // scene holds: a music player with a looping 60-second blank clip, the effects player, and
        // an analytics object with no fields set.
        Screen<Landing>("actStart", "actStore", "actSettings", "actFreePotions", "actPointsTest",
            "actInvite", "actChallenge", "actLeaderboard", "actAchievements", "actRateUs", "actContactUs");
        var music = Obj("PhGameMusic");
        var source = music.AddComponent<AudioSource>();
        source.clip = new AudioClip("landing-music", 60f);
        source.loop = true;
        music.AddComponent<PhGameMusic>();
        var effects = Obj("PhAudioEffects").AddComponent<PhAudioEffects>();
        // PhAudioEffects gets no Fill, so its source and clips are set here. There is one
        // 0.3-second blank clip per EffectID name, in enum order, so Play's index cast lands on
        // the matching clip, e.g. LEVEL_UP is index 2 and gets the clip named LEVEL_UP.
        effects.effectsSource = effects.gameObject.AddComponent<AudioSource>();
        effects.clips = Enum.GetNames(typeof(PhAudioEffects.EffectID)).Select(id => new AudioClip(id, 0.3f)).ToArray();
        Obj("GoogleAnalyticsV4").AddComponent<GoogleAnalyticsV4>();
    }

    static void GameBuilderScene()
    {
        // The title and error labels get explicit text. Cell builds the three cell prefabs, and
        // each selected-choice panel holds its own label and a reselect button.
        var gb = Obj("GameBuilder").AddComponent<GameBuilder>();
        gb.title = Label(gb.transform, "title", "");
        gb.errorsg = Label(gb.transform, "errorsg", "Couldn't reach the server, please try again later");
        gb.prefabLang = Cell<GBLangCell>("LangCell");
        gb.prefabEra = Cell<GBEraCell>("EraCell");
        gb.prefabTopic = Cell<GBTopicCell>("TopicCell");
        // The cast holds because every GameObject made here is given a RectTransform as its
        // transform.
        gb.selectedLang = (RectTransform)Obj("selectedLang", gb.transform).transform;
        gb.textSelectedLang = Label(gb.selectedLang, "textSelectedLang", "");
        Btn(gb.selectedLang, "reselectLanguage", gb);
        gb.selectedEra = (RectTransform)Obj("selectedEra", gb.transform).transform;
        gb.textSelectedEra = Label(gb.selectedEra, "textSelectedEra", "");
        Btn(gb.selectedEra, "reselectEra", gb);
        gb.footerEra = (RectTransform)Obj("footerEra", gb.transform).transform;
        Btn(gb.footerEra, "eraNext", gb);
        gb.btnCancel = Btn(gb.transform, "actCancel", gb);
        // Fill runs last, so it skips every field set above and only adds blank children for the
        // rest.
        Fill(gb);
    }

    static void QuizScene()
    {
        var quiz = Obj("QuizMain").AddComponent<QuizMain>();
        var t = quiz.transform;
        quiz.curGameText = Label(t, "curGameText", "");
        quiz.qnTitle = Label(t, "qnTitle", "");
        quiz.qnText = Label(t, "qnText", "");
        // Four answer buttons, btn1 to btn4, each call actAnswerSelected with their zero-based
        // index, e.g. btn3 passes 2. The fields are found by name, so QuizMain needs public fields
        // btn1 to btn4 and qn1 to qn4; otherwise GetField gives null and SetValue throws.
        for (int i = 1; i <= 4; i++)
        {
            var button = Btn(t, "btn" + i, quiz, "actAnswerSelected", i - 1);
            Child<Image>(button.transform, "flash");
            typeof(QuizMain).GetField("btn" + i).SetValue(quiz, button.transform);
            typeof(QuizMain).GetField("qn" + i).SetValue(quiz, Label(button.transform, "qn" + i, ""));
        }
        // The heart, wand and mirror buttons each carry the Image stored in the matching field.
        quiz.imgHeart = Btn(t, "showHeartUsageMsg", quiz).gameObject.AddComponent<Image>();
        quiz.imgWand = Btn(t, "useWand", quiz).gameObject.AddComponent<Image>();
        quiz.imgMirror = Btn(t, "useMirror", quiz).gameObject.AddComponent<Image>();
        Btn(t, "actPause", quiz);
        quiz.prefabProgresFillerBlue = Filler("ProgressFillerBlue");
        quiz.prefabProgresFillerRed = Filler("ProgressFillerRed");
        // IxvenexPause.Show clones this prefab under the quiz; it holds a title and a resume
        // button.
        quiz.pausePrefab = Prefab("PausePanel");
        var pause = quiz.pausePrefab.AddComponent<IxvenexPause>();
        Label(pause.transform, "title", "Paused");
        Btn(pause.transform, "actResume", pause);
        quiz.GameStartTextEffectPrefab = TextPrefab("GameStartEffect", "Let's go!");
        quiz.LevelUpTextEffectPrefab = TextPrefab("LevelUpEffect", "Level up!");
        // The sample questions are read from Assets/Resources/QnsSampleData.json under the app's
        // base directory while the scene is built; a missing file throws here.
        quiz.qnsSampleData = new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", "QnsSampleData.json")));
        quiz.audioPlayer = Child<AudioSource>(t, "audioPlayer");

        // resBtn is set before Screen, so the Fill inside Screen leaves it alone and only covers
        // the panel's other fields.
        quiz.resPanel = Child<ResurrectPanel>(t, "ResurrectPanel");
        quiz.resPanel.resBtn = Btn(quiz.resPanel.transform, "actResurrect", quiz.resPanel);
        Screen(quiz.resPanel, "actStore", "actExit");
        quiz.audioErrorPanel = Child<AudiErrorPanel>(t, "AudiErrorPanel");
        // Screen returns the panel, so the msgTitle that Fill just created gets its text; the
        // panel then starts hidden.
        Screen(quiz.audioErrorPanel, "TryToResume", "GoForExit").msgTitle.text = "Audio error";
        quiz.audioErrorPanel.gameObject.SetActive(false);
        Fill(quiz);
    }

    static void GameOverScene()
    {
        // The next-game screen is built first and hidden, then handed to the game-over script so
        // that Fill does not give that field a blank child.
        var next = Screen<IxvenexNextGame>("actMainMenu", "actRetry", "actUpgrade", "shareFB", "shareTwitter", "shareInstagram", "actSendAsChallenge");
        next.txtTitle.text = "What next?";
        next.gameObject.SetActive(false);
        var over = Obj("GameOver").AddComponent<IxvenexGameOver>();
        over.nextGame = next;
        over.milestoneHeaderPrefab = Prefab("MilestoneHeader");
        // Each prefab's script is filled on its own, because Fill on the game-over script only
        // touches that script's fields.
        Fill(over.milestoneHeaderPrefab.AddComponent<MilestoneHeader>());
        over.songDetailCellPrefab = Prefab("SongDetailCell");
        var song = over.songDetailCellPrefab.AddComponent<SongDetailCell>();
        song.songText = Label(song.transform, "songText", "");
        song.affMusic = Btn(song.transform, "actAppleMusic", song).gameObject;
        song.affItunes = Btn(song.transform, "actAppleItunes", song).gameObject;
        Fill(song);
        // Screen comes last so its Fill runs after nextGame and both prefabs are set.
        Screen(over, "actNext");
    }

    static void StoreScene()
    {
        var store = Obj("IxvenexStore").AddComponent<IxvenexStore>();
        var t = store.transform;
        store.myCoins = Label(t, "myCoins", "");
        store.myPotions = Label(t, "myPotions", "");
        store.restoreBtn = Btn(t, "actRestore", store).gameObject;
        // For each kind there is a tab button actTab plus the kind, with an Image and a
        // StoreTopTab stored in the tab field. There is also a view object and a container inside
        // it; e.g. Coins fills tabCoins, viewCoins and conCoins. IxvenexStore needs all twelve
        // public fields by those names.
        foreach (var kind in new[] { "Upgrade", "Theme", "Coins", "Potions" })
        {
            var tab = Btn(t, "actTab" + kind, store).gameObject;
            tab.AddComponent<Image>();
            typeof(IxvenexStore).GetField("tab" + kind).SetValue(store, tab.AddComponent<StoreTopTab>());
            var view = Obj("view" + kind, t);
            typeof(IxvenexStore).GetField("view" + kind).SetValue(store, view);
            typeof(IxvenexStore).GetField("con" + kind).SetValue(store, Obj("con" + kind, view.transform));
        }

        store.prefUpgrade = Prefab("StoreUpgradeCell");
        var upgrade = store.prefUpgrade.AddComponent<StoreUpgradeCell>();
        store.prefUpgrade.AddComponent<LayoutElement>();
        // The upgrade cell has a top view with main and cost labels and upgrade and expand
        // buttons. It also has a bottom view with the detail label and a shrink button, and eight
        // level images, level1 to level8.
        upgrade.topView = Obj("topView", upgrade.transform);
        upgrade.textMain = Label(upgrade.topView.transform, "textMain", "");
        upgrade.textCost = Label(upgrade.topView.transform, "textCost", "");
        upgrade.btnUpgrade = Btn(upgrade.topView.transform, "actUpgrade", upgrade);
        upgrade.btnExpand = Btn(upgrade.topView.transform, "actSwapExpandedState", upgrade).gameObject;
        upgrade.bottomView = Obj("bottomView", upgrade.transform);
        upgrade.textDetail = Label(upgrade.bottomView.transform, "textDetail", "");
        Btn(upgrade.bottomView.transform, "actShrink", upgrade);
        upgrade.levels = Obj("levels", upgrade.transform);
        for (int i = 1; i <= 8; i++) Child<Image>(upgrade.levels.transform, "level" + i);
        Fill(upgrade);

        store.prefTheme = Prefab("StoreThemeCell");
        var theme = store.prefTheme.AddComponent<StoreThemeCell>();
        theme.btnTry = Btn(theme.transform, "actTry", theme);
        Fill(theme);

        store.prefCoins = Prefab("StoreCoinsCell");
        var coins = store.prefCoins.AddComponent<StoreCoinsCell>();
        coins.textDetail = Label(coins.transform, "textDetail", "");
        coins.btnUpgrade = Btn(coins.transform, "actUpgrade", coins);
        Fill(coins);
        // Screen comes last so its Fill only covers store fields not set above.
        Screen(store, "actCancel");
    }

    //------------------------------------------------- Prefabs

    /** A language / era / topic cell: Button; child 0 Image; child 1 Text; then the cell script's own fields. */
    static GameObject Cell<T>(string name) where T : MonoBehaviour
    {
        var cell = Prefab(name);
        // The root Button has no persistent call, so GameScreen names it by its first active text.
        // That is the title label, since the icon holds no Text. Caption then skips the title and
        // lists the rest, e.g. a ticked era's selected mark.
        cell.AddComponent<Button>();
        var script = cell.AddComponent<T>();
        // T must have public fields named icon and title; they are set before Fill, so Fill leaves
        // them alone.
        typeof(T).GetField("icon").SetValue(script, Child<Image>(cell.transform, "icon"));
        typeof(T).GetField("title").SetValue(script, Label(cell.transform, "title", ""));
        Fill(script);
        if (script is GBEraCell era)
        {
            // An era cell's tickIcon comes from Fill; it gets a selected label and starts hidden.
            Label(era.tickIcon.transform, "tick", "selected");
            era.tickIcon.gameObject.SetActive(false);
        }
        return cell;
    }

    static GameObject Filler(string name)
    {
        var filler = Prefab(name);
        // The filler's root carries an Image and its LevelProgressFiller, and the rest of that
        // script's fields are filled.
        filler.AddComponent<Image>();
        Fill(filler.AddComponent<LevelProgressFiller>());
        return filler;
    }

    static GameObject TextPrefab(string name, string text)
    {
        var prefab = Prefab(name);
        prefab.AddComponent<Text>().text = text;
        return prefab;
    }

    //------------------------------------------------- Helpers

    static GameObject Prefab(string name) => EnginePlayer.AsPrefab(new GameObject(name));

    static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Without a parent the object stays where the GameObject constructor put it, as a root.
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Child<T>(Transform parent, string name) where T : Component => Obj(name, parent).AddComponent<T>();

    static Text Label(Transform parent, string name, string text)
    {
        var label = Child<Text>(parent, name);
        label.text = text;
        return label;
    }

    /** A button named after its handler, which it calls as the scene file's OnClick entry would. */
    static Button Btn(Transform parent, string name, Object target, string method = null, object argument = null)
    {
        var button = Child<Button>(parent, name);
        // The method defaults to the button's own name, and a non-null argument goes with the
        // call. Having a persistent call makes GameScreen label the button by its object name.
        button.onClick.AddPersistentCall(target, method ?? name, argument);
        return button;
    }

    /// <summary>
    /// A new root object named after the script type, e.g. IxvenexSettings for the settings screen.
    /// </summary>
    static T Screen<T>(params string[] handlers) where T : MonoBehaviour => Screen(Obj(typeof(T).Name).AddComponent<T>(), handlers);

    static T Screen<T>(T screen, params string[] handlers) where T : MonoBehaviour
    {
        Fill(screen);
        // Each handler gets a button of the same name that calls that method of the screen; the
        // screen is returned for further setup.
        foreach (var handler in handlers) Btn(screen.transform, handler, screen);
        return screen;
    }

    /** Each unset object field gets a child named after it (a Sprite field a blank sprite), as the scene file wires them. */
    static T Fill<T>(T script) where T : MonoBehaviour
    {
        // Only public instance fields declared on the script's own class are visited; inherited
        // fields are left as they are.
        foreach (var f in script.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
        {
            // Fields whose type is not an engine Object, or that already hold a live object, are
            // skipped. The Object comparison treats a destroyed object as unset.
            if (!typeof(Object).IsAssignableFrom(f.FieldType) || f.GetValue(script) as Object != null) continue;
            // A Sprite field gets a new sprite named after the field rather than a child. A
            // GameObject field gets a child object, a Transform-typed field gets that child's
            // transform, and any other component type gets a child with that component added.
            // Object fields of other types, such as an AudioClip or a TextAsset, stay null.
            if (f.FieldType == typeof(Sprite)) f.SetValue(script, new Sprite { name = f.Name });
            else if (f.FieldType == typeof(GameObject)) f.SetValue(script, Obj(f.Name, script.transform));
            else if (typeof(Transform).IsAssignableFrom(f.FieldType)) f.SetValue(script, Obj(f.Name, script.transform).transform);
            else if (typeof(Component).IsAssignableFrom(f.FieldType)) f.SetValue(script, Obj(f.Name, script.transform).AddComponent(f.FieldType));
        }
        return script;
    }
}
