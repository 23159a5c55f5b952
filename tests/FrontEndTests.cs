using System;
using System.IO;
using UnityEngine;
using Xunit;
using static GameRun;

public class FrontEndTests : OwnServerTests
{
    // The front end on its own, whichever tests ran before: its server is down, so no login or
    // sync comes between the taps.
    private static readonly GameServer s_Server = new GameServer { Down = true };

    public FrontEndTests()
    {
        Environment.SetEnvironmentVariable(Program.DirectorySetting, s_Server.DirectoryUrl);
    }

    // The start from a data folder, with its server down, run until the front end takes taps.
    private static MenuScene Boot(string folder)
    {
        GameRun.Boot(folder, "down");
        return MenuScene.Instance;
    }

    private static void Tap(string name)
    {
        Program.Step("tap:" + name);
    }

    private static void Back()
    {
        Program.Step("back");
    }

    // The menu or popup of that view under the menu scene, if it is there and showing.
    private static GameObject Shown(string view)
    {
        Transform t = MenuScene.Instance.transform.Find(view + "(Clone)");
        return t != null && t.gameObject.activeSelf ? t.gameObject : null;
    }

    private static DateTime RateAppTime()
    {
        return DateTime.FromBinary(long.Parse(SaveData.GetString("RateAppTime")));
    }

    [Fact]
    public void TheStartBootsThroughThePreloadAndTheMenuSceneToTheMapScreen()
    {
        Program.Begin(NewFolder("frontend-tests", "boot"));
        Seconds(3f);
        Assert.Equal(GameStateMan.GameStateTypesEnum.Preload, GameStateMan.instance.GetCurrentStateType());
        Assert.True(GameObject.Find("LoadingAnimation").activeSelf);
        Assert.False(MenuScene.Exists());

        Seconds(2f);
        Assert.NotNull(MenuScene.Instance);
        Assert.Null(GameStateMan.instance);
        Assert.Null(GameObject.Find("LoadingAnimation"));
        Assert.Same(MapMan.instance.GetMenu(), Shown("MapScreen"));
        Assert.True(MenuScene.IsAScreenActive());
        Assert.False(FrontendMan.Instance.AreWeInGame());
        Assert.Equal(0, Camera.main.cullingMask & (1 << MenuScene.Instance.gameObject.layer));
    }

    [Fact]
    public void MenusStackAndTheBackKeyClosesPopupThenMenuButNeverTheBaseMenu()
    {
        MenuScene scene = Boot(NewFolder("frontend-tests", "menus"));
        GameObject map = MapMan.instance.GetMenu();

        // An exclusive menu from the bottom bar clears the stack; the map goes back to MapMan.
        Tap("OptionsButton");
        Assert.NotNull(Shown("OptionsScreen"));
        Assert.Same(MapMan.instance.transform, map.transform.parent);
        Assert.False(map.activeSelf);
        Assert.Equal("OptionsButtonHighlighted", GameObject.Find("OptionsButton").GetComponent<UIButton>().normalSprite);
        Assert.True(GameObject.Find("OptionsButton").GetComponent<TweenScale>().enabled);
        Assert.Equal("PlayButton", GameObject.Find("PlayButton").GetComponent<UIButton>().normalSprite);

        // A menu already on the stack is gone back to, not made twice; a missing view changes nothing.
        scene.CreateMenu("Menus/HowToPlayScreen", false);
        Assert.Null(Shown("OptionsScreen"));
        scene.CreateMenu("Menus/OptionsScreen", false);
        Seconds(0.1f);
        Assert.NotNull(Shown("OptionsScreen"));
        Assert.Null(scene.transform.Find("HowToPlayScreen(Clone)"));
        scene.CreateMenu("Menus/NoSuchScreen", false);
        Assert.NotNull(Shown("OptionsScreen"));

        // The back key: first the popup, then the menu, after which the base menu comes back.
        int spinner = scene.CreatePopup("Popups/ConnectingToServerPopUp");
        scene.CreatePopup("Popups/ConnectionFailedPopUp");
        Back();
        Assert.Null(Shown("ConnectionFailedPopUp"));
        Back();
        Assert.NotNull(scene.GetPopupObject(spinner));
        Time.timeScale = 0f;
        Seconds(0.5f);
        Time.timeScale = 1f;
        Assert.InRange(scene.GetPopupObject(spinner).GetComponent<Animation>()["Take 001"].time, 0.4f, 0.6f);
        scene.RemovePopupByID(spinner);
        Back();
        Assert.Null(Shown("OptionsScreen"));
        Assert.Same(map, Shown("MapScreen"));

        // At the base menu the back key asks to quit, and the popup's darkening takes the taps
        // behind it; the back key again is No, Yes quits, saving the progress kept in memory.
        Back();
        Assert.Same(map, Shown("MapScreen"));
        Assert.Equal("FE.ConfirmQuitApplication", GameObject.Find("Body").GetComponent<UILabel>().text);
        Tap("OptionsButton");
        Assert.Null(Shown("OptionsScreen"));
        Back();
        Assert.False(MenuScene.IsAPopupActive());
        Back();
        PlayerProgressMan.Instance.GetLevelData(9).m_Unlocked = true;
        Tap("YesButton");
        Seconds(0.2f);
        Assert.True(Application.m_Quit);
        Assert.Equal(1, SaveData.GetInt("Level9BossUnlocked"));
        Assert.Null(Camera.main);
    }

    [Fact]
    public void EachHighlightAskedForWhileTheBottomBarSlidesInComesOnceItIsShown()
    {
        Boot(NewFolder("frontend-tests", "highlight"));
        GameObject bar = GameObject.Find("BottomBar");
        // A bar kept when hidden slides in again each time: not only the first highlight comes.
        bar.GetComponent<UITransition>().destroyAfterHiding = false;
        foreach (var ask in new[] { ("OptionsButton", DefaultMenuButton.ButtonType.Settings), ("ShopButton", DefaultMenuButton.ButtonType.Shop) })
        {
            bar.GetComponent<UITransition>().Hide();
            Seconds(0.5f);
            bar.GetComponent<UITransition>().Show();
            bar.GetComponent<DefaultMenuButtons>().DelayedHighlightButton(ask.Item2);
            Assert.Equal(ask.Item1, GameObject.Find(ask.Item1).GetComponent<UIButton>().normalSprite);
            Seconds(1f);
            Assert.Equal(ask.Item1 + "Highlighted", GameObject.Find(ask.Item1).GetComponent<UIButton>().normalSprite);
        }
    }

    [Fact]
    public void AnItemSelectedInAClippedPanelWithoutAScrollViewIsCentred()
    {
        Program.Begin(NewFolder("frontend-tests", "centre"));
        GameObject panel = new GameObject("Panel");
        panel.AddComponent<UIPanel>().clipping = UIDrawCall.Clipping.SoftClip;
        GameObject item = new GameObject("Item");
        item.transform.parent = panel.transform;
        item.transform.localPosition = new Vector3(300f, 0f, 0f);
        item.AddComponent<UICenterOnSelected>();
        // Selected, it springs the panel to centre it on both axes.
        UICamera.selectedObject = item;
        Seconds(3f);
        UICamera.selectedObject = null;
        Assert.Equal(-300f, panel.transform.localPosition.x, 0);
    }

    [Fact]
    public void PopupsStackByDepthWithIdsAndAreRemovedByIdTopOrAll()
    {
        MenuScene scene = Boot(NewFolder("frontend-tests", "popups"));
        int yes = 0, no = 0;
        int first = scene.CreatePopup("Popups/ConnectionSuccessPopUp");
        int second = scene.CreateGenericPopup("Title", "Body", GenericPopupScript.PopupStyle.YesNo, () => yes++, () => no++, GenericPopupScript.CloseFlags.NoButton);
        GameObject popup = scene.GetPopupObject(second);
        Assert.True(second > first);
        Assert.Equal(10, scene.GetPopupObject(first).GetComponent<UIWidget>().depth);
        Assert.Equal(11, popup.GetComponent<UIWidget>().depth);
        Assert.NotNull(popup.GetComponent<IAmAPopUP>());
        Assert.NotNull(popup.transform.Find("Darken(Clone)"));
        Assert.False(popup.transform.Find("Buttons/OkayButton").gameObject.activeSelf);

        // Yes without its close flag stays open; No closes it; the other's close button takes the top one.
        Tap("YesButton");
        Assert.Equal(1, yes);
        Assert.Same(popup, scene.GetPopupObject(second));
        Tap("NoButton");
        Assert.Equal(1, no);
        Assert.Null(scene.GetPopupObject(second));
        Assert.Equal(-1, scene.CreatePopup("Popups/NoSuchPopUp"));
        Tap("CloseButton");
        Assert.False(MenuScene.IsAPopupActive());
        Assert.Equal(-1, scene.RemoveTopPopup());

        // A popup destroyed on its own leaves the list; RemoveAllPopups empties it.
        int gone = scene.CreatePopup("Popups/ConnectionFailedPopUp");
        UnityEngine.Object.Destroy(scene.GetPopupObject(gone));
        Seconds(0.1f);
        Assert.False(MenuScene.IsAPopupActive());
        scene.CreatePopup("Popups/ConfirmQuitLevelPopUp");
        scene.CreateGenericPopup("", "Okay", GenericPopupScript.PopupStyle.Okay);
        scene.RemoveAllPopups();
        Assert.False(MenuScene.IsAPopupActive());

        // A popup that hides the hideables fades the bottom bar down, and back up on removal,
        // even when it goes before the fade is over.
        UIPanel bar = GameObject.Find("BottomBar").GetComponent<UIPanel>();
        int hiding = scene.CreatePopup("Popups/ConnectionFailedPopUp", true);
        Seconds(0.1f);
        float part = bar.alpha;
        Assert.InRange(part, 0.3f, 0.9f);
        scene.RemovePopupByID(hiding);
        Seconds(0.05f);
        Assert.InRange(bar.alpha, part, 0.99f);
        Seconds(0.3f);
        Assert.Equal(1f, bar.alpha);
        scene.CreatePopup("Popups/ConnectionFailedPopUp", true);
        Seconds(0.5f);
        Assert.Equal(0f, bar.alpha);
    }

    [Fact]
    public void TheOptionsTogglesAreKeptBetweenRuns()
    {
        string folder = NewFolder("frontend-tests", "options");
        Boot(folder);
        Tap("OptionsButton");
        Assert.True(GameObject.Find("MusicToggleButton").GetComponent<ToggleButton>().IsEnabled());
        Assert.False(GameObject.Find("GoreToggleButton").GetComponent<ToggleButton>().IsEnabled());
        Assert.True(MusicPlayerMan.Instance.GetComponent<AudioSource>().isPlaying);
        Tap("MusicToggleButton");
        Tap("SoundFXToggleButton");
        Tap("GoreToggleButton");
        Assert.False(MusicPlayerMan.Instance.IsMusicOn());
        Assert.False(MusicPlayerMan.Instance.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0f, AudioListener.volume);
        Assert.Equal(1, SaveData.GetInt("GoreStatus"));
        Assert.Equal("GoreOn", GameObject.Find("GoreToggleButton").GetComponent<UISprite>().spriteName);

        // A new run from a copy of the saved data shows the same settings.
        string copy = NewFolder("frontend-tests", "options-again");
        Directory.CreateDirectory(copy);
        File.Copy(Path.Combine(folder, "SaveData.json"), Path.Combine(copy, "SaveData.json"));
        Boot(copy);
        Assert.Equal(0f, AudioListener.volume);
        Tap("OptionsButton");
        Assert.False(GameObject.Find("MusicToggleButton").GetComponent<ToggleButton>().IsEnabled());
        Assert.False(GameObject.Find("SoundFXToggleButton").GetComponent<ToggleButton>().IsEnabled());
        Assert.True(GameObject.Find("GoreToggleButton").GetComponent<ToggleButton>().IsEnabled());
        Tap("SoundFXToggleButton");
        Assert.Equal(1f, AudioListener.volume);
    }

    [Fact]
    public void TextsFallBackToTheBuiltInTextsInTheDeviceLanguageThenToTheId()
    {
        Program.Begin(NewFolder("frontend-tests", "texts"));
        TextMan texts = TextMan.Instance;
        try
        {
            Application.systemLanguage = SystemLanguage.English;
            texts.ReloadLocalization();
            Assert.Equal("Please Wait... Checking License...", texts.GetText("FEText.PleaseWaitLicenseCheck"));
            Assert.Equal("FE.ConfirmQuitApplication", texts.GetText("FE.ConfirmQuitApplication"));
            Application.systemLanguage = SystemLanguage.German;
            texts.ReloadLocalization();
            Assert.Equal("German", Localization.language);
            Assert.Equal("Lizenz gültig.", texts.GetText("FEText.LVL_LicesenseOK"));
            Application.systemLanguage = SystemLanguage.Unknown;
            texts.ReloadLocalization();
            Assert.Equal("English", Localization.language);
            Assert.Equal("Tap to retry.", texts.GetText("FEText.LVL_TapToRetry"));
        }
        finally
        {
            Application.systemLanguage = SystemLanguage.English;
            texts.ReloadLocalization();
        }
        Assert.Equal("Level 3 of 3, %m%", texts.SearchReplace("Level %n% of %n%, %m%", "n", "3"));
    }

    [Fact]
    public void TheRateAppPromptComesAWeekOnAndNoPutsItOffAnotherWeek()
    {
        MenuScene scene = Boot(NewFolder("frontend-tests", "rate"));
        Assert.InRange(RateAppTime(), DateTime.Now.AddDays(6.99), DateTime.Now.AddDays(7));
        Assert.False(MenuScene.IsAPopupActive());

        SaveData.SetString("RateAppTime", DateTime.Now.AddMinutes(-1).ToBinary().ToString());
        FrontendMan.Instance.CheckRateApp();
        Assert.Equal("FEText.RateAppTitle", GameObject.Find("Title").GetComponent<UILabel>().text);
        Tap("NoButton");
        Assert.False(MenuScene.IsAPopupActive());
        Assert.InRange(RateAppTime(), DateTime.Now.AddDays(6.99), DateTime.Now.AddDays(7));

        // Yes with no store link in the config has nothing to open: the app is not rated.
        SaveData.SetString("RateAppTime", DateTime.Now.AddMinutes(-1).ToBinary().ToString());
        FrontendMan.Instance.CheckRateApp();
        Tap("YesButton");
        Assert.False(MenuScene.IsAPopupActive());
        Assert.Equal(0, SaveData.GetInt("RatedApp"));

        SaveData.SetInt("RatedApp", 1);
        FrontendMan.Instance.CheckRateApp();
        Assert.False(MenuScene.IsAPopupActive());

        // A new version is told once, in a popup that its Okay button does not close.
        ServerMan.NewAppVersionAvailable = true;
        Seconds(0.1f);
        Tap("OkayButton");
        Seconds(0.1f);
        Assert.Equal("FEText.NewVersion", GameObject.Find("Body").GetComponent<UILabel>().text);
        scene.RemoveAllPopups();
        Seconds(0.1f);
        Assert.False(MenuScene.IsAPopupActive());
        ServerMan.NewAppVersionAvailable = false;
    }
}
