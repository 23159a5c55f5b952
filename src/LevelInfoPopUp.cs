/*
 * Drives the pre-level info popup: it shows the level's best score, stars, fleece and tutorial
 * hints, and turns a Play, Hint or Skip/Unlock press into a scene load, a hint purchase or a skip
 * or boss unlock. SetLevel must run before Start, because Start and every button handler check the
 * level number and scene name first. Prices and spare-item counts are refreshed from the inventory
 * and config events and cached in fields. Purchases go through ServerMan callbacks that close the
 * "connecting" popup, add the bought item, consume it and then play, close or show an error.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Prime31;
using LitJson;

/// <summary>
/// Implements MenuScene.IBackButton so the menu can route the back key to OnBackButton, which
/// ignores it while the game transition is showing.
/// </summary>
public class LevelInfoPopUp : MonoBehaviour, MenuScene.IBackButton
{
    /// <summary>
    /// Resource path of the hint shown once, the first time the popup opens for a locked boss level
    /// whose number has no entry in m_TutorialHintPrefabs.
    /// </summary>
    private const string m_BossTutorialHintPrefab = "Tutorials/Hints/PrelevelBuyUnlocks";

    public StarSprite[] m_StarSprites;
    public UILabel m_BestScoreValueLabel;
    public UISprite m_GoldenFleeceSprite;
    public GameObject m_BestScoreContainer;
    public GameObject m_TipContainer;
    public UIButton m_ExitButton;
    public UIButton m_LeaderboardsButton;
    public UIButton m_PlayButton;
    public UIButton m_SkipButton;
    public UIButton m_HintButton;
    public UISprite m_SpareHintIcon;
    public UISprite m_SpareSkipIcon;
    public UISprite m_SkipLevelIcon;
    public UISprite m_BossUnlockIcon;
    public UISprite m_BossStarPanel;
    public UILabel m_BossStarPanelCount;

    /// <summary>
    /// Maps a level number to a tutorial hint prefab path, filled by the static constructor; Start
    /// shows the hint only while the level has no stars and its "_Shown" save flag is not 1.
    /// </summary>
    public static Dictionary<int, string> m_TutorialHintPrefabs;

    public GameObject m_SheepFade;
    public GameObject m_LoadingMesh;

    /// <summary>
    /// One-based index of the next skip to buy, capped at m_MaxSkipCostThreshold; it picks both the
    /// config price key and the "skip_level_N" item id used in AttemptPurchaseSkip and
    /// OnSkipPurchased.
    /// </summary>
    private int m_SkipCount = 0;             // The skip number of current total
    private int m_MaxSkipCostThreshold;      //How many skips before we cap the quadratic progression
    private int m_MaxBossCostThreshold;

    /// <summary>
    /// -1 means SetLevel has not been called; Start and CheckLevelValid refuse to work in that
    /// state.
    /// </summary>
    private int m_LevelNumber = -1;
    /// <summary>
    /// Hint count for the current level type (boss or normal), refreshed by OnInventoryUpdated and
    /// checked by OnHintButton.
    /// </summary>
    private int m_iSpareHints;
    private int m_iSpareSkips;
    private int m_iSpareUnlocks;
    private int m_BossNumber;

    private string m_LevelToLoadName = String.Empty;
    /// <summary>
    /// Negative until OnAppConfigUpdated sets it; OnHintButton will not offer a purchase while it
    /// is negative.
    /// </summary>
    private float m_HintCost = -1f;
    /// <summary>
    /// Either "boss_hint" or "normal_hint", set in Start; the same id is bought, added to the
    /// inventory and consumed, so all three stay in step.
    /// </summary>
    private string m_HintItemID = String.Empty;

    private float m_SkipCost = -1f;

    private float m_BossCost = -1f;

    /// <summary>
    /// Id of the "connecting to server" popup, or -1 when none is open; every purchase result path
    /// removes that popup and resets the id to -1.
    /// </summary>
    private int m_ServerConnectingPopupID = -1;

    [Serializable]
    public struct StarSprite
    {
        public UISprite m_UnlitSprite;
        public UISprite m_LitSprite;
    }


    /// <summary>
    /// Hint levels: 4 for buying hints and 6 for buying skips. Any level not listed here falls
    /// through to the boss tutorial check in Start.
    /// </summary>
    static LevelInfoPopUp() 
    {
        Dictionary<int, string> pd = new Dictionary<int, string>();
        pd.Add(4, "Tutorials/Hints/PrelevelBuyHints");
        pd.Add(6, "Tutorials/Hints/PrelevelBuySkips");

        m_TutorialHintPrefabs = pd;
    }
    
    // Use this for initialization
    void Start ()
    {
        // Both transition objects start hidden; GoToGame turns them on, and OnBackButton uses
        // their active state to block closing mid-transition.
        if (m_SheepFade)
            m_SheepFade.SetActive(false);
        if (m_LoadingMesh)
            m_LoadingMesh.SetActive(false);

        // Make sure level number and path to scene have been previously set
        if (m_LevelNumber == -1 || String.IsNullOrEmpty(m_LevelToLoadName))
        {
            Log.ErrorOut("LevelInfoPopUp::Start - invalid level info. Has SetLevel been called?");
            return;
        }

        // Set up leaderboard viewer

        LeaderboardViewer leaderBoard = GetComponentInChildren<LeaderboardViewer>();
        if (leaderBoard != null)
        {
            leaderBoard.levelNumber = m_LevelNumber;
        }

        // Obtain info about level and update UI
        if (PlayerProgressMan.Instance == null) return;

        // If the best score is zero or less, the score row is swapped for the tip container;
        // otherwise the score label is filled and the container layout is left as it is.
        PlayerProgressMan.LevelData levelData = PlayerProgressMan.Instance.GetLevelData(m_LevelNumber);
        int bestScore = levelData.GetBestScore();
        if (bestScore <= 0) {
            m_BestScoreContainer.SetActive(false);
            m_TipContainer.SetActive(true);
        } else {
            SetLabelValue(m_BestScoreValueLabel, bestScore);
        }

        SetWidgetActive(m_GoldenFleeceSprite, levelData.HasGoldenFleeceBeenCollected());

        // Stops at whichever is smaller, the star type count or the sprite array, so a short array
        // never overruns. Stars not achieved keep their unlit sprite.
        for (int i = 0; i < (int)PlayerProgressMan.LevelStarTypes.kTotalStarTypes && i < m_StarSprites.Length; ++i)
        {
            if (levelData.HasAchievedStar((PlayerProgressMan.LevelStarTypes)i))
            {
                SetWidgetActive(m_StarSprites[i].m_UnlitSprite, false);
                SetWidgetActive(m_StarSprites[i].m_LitSprite, true);
            }
        }

        // Show tutorial hint related to this level if the player has not played / failed before.
        // NOTE: DO NOT EXTERNALISE!
        string hintName = String.Empty;

        if(m_TutorialHintPrefabs.TryGetValue(m_LevelNumber, out hintName))
        {
            if (levelData.GetNumberOfStarsAchieved() == 0)
            {

                // The flag is written both locally and to the server with KeepHigh, so once it is
                // 1 on either side a later merge keeps it at 1 and the hint does not reappear.
                if (SaveData.GetInt("PrelevelTutorialHint_" + m_LevelNumber.ToString() + "_Shown", 0) != 1)
                {
                    // Show the hint.
                    ShowPrelevelTutorialHint(hintName);
                    Log.DebugOut("Showing PrelevelHint - " + hintName);

                    // Store that we have shown this hint
                    SaveData.SetInt("PrelevelTutorialHint_" + m_LevelNumber.ToString() + "_Shown", 1, true);
                    ServerMan.instance.SaveValue("PrelevelTutorialHint_" + m_LevelNumber.ToString() + "_Shown", 1, OnlineDefs.ValueMergeBehaviour.KeepHigh);
                }
            }
        }
        else
        {
            // Show boss tutorial.
            if (levelData.IsBossLevel() && (levelData.HasLevelBeenUnlocked() == false))
            {
                // Shared by all boss levels: one flag, not per level, so the boss unlock tutorial
                // appears at most once overall.
                if(SaveData.GetInt("PrelevelTutorialHint_Boss_Shown", 0) != 1)
                {
                    ShowPrelevelTutorialHint(LevelInfoPopUp.m_BossTutorialHintPrefab);

                    // Store that we have shown this hint
                    SaveData.SetInt("PrelevelTutorialHint_Boss_Shown", 1, true);
                    ServerMan.instance.SaveValue("PrelevelTutorialHint_Boss_Shown", 1, OnlineDefs.ValueMergeBehaviour.KeepHigh);
                }
            }
        }

        // Final UI checks
        if (m_PlayButton != null && levelData.IsBossLevel() && levelData.HasLevelBeenUnlocked() == false)
        {
            // A locked boss cannot be played from here; the Skip button, turned into an Unlock
            // button below, is the way in.
            DisableButton(m_PlayButton);
        }
        
        // Must be set before any hint purchase or UseHint runs, because both build on this id.
        m_HintItemID = levelData.IsBossLevel() ? "boss_hint" : "normal_hint";
        
        if(m_HintButton != null)
        {
            // Two separate checks: a hidden level, or a boss that is still locked, disables the
            // hint button, and either one is enough.
            if(levelData.IsHiddenLevel())
            {
                DisableButton(m_HintButton);
            }
            // Boss hints can only be added after the boss is unlocked.
            if(levelData.IsBossLevel() && !levelData.HasLevelBeenUnlocked())
            {
                DisableButton(m_HintButton);
            }
        }

        if (m_SkipButton != null) {

            // For boss levels the skip button acts as "unlock boss": the icons are swapped, and
            // the button is disabled once the boss is unlocked or any star has been earned.
            if(levelData.IsBossLevel()) {

                if(m_SkipLevelIcon != null) m_SkipLevelIcon.gameObject.SetActive(false);
                if(m_BossUnlockIcon != null) m_BossUnlockIcon.gameObject.SetActive(true);

                if(levelData.HasLevelBeenUnlocked() || levelData.GetNumberOfStarsAchieved() >= 1) {
                    DisableButton(m_SkipButton);
                }

            }
            else if(levelData.HasLevelBeenSkipped() || levelData.GetNumberOfStarsAchieved() >= 1 || levelData.IsHiddenLevel()) {
                DisableButton(m_SkipButton);
            }
            
        }

        if(m_BossStarPanel != null && m_BossStarPanelCount != null) {
            // For an unavailable boss, the star panel shows how many stars are still needed, using
            // GetNumberStarsNeededToPlay.
            if(levelData.IsBossLevel() && !levelData.IsLevelAvailabe()) {
                m_BossStarPanel.gameObject.SetActive(true);
                m_BossStarPanelCount.text = levelData.GetNumberStarsNeededToPlay().ToString();
            }
        }

        // Subscriptions are removed in OnDestroy. Both handlers are then called once by hand so
        // counts and prices are filled before any button press.
        EventMan.m_InventoryUpdatedEvent += OnInventoryUpdated;
        EventMan.m_AppConfigUpdatedEvent += OnAppConfigUpdated;

        OnInventoryUpdated();
        OnAppConfigUpdated();
    }

    void OnDestroy()
    {
        EventMan.m_InventoryUpdatedEvent -= OnInventoryUpdated;
        EventMan.m_AppConfigUpdatedEvent -= OnAppConfigUpdated;
    }

    /// <summary>
    /// GetComponentsInChildren also returns the button's own widget, so that one is skipped. Only
    /// child widgets such as labels and icons get the disabled tint, and nothing here restores it.
    /// </summary>
    void DisableButton(UIButton button)
    {
        if (button != null)
        {
            button.isEnabled = false;

            UIWidget[] widgets = button.GetComponentsInChildren<UIWidget>();
            if (widgets != null && widgets.Length > 0)
            {
                foreach (UIWidget widget in widgets)
                {
                    if (widget != null &&
                        widget.gameObject != null &&
                        widget.gameObject != button.gameObject)
                    {
                        widget.color = button.disabledColor;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hides both the score row and the tip container, then adds the hint prefab under their
    /// parent, so the hint sits in their place. Load or create failures are only logged.
    /// </summary>
    private void ShowPrelevelTutorialHint(string prefabName)
    {
        // Make sure the labels in the UI are off.
        m_BestScoreContainer.SetActive(false);
        m_TipContainer.SetActive(false);


        // Instantiate hint prefab as child of tips container.
        GameObject hintPrefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;

        if (hintPrefab != null)
        {
            GameObject hint = NGUITools.AddChild(m_TipContainer.transform.parent.gameObject, hintPrefab);

            if (hint == null)
            {
                Log.ErrorOut("LevelInfoPopup::Start - Unable to create prefab " + prefabName);
            }
        }
        else
        {
            Log.ErrorOut("LevelInfoPopup::Start - Unable to load prefab " + prefabName);
        }
    }

    /// <summary>
    /// Boss levels read BossHints and normal levels read Hints, so m_iSpareHints always matches the
    /// hint item type in m_HintItemID.
    /// </summary>
    public void OnInventoryUpdated() 
    {
        if (InventoryMan.instance == null) return;

        if (LevelMan.IsBossLevel(m_LevelNumber))
        {
            m_iSpareHints = InventoryMan.instance.BossHints;
        }
        else
        {
            m_iSpareHints = InventoryMan.instance.Hints;
        }

        m_iSpareUnlocks = InventoryMan.instance.Unlocks;
        m_iSpareSkips = InventoryMan.instance.Skips;

        if (m_SpareHintIcon != null)
        {
            if (m_iSpareHints > 0)
            {
                m_SpareHintIcon.gameObject.SetActive(true);
                UILabel iconLabel = m_SpareHintIcon.GetComponentInChildren<UILabel>();
                if (iconLabel != null) iconLabel.text = m_iSpareHints.ToString();
            }
            else
            {
                m_SpareHintIcon.gameObject.SetActive(false);
            }
        }

        if (m_SpareSkipIcon != null)
        {
            // The spare badge on the skip button counts unlocks on a boss level and skips on any
            // other level; it is hidden when the relevant count is zero or less.
            if ((LevelMan.IsBossLevel(m_LevelNumber) && m_iSpareUnlocks > 0) ||
                (LevelMan.IsBossLevel(m_LevelNumber) == false && m_iSpareSkips > 0))
            {
                m_SpareSkipIcon.gameObject.SetActive(true);
                UILabel iconLabel = m_SpareSkipIcon.GetComponentInChildren<UILabel>();
                if (iconLabel != null) 
                {
                    if (LevelMan.IsBossLevel(m_LevelNumber))
                    {
                        iconLabel.text = m_iSpareUnlocks.ToString();
                    }
                    else 
                    {
                        iconLabel.text = m_iSpareSkips.ToString();
                    }
                }
            }
            else
            {
                m_SpareSkipIcon.gameObject.SetActive(false);
            }
        }

    }

    /// <summary>
    /// Config prices win over the fallback values. Skip and boss prices scale with a capped index.
    /// For example, with 2 skips used and MaxSkips 5 the index is 3 and the fallback is 1500; with
    /// 9 used it caps at 5, giving 2500.
    /// </summary>
    public void OnAppConfigUpdated()
    {
        if (LevelMan.IsBossLevel(m_LevelNumber))
        {
            m_HintCost = AppConfigData.Instance.GetFloat("prices.boss_hint.cost", 2500.0f);
        }
        else
        {
            m_HintCost = AppConfigData.Instance.GetFloat("prices.normal_hint.cost", 2000.0f);
        }

        if (InventoryMan.instance != null)
        {
            m_MaxSkipCostThreshold = InventoryMan.instance.MaxSkips;
            m_MaxBossCostThreshold = InventoryMan.instance.MaxBosses;
        }

        // The +1 selects the price for the next skip. m_MaxSkipCostThreshold keeps its previous
        // value (0 at first) if InventoryMan is absent, and the cap still applies.
        m_SkipCount = PlayerProgressMan.Instance.GetTotalSkipsUsed() + 1;
        m_SkipCount = (m_SkipCount > m_MaxSkipCostThreshold) ? m_MaxSkipCostThreshold : m_SkipCount;
        m_SkipCost = AppConfigData.Instance.GetFloat("prices.skip_level_" + m_SkipCount + ".cost", 500.0f * m_SkipCount);

        // The boss number is capped the same way, so every boss past MaxBosses shares the last
        // price key and the "unlock_boss_N" item id.
        m_BossNumber = LevelMan.GetBossNumber(m_LevelNumber);
        m_BossNumber = (m_BossNumber > m_MaxBossCostThreshold) ? m_MaxBossCostThreshold : m_BossNumber;
        m_BossCost = AppConfigData.Instance.GetFloat("prices.unlock_boss_" + m_BossNumber + ".cost", 500.0f * m_BossNumber);
    }

    /// <summary>
    /// Must be called before Start runs; it only stores the values, and Start reads them to build
    /// the UI.
    /// </summary>
    public void SetLevel(int levelNumber, string levelToLoadName)
    {
        m_LevelNumber = levelNumber;
        m_LevelToLoadName = levelToLoadName;
    }

    private void SetWidgetActive(UIWidget widget, bool active)
    {
        if (widget && widget.gameObject)
            widget.gameObject.SetActive(active);
    }

    private void SetLabelValue(UILabel label, int value)
    {
        if (label)
            label.text = value.ToString();
    }

    /// <summary>
    /// Loads the level while holding back scene activation until the fade, cleanup, forced
    /// collection and the loading mesh's 2 second wait are done. Buttons are disabled first so no
    /// second action can start during this.
    /// </summary>
    private IEnumerator GoToGame()
    {
        // Make sure we can't push the other buttons now.
        DisableButton(m_ExitButton);
        DisableButton(m_LeaderboardsButton);
        DisableButton(m_PlayButton);
        DisableButton(m_HintButton);
        DisableButton(m_SkipButton);

        // Start loading into new scene
        AsyncOperation asyncOp = Application.LoadLevelAsync(m_LevelToLoadName);
        // Stop the Load from completing
        asyncOp.allowSceneActivation = false;

        // Start game scene fade animation
        if (m_SheepFade != null)
        {
            m_SheepFade.SetActive(true);
            // Waits frame by frame until the "In" animation stops before the map and background
            // are torn down.
            m_SheepFade.animation.Play("In");

            while (m_SheepFade.animation.isPlaying)
            {
                yield return null;
            }
        }

        // Hands the map back to its own object before the background is destroyed; the order and
        // the effect rely on MapMan and FrontendBackground.
        if (MapMan.instance != null)
        {
            // Move Map Back into the Game.
            MapMan.instance.SetMenuParent(MapMan.instance.gameObject);
        }

        if (FrontendBackground.Instance != null)
        {
            FrontendBackground.Instance.DestroyBackground();
        }

        // Force Garbage collection to try and stop pauses.
        System.GC.Collect();

        if (m_LoadingMesh != null)
        {
            m_LoadingMesh.SetActive(true);
            m_LoadingMesh.animation.Play("Take 001");

            yield return new WaitForSeconds(2.0f);
        }

        // Now the level is loaded (and hopefully after a garbage cycle), release the Scene
        asyncOp.allowSceneActivation = true;

    }

    /// <summary>
    /// Records the level as started, with whether a hint is active (set to 1 by UseHint) and the
    /// active sheep item, saves it as CurrentLevel, resets per-level achievement flags, then starts
    /// the transition.
    /// </summary>
    public void OnPlayButton()
    {
        if (CheckLevelValid() == false) return;

        String activeSheepItem = ShopData.GetItemIDFromSheepTexture(SaveData.GetString("ActiveSheepTexture"));
        AnalyticsHelper.RegisterLevelStarted(m_LevelNumber, SaveData.GetInt("HintsActive") == 1, activeSheepItem);
        SaveData.SetInt("CurrentLevel", m_LevelNumber);
        AchievementsMan.Instance.ResetLevelSpecificAchievementsFlags();

        StartCoroutine(GoToGame());
    }

    public void OnHintButton()
    {
        Log.DebugOut("LevelInfoPopUp::OnHint called");

        if (CheckLevelValid() == false) return;

        // An owned hint is used at once and the level starts; otherwise a purchase is offered, but
        // only if a menu scene exists.
        if (m_iSpareHints > 0)
        {
            UseHint();
            OnPlayButton();
        }
        else if(MenuScene.Exists())
        {
            if(m_HintCost < 0.0f)
            {
                Log.DebugOut("LevelInfoPopup::OnHint - Invalid Cost for either normal or boss hint!");
                return;
            }
            ShowConfirmBuyHint(m_LevelNumber, m_HintCost);
        }
    }

    private void ShowConfirmBuyHint(int level, float cost)
    {
        string bodyText = TextMan.Instance.GetText("FE.Popup.ConfirmBuyHintBody");
        bodyText = TextMan.Instance.SearchReplace(bodyText, "hintlevel", level.ToString());
        bodyText = TextMan.Instance.SearchReplace(bodyText, "hintcost", cost.ToString());

        // Create a generic purchase pop up that calls back to AttemptPurchaseHint on hitting Yes.
        MenuScene.Instance.CreateGenericPopup(
            TextMan.Instance.GetText("FE.Popup.ConfirmBuyHintTitle"),
            bodyText,
            GenericPopupScript.PopupStyle.YesNo,
            AttemptPurchaseHint,
            null,
            GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton);
    }

    /// <summary>
    /// Runs when "Yes" is pressed on the confirm popup. The connecting popup shows only for
    /// logged-in players, and OnHintPurchased removes it when the server answers.
    /// </summary>
    public void AttemptPurchaseHint()
    {
        Log.DebugOut("LevelInfoPopup::OnHintPurchase clicked. Buy a hint.");

        // We should break in to a menu here saying we're trying to connect.
        if (MenuScene.Instance != null && OnlineAccountMan.IsLoggedIn())
        {
            m_ServerConnectingPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp");
        }

        // Attempt to make purchase
        if (ServerMan.instance != null)
        {
            // Hint purchase
            ServerMan.instance.MakeSoftPurchase(m_HintItemID, m_HintCost, OnHintPurchased);
        }
    }

    public void OnHintPurchased(int statusCode, string message, JsonData data)
    {
        // Update balance so the UI will show the change
        ServerMan.instance.GetBalance(null);

        if (MenuScene.Instance != null && m_ServerConnectingPopupID > -1)
        {
            MenuScene.Instance.RemovePopupByID(m_ServerConnectingPopupID);
            m_ServerConnectingPopupID = -1;
        }

        // On success the bought hint is added and then consumed straight away by UseHint before
        // the level starts, so the purchase acts as a one-off hint for this level.
        if (statusCode != OnlineDefs.RequestStatus.Success)
        {
            ShowErrorPopup(data);
        }
        else
        {
            // Add to inventory
            InventoryMan.instance.AddItem(m_HintItemID);

            AnalyticsHelper.RegisterHintBought(m_LevelNumber);

            UseHint();
            OnPlayButton();
        }
    }

    /// <summary>
    /// Does nothing unless all three managers exist and the inventory really consumed the item.
    /// HintsActive is read by OnPlayButton's analytics. The total is read, incremented, saved
    /// locally and to the server with KeepHigh, then reported for achievements.
    /// </summary>
    private void UseHint()
    {
        if (InventoryMan.instance != null && ServerMan.instance != null && PlayerProgressMan.Instance != null)
        {
            bool hintConsumed = InventoryMan.instance.ConsumeItem(m_HintItemID);
            if (hintConsumed)
            {
                ServerMan.instance.ConsumeLevelHint(m_LevelNumber, LevelMan.IsBossLevel(m_LevelNumber), false, null);
                SaveData.SetInt("HintsActive", 1);

                int totalHintsUsed = 0;

                if (PlayerProgressMan.Instance != null)
                {
                    totalHintsUsed = PlayerProgressMan.Instance.GetTotalHintsUsed();
                    totalHintsUsed += 1;
                    SaveData.SetInt("kTotalHintsUsed", totalHintsUsed);

                    if (ServerMan.instance != null)
                    {
                        ServerMan.instance.SaveValue("kTotalHintsUsed", totalHintsUsed, OnlineDefs.ValueMergeBehaviour.KeepHigh);
                    }
                }

                if (AchievementsMan.Instance != null)
                {
                    AchievementsMan.Instance.ReportHintsUsed(totalHintsUsed);
                }
            }
        }
    }

    public void OnSkipButton()
    {
        Log.DebugOut("LevelInfoPopUp::OnSkip called");

        if (CheckLevelValid() == false) return;

        // Boss levels spend an unlock and normal levels spend a skip. An owned item is used right
        // away; with none owned, the matching purchase confirmation is shown at the capped price.
        if (MenuScene.Exists())
        {
            if (LevelMan.IsBossLevel(m_LevelNumber))
            {
                if(m_iSpareUnlocks > 0)
                {
                    UnlockBoss();
                    // UnlockBoss runs on the spot with no server wait, so the popup is closed
                    // right after.
                    OnClose();
                }
                else
                {
                    ShowConfirmBossUnlock(m_LevelNumber, m_BossCost);
                }
            }
            else 
            {
                if(m_iSpareSkips > 0)
                {
                    // We should break in to a menu here saying we're trying to connect.
                    if (MenuScene.Instance != null && OnlineAccountMan.IsLoggedIn() && m_ServerConnectingPopupID == -1)
                    {
                        m_ServerConnectingPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp");
                    }

                    SkipLevel();
                }
                else
                {
                    ShowConfirmSkipLevel(m_LevelNumber, m_SkipCost);
                }
            }

        }
    }

    private void ShowConfirmSkipLevel(int level, float cost)
    {
        string bodyText = TextMan.Instance.GetText("FE.Popup.ConfirmBuySkipBody");
        // The "skipcount" token is filled with the level number that OnSkipButton passes in, not
        // with m_SkipCount.
        bodyText = TextMan.Instance.SearchReplace(bodyText, "skipcount", level.ToString());
        bodyText = TextMan.Instance.SearchReplace(bodyText, "skipcost", cost.ToString());

        // Create a generic purchase pop up that calls back to AttemptPurchaseSkip on hitting Yes.
        MenuScene.Instance.CreateGenericPopup(
            TextMan.Instance.GetText("FE.Popup.ConfirmBuySkipTitle"),
            bodyText,
            GenericPopupScript.PopupStyle.YesNo,
            AttemptPurchaseSkip,
            null,
            GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton);
    }

    public void AttemptPurchaseSkip() 
    {
        Log.DebugOut("LevelInfoPopup::OnSkipPurchase clicked. Buy a hint.");

        // We should break in to a menu here saying we're trying to connect.
        if (MenuScene.Instance != null && OnlineAccountMan.IsLoggedIn())
        {
            m_ServerConnectingPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp");
        }

        // Attempt to make purchase
        if (ServerMan.instance != null)
        {
            // Skip purchase
            ServerMan.instance.MakeSoftPurchase("skip_level_" + m_SkipCount, m_SkipCost, OnSkipPurchased);
        }
    }

    /// <summary>
    /// On failure OnCompleteSkip(false) removes the connecting popup but leaves this popup open for
    /// a retry, then shows the error. On success the bought skip goes into the inventory so
    /// SkipLevel can find and consume it.
    /// </summary>
    public void OnSkipPurchased(int statusCode, string message, JsonData data)
    {
        // Update balance so the UI will show the change
        ServerMan.instance.GetBalance(null);

        if (statusCode != OnlineDefs.RequestStatus.Success)
        {
            OnCompleteSkip(false);
            ShowErrorPopup(data);
        }
        else
        {
            // Now connect to Server, consume skip and get (Silver) stars for levels below this one.
            InventoryMan.instance.AddItem("skip_level_" + m_SkipCount);

            AnalyticsHelper.RegisterSkipBought(m_LevelNumber);

            SkipLevel();
        }
    }

    /// <summary>
    /// Scans "skip_level_1" up to the cap and keeps the highest-numbered item owned. For example,
    /// owning skip_level_2 and skip_level_4 consumes number 4. With none owned, it closes and
    /// returns.
    /// </summary>
    private void SkipLevel()
    {
        if (InventoryMan.instance != null && ServerMan.instance != null && 
            PlayerProgressMan.Instance != null)
        {
            int skipNumber = 0;

            // Get the highest count in inventory.
            for(int loop = 1; loop <= m_MaxSkipCostThreshold; loop++)
            {
                int count = InventoryMan.instance.CountItem("skip_level_" + loop.ToString());
                if (count > 0)
                {
                    // Found one. Set and continue to see if we have a higher skip count in inventory.
                    skipNumber = loop;
                }
            }

            if (skipNumber <= 0)
            {
                Log.ErrorOut("LevelInfoPopup::SkipLevel() called but no skips in inventory!");
                OnCompleteSkip(true);
                return;
            }

            bool skipConsumed = InventoryMan.instance.ConsumeItem("skip_level_" + skipNumber);
            if (skipConsumed)
            {
                // The popup closes only after the server call has answered and the level's
                // leaderboard cache has been invalidated.
                ServerMan.instance.ConsumeLevelSkip(m_LevelNumber, skipNumber, false, (statusCode, message, data) => {
                    //Invalidate our local cache of the leaderboard data for this level
                    LeaderboardMan2.instance.Invalidate(m_LevelNumber, () => 
                    {
                        OnCompleteSkip(true);                        
                    });
                });

                // Marked as skipped locally right away, without waiting for the server callback.
                PlayerProgressMan.Instance.GetLevelData(m_LevelNumber).m_Skipped = true;

                AnalyticsHelper.RegisterLevelSkipped(m_LevelNumber);
            }
            else
            {
                // A failed consume still closes the popup and removes the connecting popup, so the
                // UI is not left waiting.
                OnCompleteSkip(true);
            }


            if (MapMan.instance != null)
            {
                MapMan.instance.StartUpdatingNodes();
            }
        }
    }

    /// <summary>
    /// The shared end of every skip path: it always clears the connecting popup if one is open, and
    /// closes this popup only when asked to.
    /// </summary>
    private void OnCompleteSkip(bool close)
    {
        if (MenuScene.Instance != null && m_ServerConnectingPopupID > -1)
        {
            MenuScene.Instance.RemovePopupByID(m_ServerConnectingPopupID);
            m_ServerConnectingPopupID = -1;
        }

        if (close)
        {
            OnClose();
        }

    }

    private void ShowConfirmBossUnlock(int boss, float cost)
    {
        string bodyText = TextMan.Instance.GetText("FE.Popup.ConfirmBuyBossBody");
        // The "bossnumber" token gets whatever value the caller passes; OnSkipButton passes the
        // level number.
        bodyText = TextMan.Instance.SearchReplace(bodyText, "bossnumber", boss.ToString());
        bodyText = TextMan.Instance.SearchReplace(bodyText, "unlockcost", cost.ToString());

        // Create a generic purchase pop up that calls back to AttemptPurchaseBoss on hitting Yes.
        MenuScene.Instance.CreateGenericPopup(
            TextMan.Instance.GetText("FE.Popup.ConfirmBuyBossTitle"),
            bodyText,
            GenericPopupScript.PopupStyle.YesNo,
            AttemptPurchaseBoss,
            null,
            GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton);
    }

    public void AttemptPurchaseBoss()
    {
        Log.DebugOut("LevelInfoPopup::AttemptPurchaseBoss clicked.");

        // We should break in to a menu here saying we're trying to connect.
        if (MenuScene.Instance != null && OnlineAccountMan.IsLoggedIn())
        {
            m_ServerConnectingPopupID = MenuScene.Instance.CreatePopup("Popups/ConnectingToServerPopUp");
        }

        // Attempt to make purchase
        if (ServerMan.instance != null)
        {
            // Boss unlock purchase
            ServerMan.instance.MakeSoftPurchase("unlock_boss_" + m_BossNumber, m_BossCost, OnBossPurchased);
        }
    }

    /// <summary>
    /// On success the popup is closed first; then the bought unlock is added and consumed at once
    /// by UnlockBoss.
    /// </summary>
    public void OnBossPurchased(int statusCode, string message, JsonData data)
    {
        // Update balance so the UI will show the change
        ServerMan.instance.GetBalance(null);

        if (MenuScene.Instance != null && m_ServerConnectingPopupID > -1)
        {
            MenuScene.Instance.RemovePopupByID(m_ServerConnectingPopupID);
            m_ServerConnectingPopupID = -1;
        }

        if (statusCode != OnlineDefs.RequestStatus.Success)
        {
            ShowErrorPopup(data);
        }
        else
        {
            // Now connect to Server, consume unlock.

            // Close the popup
            this.OnClose();


            AnalyticsHelper.RegisterBossUnlocked(m_BossNumber);

            InventoryMan.instance.AddItem("unlock_boss_" + m_BossNumber);
            UnlockBoss();
        }
    }

    /// <summary>
    /// Same highest-owned scan as SkipLevel, over "unlock_boss_1" up to MaxBosses. It returns
    /// quietly except for a log if nothing is owned. On a successful consume it tells the server
    /// and marks the level unlocked locally.
    /// </summary>
    private void UnlockBoss()
    {
        if (InventoryMan.instance != null && ServerMan.instance != null && PlayerProgressMan.Instance != null)
        {
            int bossCount = 0;

            // Get the highest count in inventory.
            for (int loop = 1; loop <= m_MaxBossCostThreshold; loop++)
            {
                int count = InventoryMan.instance.CountItem("unlock_boss_" + loop.ToString());
                if (count > 0)
                {
                    // Found one. Set and continue to see if we have a higher unlock count in inventory.
                    bossCount = loop;
                }
            }

            if (bossCount <= 0)
            {
                Log.ErrorOut("LevelInfoPopup::SkipLevel() called but no skips in inventory!");
                return;
            }

            bool bossConsumed = InventoryMan.instance.ConsumeItem("unlock_boss_" + bossCount);
            if (bossConsumed)
            {
                ServerMan.instance.ConsumeUnlockBoss(m_LevelNumber, bossCount, false, null);

                PlayerProgressMan.Instance.GetLevelData(m_LevelNumber).m_Unlocked = true;
            }
        }
    }

    /// <summary>
    /// Same test Start uses; the button handlers call it so that a popup opened without SetLevel
    /// does nothing.
    /// </summary>
    private bool CheckLevelValid()
    {
        if (m_LevelNumber == -1 || String.IsNullOrEmpty(m_LevelToLoadName))
        {
            Log.ErrorOut("LevelInfoPopUp::OnPlay - invalid level info.");
            return false;
        }

        return true;
    }

    private void ShowErrorPopup(JsonData data)
    {
        string bodyText = TextMan.Instance.GetText("FE.Popup.PurchaseFailed.Generic");

        // Uses the generic failure text unless the response is a JSON object whose "error" field
        // is the string INSUFFICIENT_FUNDS, which has its own text key.
        if (data != null && data.IsObject && data.Keys.Contains("error") && data["error"] != null && data["error"].IsString)
        {
            string value = (string)data["error"];
            if (value == "INSUFFICIENT_FUNDS")
            {
                bodyText = TextMan.Instance.GetText("FE.Popup.PurchaseFailed." + value);
            }
        }

        // Create a generic pop up informing the player that the purchase failed.
        MenuScene.Instance.CreateGenericPopup(
            TextMan.Instance.GetText("FE.Popup.PurchaseFailedTitle"),
            bodyText,
            GenericPopupScript.PopupStyle.Okay,
            null,
            null,
            GenericPopupScript.CloseFlags.YesButton | GenericPopupScript.CloseFlags.NoButton);
    }


    /// <summary>
    /// Removes whatever popup is on top of the menu stack.
    /// </summary>
    public void OnClose()
    {
        MenuScene.Instance.RemoveTopPopup();
    }

    public void OnBackButton()
    {
        // Back is ignored once the game transition has started, so the scene load cannot be cut
        // off.
        if (m_SheepFade.activeInHierarchy || m_LoadingMesh.activeInHierarchy)
        {
            return;
        }
        OnClose();
    }
}
