using System.IO;
using UnityEngine;
using Xunit;
using Ability = AbilityEnums.AbilityType;

// A level's play: the sheep's abilities, formations, hazards, pickups, the marquee, the camera and
// the counts, each in a small layout built from the game's classes on PhysicsTests' floor (x -10
// to 10, top at y 0), or in a level scene loaded from the start.
public class LevelPlayTests
{
    // A level trigger, on the Ignore Raycast layer, out of the sheep's probes.
    private static GameObject Trigger(string name, string tag, Vector2 centre, Vector2 size)
    {
        GameObject trigger = new GameObject(name);
        trigger.tag = tag;
        trigger.layer = 2;
        trigger.transform.position = centre;
        BoxCollider2D box = trigger.AddComponent<BoxCollider2D>();
        box.size = size;
        box.isTrigger = true;
        return trigger;
    }

    // The level's camera at the origin, 10 units high each way: 36 pixels to a unit.
    private static Camera MainCamera()
    {
        GameObject camera = new GameObject("Camera");
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 0f, -10f);
        Camera c = camera.AddComponent<Camera>();
        c.orthographicSize = 10f;
        return c;
    }

    private static Vector2 Screen(Vector2 world)
    {
        return new Vector2(640f + 36f * world.x, 360f + 36f * world.y);
    }

    // The AbilityBar scene's bar, a button for each ability named after it, shown with them all.
    private static AbilityBar Bar(params Ability[] abilities)
    {
        PlayerLoop.Build(() =>
        {
            GameObject bar = new GameObject("AbilityBar");
            GameObject grid = new GameObject("Grid");
            grid.transform.parent = bar.transform;
            foreach (Ability ability in abilities)
                new GameObject(ability.ToString()).AddComponent<UIButton>().transform.parent = grid.transform;
            bar.AddComponent<AbilityBar>().m_Grid = grid.AddComponent<UIGrid>();
            new GameObject("SelectionMarquee").AddComponent<SelectionMarquee>();
        });
        AbilityBar.Instance.ShowAbilityBar();
        foreach (Ability ability in abilities)
            AbilityBar.Instance.AddAbility(ability);
        return AbilityBar.Instance;
    }

    // A finger on the screen over the world point, each step a frame.
    private static void Press(Vector2 at)
    {
        Input.BeginTouch(0, Screen(at));
        PhysicsTests.Seconds(Program.FrameTime);
    }

    private static void Move(Vector2 to)
    {
        Input.MoveTouch(0, Screen(to));
        PhysicsTests.Seconds(Program.FrameTime);
    }

    private static void Lift()
    {
        Input.EndTouch(0);
        PhysicsTests.Seconds(Program.FrameTime);
    }

    private static void Drag(Vector2 from, Vector2 to)
    {
        Press(from);
        Move((from + to) * 0.5f);
        Move(to);
        Lift();
    }

    private static void Choose(Ability ability)
    {
        UICamera.Tap(GameObject.Find(ability.ToString()));
        PhysicsTests.Seconds(Program.FrameTime);
    }

    [Fact]
    public void ALevelReleasesItsSheepThroughTheFleeceToTheExitAndRecordsBothWhenAllAreSaved()
    {
        Program.Begin(GameRun.NewFolder("level-play-tests", "fleece"));
        GoldenFleece fleece = null;
        Application.AddLevel("PhysicsTestLevel", () =>
        {
            GameObject states = new GameObject("GameStateMan");
            states.AddComponent<GameStateMan>();
            GameObject play = new GameObject("InGame");
            play.transform.parent = states.transform;
            play.AddComponent<GameState_InGame>();
            new GameObject("GameTimerMan").AddComponent<GameTimerMan>();
            PhysicsTests.LevelManagers();

            GameObject spawner = new GameObject("Spawner");
            spawner.transform.position = new Vector3(-8f, 1f, 0f);
            SheepSpawner sheep = spawner.AddComponent<SheepSpawner>();
            sheep.m_SheepPrefab = Resources.Load("Prefabs/Sheep", typeof(GameObject)) as GameObject;
            sheep.m_NumSheep = 3;
            sheep.m_SpawnInterval = 1f;
            GameObject view = Resources.Load("Prefabs/GoldenFleece", typeof(GameObject)) as GameObject;
            fleece = ((GameObject)Object.Instantiate(view, new Vector3(-3f, 0.6f, 0f), Quaternion.identity)).GetComponent<GoldenFleece>();
            Trigger("Secret", "Untagged", new Vector2(-2f, 1f), new Vector2(1f, 2f)).AddComponent<SecretLevelUnlocker>();
            SheepExit exit = Trigger("Exit", "SheepExit", new Vector2(6f, 1f), new Vector2(1f, 2f)).AddComponent<SheepExit>();
            exit.m_ExitPoint = new GameObject("ExitPoint").transform;
            exit.m_ExitPoint.position = new Vector3(7f, 0.6f, 0f);
        });
        SaveData.SetInt("CurrentLevel", 0, false);
        SaveData.SetString("ActiveSheepTexture", "CH_Sheep_003", false);
        Application.LoadLevel("PhysicsTestLevel");

        // Sheep come out at 0.5, 1.5 and 2.5 s of play, in the player's style, fall onto the floor
        // and walk right.
        PhysicsTests.Seconds(1f);
        SheepMan sheepMan = SheepMan.Instance;
        Assert.Equal(2, sheepMan.GetNumUnspawnedSheep());
        Assert.Equal(1, sheepMan.GetNumInPlaySheep());
        Sheep first = sheepMan.GetInPlaySheep()[0];
        Assert.Equal("CH_Sheep_003", first.m_SheepMesh.GetComponent<Renderer>().material.mainTexture.name);
        Assert.False(PlayerProgressMan.Instance.GetLevelData(7).IsLevelVisible());
        Assert.True(sheepMan.IsSheepAtPoint(first.transform.position));
        Assert.False(sheepMan.IsSheepAtPoint(new Vector3(0f, 5f, 0f)));

        // The first passes the fleece at x -3: it is collected, its mesh hidden and its trigger off;
        // then the secret level's pickup at x -2, which shows the first secret level (7) on the map.
        PhysicsTests.Seconds(2.5f);
        Assert.True(PlayerProgressMan.Instance.GetLevelData(7).IsLevelVisible());
        Assert.Equal(0, sheepMan.GetNumUnspawnedSheep());
        Assert.Equal(3, sheepMan.GetNumInPlaySheep());
        Assert.Equal(GoldenFleece.State.Collected, fleece.CollectedState);
        Assert.False(fleece.m_Mesh.activeSelf);
        Assert.False(fleece.GetComponent<Collider2D>().enabled);

        // At the exit's trigger (x 5.5) it is pulled in, shrinking to 0.6, and is saved past the
        // exit point (x 7).
        PhysicsTests.Seconds(2.7f);
        Assert.Equal(Sheep.State.Exiting, first.GetState());
        Assert.InRange(first.transform.position.x, 5f, 7f);
        Assert.Equal(0.6f, Mathf.Abs(first.m_SheepMesh.transform.localScale.x), 3);
        PhysicsTests.Seconds(0.1f);
        Assert.Equal(Sheep.State.Exited, first.GetState());
        Assert.False(first.gameObject.activeSelf);
        Assert.True(first.transform.position.x > 7f);
        Assert.Equal(1, sheepMan.GetNumSavedSheep());
        Assert.False(fleece.gameObject.activeSelf);

        // With none left to spawn or in play, the game is over and the result is recorded.
        PhysicsTests.Seconds(2.5f);
        Assert.Equal(3, sheepMan.GetNumSavedSheep());
        Assert.Equal(0, sheepMan.GetNumInPlaySheep());
        PlayerProgressMan.LevelResult result = PlayerProgressMan.Instance.LastLevelResult;
        Assert.Equal(3, result.m_SheepSaved);
        Assert.True(result.m_CollectedGoldenFleece);
        Assert.True(PlayerProgressMan.Instance.GetLevelData(0).HasGoldenFleeceBeenCollected());
        Assert.Equal(1, PlayerProgressMan.Instance.GetTotalGoldenFleeceCollected());
        PhysicsTests.Seconds(2f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Undefined, GameStateMan.instance.GetCurrentStateType());
    }

    // The start's levels after the first offer every ability and hold level objects: in the third
    // the buzzsaw in the pit kills each sheep left alone, so the level fails with none left; in
    // the fifth the sheep on the trigger switch raise the lift in the pit in two goes, bridging it,
    // and all walk over it and through the fleece to the exit.
    [Fact]
    public void TheStartsLevelsOfferEveryAbilityAndHoldTheirObjectsOnTheSheepsWay()
    {
        Program.Begin(GameRun.NewFolder("level-play-tests", "start-levels"));
        SaveData.SetInt("CurrentLevel", 2, false);
        Application.LoadLevel(LevelMan.GetLevelScene(2));
        PhysicsTests.Seconds(9f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.InGame, GameStateMan.instance.GetCurrentStateType());
        int buttons = 0;
        foreach (Transform button in AbilityBar.Instance.m_Grid.transform)
            buttons += button.gameObject.activeSelf ? 1 : 0;
        Assert.Equal(8, buttons);
        Assert.Equal(15.875f, Object.FindObjectOfType<CameraPanAndZoom>().m_maximumZoom);

        PhysicsTests.Seconds(12f);
        Assert.Equal(0, SheepMan.Instance.GetNumInPlaySheep());
        Assert.Equal(0, PlayerProgressMan.Instance.LastLevelResult.m_SheepSaved);
        Assert.False(PlayerProgressMan.Instance.LastLevelResult.m_AchievedStars[0]);

        Program.Begin(GameRun.NewFolder("level-play-tests", "start-levels"));
        SaveData.SetInt("CurrentLevel", 4, false);
        Application.LoadLevel(LevelMan.GetLevelScene(4));
        PhysicsTests.Seconds(24f);
        Assert.Equal(-0.25f, GameObject.Find("Lift").transform.position.y, 3);
        Assert.Equal(LevelMan.GetSheepForStar(4), PlayerProgressMan.Instance.LastLevelResult.m_SheepSaved);
        Assert.True(PlayerProgressMan.Instance.LastLevelResult.m_CollectedGoldenFleece);
    }

    [Fact]
    public void AJumperLeapsAGapThatAPlainSheepFallsIntoOutOfTheLevel()
    {
        Sheep jumper = null, plain = null;
        PhysicsTests.Layout(() =>
        {
            // A gap from x 10 to 13, with a jump trigger at its edge; below y -5 is out of bounds.
            PhysicsTests.Block("Beyond", new Vector2(18f, -1f), new Vector2(10f, 2f));
            Trigger("Jump", "JumpRightTrigger", new Vector2(9.7f, 0.6f), new Vector2(1f, 1.2f));
            new GameObject("LevelBoundsMan").AddComponent<LevelBoundsMan>().m_MinY = -5f;
            jumper = PhysicsTests.NewSheep(6f, 0.6f, Sheep.FacingDirection.Right);
            plain = PhysicsTests.NewSheep(4f, 0.6f, Sheep.FacingDirection.Right);
        });
        PhysicsTests.Seconds(0.1f);
        Assert.True(jumper.GiveAbility(Sheep.AbilityFlags.Jumper));
        Assert.False(jumper.GiveAbility(Sheep.AbilityFlags.Jumper));

        PhysicsTests.Seconds(1.8f);
        Assert.Equal(Sheep.State.Jumping, jumper.GetState());
        Assert.True(jumper.transform.position.y > 1f);
        PhysicsTests.Seconds(1f);
        Assert.Equal(Sheep.State.Walking, jumper.GetState());
        Assert.InRange(jumper.transform.position.x, 14f, 17f);
        Assert.Equal(Sheep.State.Falling, plain.GetState());

        // Out of bounds it dies without an effect; the jump kicked up dust.
        PhysicsTests.Seconds(1.3f);
        Assert.Equal(Sheep.State.Dead, plain.GetState());
        Assert.InRange(plain.transform.position.x, 10f, 13f);
        Assert.Null(ParticlesMan.Instance.transform.Find("SheepDeath(Clone)"));
        Assert.NotNull(ParticlesMan.Instance.transform.Find("SheepDustKickUp(Clone)"));
    }

    [Fact]
    public void ASuperSheepFliesUpAWallIntoTheGapAtItsTopAndSurvivesTheDropBeyond()
    {
        Sheep super = null, plain = null;
        PhysicsTests.Layout(() =>
        {
            // A wall from x 2 to 4, 9 high, with a fly-in trigger beside its top.
            PhysicsTests.Block("Wall", new Vector2(3f, 4.5f), new Vector2(2f, 9f));
            Trigger("FlyIn", "FlyInTrigger", new Vector2(1.5f, 10.5f), new Vector2(1f, 3f));
            super = PhysicsTests.NewSheep(-2f, 0.6f, Sheep.FacingDirection.Right);
            plain = PhysicsTests.NewSheep(-4f, 0.6f, Sheep.FacingDirection.Right);
        });
        PhysicsTests.Seconds(0.1f);
        super.GiveAbility(Sheep.AbilityFlags.SuperSheep);

        // It meets the wall at 1.4 s and flies up its face; from the trigger it sees the gap above
        // the wall and moves into it.
        PhysicsTests.Seconds(1.9f);
        Assert.Equal(Sheep.State.Jumping, super.GetState());
        Assert.True(super.transform.position.y > 3f);
        Assert.Equal(1.4f, super.transform.position.x, 2);
        PhysicsTests.Seconds(0.4f);
        Assert.Equal(Sheep.State.Walking, super.GetState());
        Assert.Equal(9.6f, super.transform.position.y, 2);

        // Off the far side it falls 9 units, more than the 7.05 that kill other sheep.
        PhysicsTests.Seconds(2.3f);
        Assert.Equal(Sheep.State.Walking, super.GetState());
        Assert.Equal(0.6f, super.transform.position.y, 2);
        Assert.InRange(super.transform.position.x, 8f, 9f);
        Assert.Equal(Sheep.State.Walking, plain.GetState());
        Assert.True(plain.rigidbody2D.velocity.x < 0f);
    }

    [Fact]
    public void AnExploderBlowsUpAfterItsFuseTakingACrateAndThrowingAndWakingTheSheepNearIt()
    {
        Sheep exploder = null, near = null, sleeper = null;
        GameObject crate = null;
        PhysicsTests.Layout(() =>
        {
            crate = PhysicsTests.Block("Crate", new Vector2(4f, 0.5f), new Vector2(1f, 1f));
            crate.AddComponent<DestructableBox>();
            PhysicsTests.Block("Wall", new Vector2(-9.5f, 2f), new Vector2(1f, 4f));
            exploder = PhysicsTests.NewSheep(0f, 0.6f, Sheep.FacingDirection.Right);
            near = PhysicsTests.NewSheep(-2f, 0.6f, Sheep.FacingDirection.Right);
            sleeper = PhysicsTests.NewSheep(-5f, 0.6f, Sheep.FacingDirection.Right);
            sleeper.m_InitiallySleeping = true;
        });
        PhysicsTests.Seconds(0.1f);
        Assert.True(exploder.GiveAbility(Sheep.AbilityFlags.Exploder));
        Assert.False(sleeper.GiveAbility(Sheep.AbilityFlags.Exploder));
        Assert.Equal(1, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Exploder));

        // The fuse shows the 3 s countdown; the sheep turns at the crate meanwhile.
        PhysicsTests.Seconds(1.5f);
        AnimationState fuse = exploder.m_ExplodeTimer.GetComponent<Animation>()["Take 001"];
        Assert.True(exploder.m_ExplodeTimer.gameObject.activeSelf);
        Assert.Equal(0.5f, fuse.normalizedTime, 1);
        PhysicsTests.Seconds(1.6f);
        Assert.Equal(Sheep.State.Exploding, exploder.GetState());
        Assert.False(exploder.m_ExplodeTimer.gameObject.activeSelf);

        // Its Explode clip (1 s) is the last of the fuse; the blast (radius 6) takes the crate,
        // which goes off in turn, throws the sheep beside it against the wall at x -9 and wakes
        // the sleeper.
        PhysicsTests.Seconds(1f);
        Assert.Equal(Sheep.State.Dead, exploder.GetState());
        Assert.False(exploder.gameObject.activeSelf);
        Assert.True(crate == null);
        Assert.Equal(Sheep.State.Blasted, near.GetState());
        Assert.True(near.rigidbody2D.velocity.x < -10f);
        Assert.Equal(Sheep.State.Walking, sleeper.GetState());
        Transform effects = ParticlesMan.Instance.transform;
        Assert.NotNull(effects.Find("SheepExplode(Clone)"));
        Assert.NotNull(effects.Find("ExplosionLarge(Clone)"));
        PhysicsTests.Seconds(1.5f);
        Assert.Equal(Sheep.State.Walking, near.GetState());
        Assert.Equal(2, SheepMan.Instance.GetNumInPlaySheep());
    }

    [Fact]
    public void ASheepHaltsInADroppedFormationBlockTheNextWalksOverItAndAReleaseFreesIt()
    {
        Sheep first = null, second = null;
        PhysicsTests.Layout(() =>
        {
            MainCamera();
            FormationMan formations = new GameObject("FormationMan").AddComponent<FormationMan>();
            formations.m_FormationPrefabs[(int)FormationType.Single] = Resources.Load("Prefabs/Formations/Single", typeof(GameObject)) as GameObject;
            formations.m_MaxGameFormations = 1;
            first = PhysicsTests.NewSheep(-6f, 0.6f, Sheep.FacingDirection.Right);
            second = PhysicsTests.NewSheep(-8f, 0.6f, Sheep.FacingDirection.Right);
        });
        AbilityBar bar = Bar(Ability.OneStep, Ability.Release);
        Choose(Ability.OneStep);

        // The cursor follows the finger and shows whether the spot is good: not inside the floor.
        Press(new Vector2(1f, -1f));
        Move(new Vector2(1f, -1f));
        Formation cursor = FormationMan.Instance.transform.Find("CursorSingle").GetComponent<Formation>();
        Assert.True(cursor.IsInPlay);
        Assert.False(cursor.IsCursorPositionValid);
        Move(new Vector2(1f, 3f));
        Move(new Vector2(1f, 3f));
        Assert.True(cursor.IsCursorPositionValid);
        Lift();
        Assert.False(cursor.IsInPlay);
        Assert.Equal(Ability.None, bar.GetSelectedAbility());
        Assert.False(FormationMan.Instance.IsGameFormationAvailable(FormationType.Single));

        // Its block falls onto the floor; the first sheep stops in it, halted (held there against
        // gravity), and the block leaves play. The second steps up over the first and walks on.
        Formation block = FormationMan.Instance.transform.Find("Slot0").GetComponent<Formation>();
        PhysicsTests.Seconds(1f);
        Assert.Equal(Formation.State.Landed, block.GetState());
        Assert.Equal(0.64f, block.transform.position.y, 2);
        Assert.True(FormationMan.Instance.IsGameFormationFirstAvailable(block));
        PhysicsTests.Seconds(1.3f);
        Assert.Equal(Sheep.State.Halted, first.GetState());
        Assert.InRange((block.transform.position - first.transform.position).magnitude, 0f, 0.02f);
        Assert.False(block.IsInPlay);
        Assert.True(FormationMan.Instance.IsGameFormationAvailable(FormationType.Single));
        Assert.Equal(1, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Halt));
        PhysicsTests.Seconds(1.5f);
        Assert.True(second.transform.position.y > 1.8f);
        PhysicsTests.Seconds(1.3f);
        Assert.Equal(Sheep.State.Walking, second.GetState());
        Assert.InRange(second.transform.position.x, 3f, 4.5f);
        Assert.InRange((block.transform.position - first.transform.position).magnitude, 0f, 0.02f);

        Choose(Ability.Release);
        Drag(new Vector2(-1f, -1f), new Vector2(3f, 3f));
        PhysicsTests.Seconds(0.5f);
        Assert.Equal(Sheep.State.Walking, first.GetState());
        Assert.True(first.transform.position.x > 1.5f);
        Assert.Equal(0, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Halt));

        // A three-block step, its view given as the start gives them all; the finger carried left
        // of its press flips it, so the step rising left rises right.
        Sheep[] flock = new Sheep[4];
        PhysicsTests.Layout(() =>
        {
            MainCamera();
            FormationMan formations = new GameObject("FormationMan").AddComponent<FormationMan>();
            for (int i = 0; i < formations.m_FormationPrefabs.Length; i++)
                formations.m_FormationPrefabs[i] = Resources.Load("Prefabs/Formations/" + (FormationType)i, typeof(GameObject)) as GameObject;
            for (int i = 0; i < flock.Length; i++)
                flock[i] = PhysicsTests.NewSheep(-2f - 2f * i, 0.6f, Sheep.FacingDirection.Right);
        });
        Bar(Ability.ThreeStepBackward);
        Choose(Ability.ThreeStepBackward);
        Press(new Vector2(3f, 3f));
        Move(new Vector2(2f, 3f));
        Move(new Vector2(2f, 3f));
        Assert.True(FormationMan.Instance.transform.Find("CursorThreeStepBackward").localScale.x < 0f);
        Lift();

        // Its slots drop from the blocks' places and fill back block first: the first sheep halts
        // at x 1.36, the second steps onto it and drops into the front block, the third halts on
        // that one; the fourth climbs both steps and walks on beyond.
        PhysicsTests.Seconds(3.5f);
        Vector2[] places = { new Vector2(1.36f, 0.64f), new Vector2(2.64f, 0.64f), new Vector2(2.64f, 1.92f) };
        for (int i = 0; i < places.Length; i++)
            Assert.InRange(((Vector2)flock[i].transform.position - places[i]).magnitude, 0f, 0.02f);
        Assert.Equal(3, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.Halt));
        PhysicsTests.Seconds(1.5f);
        Assert.True(flock[3].transform.position.y > 3f);
        PhysicsTests.Seconds(1.5f);
        Assert.Equal(Sheep.State.Walking, flock[3].GetState());
        Assert.True(flock[3].transform.position.x > 6f);
    }

    [Fact]
    public void AMarqueeGivesTheChosenAbilityToTheSheepInsideItAndATapToOneSheep()
    {
        Sheep left = null, right = null, other = null;
        Transform box = null;
        PhysicsTests.Layout(() =>
        {
            MainCamera();
            box = new GameObject("MarqueeBox").transform;
            left = PhysicsTests.NewSheep(-4f, 0.6f, Sheep.FacingDirection.Right);
            right = PhysicsTests.NewSheep(-2f, 0.6f, Sheep.FacingDirection.Right);
            other = PhysicsTests.NewSheep(6f, 0.6f, Sheep.FacingDirection.Left);
        });
        AbilityBar bar = Bar(Ability.Jumper, Ability.SuperSheep, Ability.Exploder);
        SelectionMarquee.Instance.m_MarqueeBox = box;
        box.gameObject.SetActive(false);
        PhysicsTests.Seconds(0.2f);

        // While the marquee is dragged, the sheep in it show the ability they would get.
        Choose(Ability.Jumper);
        Assert.True(bar.IsHudBeingUsed());
        Press(new Vector2(-6f, -1f));
        Move(new Vector2(-3f, 1f));
        Move(new Vector2(0f, 3f));
        Assert.Equal(Ability.Jumper, SelectionMarquee.Instance.WhatAbilityCouldIBe(left.transform.position));
        Assert.Equal(Ability.None, SelectionMarquee.Instance.WhatAbilityCouldIBe(other.transform.position));
        Assert.Equal(left.m_SelectedScale, left.m_SheepMesh.transform.localScale);
        Assert.Equal(new Vector3(-1f, 1f, 1f), other.m_SheepMesh.transform.localScale);
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal(new Vector3(6f, 4f, 1f), box.localScale);
        Lift();
        Assert.True(left.DoesHaveAbility(Sheep.AbilityFlags.Jumper) && right.DoesHaveAbility(Sheep.AbilityFlags.Jumper));
        Assert.False(other.DoesHaveAbility(Sheep.AbilityFlags.Jumper));
        Assert.False(box.gameObject.activeSelf);
        Assert.Equal(Ability.None, bar.GetSelectedAbility());

        // A marquee over no sheep uses nothing: the ability stays chosen.
        Choose(Ability.SuperSheep);
        Drag(new Vector2(0f, 5f), new Vector2(3f, 8f));
        Assert.Equal(Ability.SuperSheep, bar.GetSelectedAbility());
        Assert.Equal(0, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.SuperSheep));

        // A tap gives it to the sheep under the finger alone; while the marquee is forced, a tap
        // gives nothing.
        Press(other.transform.position);
        Lift();
        Assert.True(other.DoesHaveAbility(Sheep.AbilityFlags.SuperSheep));
        Assert.Equal(1, SheepMan.Instance.GetNumSheepWithAbility(Sheep.AbilityFlags.SuperSheep));
        Assert.Equal(Ability.None, bar.GetSelectedAbility());
        SelectionMarquee.Instance.ForceUserToMarquee(true);
        Choose(Ability.Exploder);
        Press(other.transform.position);
        Lift();
        Assert.False(other.DoesHaveAbility(Sheep.AbilityFlags.Exploder));
        Assert.Equal(Ability.Exploder, bar.GetSelectedAbility());
    }

    // A chain hangs from its anchor to the moving end, centred between them and turned along
    // them, its texture repeating once for each 3 units of length.
    [Fact]
    public void AChainStretchesAndTurnsToFollowItsMovingEnd()
    {
        Chain chain = null;
        Transform weight = null;
        PhysicsTests.Layout(() =>
        {
            GameObject anchor = new GameObject("Anchor");
            anchor.transform.position = new Vector3(0f, 8f, 0f);
            weight = new GameObject("Weight").transform;
            weight.position = new Vector3(0f, 2f, 0f);
            GameObject links = new GameObject("Chain");
            links.AddComponent<MeshRenderer>();
            chain = links.AddComponent<Chain>();
            chain.m_fixedAnchorPoint = anchor.transform;
            chain.m_movingAnchorPoint = weight;
        });
        PhysicsTests.Seconds(0.1f);
        Assert.Equal(6f, chain.transform.localScale.y, 3);
        Assert.Equal(new Vector3(0f, 5f, 0f), chain.transform.position);
        Assert.Equal(2f, chain.renderer.material.mainTextureScale.y, 3);

        weight.position = new Vector3(6f, 0f, 0f);
        PhysicsTests.Seconds(0.1f);
        Assert.Equal(10f, chain.transform.localScale.y, 3);
        Assert.Equal(new Vector3(3f, 4f, 0f), chain.transform.position);
        Assert.Equal(36.87f, chain.transform.rotation.eulerAngles.z, 2);
        Assert.Equal(10f / 3f, chain.renderer.material.mainTextureScale.y, 3);
    }

    [Fact]
    public void KillersAndBuzzsawsKillSheepWithTheDeathEffectThatTheGoreSettingPicks()
    {
        Sheep spiked = null, sleeper = null, waker = null;
        GameObject saw = null;
        PhysicsTests.Layout(() =>
        {
            new GameObject("AchievementsMan").AddComponent<AchievementsMan>();
            Trigger("Spikes", "Untagged", new Vector2(2.5f, 0.25f), new Vector2(1f, 0.5f)).AddComponent<KillerScript>();
            saw = PhysicsTests.Block("Buzzsaw", new Vector2(-5f, 0.75f), new Vector2(1.5f, 1.5f));
            saw.AddComponent<KillerScript>();
            FakeBuzzSaw spin = saw.AddComponent<FakeBuzzSaw>();
            spin.RotationSpeed = 90f;
            spin.SpeedMultiplier = 1;
            spiked = PhysicsTests.NewSheep(0f, 0.6f, Sheep.FacingDirection.Right);
            sleeper = PhysicsTests.NewSheep(-3f, 0.6f, Sheep.FacingDirection.Left);
            sleeper.m_InitiallySleeping = true;
            waker = PhysicsTests.NewSheep(1f, 0.6f, Sheep.FacingDirection.Left);
        });

        SheepAudio.Instance.m_DeadClips = new[] { new AudioClip { m_Length = 1f } };

        // The spikes' trigger at x 2 to 3 kills the first, with its sound and the plain death effect.
        PhysicsTests.Seconds(0.8f);
        Assert.Equal(Sheep.State.Dead, spiked.GetState());
        Assert.True(SheepAudio.Instance.GetComponent<AudioSource>().isPlaying);
        Transform death = ParticlesMan.Instance.transform.Find("SheepDeath(Clone)");
        Assert.True(death.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(spiked.transform.position, death.position);
        Assert.Equal(Sheep.State.Sleeping, sleeper.GetState());

        // The second wakes the sleeper as it passes; both walk into the saw, with gore on now.
        SheepMan.Instance.SetGoreStatus(true);
        PhysicsTests.Seconds(0.4f);
        Assert.Equal(Sheep.State.Walking, sleeper.GetState());
        Assert.False(AchievementsMan.Instance.SheepBuzzsawKilled);
        PhysicsTests.Seconds(1f);
        Assert.Equal(Sheep.State.Dead, sleeper.GetState());
        Assert.Equal(Sheep.State.Dead, waker.GetState());
        Assert.Equal(0, SheepMan.Instance.GetNumInPlaySheep());
        Assert.True(AchievementsMan.Instance.SheepBuzzsawKilled);
        // Spinning clockwise at 90 degrees a second all the while.
        Assert.InRange(saw.transform.rotation.eulerAngles.z, 357f - 90f * Time.time, 360f - 90f * Time.time);
        int bloody = 0;
        foreach (Transform effect in ParticlesMan.Instance.transform)
            bloody += effect.name == "SheepBloodyDeath(Clone)" ? 1 : 0;
        Assert.Equal(2, bloody);

        // A finished effect is played again rather than made anew.
        PhysicsTests.Seconds(1f);
        Assert.False(death.GetComponent<ParticleSystem>().isPlaying);
        ParticlesMan.Instance.PlayEffect(ParticleEffect.SheepDeath, Vector3.zero);
        Assert.True(death.GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(Vector3.zero, death.position);
        Assert.Equal(3, ParticlesMan.Instance.transform.childCount);
    }

    [Fact]
    public void TheCameraPansWithADragWithinTheLevelsLimitsUnlessAnAbilityIsChosen()
    {
        CameraPanAndZoom pan = null;
        PhysicsTests.Layout(() =>
        {
            new GameObject("GameStateMan").AddComponent<GameStateMan>();
            new GameObject("InteractiveTutorialMan").AddComponent<InteractiveTutorialMan>();
            new GameObject("HudMan").AddComponent<HudMan>();
            pan = MainCamera().gameObject.AddComponent<CameraPanAndZoom>();
            pan.m_levelExtents = new CameraPanAndZoom.Extents2D { min = new Vector2(-30f, -12f), max = new Vector2(30f, 15f) };
            pan.m_maximumZoom = 12f;
        });
        Bar(Ability.Jumper);
        PhysicsTests.Seconds(0.1f);

        // The view follows the finger: dragged left, it moves right.
        Drag(Vector2.zero, new Vector2(-1f, 0f));
        PhysicsTests.Seconds(2f);
        Assert.InRange(pan.transform.position.x, 2f, 12f);
        Assert.Equal(0f, pan.transform.position.y);

        // Far up and left, it stops with the view's edges at the level's: x 30 - 10 * 16/9, y 15 - 10.
        Press(Vector2.zero);
        for (int i = 1; i <= 20; i++)
            Move(new Vector2(-i, -i));
        Lift();
        PhysicsTests.Seconds(2f);
        Assert.Equal(new Vector3(30f - 160f / 9f, 5f, -10f), pan.transform.position);

        // Two fingers moving apart zoom in.
        Input.BeginTouch(0, new Vector2(600f, 360f));
        Input.BeginTouch(1, new Vector2(680f, 360f));
        PhysicsTests.Seconds(Program.FrameTime);
        for (int i = 1; i <= 10; i++)
        {
            Input.MoveTouch(0, new Vector2(600f - 20f * i, 360f));
            Input.MoveTouch(1, new Vector2(680f + 20f * i, 360f));
            PhysicsTests.Seconds(Program.FrameTime);
        }
        Input.EndTouch(0);
        Input.EndTouch(1);
        PhysicsTests.Seconds(2f);
        Assert.InRange(pan.camera.orthographicSize, 7f, 11f);

        // With an ability chosen the drag is the marquee's.
        Choose(Ability.Jumper);
        Drag(Vector2.zero, new Vector2(5f, 5f));
        PhysicsTests.Seconds(1f);
        Assert.Equal(new Vector3(30f - 160f / 9f, 5f, -10f), pan.transform.position);

        // The wheel zooms out to the largest view, which is pulled back inside the limits.
        Input.Scroll(-1f);
        PhysicsTests.Seconds(2f);
        Assert.Equal(12f, pan.camera.orthographicSize, 2);
        Assert.Equal(3f, pan.transform.position.y, 2);
    }
}
