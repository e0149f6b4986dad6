// The rules, branches and error paths the jobs rest on.
using System.Reflection;
using Firebase.Auth;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class RulesTests
{
    /// <summary>
    /// Waits until the quiz reports AUDIO_PLAYING, so later steps act on a playing question.
    /// </summary>
    static void Playing() => Game.Until(() => QuizMain.curState == QuizMain.ScreenState.AUDIO_PLAYING);

    [Fact]
    public void Currencies_EachUpdateTypeCountsItsOwn_TotalKeepsItsHighest_PointsKeepTheBestGain()
    {
        Game.Start();
        // The total is 100 + 50 + 30 − 120 = 60. The highest total was 180, reached before the
        // spend. Each type also adds to its own counter, and NONE with 99 changes none of the
        // asserted fields.
        IxvenexData.updateCoins(100, IxvenexData.CurrencyUpdateType.REWARD);
        IxvenexData.updateCoins(50, IxvenexData.CurrencyUpdateType.EARNED);
        IxvenexData.updateCoins(30, IxvenexData.CurrencyUpdateType.BOUGHT);
        IxvenexData.updateCoins(120, IxvenexData.CurrencyUpdateType.SPENT);
        IxvenexData.updateCoins(99, IxvenexData.CurrencyUpdateType.NONE);
        var cs = DeviceDataModel.curDeviceData.CS;
        Assert.Equal((60L, 180L, 100L, 50L, 30L, 120L), (cs.t, cs.h, cs.r, cs.e, cs.b, cs.s));
        // Points total 25. The highest is expected to be 20, the larger single gain, not the
        // running total of 25.
        IxvenexData.updatePoints(20);
        IxvenexData.updatePoints(5);
        Assert.Equal((25L, 20L), (DeviceDataModel.curDeviceData.PS.t, DeviceDataModel.curDeviceData.PS.h));
    }

    [Fact]
    public void Levels_UpgradesCostTheLevelBefore_FreeOffersRewardOnce_OthersCount_ResetClearsAll()
    {
        Game.Start();
        IxvenexData.updateCoins(2000, IxvenexData.CurrencyUpdateType.BOUGHT);
        // Two wand upgrades cost 250 and then 900, leaving 850. COINS12 adds 200 once (1050), and
        // its second upgrade changes nothing. POTIONS21 counts up to level 2 with no coin change.
        IxvenexData.upgradeLevel(InAppCons.PID_WAND);
        IxvenexData.upgradeLevel(InAppCons.PID_WAND);
        Assert.Equal(2, DeviceDataModel.curDeviceData.UG.w);
        Assert.Equal(2000 - 250 - 900, IxvenexData.totalCoins());
        IxvenexData.upgradeLevel(InAppCons.PID_COINS12);
        IxvenexData.upgradeLevel(InAppCons.PID_COINS12);
        Assert.Equal((1L, 1050L), (IxvenexData.curLevel(InAppCons.PID_COINS12), IxvenexData.totalCoins()));
        IxvenexData.upgradeLevel(InAppCons.PID_POTIONS21);
        IxvenexData.upgradeLevel(InAppCons.PID_POTIONS21);
        Assert.Equal((2L, 1050L), (IxvenexData.curLevel(InAppCons.PID_POTIONS21), IxvenexData.totalCoins()));
        IxvenexData.ResetData();
        Assert.Equal((0L, 0L, 0L), (IxvenexData.totalCoins(), IxvenexData.curLevel(InAppCons.PID_WAND), IxvenexData.curLevel(InAppCons.PID_COINS12)));
    }

    [Fact]
    public void InAppCons_RewardCountsCostsAndTitlesByLevel()
    {
        Game.Start();
        // Expected reward counts for special upgrades at levels 0 to 9.
        Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4, 5, 6, 1 }, Enumerable.Range(0, 10).Select(l => InAppCons.SpecialUpgradeRewardCount(l)));
        var costs = new List<int>();
        var titles = new List<string>();
        // Steps the heart level from 0 to 8 and records the next cost and the detail text at each
        // level. At level 8 the detail reads "Fully upgraded".
        for (int level = 0; level <= 8; level++)
        {
            DeviceDataModel.curDeviceData.UG.h = level;
            costs.Add(InAppCons.nextLevelItemCost(InAppCons.PID_HEART));
            titles.Add(InAppCons.itemDetail(InAppCons.PID_HEART));
        }
        Assert.Equal(new[] { 250, 900, 3000, 10000, 30000, 60000, 100000, 200000, 1000000 }, costs);
        Assert.Equal(new[] { "Enable extra Heart drop", "Start with 1 Heart", "Increase Heart drop", "Start with 2 Heart" }, titles.Take(4));
        Assert.Equal("Fully upgraded", titles.Last());
        Assert.Equal("Best Value", InAppCons.itemDetail(InAppCons.PID_COINS5));
    }

    [Fact]
    public void Quiz_SongEndingUnanswered_TimesOut_NoCoins_HeartCarriesOn()
    {
        Game.Start();
        var quiz = Game.NewGame();
        // Lets the song end unanswered. The time-out toast shows, and the selected option is set
        // to 10.
        Game.Until(() => Game.Text("timeLeft") == "Time Out");
        Assert.True(Game.Shows("[toast Middle] -- Time Out !! --"));
        Assert.Equal(10, Game.Question(quiz).selectedOption);
        // On the next question no coins were earned and the heart count is 0.
        Game.Run(2.2f);
        Playing();
        Assert.Equal(("0", "0"), (Game.Text("coinsTxt"), Game.Text("heartCount")));
    }

    [Fact]
    public void Quiz_PowerDropsAtItsAnswerCount()
    {
        Game.Start();
        var quiz = Game.NewGame();
        // Sets the private answer count to 28, so one more right answer is expected to award a
        // power and bring the three power counts to 4 in all.
        typeof(QuizMain).GetField("finQnsCount", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(quiz, 28);
        Game.Answer(quiz, true);
        Playing();
        Assert.True(Game.Shows("Awarded"));
        Assert.Equal(4, quiz.heartLeft + quiz.wandLeft + quiz.mirrorLeft);
    }

    /// <summary>
    /// Selects English, the 80s era and topic id 99, opens the quiz and runs one step. It returns
    /// the new QuizMain.
    /// </summary>
    static QuizMain QuizOnMissingLevel()
    {
        Game.Start();
        LanguageModel.selData = new LanguageModel.Branch { id = 1, value = "English" };
        EraModel.selDatas = new List<EraModel.Branch> { new EraModel.Branch { id = 1, value = "80s" } };
        TopicModel.selData = new TopicModel.Branch { id = 99, title = "No such topic" };
        QuizMain.Show();
        Game.Run(Game.Step);
        return Game.Find<QuizMain>();
    }

    [Fact]
    public void Quiz_FailedLevelFetch_FallsBackToSampleQuestions_ElseThreeTriesThenGameOverWithError()
    {
        var quiz = QuizOnMissingLevel();
        // When the level fetch fails, the quiz is expected to fill its options from the sample
        // questions, starting with "Sample Song One".
        Game.Until(() => quiz.qn1.text.Length > 0);
        Assert.Equal("Sample Song One", quiz.qn1.text);

        // With an empty sample asset there is nothing to fall back on. The game must end on
        // GameOver with the error flag set and the bottom toast shown.
        QuizOnMissingLevel().qnsSampleData = new TextAsset("");
        Game.Until(() => EnginePlayer.LoadedScenes.Contains("GameOver"));
        Assert.True(QuizMain.gameOverDueToError);
        Assert.True(Game.Shows("[toast Bottom] Game ended earlier / due to internet or server unavailability"));
    }

    [Fact]
    public void GameBuilder_ServerUnreachable_ThreeRetriesThenErrorText()
    {
        Game.Start();
        Game.Until(() => LanguageModel.cachedData != null);
        LanguageModel.cachedData = null;
        // Clears the cached languages so Start has to fetch them again, and points the URL prefix
        // at localhost port 1. The error text is expected, and no data may be cached.
        typeof(CrudUtil).GetField("CommonUrlPrefix", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, "http://localhost:1/ixvenex");
        Game.Press("actStart");
        Game.Until(() => Game.Shows("errorsg: Couldn't reach the server"));
        Assert.Null(LanguageModel.cachedData);
    }

    [Fact]
    public void Server_RefusesARequestWhoseSignatureDoesNotMatch()
    {
        Game.Start();
        string url = CrudUtil.READ_ALL(LanguageModel.APIPATH);
        // Always sends the same Date header but signs with signedDate. The server is expected to
        // accept a matching signature (200) and refuse one made a minute later (401).
        int Status(string signedDate)
        {
            var request = new HttpRequestMessage(HttpMethod.Get, url);
            request.Headers.TryAddWithoutValidation("Date", "12/11/26 05:30:00 GMT");
            request.Headers.TryAddWithoutValidation("Authorization", "HmacSHA512 Ixvenex:r1:" + CrudUtil.encryptedVal(new Uri(url), signedDate, "r1"));
            return (int)new HttpClient().Send(request).StatusCode;
        }
        Assert.Equal(200, Status("12/11/26 05:30:00 GMT"));
        Assert.Equal(401, Status("12/11/26 05:31:00 GMT"));
    }

    /// <summary>
    /// Replaces curDeviceData with a record for the given player and coin total, and returns its
    /// saved, encrypted string.
    /// </summary>
    static string Encrypted(string player, long coins)
    {
        DeviceDataModel.curDeviceData = new DeviceDataModel.DeviceStorage { PI = player };
        DeviceDataModel.curDeviceData.CS.t = coins;
        return DeviceDataModel.SaveCurDevData();
    }

    [Fact]
    public void DeviceData_RemoteDevices_OthersRefused_MergedIntoANewLocal_OverwriteAnotherPlayersLocal()
    {
        Game.Start();
        var auth = FirebaseAuth.DefaultInstance;
        auth.SignInWithCredentialAsync(FacebookAuthProvider.GetCredential("tester")).Wait();
        string me = auth.CurrentUser.UserId;
        auth.SignOut();
        // The remote JSON maps device ids to encrypted records: device-1 belongs to this player
        // with 50 coins, and device-9 to someone else with 7.
        string remote = "{\"device-1\":\"" + Encrypted(me, 50) + "\",\"device-9\":\"" + Encrypted("someone-else", 7) + "\"}";

        DeviceDataModel.curDeviceData = new DeviceDataModel.DeviceStorage();
        DeviceDataModel.curDeviceData.CS.t = 10;
        auth.SignInWithCredentialAsync(FacebookAuthProvider.GetCredential("tester")).Wait();
        // The local 10 coins merge with this player's remote 50 to make 60. The other player's
        // device is refused, so one device stays.
        DeviceDataModel.SaveAllDevicesData(remote);
        Assert.Equal(60, DeviceDataModel.curDeviceData.CS.t);
        Assert.Equal(me, DeviceDataModel.AllDevicesData.devices.Single().PI);

        // When the local record names another player, merging is expected to replace it with this
        // player's remote record: 50 coins, under this player's id.
        DeviceDataModel.curDeviceData.PI = "someone-else";
        DeviceDataModel.SaveAllDevicesData(remote);
        Assert.Equal((50L, me), (DeviceDataModel.curDeviceData.CS.t, DeviceDataModel.curDeviceData.PI));
    }

    [Fact]
    public void Analytics_NamesCleanedToEachServicesRules()
    {
        // Firebase event names turn separators into underscores and are cut to 40 characters.
        // Parameter values are cut to 21.
        Assert.Equal("Store_Buy_coins_1", LCFirebase.CleanFirebaseEventName("Store: Buy: coins-1"));
        Assert.Equal(40, LCFirebase.CleanFirebaseEventName(new string('a', 45)).Length);
        Assert.Equal(21, LCFirebase.CleanFirebaseParamValue(new string('x', 30)).Length);
        // Facebook event names turn separators into spaces and are also cut to 40 characters.
        Assert.Equal("Store Buy coins 1", LCAnalytics.CleanFBEventName("Store: Buy: coins-1"));
        Assert.Equal(40, LCAnalytics.CleanFBEventName(new string('b', 50)).Length);
    }
}
