using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;
using static GameRun;

// The map screen, the player's progress and the level info popup, driven from the start.
public class MapTests
{
    // The start from a new data folder (or the one of an earlier run), up to the idle map screen.
    private static string Boot(string name, bool fresh = true, string server = "up")
    {
        string folder = Path.Combine(GameRun.Data, "map-tests", name);
        if (fresh && Directory.Exists(folder))
            Directory.Delete(folder, true);
        GameRun.Boot(folder, server);
        return folder;
    }

    private static void Tap(string name)
    {
        Program.Step("tap:" + name);
    }

    private static PlayerProgressMan.LevelData Level(int level)
    {
        return PlayerProgressMan.Instance.GetLevelData(level);
    }

    private static bool Active(string path)
    {
        return GameObject.Find(path) != null;
    }

    private static string Text(string path)
    {
        return GameObject.Find(path).GetComponent<UILabel>().text;
    }

    private static LevelInfoPopUp Info()
    {
        return UnityEngine.Object.FindObjectOfType<LevelInfoPopUp>();
    }

    private static int Queued(OnlineDefs.RequestType type)
    {
        return ServerMan.instance.GetNumRequestsInQueue(type);
    }

    // A play of the level as its scene ends it: the sheep that reached the exit, the golden
    // fleece and a secret level's pickup if a sheep touched them, the clock within the target
    // time; then the results.
    private static void Play(int level, int sheepSaved, bool fleece = false, int secret = -1)
    {
        SaveData.SetInt("CurrentLevel", level);
        GameObject scene = new GameObject("LevelScene");
        SheepMan sheep = scene.AddComponent<SheepMan>();
        scene.AddComponent<GameTimerMan>();
        GoldenFleece pickup = new GameObject("GoldenFleece").AddComponent<GoldenFleece>();
        SecretLevelUnlocker unlocker = new GameObject("SecretPickup").AddComponent<SecretLevelUnlocker>();
        unlocker.m_SecretLevel = secret;
        GameObject body = new GameObject("Sheep");
        body.tag = "Sheep";
        foreach (Component c in new Component[] { pickup, unlocker, body.AddComponent<BoxCollider2D>() })
            c.transform.parent = scene.transform;
        Program.RunFrames(1);
        if (fleece)
            pickup.SendMessage("OnTriggerEnter2D", body.GetComponent<Collider2D>());
        if (secret >= 0)
            unlocker.SendMessage("OnTriggerEnter2D", body.GetComponent<Collider2D>());
        for (int i = 0; i < sheepSaved; i++)
            sheep.OnSheepSaved();
        PlayerProgressMan.Instance.RecordLevelResults();
        UnityEngine.Object.Destroy(scene);
        Program.RunFrames(1);
    }

    // Frames until the condition holds, for at most ten seconds of wall clock: the server's
    // replies take real time.
    private static void RunUntil(Func<bool> done)
    {
        for (int i = 0; i < 1000 && !done(); i++)
        {
            Program.RunFrames(1);
            Thread.Sleep(10);
        }
    }

    [Fact]
    public void ATapOnAnOpenNodeOpensItsLevelInfoAndOneOnALockedNodeDoesNothing()
    {
        Boot("tap");
        Tap("Node1/Level/Active");
        Assert.False(MenuScene.IsAPopupActive());

        Tap("Node0/Level/Active");
        Assert.NotNull(Info());
        Assert.False(Active("BestScore"));
        Assert.StartsWith("FE.PrelevelHint.", Text("Tip/Label"));
        Assert.False(Active("SpareHints"));
        Assert.True(GameObject.Find("SkipButton").GetComponent<UIButton>().isEnabled);
        Assert.Equal("0 / 54", Text("StarCount/Label"));
        Tap("CloseButton");
        Assert.False(MenuScene.IsAPopupActive());
    }

    // A drag of the map moves the background's colour on from Node0's, with no texture to scroll as well.
    [Fact]
    public void TheBackgroundsColourFollowsADragWithoutATextureToScroll()
    {
        Boot("background");
        MapBackgroundController background = UnityEngine.Object.FindObjectOfType<MapBackgroundController>();
        background.textureToScroll = null;
        Program.Step("drag:900,300:300,300");
        Seconds(2f);
        Assert.InRange(background.m_CurrentColor.g, 0.2f, 0.8f);
    }

    [Fact]
    public void TheMapsStarCountShowsTheStarsAtOnceWhenTheSaveDataIsUpdated()
    {
        Boot("count");
        Play(0, 1);
        EventMan.OnSaveDataUpdated();
        Assert.StartsWith("2 / ", Text("StarCounter/Count"));
    }

    [Fact]
    public void LevelsOpenInMapOrderOnAStarOrASkipAndBossesOnTheirStarsOrAnUnlock()
    {
        Boot("progress");
        Play(0, 0);
        Assert.Equal(0, Level(0).GetNumberOfStarsAchieved());
        Assert.False(Level(1).IsLevelSelectable());
        Assert.Equal(0, PlayerProgressMan.Instance.GetHighestLevelAvailable());

        // One sheep passes level 0 (its level and time stars); a skip passes level 1.
        Play(0, 1);
        Assert.True(Level(0).HasAchievedStar(PlayerProgressMan.LevelStarTypes.TimeStar));
        Assert.False(Level(0).HasAchievedStar(PlayerProgressMan.LevelStarTypes.SheepStar));
        Assert.True(Level(1).IsLevelAvailabe());
        Assert.False(Level(2).IsLevelSelectable());
        Level(1).m_Skipped = true;
        Assert.Equal(2, PlayerProgressMan.Instance.GetHighestLevelAvailable());

        // A secret level shows once found, and the level after it follows the one before it.
        for (int i = 2; i <= 6; i++)
            Play(i, 8);
        Assert.False(Level(7).IsLevelSelectable());
        Assert.True(Level(8).IsLevelSelectable());
        PlayerProgressMan.Instance.SetSecretUnlocked(0);
        Assert.True(Level(7).IsLevelAvailabe());
        Assert.Equal(8, PlayerProgressMan.Instance.GetHighestLevelAvailable());

        // The boss can be opened after level 8, and played with 16 stars or an unlock.
        Play(8, 8);
        Assert.Equal(20, PlayerProgressMan.Instance.GetTotalStars());
        Assert.True(Level(9).IsLevelSelectable());
        Assert.True(Level(9).IsLevelAvailabe());
        Assert.False(Level(19).IsLevelSelectable());
        Assert.Equal(36 - 20, Level(19).GetNumberStarsNeededToPlay());
        Level(19).m_Unlocked = true;
        Assert.Equal(0, Level(19).GetNumberStarsNeededToPlay());
        Assert.True(Level(19).HasLevelBeenUnlocked());
        Assert.False(Level(10).IsLevelSelectable());
    }

    [Fact]
    public void StarsFleeceAndTheBestScoreAreKeptAcrossARestartAndTheLevel2HintShowsOnce()
    {
        Boot("restart");
        Play(2, 5, true);
        Play(2, 3);
        PlayerProgressMan.LevelResult result = PlayerProgressMan.Instance.LastLevelResult;
        Assert.Equal(500 + 1200, result.m_PreviousHighscore);
        Assert.Equal(300 + 1200, result.GetOverallScore());

        // Back on the map after level 2 with a star, its hint shows, once.
        Tap("OptionsButton");
        Tap("PlayButton");
        Assert.True(Active("MapScreen(Clone)/PostlevelCurrencyHint(Clone)"));
        Tap("OptionsButton");
        Tap("PlayButton");
        Assert.False(Active("PostlevelCurrencyHint(Clone)"));

        Boot("restart", false);
        Assert.Equal(3, Level(2).GetNumberOfStarsAchieved());
        Assert.True(Level(2).HasGoldenFleeceBeenCollected());
        Assert.Equal(1700, Level(2).GetBestScore());
        Tap("Node2/Level/Active");
        Assert.Equal("1700", Text("BestScore/Value"));
        Assert.True(Active("Stars/SheepStar/Lit"));
        Assert.True(Active("LevelInfoPopUp(Clone)/GoldenFleece"));
    }

    [Fact]
    public void TheMapRevealsNewStarsFleeceAndLevelsOneAtATimeThenPulsesTheHighest()
    {
        Boot("reveal");
        Play(0, 3, true, 0);
        Assert.Equal(1, SaveData.GetInt("Level7SecretUnlocked"));
        for (int i = 1; i <= 6; i++)
            Level(i).m_Skipped = true;
        Tap("OptionsButton");
        Tap("PlayButton");

        string[] shows = { "Node0/Level/Active/LevelStar/On", "Node0/Level/Active/SheepStar/On", "Node0/Level/Active/TimeStar/On",
            "Node0/Level/Active/GoldenFleece/Sheep", "Node1/Level/Active", "Node2/Level/Active" };
        int[] frames = new int[shows.Length];
        for (int frame = 1; frame < 120; frame++)
        {
            Program.RunFrames(1);
            for (int i = 0; i < shows.Length; i++)
                if (frames[i] == 0 && Active(shows[i]))
                    frames[i] = frame;
        }
        for (int i = 1; i < shows.Length; i++)
            Assert.InRange(frames[i] - frames[i - 1], 14, 17);
        Assert.False(Active("Node7/Level/Active"));

        // The secret level's popup waits its turn, with the stars now to be had; the map goes
        // on once it is closed.
        Seconds(3f);
        Assert.Equal(7, SecretLevelUnlockedPopUp.levelToDisplay);
        Assert.Equal("Secret01", GameObject.Find("Image").GetComponent<UI2DSprite>().sprite2D.name);
        Assert.Equal("3 / 57", Text("TotalStars/Label"));
        Tap("OkayButton");
        Assert.Equal(1, SaveData.GetInt("Level7WasHidden"));
        Seconds(3f);
        Assert.True(Active("Node7/Level/Active"));
        Assert.True(GameObject.Find("Node8/Level").GetComponent<TweenScale>().enabled);
        Assert.False(GameObject.Find("Node0/Level").GetComponent<TweenScale>().enabled);
        Seconds(3f);
        Assert.Equal("3 / 57", Text("StarCounter/Count"));
        Assert.Equal(3, SaveData.GetInt("StarControlDisplayedValue"));
    }

    [Fact]
    public void SkipUnlockAndHintUseTheOneHeldAndTellTheServerOrOfferToBuyOne()
    {
        // The prices come with the sync at login; then the server goes down: a purchase fails,
        // and what the server is told waits in its queues.
        Boot("items");
        Assert.Equal(3, InventoryMan.instance.MaxSkips);
        Program.Step("server:down");
        InventoryMan items = InventoryMan.instance;

        // None held: a skip is offered for wool, and the failed purchase shown.
        Tap("Node0/Level/Active");
        Tap("SkipButton");
        Assert.Equal("FE.Popup.ConfirmBuySkipTitle", Text("Title"));
        Tap("YesButton");
        RunUntil(() => Active("OkayButton"));
        Assert.Equal("FE.Popup.PurchaseFailed.Generic", Text("Body"));
        Tap("OkayButton");

        // Held: the highest skip goes, the server is told, the map shows the next level.
        items.AddItem("skip_level_1");
        items.AddItem("skip_level_2");
        int general = Queued(OnlineDefs.RequestType.General), progress = Queued(OnlineDefs.RequestType.Progress);
        Tap("CloseButton");
        Tap("Node0/Level/Active");
        Assert.Equal("2", Text("SpareSkips/Count"));
        Tap("SkipButton");
        Assert.Equal(1, items.Skips);
        Assert.Equal(1, items.CountItem("skip_level_1"));
        Assert.True(Level(0).HasLevelBeenSkipped());
        Assert.NotNull(Info());

        // The popup closes once the server has answered (503, as it is down); what it was told
        // stays queued, to be sent again 10 s later, after this test's counts.
        RunUntil(() => Info() == null && BestHTTP.HTTPManager.NumActiveRequests == 0);
        Program.RunFrames(1);
        Assert.Equal(general + 1, Queued(OnlineDefs.RequestType.General));
        Assert.Equal(progress + 1, Queued(OnlineDefs.RequestType.Progress));
        Seconds(1.5f);
        Assert.True(Active("Node1/Level/Active"));

        // A boss short of stars: an unlock held opens it.
        for (int i = 1; i <= 8; i++)
            Level(i).m_Skipped = true;
        MapMan.instance.StartUpdatingNodes();
        Seconds(6f);
        items.AddItem("unlock_boss_1");
        Tap("Node9/Level/Active");
        Assert.False(GameObject.Find("PlayLevelButton").GetComponent<UIButton>().isEnabled);
        Assert.Equal("16", Text("BossStars/Count"));
        Assert.True(Active("Info/PrelevelBuyUnlocks(Clone)"));
        Assert.Equal("1", Text("SpareSkips/Count"));
        Tap("SkipButton");
        Assert.Equal(0, items.Unlocks);
        Assert.True(Level(9).IsLevelAvailabe());
        Assert.Equal(progress + 2, Queued(OnlineDefs.RequestType.Progress));
        Assert.False(MenuScene.IsAPopupActive());

        // A hint held is used for the level about to be played, and counted.
        items.AddItem("normal_hint");
        Tap("Node1/Level/Active");
        general = Queued(OnlineDefs.RequestType.General);
        Tap("HintButton");
        Assert.Equal(0, items.Hints);
        Assert.Equal(1, SaveData.GetInt("HintsActive"));
        Assert.Equal(1, PlayerProgressMan.Instance.GetTotalHintsUsed());
        Assert.Equal(general + 2, Queued(OnlineDefs.RequestType.General));
        Assert.Equal(1, SaveData.GetInt("CurrentLevel"));
    }

    [Fact]
    public void PlayLoadsTheLevelsSceneOnceTheFadeAndTheLoadingAnimationAreDone()
    {
        Boot("play");
        MenuScene frontEnd = MenuScene.Instance;
        Tap("Node0/Level/Active");
        Tap("PlayLevelButton");
        Assert.Equal(0, SaveData.GetInt("CurrentLevel"));
        Assert.True(Active("SheepFade"));
        Assert.False(GameObject.Find("CloseButton").GetComponent<UIButton>().isEnabled);
        Program.Step("back");
        Assert.NotNull(Info());

        Seconds(1.1f);
        Assert.Same(MapMan.instance.transform, MapMan.instance.GetMenu().transform.parent);
        Assert.True(Active("LoadingMesh"));
        Assert.True(Application.isLoadingLevel);
        Seconds(1.6f);
        Assert.Equal("ScreenManagerFrontend", Application.loadedLevelName);
        Seconds(0.5f);
        Assert.Equal("Level01", Application.loadedLevelName);
        Assert.True(frontEnd == null);
        Assert.NotNull(MapMan.instance.GetMenu());
    }

    // Nothing in the game opens the developer's level picker: the start's open: step does.
    [Fact]
    public void TheDeveloperLevelPickerPagesItsButtonsAndLoadsALevelByBuildIndex()
    {
        Boot("picker");
        Program.Step("open:Debug/LevelPicker");
        TempMyLevel[] buttons = GameObject.Find("LevelPicker(Clone)").GetComponentsInChildren<TempMyLevel>(true);
        Assert.Equal("Level 1-8", buttons[7].GetComponentInChildren<UILabel>().text);

        for (int i = 0; i < 9; i++)
            Program.Step("tap:NextButton");
        Assert.Equal(61, buttons[3].GetMyLevelNumber());
        Assert.Equal("Level 3-H", buttons[0].GetComponentInChildren<UILabel>().text);
        Assert.False(buttons[4].gameObject.activeSelf);
        Program.Step("tap:PreviousButton");
        Assert.Equal("Level 6-4", buttons[0].GetComponentInChildren<UILabel>().text);

        for (int i = 0; i < 9; i++)
            Program.Step("tap:PreviousButton");
        Program.Step("tap:Level1");
        Program.RunFrames(1);
        Assert.Equal("Level02", Application.loadedLevelName);
    }
}
