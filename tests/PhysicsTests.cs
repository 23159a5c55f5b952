using System.IO;
using UnityEngine;
using Xunit;

// Sheep from the level's sheep view on the engine stand-in's 2D physics, in small layouts built
// from the game's classes: a floor of level boxes from x -10 to 10 with its top at y 0, and the
// level's managers that the sheep call on, with the effect views.
public class PhysicsTests
{
    private static int s_Layouts;

    // Each layout has a data folder of its own, empty, so no saved setting carries over.
    internal static void Layout(System.Action build)
    {
        PlayerLoop.Reset();
        Application.persistentDataPath = GameRun.NewFolder("physics-tests", (s_Layouts++).ToString());
        PlayerLoop.Build(() =>
        {
            LevelManagers();
            build();
        });
    }

    internal static void LevelManagers()
    {
        new GameObject("SheepMan").AddComponent<SheepMan>();
        new GameObject("SheepAudio").AddComponent<SheepAudio>();
        new GameObject("ExplosionMan").AddComponent<ExplosionMan>();
        ParticlesMan particles = new GameObject("ParticlesMan").AddComponent<ParticlesMan>();
        for (int i = 0; i < particles.m_EffectPrefabs.Length; i++)
            particles.m_EffectPrefabs[i] = Resources.Load("Prefabs/Effects/" + (ParticleEffect)i, typeof(GameObject)) as GameObject;
        Block("Floor", new Vector2(0f, -1f), new Vector2(20f, 2f));
    }

    internal static GameObject Block(string name, Vector2 centre, Vector2 size)
    {
        GameObject block = new GameObject(name);
        block.tag = "WallFloor";
        block.transform.position = centre;
        block.AddComponent<BoxCollider2D>().size = size;
        return block;
    }

    internal static Sheep NewSheep(float x, float y, Sheep.FacingDirection facing)
    {
        GameObject view = Resources.Load("Prefabs/Sheep", typeof(GameObject)) as GameObject;
        Sheep sheep = ((GameObject)Object.Instantiate(view, new Vector3(x, y, 0f), Quaternion.identity)).GetComponent<Sheep>();
        sheep.m_InitialFacingDirection = facing;
        return sheep;
    }

    internal static void Seconds(float seconds)
    {
        for (int i = 0; i < (int)System.Math.Ceiling(seconds / Program.FrameTime); i++)
            PlayerLoop.RunFrame(Program.FrameTime);
    }

    [Fact]
    public void ASheepWalksThroughAWalkingSheepAndTurnsAtAWall()
    {
        Sheep sheep = null, other = null;
        Layout(() =>
        {
            Block("Wall", new Vector2(4.5f, 2f), new Vector2(1f, 4f));
            sheep = NewSheep(0f, 0.6f, Sheep.FacingDirection.Right);
            other = NewSheep(2f, 0.6f, Sheep.FacingDirection.Left);
        });

        Seconds(1f);
        Assert.Equal(Sheep.State.Walking, sheep.GetState());
        Assert.InRange(sheep.transform.position.x, 2.3f, 2.6f);
        Assert.InRange(other.transform.position.x, -0.6f, -0.3f);
        Assert.Equal(0.6f, sheep.transform.position.y, 2);

        // It walks on until its side meets the wall's at x 4, then walks back.
        float furthest = 0f;
        for (int i = 0; i < 30; i++)
        {
            Seconds(Program.FrameTime);
            furthest = Mathf.Max(furthest, sheep.transform.position.x);
        }
        Assert.Equal(3.4f, furthest, 1);
        Assert.InRange(sheep.rigidbody2D.velocity.x, -2.5f, -2.3f);
        Assert.InRange(sheep.transform.position.x, 1.8f, 2.6f);
        Assert.Equal(Sheep.State.Walking, sheep.GetState());
    }

    [Fact]
    public void ASheepLandsFromAShortFallAndDiesFromOneOverSevenUnits()
    {
        Sheep low = null, high = null;
        Layout(() =>
        {
            low = NewSheep(-4f, 4f, Sheep.FacingDirection.Right);
            high = NewSheep(4f, 8.5f, Sheep.FacingDirection.Right);
        });

        Seconds(0.5f);
        Assert.Equal(Sheep.State.Falling, high.GetState());
        Seconds(1f);
        Assert.Equal(Sheep.State.Walking, low.GetState());
        Assert.Equal(0.6f, low.transform.position.y, 2);
        Assert.Equal(Sheep.State.Dead, high.GetState());
        Assert.False(high.gameObject.activeSelf);
        Assert.Equal(1, SheepMan.Instance.GetNumInPlaySheep());
    }

    [Fact]
    public void ASheepUnderAPressComingDownIsCrushedAndOneReachingASleepersTriggerWakesIt()
    {
        Sheep pressed = null, walker = null, sleeper = null;
        Layout(() =>
        {
            pressed = NewSheep(-6f, 0.6f, Sheep.FacingDirection.Right);
            Block("WallLeft", new Vector2(-9f, 2f), new Vector2(1f, 4f));
            Block("WallRight", new Vector2(-3f, 2f), new Vector2(1f, 4f));
            Rigidbody2D press = Block("Press", new Vector2(-6f, 4f), new Vector2(5f, 1f)).AddComponent<Rigidbody2D>();
            press.isKinematic = true;
            press.velocity = new Vector2(0f, -1f);
            walker = NewSheep(-1f, 0.6f, Sheep.FacingDirection.Right);
            sleeper = NewSheep(6f, 0.6f, Sheep.FacingDirection.Left);
            sleeper.m_InitiallySleeping = true;
        });

        // The press meets the sheep's top (y 1.1) at 2.4 s; the walker reaches the sleeper's
        // trigger at about 2 s.
        Seconds(1.8f);
        Assert.Equal(Sheep.State.Walking, pressed.GetState());
        Assert.Equal(Sheep.State.Sleeping, sleeper.GetState());
        Seconds(1f);
        Assert.Equal(Sheep.State.Dead, pressed.GetState());
        Assert.Equal(Sheep.State.Walking, sleeper.GetState());
        Assert.False(sleeper.m_WakeUpTrigger.activeSelf);
    }

    // A platform on a kinematic body that moves between "Down" (where it starts) and "Up", 3 higher.
    private static MotorState Lift(float x)
    {
        GameObject platform = Block("Lift", new Vector2(x, 2f), new Vector2(2f, 0.5f));
        platform.tag = "Floor";
        platform.AddComponent<Rigidbody2D>().isKinematic = true;
        MotorState lift = platform.AddComponent<MotorState>();
        lift.m_States = new[]
        {
            new MotorState.NamedState { m_Name = "Down", m_Position = new Vector3(x, 2f, 0f) },
            new MotorState.NamedState { m_Name = "Up", m_Position = new Vector3(x, 5f, 0f) },
        };
        return lift;
    }

    // A switch's button on the floor, a trigger the sheep walk through.
    private static T Switch<T>(float x) where T : Component
    {
        GameObject button = new GameObject(typeof(T).Name);
        button.transform.position = new Vector3(x, 0.25f, 0f);
        BoxCollider2D box = button.AddComponent<BoxCollider2D>();
        box.size = new Vector2(1f, 0.5f);
        box.isTrigger = true;
        return button.AddComponent<T>();
    }

    // A toggle switch (its four coloured meshes, each with its flip clip) that sends the lift up.
    private static T Toggle<T>(float x, MotorState lift) where T : BaseSwitch
    {
        T toggle = Switch<T>(x);
        toggle.m_switchColor = BaseSwitch.switchColor.Green;
        toggle.m_ButtonMeshes = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            toggle.m_ButtonMeshes[i] = new GameObject("Mesh" + i);
            toggle.m_ButtonMeshes[i].AddComponent<Animation>().m_Animations = new[] { new AnimationClip { name = "ToRight", m_Length = 0.5f } };
        }
        toggle.m_Lights = new GameObject[0];
        toggle.m_destinationObjects = new[] { new BaseSwitch.DestinationObject { m_objectToTrigger = lift.gameObject, m_triggerOnStateName = "Up" } };
        return toggle;
    }

    [Fact]
    public void ATriggerSwitchMovesItsMotorStateWhileASheepIsOnItAndAToggleSwitchForGood()
    {
        MotorState lift = null;
        Layout(() =>
        {
            lift = Lift(-6f);
            TriggerSwitch press = Switch<TriggerSwitch>(2f);
            press.m_type = TriggerSwitch.SwitchType.Constant;
            press.m_destinationObjects = new[]
            {
                new TriggerSwitch.DestinationObject
                {
                    m_objectToTrigger = lift.gameObject,
                    m_triggerOnType = TriggerSwitch.DestinationTriggerType.TriggerState,
                    m_triggerOnStateName = "Up",
                    m_triggerOffType = TriggerSwitch.DestinationTriggerType.Pause,
                },
            };

            NewSheep(0f, 0.6f, Sheep.FacingDirection.Right);
            NewSheep(-7f, 0.6f, Sheep.FacingDirection.Right);
        });

        // The sheep is on the switch from about 0.4 s to 1.3 s: the lift rises at 2 units a second
        // while it is, and stops where it is when the switch goes off, until the next sheep is on.
        Seconds(1f);
        Assert.InRange(lift.transform.position.y, 2.8f, 3.4f);
        Assert.Equal(2f, lift.rigidbody2D.velocity.y, 3);
        Seconds(1f);
        float paused = lift.transform.position.y;
        Assert.InRange(paused, 3.5f, 4f);
        Assert.Equal(0f, lift.rigidbody2D.velocity.y);
        Seconds(1f);
        Assert.Equal(paused, lift.transform.position.y);

        // The second sheep is on the switch from about 3.3 s: the lift carries on up.
        Seconds(1.5f);
        Assert.Equal(5f, lift.transform.position.y, 3);
        Assert.Equal(0f, lift.rigidbody2D.velocity.y);

        // Toggle switches are one-shot: the sheep flips one over (its colour's mesh plays the flip)
        // and it stays on, out of reach, after the sheep has gone, so its lift rises all the way;
        // the flipped one starts on, its lift rising from the first step.
        MotorState tripped = null, started = null;
        ToggleSwitch toggle = null;
        ToggleSwitchFlipped flipped = null;
        Layout(() =>
        {
            tripped = Lift(-6f);
            started = Lift(6f);
            toggle = Toggle<ToggleSwitch>(2f, tripped);
            flipped = Toggle<ToggleSwitchFlipped>(-8f, started);
            flipped.m_StartState = BaseSwitch.SwitchState.On;
            NewSheep(0f, 0.6f, Sheep.FacingDirection.Right);
        });
        Seconds(0.2f);
        Assert.Equal(0f, tripped.rigidbody2D.velocity.y);
        Assert.Equal(2f, started.rigidbody2D.velocity.y, 3);
        Assert.False(flipped.GetComponent<BoxCollider2D>().enabled);
        Seconds(0.6f);
        Assert.Same(toggle.m_ButtonMeshes[1], toggle.m_Mesh);
        Assert.False(toggle.m_ButtonMeshes[0].activeSelf);
        Assert.True(toggle.m_Mesh.animation["ToRight"].enabled);
        Assert.False(toggle.GetComponent<BoxCollider2D>().enabled);
        Seconds(1.4f);
        Assert.Equal(5f, tripped.transform.position.y, 3);
        Assert.Equal(5f, started.transform.position.y, 3);
    }
}
