/*
 * Drives the game's state machine through whole frames and checks its order and timing. One test
 * starts the program and watches the launcher state run, finish after its wait and hand over to
 * Preload. Another builds a bare GameStateMan with two Step children and steps frames by hand, and
 * a third begins the launcher again late. The assembly attribute runs the tests one at a time,
 * since all of them use the same static objects (GameStateMan.instance, PlayerLoop).
 */
using System.IO;
using UnityEngine;
using Xunit;
using static GameRun;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class BootSequenceTests
{
    // A state that completes when the test says so, and records what it was told.
    private class Step : GameStateBase
    {
        /// <summary>
        /// Set by the test so that isComplete returns true, which is what lets the manager move
        /// past this state.
        /// </summary>
        public bool done;
        public int begun, ended;

        /// <summary>
        /// Both steps report Preload, so GetStateOfType on that type finds the first of them in
        /// hierarchy order.
        /// </summary>
        public override GameStateMan.GameStateTypesEnum GetStateType()
        {
            return GameStateMan.GameStateTypesEnum.Preload;
        }

        public override void Begin()
        {
            base.Begin();
            begun++;
        }

        public override void End()
        {
            base.End();
            ended++;
        }

        public override bool isComplete()
        {
            return done;
        }
    }

    [Fact]
    public void TheStartRunsTheLauncherAndEndsItAfterItsWait()
    {
        Program.Begin(Path.Combine(GameRun.Data, "boot-tests"));
        // Together with the 0.3 s below, this bounds the launcher's wait: still running 1.8 s
        // after the start, then complete, inactive and followed by Preload at 2.1 s.
        Seconds(1.8f);
        Launcher launcher = GameStateMan.instance.GetComponentInChildren<Launcher>(true);
        Assert.Equal(GameStateMan.GameStateTypesEnum.LaunchingApp, GameStateMan.instance.GetCurrentStateType());
        Assert.False(launcher.isComplete());
        Assert.True(launcher.gameObject.activeSelf);

        Seconds(0.3f);
        Assert.True(launcher.isComplete());
        Assert.False(launcher.gameObject.activeSelf);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Preload, GameStateMan.instance.GetCurrentStateType());
    }

    [Fact]
    public void StatesRunInHierarchyOrderMovingOnOnlyWhenComplete()
    {
        PlayerLoop.Reset();
        Step first = null, second = null;
        PlayerLoop.Build(() =>
        {
            GameObject man = new GameObject("GameStateMan");
            man.AddComponent<GameStateMan>();
            first = AddStep(man, "First");
            second = AddStep(man, "Second");
        });
        // Children start inactive, and a state's object is active only while that state runs.
        Assert.False(first.gameObject.activeSelf);
        Assert.False(second.gameObject.activeSelf);

        // Two frames pass before the first step has begun once; the second stays untouched while
        // the first is incomplete.
        PlayerLoop.RunFrame(0.1f);
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal(1, first.begun);
        Assert.Equal(0, second.begun);
        Assert.Same(first, GameStateMan.instance.GetStateOfType(GameStateMan.GameStateTypesEnum.Preload));

        first.done = true;
        // One frame with the first step complete ends it, deactivates it and begins and activates
        // the second.
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal(1, first.ended);
        Assert.False(first.gameObject.activeSelf);
        Assert.Equal(1, second.begun);
        Assert.True(second.gameObject.activeSelf);

        second.done = true;
        PlayerLoop.RunFrame(0.1f);
        PlayerLoop.RunFrame(0.1f);
        Assert.Equal(1, second.ended);
        // After the last state ends, the manager does not go back to the first: first.begun stays
        // 1 and the current type is Undefined.
        Assert.Equal(1, first.begun);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Undefined, GameStateMan.instance.GetCurrentStateType());
    }

    [Fact]
    public void TheLauncherCountsItsWaitFromTheLevelLoad()
    {
        Program.Begin(Path.Combine(GameRun.Data, "boot-tests"));
        Seconds(2.1f);
        Launcher launcher = GameStateMan.instance.GetComponentInChildren<Launcher>(true);
        Assert.True(launcher.isComplete());

        // Begun again 3 s after the level loaded, the launcher has no time left to wait.
        Seconds(1f);
        launcher.Begin();
        // Two frames after Begin are enough, so the wait is measured from the level load and is
        // not restarted by Begin.
        PlayerLoop.RunFrame(Program.FrameTime);
        PlayerLoop.RunFrame(Program.FrameTime);
        Assert.True(launcher.isComplete());
    }

    /// <summary>
    /// Parents the new object under the manager so that it becomes one of its states, in child
    /// order.
    /// </summary>
    private static Step AddStep(GameObject parent, string name)
    {
        GameObject go = new GameObject(name);
        go.transform.parent = parent.transform;
        return go.AddComponent<Step>();
    }
}
