// One test a job of ../shared/JOBS.md, through the game as the start joins it.
using System.Reflection;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class JobTests
{
    /// <summary>
    /// Blocks until the quiz reports AUDIO_PLAYING. Each answer is sent only after this returns, so
    /// it lands while a song is playing and not during the pause between questions.
    /// </summary>
    static void Playing() => Game.Until(() => QuizMain.curState == QuizMain.ScreenState.AUDIO_PLAYING);

    /// <summary>
    /// Keeps answering wrong until the resurrect offer shows, then leaves and waits for the
    /// GameOver scene. It loops because hearts can absorb the first wrong answers, so the number of
    /// wrong answers needed varies.
    /// </summary>
    static void LoseAndExit(QuizMain quiz)
    {
        while (!Game.Shows("[actResurrect]"))
        {
            Playing();
            Game.Answer(quiz, false);
        }
        Game.Press("actExit");
        Game.Until(() => EnginePlayer.LoadedScenes.Contains("GameOver"));
    }

    [Fact]
    public void Job01_Landing_ShowsSavedTotals_PlaysMusic_PreCachesLanguages()
    {
        // The first Start gives fresh state to seed. The second Start, with keepPrefs: true,
        // restarts but keeps saved prefs, so the landing screen must read the 120 coins and 3
        // potions back from storage.
        Game.Start();
        IxvenexData.earnedCoins(120);
        IxvenexData.rewardPotions(3);
        Game.Start(keepPrefs: true);
        Assert.Equal("120", Game.Text("coinsText"));
        Assert.Equal("3", Game.Text("potionsText"));
        Assert.True(Game.Find<PhGameMusic>().GetComponent<AudioSource>().isPlaying);
        // The language list arrives later than the landing screen, so the test waits for it before
        // expecting exactly three languages.
        Game.Until(() => LanguageModel.cachedData != null);
        Assert.Equal(3, LanguageModel.cachedData.languages.Count);
    }

    [Fact]
    public void Job02_SignIn_SyncsDeviceDataAcrossDevices()
    {
        Game.Start(skipLogin: false);
        LCFirebase.AuthLogin(); // no Facebook session yet: ignored
        Assert.Equal("", LCFirebase.AuthUserID());
        // After the Facebook login button, the test waits for the session flag and keeps the user
        // id, because the server file it polls is named after that id.
        Game.Press("actFacebookLogin");
        Game.Until(() => LCFirebase.isLoggedInSessionEstablished);
        string user = LCFirebase.AuthUserID();
        IxvenexData.earnedCoins(75);
        // Polls the server's per-user JSON until the record of device-1 appears, which shows the
        // 75 coins were uploaded under this player.
        Game.Until(() => Game.Get("/data/" + user + ".json").Contains("device-1"));

        Game.Start(skipLogin: false); // reinstalled: same device, empty prefs, same player
        Game.Press("actFacebookLogin");
        // After a restart with empty prefs on the same device, logging in again is expected to
        // bring the 75 coins back from the server.
        Game.Until(() => IxvenexData.totalCoins() == 75);
        Game.Press("actPointsTest");
        Assert.Equal("75", Game.Text("coinsTotal"));

        // Switches the device id to device-2. The finally block sets it back to device-1 even if
        // an assertion throws, so later tests start with the default id.
        Environment.SetEnvironmentVariable("QUISICAL_DEVICE_ID", "device-2");
        try
        {
            Game.Start(skipLogin: false);
            Game.Press("actFacebookLogin");
            Game.Until(() => Game.Get("/data/" + user + ".json").Contains("device-2"));
            // The second device is added beside the first: the user's file is expected to hold
            // both device-1 and device-2.
            Assert.Contains("device-1", Game.Get("/data/" + user + ".json"));
        }
        finally { Environment.SetEnvironmentVariable("QUISICAL_DEVICE_ID", "device-1"); }
        // Logging out is expected to return true and leave the user id empty again.
        Assert.True(LCFirebase.AuthLogOut());
        Assert.Equal("", LCFirebase.AuthUserID());
    }

    [Fact]
    public void Job03_NewGame_LanguageErasTopic_ReselectAndCancel()
    {
        Game.Start();
        Game.Press("actStart");
        // The language screen is expected to offer English and Hindi but not Tamil.
        Game.Until(() => Game.Shows("[English]"));
        Assert.True(Game.Shows("[Hindi]"));
        Assert.False(Game.Shows("Tamil"));
        Game.Press("English");
        // Picking a language is expected to play exactly one one-shot sound, a clip named BTN_2.
        Assert.Equal("BTN_2", Game.Find<PhAudioEffects>().effectsSource.oneShots.Single().clip.name);
        Game.Press("eraNext");
        // Pressing next with no era selected shows a middle toast, which is expected to be gone 2
        // seconds later.
        Assert.True(Game.Shows("[toast Middle] Select atleast 1 era"));
        Game.Run(2f);
        Assert.False(Game.Shows("Select atleast 1 era"));
        Game.Press("80s");
        Game.Press("90s");
        Assert.True(Game.Shows("[90s (selected)]"));
        Game.Press("eraNext");
        Game.Until(() => Game.Shows("[Rock Anthems]"));
        // With both eras chosen, the topic screen is expected to join them as "80s & 90s".
        Assert.Equal("80s & 90s", Game.Text("textSelectedEra"));
        // The reselect buttons step back to earlier screens, which the test checks through the
        // title. Cancel must leave only the PhLanding scene loaded.
        Game.Press("reselectEra");
        Assert.Equal("Era(s)", Game.Text("title"));
        Game.Press("reselectLanguage");
        Assert.Equal("Language", Game.Text("title"));
        Game.Press("actCancel");
        Assert.Equal(new[] { "PhLanding" }, EnginePlayer.LoadedScenes);
    }

    [Fact]
    public void Job04_QuizRound_PlaysEachSong_ScoresByTimeLeft_RunsToTheLastLevel()
    {
        Game.Start();
        var quiz = Game.NewGame();
        Assert.Equal("Level 1", Game.Text("qnTitle"));
        Assert.Equal(Game.Question(quiz).options[3], Game.Text("qn4"));
        Game.Run(3f);
        // Substring(2) drops the two leading characters of coinsPossText, leaving the number of
        // coins the current answer can still earn.
        int possible = int.Parse(Game.Text("coinsPossText").Substring(2));
        Assert.InRange(possible, 4, 7); // about half of 11 with half the song left
        Game.Answer(quiz, true);
        Assert.Equal(possible.ToString(), Game.Text("coinsTxt"));
        // After a right answer, the last LevelProgressFiller found is expected to show the color
        // Color32(0, 184, 255, 240). The colors are compared by their ToString text.
        Assert.Equal(((Color)new Color32(0, 184, 255, 240)).ToString(), EnginePlayer.AllObjects().Select(g => g.GetComponent<LevelProgressFiller>()).Last(f => f != null).GetComponent<Image>().color.ToString());
        int coins = possible;
        var noLink = QnsModel.cachedData[0].questions[2];
        noLink.url = ""; // nothing to play: answered right for the player, with no coins
        // Question 0 was answered above, so i walks questions 1 to 7. i == 2 is skipped because
        // that question has no link. At i == 3 the coins must still equal the first two awards,
        // and the skipped question must hold its correct option. At i == 4 the title reads Level
        // 2, so level 1 here has four questions and level 2 takes i = 4 to 7.
        for (int i = 1; i < 8; i++)
        {
            if (i == 2) continue;
            Playing();
            if (i == 1) coins += int.Parse(Game.Text("coinsPossText").Substring(2));
            if (i == 3) Assert.Equal((coins.ToString(), noLink.correctOptionId), (Game.Text("coinsTxt"), noLink.selectedOption));
            if (i == 4) Assert.Equal("Level 2", Game.Text("qnTitle"));
            Game.Answer(quiz, true);
        }
        Game.Until(() => Game.Shows("[actResurrect]")); // nextLevelId -1: no level 3
        // Only the two fetched levels are expected in the cache after the run ends.
        Assert.Equal(2, QnsModel.cachedData.Count);
    }

    [Fact]
    public void Job05_PowerUps_HeartSaves_WandRemovesTwo_MirrorAnswers()
    {
        Game.Start();
        // Sets the wand upgrade level to 2 before the game. The counts then expect 1 heart, 2
        // wands and 1 mirror.
        DeviceDataModel.curDeviceData.UG.w = 2;
        var quiz = Game.NewGame();
        Assert.Equal(new[] { "1", "2", "1" }, new[] { Game.Text("heartCount"), Game.Text("wandCount"), Game.Text("mirrorCount") });
        int correct = Game.Question(quiz).correctOptionId;
        Game.Press("useWand");
        // The wand is expected to leave two of the four answer buttons visible. One of them must
        // be the correct one, named btn plus the zero-based option id plus 1.
        Assert.Equal(2, new[] { quiz.btn1, quiz.btn2, quiz.btn3, quiz.btn4 }.Count(b => b.gameObject.activeSelf));
        Assert.True(Game.Shows("[btn" + (correct + 1)));
        // The mirror is expected to select the correct option itself and spend the only mirror.
        Game.Press("useMirror");
        Assert.Equal(correct, Game.Question(quiz).selectedOption);
        Assert.Equal("0", Game.Text("mirrorCount"));
        // Waits 2.2 seconds for the next question. Then a wrong answer uses up the heart, and play
        // goes on with no resurrect offer.
        Game.Run(2.2f);
        Playing();
        Game.Answer(quiz, false);
        Playing();
        Assert.Equal("0", Game.Text("heartCount"));
        Assert.False(Game.Shows("[actResurrect]"));
    }

    [Fact]
    public void Job06_Resurrect_CostsOneThenDoubles_StoreAndExit()
    {
        Game.Start();
        // One potion is given. The heart absorbs the first wrong answer, and the second shows a
        // resurrect cost of 1, which empties the potions. The next wrong answer costs 2, which the
        // empty stock can't pay, so the "Buy more potions" path opens.
        IxvenexData.rewardPotions(1);
        var quiz = Game.NewGame();
        Game.Answer(quiz, false); // the heart saves this one
        Playing();
        Game.Answer(quiz, false);
        Assert.Equal("1", Game.Text("cost"));
        Game.Press("actResurrect");
        Assert.Equal(0, IxvenexData.totalPotions());
        Playing();
        Game.Answer(quiz, false);
        Assert.Equal("2", Game.Text("cost"));
        Game.Press("actResurrect");
        Assert.True(Game.Shows("Buy more potions"));
        Game.Press("actStore");
        Assert.True(Game.Shows("[Watch Video actUpgrade]"));
        Game.Press("actCancel");
        Game.Press("actExit");
        Game.Until(() => EnginePlayer.LoadedScenes.Contains("GameOver"));
    }

    [Fact]
    public void Job07_Pause_Background_AudioErrorPanel()
    {
        Game.Start();
        var quiz = Game.NewGame();
        Game.Press("actPause");
        // Records the audio position at pause. After one paused second the position must be
        // unchanged.
        float at = quiz.audioPlayer.time;
        Game.Run(1f);
        Assert.True(Game.Shows("title: Paused"));
        Assert.Equal(at, quiz.audioPlayer.time);
        Game.Press("actResume");
        Assert.True(quiz.audioPlayer.isPlaying);
        // Sending an application pause stops the audio. After the resume event, playback is
        // expected to wait for the actResume press.
        EnginePlayer.SendApplicationPause(true);
        Game.Run(0.1f);
        Assert.False(quiz.audioPlayer.isPlaying);
        EnginePlayer.SendApplicationPause(false);
        Game.Press("actResume");
        Assert.True(quiz.audioPlayer.isPlaying);

        // Pointing question 1 at a file the server lacks brings up the audio error panel. Retrying
        // fails the same way, and GoForExit ends the game.
        QnsModel.cachedData[0].questions[1].url = Game.Server.BaseUrl + "/tune/missing.mp3";
        Game.Answer(quiz, true);
        Game.Until(() => Game.Shows("[TryToResume]"));
        Game.Press("TryToResume");
        Game.Until(() => Game.Shows("[TryToResume]"));
        Game.Press("GoForExit");
        Game.Until(() => EnginePlayer.LoadedScenes.Contains("GameOver"));
    }

    [Fact]
    public void Job08_GameOver_CreditsDoubledCoins_ListsSongs_Next()
    {
        Game.Start();
        // With the double-coins upgrade owned, the coins earned are expected to be credited twice.
        // For example, 5 possible coins show 10 earned and raise the total to 10.
        IxvenexData.upgradeLevel(InAppCons.PID_COINS_DOUBLE);
        var quiz = Game.NewGame();
        Game.Run(1f);
        int possible = int.Parse(Game.Text("coinsPossText").Substring(2));
        var song = Game.Question(quiz);
        Game.Answer(quiz, true);
        LoseAndExit(quiz);
        Assert.Equal((2 * possible).ToString(), Game.Text("earnedCoins"));
        Assert.Equal(2 * possible, IxvenexData.totalCoins());
        Assert.Equal("Level 1", Game.Text("title"));
        // Three song rows are expected on the GameOver screen for the songs of this round.
        Assert.Equal(3, EnginePlayer.SceneObjects("GameOver").Count(g => g.name == "songText"));
        Game.Press(song.song + " actAppleMusic");
        // The Apple Music link is expected to be built from the song's collection id and song id.
        Assert.Contains("Open URL: https://itunes.apple.com/us/album/id" + song.ituneCollectionId + "?i=" + song.ituneSongId + "&app=music", EnginePlayer.Notices.Last());
        Game.Press("actNext");
        Game.Press("shareFB");
        Assert.StartsWith("Share: Quisical", EnginePlayer.Notices.Last());
        // The store is expected to open in addition to GameOver. Cancel must leave GameOver as the
        // only loaded scene.
        Game.Press("actUpgrade");
        Assert.Contains("IxvenexStore", EnginePlayer.LoadedScenes);
        Game.Press("actCancel");
        Assert.Equal(new[] { "GameOver" }, EnginePlayer.LoadedScenes);
        // Retry starts a new quiz in a new scene, so LoseAndExit gets a fresh QuizMain from Find
        // instead of the old reference.
        Game.Press("actRetry");
        Playing();
        LoseAndExit(Game.Find<QuizMain>());
        Game.Press("actNext");
        Game.Press("actMainMenu");
        Assert.Equal(new[] { "PhLanding" }, EnginePlayer.LoadedScenes);
    }

    /// <summary>
    /// Returns the first StoreUpgradeCell whose product id matches. Like any First call, it throws
    /// if none is on screen.
    /// </summary>
    static StoreUpgradeCell Cell(string productID) =>
        EnginePlayer.AllObjects().Select(g => g.GetComponent<StoreUpgradeCell>()).First(c => c != null && c.productModel.productID == productID);

    [Fact]
    public void Job09_StoreUpgrades_CostCoins_DeniedWhenShort_ExpandShrink()
    {
        Game.Start();
        // 1000 bought coins. The heart costs 250, leaving 750 at level 1, and the next level costs
        // 900. Because 900 is more than 750, the second press must change neither coins nor level.
        IxvenexData.updateCoins(1000, IxvenexData.CurrencyUpdateType.BOUGHT);
        Game.Press("actStore");
        var heart = Cell(InAppCons.PID_HEART);
        Assert.Equal("250", heart.textCost.text);
        Game.Press("Heart actUpgrade");
        Assert.Equal(750, IxvenexData.totalCoins());
        Assert.Equal(1, IxvenexData.curLevel(InAppCons.PID_HEART));
        Assert.Equal("900", heart.textCost.text);
        Game.Press("Heart actUpgrade");
        Assert.Equal(750, IxvenexData.totalCoins());
        Assert.Equal(1, IxvenexData.curLevel(InAppCons.PID_HEART));
        Game.Press("Heart actSwapExpandedState");
        Assert.True(Game.Shows("textDetail: Start with 1 Heart"));
        // The expanded cell is expected to ask for a preferred height of 190, and actShrink to
        // hide its bottom view again.
        Assert.Equal(190f, heart.GetComponent<LayoutElement>().preferredHeight);
        Game.Press("actShrink");
        Assert.False(heart.bottomView.activeSelf);
    }

    [Fact]
    public void Job10_StoreCoinsAndPotions_AppStoreUnpaidUnlessTestPays_FreeOffers_Video_Restore()
    {
        Game.Start();
        Game.Press("actStore");
        Game.Press("actTabCoins");
        Assert.True(Game.Shows("textMain: 1,500") && Game.Shows("textMain: 750,000"));
        // The first coin purchase is expected to credit nothing. After StandInStore.paid is set to
        // true, the same purchase adds 1500 to the bought counter CS.b.
        Game.Press("ixvenex.coins1 actUpgrade");
        Assert.Equal(0, IxvenexData.totalCoins());
        StandInStore.paid = true;
        Game.Press("ixvenex.coins1 actUpgrade");
        Assert.Equal(1500, DeviceDataModel.curDeviceData.CS.b);
        Game.Press("ixvenex.coins.2x actUpgrade");
        Assert.True(Game.Shows("textCost: OWNED"));
        // Buying coins double is expected to mark it OWNED and bring the purchase count to 2.
        Assert.Equal(2, PurchasesModel.root.t);
        // The Facebook offer adds 200 coins once (1500 to 1700) and opens a URL. A second press
        // must add nothing and show DONE.
        Game.Press("Facebook actUpgrade");
        Assert.Equal(1700, IxvenexData.totalCoins());
        Assert.StartsWith("Open URL", EnginePlayer.Notices.Last());
        Game.Press("Facebook actUpgrade");
        Assert.Equal(1700, IxvenexData.totalCoins());
        Assert.True(Game.Shows("textCost: DONE"));
        Game.Press("actTabPotions");
        Game.Press("Watch Video actUpgrade");
        // The rewarded video pays two potions some time later, so the test polls for them.
        Game.Until(() => IxvenexData.totalPotions() == 2);
        LCInApp.instance.RestorePurchases();
        // Restoring purchases on this platform is expected only to log that it is not supported.
        Assert.Equal("InApp: Restore: Not Supported: LinuxEditor: 0", GoogleAnalyticsV4.instance.logged.Last());
    }

    [Fact]
    public void Job11_StoreThemesTab()
    {
        Game.Start();
        Game.Press("actStore");
        Game.Press("actTabTheme");
        Assert.True(Game.Shows("[Theme Default actTry]") && Game.Shows("[Theme Sona actTry]"));
    }

    [Fact]
    public void Job12_FreePotionsFromRewardedVideo()
    {
        Game.Start();
        Game.Press("actFreePotions");
        Game.Until(() => Game.Text("potionsText") == "2");
        // Claiming free potions is expected to store a non-empty lcads.lastaddate pref.
        Assert.NotEqual("", PlayerPrefs.GetString("lcads.lastaddate"));
    }

    [Fact]
    public void Job13_Settings_MusicOffAndOn_Kept()
    {
        Game.Start();
        Game.Press("actSettings");
        Assert.Equal("Music: On", Game.Text("txtMusic"));
        Game.Press("actMusic");
        Assert.False(Game.Find<PhGameMusic>().GetComponent<AudioSource>().isPlaying);
        Game.Press("actClose");
        Assert.Equal(new[] { "PhLanding" }, EnginePlayer.LoadedScenes);
        // Restarting with keepPrefs checks that the music-off choice was saved. Pressing actMusic
        // again turns the music back on.
        Game.Start(keepPrefs: true);
        Assert.False(Game.Find<PhGameMusic>().GetComponent<AudioSource>().isPlaying);
        Game.Press("actSettings");
        Game.Press("actMusic");
        Assert.True(Game.Find<PhGameMusic>().GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void Job14_CoinsTestScreen_Figures_Points_Reset()
    {
        Game.Start();
        IxvenexData.updateCoins(40, IxvenexData.CurrencyUpdateType.REWARD);
        IxvenexData.updateCoins(10, IxvenexData.CurrencyUpdateType.SPENT);
        Game.Press("actPointsTest");
        // 40 rewarded minus 10 spent gives a total of 30. The highest total stays at 40.
        Assert.Equal(new[] { "30", "40", "40", "10" }, new[] { "coinsTotal", "coinsHighest", "coinsRewarded", "coinsSpent" }.Select(Game.Text));
        Game.Press("updatePoints");
        // updatePoints is expected to show 20 points, and resetData to zero both the coins and the
        // points.
        Assert.Equal("20", Game.Text("pointsTotal"));
        Game.Press("resetData");
        Assert.Equal(new[] { "0", "0" }, new[] { "coinsTotal", "pointsTotal" }.Select(Game.Text));
    }

    [Fact]
    public void Job15_LocalStores_SavedReloadedReset()
    {
        Game.Start();
        DeviceDataModel.curDeviceData.PO.t = 42;
        // The saved string must not contain "PO" as plain text. After curDeviceData is set to
        // null, reading it again is expected to load the saved 42.
        string saved = DeviceDataModel.SaveCurDevData();
        Assert.DoesNotContain("PO", saved);
        DeviceDataModel.curDeviceData = null;
        Assert.Equal(42, DeviceDataModel.curDeviceData.PO.t);

        PersonalInfoModel.root.n = "Ann";
        PurchasesModel.root.t = 3;
        ScoreBoardModel.root.h = 99;
        SocialIDsModel.root.f = "fb-1";
        // For each model, the test calls the static SaveData through reflection and clears the
        // private static _root. The next root read then has to load the values back from storage.
        foreach (var model in new[] { typeof(PersonalInfoModel), typeof(PurchasesModel), typeof(ScoreBoardModel), typeof(SocialIDsModel) })
        {
            model.GetMethod("SaveData").Invoke(null, null);
            model.GetField("_root", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }
        Assert.Equal(("Ann", 3L, 99L, "fb-1"), (PersonalInfoModel.root.n, PurchasesModel.root.t, ScoreBoardModel.root.h, SocialIDsModel.root.f));
        // Each ResetData is expected to return its model to defaults: null strings and zero
        // counts.
        PersonalInfoModel.ResetData();
        PurchasesModel.ResetData();
        ScoreBoardModel.ResetData();
        SocialIDsModel.ResetData();
        Assert.Equal((null, 0L, 0L, null), (PersonalInfoModel.root.n, PurchasesModel.root.t, ScoreBoardModel.root.h, SocialIDsModel.root.f));
    }

    [Fact]
    public void Job16_Analytics_EachEventToEachService()
    {
        Game.Start();
        // Clears both logs so the Single calls below see only this event.
        Analytics.sent.Clear();
        FirebaseAnalytics.logged.Clear();
        LCAnalytics.Event("Store", "Buy Cash", "coins-1", 3, new Dictionary<string, object> { { "price", "0.99 $" } });
        Assert.Equal("3", Analytics.sent.Single(e => e.name == "Store: Buy Cash: coins-1").data["value"]);
        Assert.Equal("Store: Buy Cash: coins-1: 3", GoogleAnalyticsV4.instance.logged.Last());
        var fire = FirebaseAnalytics.logged.Single();
        // For Firebase, ": " and "-" become "_" in the event name. The price "0.99 $" is sent as
        // "0_99_".
        Assert.Equal("Store_Buy_Cash_coins_1", fire.name);
        Assert.Contains(fire.parameters, p => p.name == "price" && p.value == "0_99_");
        LCAnalytics.PageViewEvent("Landing");
        Assert.Equal("Screen: Landing", GoogleAnalyticsV4.instance.logged.Last());
    }

    /// <summary>
    /// Records a Play message sent to this object. The object is named ButtonController, and
    /// CategoryButton is expected to send Play to it.
    /// </summary>
    class Receiver : MonoBehaviour
    {
        public string got;
        void Play() => got = "Play";
    }

    [Fact]
    public void Job17_UiParts_CountdownCategoryButtonSliderRaycast()
    {
        Game.Start();
        var bar = new GameObject("bar").AddComponent<LCProgressBar>();
        bar.mainText = bar.gameObject.AddComponent<Text>();
        bar.loadingBar = bar.gameObject.AddComponent<Image>();
        bar.cdAnimator = bar.gameObject.AddComponent<Animator>();
        int finished = 0;
        // Counts the finish callbacks. Halfway through a 1-second countdown the fill must be about
        // 0.5. After 1.1 seconds there must be exactly one callback and the bar must be hidden.
        bar.TimerFinished(() => finished++);
        bar.ShowAndStart(1f);
        Game.Run(0.5f);
        Assert.Equal(0, finished);
        Assert.InRange(bar.loadingBar.fillAmount, 0.4f, 0.6f);
        Game.Run(0.6f);
        Assert.Equal(1, finished);
        Assert.False(bar.gameObject.activeSelf);
        bar.hideOnDeactivate = false; // stays shown: called back once, and stopped, no NaN fill
        bar.ShowAndStart(0.2f);
        Game.Run(0.5f);
        // The second 0.2-second countdown has already ended before Stop. It must still have called
        // back exactly once, for a total of 2.
        bar.Stop();
        Game.Run(0.1f);
        Assert.Equal(2, finished);
        Assert.False(float.IsNaN(bar.loadingBar.fillAmount));

        var receiver = new GameObject("ButtonController").AddComponent<Receiver>();
        var category = new GameObject("Play");
        category.AddComponent<Image>();
        // CategoryButton on an object named Play is expected to send Play to the receiver and turn
        // its image green.
        category.AddComponent<CategoryButton>().OnClick();
        Assert.Equal("Play", receiver.got);
        Assert.Equal(new Color(0f, 1f, 0f, 1f), category.GetComponent<Image>().color);

        // A slider value of 2 is expected to set the x scale of GaneratePoint to 2 after a short
        // run.
        new GameObject("Slider").AddComponent<Slider>().value = 2f;
        var point = new GameObject("GaneratePoint");
        new GameObject("scaler").AddComponent<SliderScale>();
        Game.Run(0.1f);
        Assert.Equal(2f, point.transform.localScale.x);
        // GraphicIgnoreRaycast is expected to refuse every raycast location, even the zero point.
        Assert.False(new GameObject("overlay").AddComponent<GraphicIgnoreRaycast>().IsRaycastLocationValid(Vector2.zero, null));
    }
}
