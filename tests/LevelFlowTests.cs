using System;
using System.IO;
using UnityEngine;
using Xunit;
using static GameRun;

// A level's flow: a level played from the map through the start, then the rules that the flow
// rests on, in small levels built from the game's classes: a floor with its top at y 0, a
// spawner at x 0 releasing sheep that walk right, to an exit at x 4 or a wall, the progress that
// records the results for level 1 (2 sheep to pass), and the state manager with play between
// two states that the test holds.
public class LevelFlowTests
{
    // A state that lasts until the test says.
    private class Hold : GameStateBase
    {
        public GameStateMan.GameStateTypesEnum type;
        public bool done;

        public override GameStateMan.GameStateTypesEnum GetStateType()
        {
            return type;
        }

        public override bool isComplete()
        {
            return done;
        }
    }

    private static Hold s_Intro;

    private static GameStateMan.GameStateTypesEnum State()
    {
        return GameStateMan.instance.GetCurrentStateType();
    }

    private static void Level(string name, float timeLimit, int sheep, bool exit)
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = NewFolder("level-tests", name);
        SaveData.SetInt("CurrentLevel", 1, false);
        PlayerLoop.Build(() =>
        {
            new GameObject("PlayerProgressMan").AddComponent<PlayerProgressMan>();
            GameObject states = new GameObject("GameStateMan");
            states.AddComponent<GameStateMan>();
            s_Intro = Child<Hold>(states);
            s_Intro.type = GameStateMan.GameStateTypesEnum.IntroCamera;
            Child<GameState_InGame>(states);
            Child<Hold>(states).type = GameStateMan.GameStateTypesEnum.Results;

            GameTimerMan timer = new GameObject("GameTimerMan").AddComponent<GameTimerMan>();
            timer.m_TimeLimit = timeLimit;
            timer.m_TargetTime = timeLimit / 2f;
            new GameObject("HudMan").AddComponent<HudMan>();
            new GameObject("SheepMan").AddComponent<SheepMan>();
            new GameObject("SheepAudio").AddComponent<SheepAudio>();
            new GameObject("ParticlesMan").AddComponent<ParticlesMan>();
            GameObject hud = new GameObject("HUD");
            NGUITools.AddChild(hud, Resources.Load("HUD/TimePiece", typeof(GameObject)) as GameObject);

            Box("Floor", new Vector2(0f, -1f), new Vector2(20f, 2f), false).tag = "WallFloor";
            Box("Wall", new Vector2(5.5f, 2f), new Vector2(1f, 4f), false).tag = "WallFloor";
            if (exit)
                Box("Exit", new Vector2(4f, 1f), new Vector2(1f, 2f), true).AddComponent<SheepExit>().tag = "SheepExit";
            SheepSpawner spawner = new GameObject("SheepSpawner").AddComponent<SheepSpawner>();
            spawner.transform.position = new Vector3(0f, 0.6f, 0f);
            spawner.m_SheepPrefab = Resources.Load("Prefabs/Sheep", typeof(GameObject)) as GameObject;
            spawner.m_NumSheep = sheep;
            spawner.m_StartDelay = 1f;
        });
    }

    private static T Child<T>(GameObject parent) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    private static GameObject Box(string name, Vector2 centre, Vector2 size, bool trigger)
    {
        GameObject box = new GameObject(name);
        box.transform.position = centre;
        BoxCollider2D collider = box.AddComponent<BoxCollider2D>();
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }

    [Fact]
    public void ALevelPlayedFromTheMapRunsThroughItsStatesToTheResults()
    {
        GameRun.Boot(NewFolder("level-tests", "flow"));
        Program.Step("tap:Node0/Level/Active");
        Program.Step("tap:PlayLevelButton");
        Seconds(4f);
        Assert.Equal("Level01", Application.loadedLevelName);
        Assert.Equal(0, SaveData.GetInt("CurrentLevel", -1));

        // The first level's tutorial holds the states, and play, until it is closed.
        Seconds(2f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Tutorial, State());
        Assert.True(HudMan.Instance.IsSoftPaused());
        Program.Step("tap:CloseButton");
        Assert.Equal(GameStateMan.GameStateTypesEnum.CreateAbilityBar, State());
        Assert.Equal(1f, Time.timeScale);

        // After the fly-over, play; the marquee tutorial holds it when the first sheep reaches it,
        // with the camera on it, until the player marquees sheep with the Jumper ability.
        Seconds(8f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.InGame, State());
        Assert.True(InteractiveTutorialMan.Instance.IsTutorialActive());
        Assert.True(HudMan.Instance.IsSoftPaused());
        Assert.Equal(new Vector3(-6f, 1f, -10f), Camera.main.transform.position);
        float played = GameTimerMan.Instance.GetTimePlayed();
        Program.Step("tap:Jumper");
        Program.Step("drag:235,292,708,428");
        Assert.Equal(played, GameTimerMan.Instance.GetTimePlayed());
        Assert.Equal(3, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Jumper));
        Program.RunFrames(1);
        Assert.False(HudMan.Instance.IsSoftPaused());

        // The pause button opens its popup again once the last has gone.
        Program.Step("tap:PauseButton");
        Seconds(0.5f);
        Program.Step("tap:ResumeButton");
        Seconds(0.5f);
        Program.Step("tap:PauseButton");
        Assert.NotNull(GameObject.Find("PausePopUp(Clone)"));
        Seconds(0.5f);
        Program.Step("tap:ResumeButton");
        Seconds(0.5f);

        // They jump the pit to the exit; play ends and the results show, with the HUD hidden.
        Seconds(15f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Results, State());
        PlayerProgressMan.LevelResult result = PlayerProgressMan.Instance.LastLevelResult;
        Assert.Equal(3, result.m_SheepSaved);
        Assert.Equal(new[] { true, true, true }, result.m_AchievedStars);
        Assert.InRange(result.m_TimeLeft, 45f, 50f);
        Assert.True(MenuScene.Instance.transform.Find("ResultsScreen(Clone)/TimeStar/Lit").gameObject.activeSelf);
        Assert.Equal(0.5f, Time.timeScale);
        Assert.False(AbilityBar.Instance.gameObject.activeSelf);
        Assert.False(PauseButtonHandler.Instance.gameObject.activeSelf);

        // The header's impact faded out as it played; played again, it shows from full alpha.
        ResultsScreenHeaderAnim header = MenuScene.Instance.transform.Find("ResultsScreen(Clone)/Header").GetComponent<ResultsScreenHeaderAnim>();
        Material impact = header.m_ImpactAnim.GetComponent<MeshRenderer>().material;
        Assert.Equal(0f, impact.color.a);
        header.PlayAnim();
        Assert.Equal(1f, impact.color.a);

        // Restart plays the level again from its start.
        Program.Step("tap:RestartButton");
        Program.RunFrames(1);
        Assert.Equal("Level01", Application.loadedLevelName);
        Assert.Equal(GameStateMan.GameStateTypesEnum.ScreenFade, State());
        Assert.Equal(0f, GameTimerMan.Instance.GetTimePlayed());
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void PlayEndsWhenTimeRunsOutOrNoSheepAreLeftRecordsTheResultsOnceAndLeavesTwoSecondsLater()
    {
        // Time runs out on sheep that pace between the wall and the floor's end.
        Level("time", 3f, 2, false);
        s_Intro.done = true;
        Seconds(2.9f);
        Assert.Equal(-1, PlayerProgressMan.Instance.LastLevelResult.m_LevelNumber);
        Seconds(0.2f);
        PlayerProgressMan.LevelResult result = PlayerProgressMan.Instance.LastLevelResult;
        Assert.Equal(1, result.m_LevelNumber);
        Assert.Equal(0f, result.m_TimeLeft);
        Assert.Equal(2, SheepMan.Instance.GetNumInPlaySheep());
        Assert.False(UnityEngine.Object.FindObjectOfType<TimePiece>().enabled);
        Seconds(1.8f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.InGame, State());
        Seconds(0.3f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Results, State());
        Assert.Same(result, PlayerProgressMan.Instance.LastLevelResult);

        // A sheep still waiting in the spawner keeps play going with none in play; play ends as
        // the last sheep leaves through the exit, with the time left.
        Level("sheep", 30f, 1, true);
        s_Intro.done = true;
        Seconds(0.5f);
        Assert.Equal(0, SheepMan.Instance.GetNumInPlaySheep());
        Assert.Equal(1, SheepMan.Instance.GetNumUnspawnedSheep());
        Assert.Equal(-1, PlayerProgressMan.Instance.LastLevelResult.m_LevelNumber);
        Seconds(4f);
        result = PlayerProgressMan.Instance.LastLevelResult;
        Assert.Equal(1, result.m_SheepSaved);
        Assert.False(result.m_AchievedStars[(int)PlayerProgressMan.LevelStarTypes.LevelStar]);
        Assert.InRange(result.m_TimeLeft, 26f, 28f);
        Seconds(2.5f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Results, State());
        Assert.Same(result, PlayerProgressMan.Instance.LastLevelResult);
    }

    [Fact]
    public void AStateObjectThatStartsInactiveRunsWhenItsTurnComes()
    {
        PlayerLoop.Reset();
        Launcher launcher = null;
        PlayerLoop.Build(() =>
        {
            GameObject states = new GameObject("GameStateMan");
            states.AddComponent<GameStateMan>();
            launcher = Child<Launcher>(states);
            launcher.gameObject.SetActive(false);
            Child<Hold>(states).type = GameStateMan.GameStateTypesEnum.Results;
        });
        Seconds(1f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.LaunchingApp, State());
        Assert.True(launcher.gameObject.activeSelf);
        Seconds(1.2f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Results, State());
    }

    [Fact]
    public void TheTimerCountsPlayUpToItsLimitAndTheSoftPauseStopsPlay()
    {
        Level("timer", 5f, 2, false);
        Seconds(1f);
        Assert.False(GameTimerMan.Instance.TimerStarted);
        Assert.Equal(5f, GameTimerMan.Instance.GetTimeLeft());
        Assert.Equal(2, SheepMan.Instance.GetNumUnspawnedSheep());

        s_Intro.done = true;
        Seconds(1.5f);
        Assert.True(GameTimerMan.Instance.TimerStarted);
        Assert.InRange(GameTimerMan.Instance.GetTimePlayed(), 1.4f, 1.5f);
        Assert.Equal(5f - GameTimerMan.Instance.GetTimePlayed(), GameTimerMan.Instance.GetTimeLeft(), 4);
        Assert.Equal(1, SheepMan.Instance.GetNumUnspawnedSheep());

        // Paused, the timer, the sheep and the spawner stand still; a pause menu opened over it
        // leaves the pause to the one who made it.
        HudMan.Instance.SoftPause();
        float played = GameTimerMan.Instance.GetTimePlayed();
        Transform sheep = UnityEngine.Object.FindObjectOfType<Sheep>().transform;
        Vector3 at = sheep.position;
        GameObject menu = new GameObject("PauseMenu");
        menu.AddComponent<PauseGame>();
        menu.SetActive(false);
        Seconds(2f);
        Assert.True(HudMan.Instance.IsSoftPaused());
        Assert.Equal(played, GameTimerMan.Instance.GetTimePlayed());
        Assert.Equal(at, sheep.position);
        Assert.Equal(1, SheepMan.Instance.GetNumUnspawnedSheep());

        HudMan.Instance.ToggleSoftPause();
        menu.SetActive(true);
        Assert.True(HudMan.Instance.IsSoftPaused());
        menu.SetActive(false);
        Assert.False(HudMan.Instance.IsSoftPaused());
        Seconds(1.2f);
        Assert.Equal(played + 1.2f, GameTimerMan.Instance.GetTimePlayed(), 1);
        Assert.NotEqual(at, sheep.position);
        Assert.Equal(0, SheepMan.Instance.GetNumUnspawnedSheep());

        // The time played stops at the limit.
        Seconds(3f);
        Assert.Equal(5f, GameTimerMan.Instance.GetTimePlayed());
        Assert.Equal(0f, GameTimerMan.Instance.GetTimeLeft());
    }

    // The background layers' demo (BGCameraOffset), which nothing in the game places: the start's
    // open: step does. A second of the right arrow pans each layer by its depth.
    [Fact]
    public void TheArrowKeysPanTheBackgroundLayersAtTheirDepthsSpeeds()
    {
        GameRun.Boot(NewFolder("level-tests", "layers"));
        Program.Step("open:Debug/BackgroundLayers");
        Transform far = GameObject.Find("BackgroundLayers(Clone)/Far").transform;
        Transform near = GameObject.Find("BackgroundLayers(Clone)/Near").transform;
        float farFrom = far.position.x, nearFrom = near.position.x;
        Input.Press(KeyCode.RightArrow);
        Program.RunFrames(30);
        Input.Release(KeyCode.RightArrow);
        Assert.Equal(1f, far.position.x - farFrom, 2);
        Assert.Equal(2f, near.position.x - nearFrom, 2);
    }
}
