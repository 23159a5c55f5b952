using UnityEngine;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// The player's progress through the levels of LevelMan's table: stars, best scores, golden
/// fleeces, skipped levels, bought boss unlocks and found secret levels. Kept in SaveData, merged
/// with the progress the server sends (keeping the best of both), and added to by each level's
/// result. One of the managers of the first scene, kept between scenes.
/// </summary>
public class PlayerProgressMan : MonoBehaviour
{
    /// <summary>
    /// In the order the server numbers them: star1, star2 and star3.
    /// </summary>
    public enum LevelStarTypes
    {
        LevelStar,          // Completed: enough sheep saved
        SheepStar,          // The level's sheep target saved
        TimeStar,           // Completed within the target time
        kTotalStarTypes     // The number of star types, keep last
    }

    // Score of a result
    private const int kScorePerSheep = 100;
    private const int kScorePerSecondLeft = 10;

    // Wool earned the first time each star and each golden fleece is won, unless the config says
    // otherwise
    private const int kDefaultStarReward = 50;
    private const int kDefaultGoldenFleeceReward = 100;

    /// <summary>
    /// One level's progress. The flags and the best score only ever go up.
    /// </summary>
    public class LevelData
    {
        private PlayerProgressMan m_Progress;
        private int m_LevelNumber;

        public int m_BestScore;
        public bool[] m_Stars = new bool[(int)LevelStarTypes.kTotalStarTypes];
        public bool m_GoldenFleece;
        /// <summary>
        /// Set once a skip has been used on the level: the next level opens as if this one were
        /// completed.
        /// </summary>
        public bool m_Skipped;
        /// <summary>
        /// Set once a boss unlock has been used on the level: the boss can be played without its
        /// stars.
        /// </summary>
        public bool m_Unlocked;

        public LevelData(PlayerProgressMan progress, int levelNumber)
        {
            m_Progress = progress;
            m_LevelNumber = levelNumber;
        }

        public bool IsBossLevel()
        {
            return LevelMan.IsBossLevel(m_LevelNumber);
        }

        public bool IsHiddenLevel()
        {
            return LevelMan.IsHiddenLevel(m_LevelNumber);
        }

        public string GetLevelScene()
        {
            return LevelMan.GetLevelScene(m_LevelNumber);
        }

        public string GetLevelName()
        {
            return LevelMan.GetLevelName(m_LevelNumber);
        }

        public int GetBestScore()
        {
            return m_BestScore;
        }

        public bool HasAchievedStar(LevelStarTypes starType)
        {
            int index = (int)starType;
            return index >= 0 && index < m_Stars.Length && m_Stars[index];
        }

        public int GetNumberOfStarsAchieved()
        {
            int numStars = 0;
            for (int i = 0; i < m_Stars.Length; i++)
            {
                if (m_Stars[i])
                {
                    numStars++;
                }
            }
            return numStars;
        }

        public bool HasGoldenFleeceBeenCollected()
        {
            return m_GoldenFleece;
        }

        public bool HasLevelBeenSkipped()
        {
            return m_Skipped;
        }

        /// <summary>
        /// A secret level shows on the map once its pickup has been found; every other level
        /// always shows.
        /// </summary>
        public bool IsLevelVisible()
        {
            if (!IsHiddenLevel())
            {
                return LevelMan.IsLevelNumberOK(m_LevelNumber);
            }
            return m_Progress.IsSecretUnlocked(m_LevelNumber);
        }

        /// <summary>
        /// The map node can be opened: the first level, a level whose previous map level (secret
        /// levels aside) has a star or was skipped, a level already played, or a found secret
        /// level. A boss is selectable before it can be played, so its popup can tell the stars
        /// still needed.
        /// </summary>
        public bool IsLevelSelectable()
        {
            if (!LevelMan.IsLevelNumberOK(m_LevelNumber))
            {
                return false;
            }
            if (IsHiddenLevel())
            {
                return IsLevelVisible();
            }
            if (GetNumberOfStarsAchieved() > 0 || m_Skipped)
            {
                return true;
            }
            for (int i = m_LevelNumber - 1; i >= 0; i--)
            {
                if (!LevelMan.IsHiddenLevel(i))
                {
                    LevelData previous = m_Progress.GetLevelData(i);
                    return previous.GetNumberOfStarsAchieved() > 0 || previous.HasLevelBeenSkipped();
                }
            }
            return true;
        }

        /// <summary>
        /// A boss is unlocked by having its stars or by using a boss unlock on it; any other level
        /// as soon as it is selectable.
        /// </summary>
        public bool HasLevelBeenUnlocked()
        {
            if (!IsBossLevel())
            {
                return IsLevelSelectable();
            }
            return m_Unlocked || m_Progress.GetTotalStars() >= LevelMan.GetStarsToPlay(m_LevelNumber);
        }

        /// <summary>
        /// The level can be played now.
        /// </summary>
        public bool IsLevelAvailabe()
        {
            return IsLevelSelectable() && HasLevelBeenUnlocked();
        }

        /// <summary>
        /// The stars a boss still wants before it opens; 0 for other levels and bosses that are open.
        /// </summary>
        public int GetNumberStarsNeededToPlay()
        {
            if (!IsBossLevel() || m_Unlocked)
            {
                return 0;
            }
            return Mathf.Max(0, LevelMan.GetStarsToPlay(m_LevelNumber) - m_Progress.GetTotalStars());
        }
    }

    /// <summary>
    /// The outcome of one play of a level, as the results screen shows it.
    /// </summary>
    public class LevelResult
    {
        public int m_LevelNumber = -1;
        public bool[] m_AchievedStars = new bool[(int)LevelStarTypes.kTotalStarTypes];
        public bool m_CollectedGoldenFleece;
        public int m_SheepSaved;
        public float m_TimeLeft;
        /// <summary>
        /// The level's best score before this play.
        /// </summary>
        public int m_PreviousHighscore;
        /// <summary>
        /// Wool for the stars and the golden fleece won for the first time in this play.
        /// </summary>
        public int m_CurrencyEarned;

        public int GetSheepScore()
        {
            return m_SheepSaved * kScorePerSheep;
        }

        /// <summary>
        /// Whole seconds left on the timer, for a completed level only.
        /// </summary>
        public int GetTimeScore()
        {
            if (!m_AchievedStars[(int)LevelStarTypes.LevelStar])
            {
                return 0;
            }
            return (int)m_TimeLeft * kScorePerSecondLeft;
        }

        public int GetOverallScore()
        {
            return GetSheepScore() + GetTimeScore();
        }
    }

    private static PlayerProgressMan m_Instance = null;
    public static PlayerProgressMan Instance
    {
        get { return m_Instance; }
    }

    private List<LevelData> m_Levels = new List<LevelData>();
    private LevelResult m_LastLevelResult = new LevelResult();
    /// <summary>
    /// The golden fleeces of the level being played, found when it starts: a collected fleece
    /// switches itself off, and then can no longer be found.
    /// </summary>
    private GoldenFleece[] m_LevelFleeces = new GoldenFleece[0];

    public LevelResult LastLevelResult
    {
        get { return m_LastLevelResult; }
    }

    void Awake()
    {
        if (m_Instance == null)
        {
            m_Instance = this;
            DontDestroyOnLoad(gameObject);

            LoadProgress();
            ServerMan.m_PlayerProgressReceivedEvent += OnPlayerProgressReceived;
            Log.DebugOut("PlayerProgressMan::Awake - " + m_Levels.Count + " levels, " + GetTotalStars() + " stars, highest level available " + GetHighestLevelAvailable());
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void OnDestroy()
    {
        if (m_Instance == this)
        {
            ServerMan.m_PlayerProgressReceivedEvent -= OnPlayerProgressReceived;
            m_Instance = null;
        }
    }

    /// <summary>
    /// Skips and boss unlocks are set straight on the level data, so everything is written out
    /// when the game goes to the background.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            SaveProgress();
        }
    }

    void OnApplicationQuit()
    {
        SaveProgress();
    }

    /// <summary>
    /// A level number outside the table gets an empty level that is never selectable.
    /// </summary>
    public LevelData GetLevelData(int levelNumber)
    {
        if (levelNumber < 0 || levelNumber >= m_Levels.Count)
        {
            Log.ErrorOut("PlayerProgressMan::GetLevelData - invalid level number " + levelNumber);
            return new LevelData(this, levelNumber);
        }
        return m_Levels[levelNumber];
    }

    /// <summary>
    /// The furthest level of the map (secret levels aside) that can be opened.
    /// </summary>
    public int GetHighestLevelAvailable()
    {
        for (int i = m_Levels.Count - 1; i > 0; i--)
        {
            if (!LevelMan.IsHiddenLevel(i) && m_Levels[i].IsLevelSelectable())
            {
                return i;
            }
        }
        return 0;
    }

    public int GetTotalStars()
    {
        int numStars = 0;
        foreach (LevelData level in m_Levels)
        {
            numStars += level.GetNumberOfStarsAchieved();
        }
        return numStars;
    }

    public int GetTotalGoldenFleeceCollected()
    {
        int numFleeces = 0;
        foreach (LevelData level in m_Levels)
        {
            if (level.HasGoldenFleeceBeenCollected())
            {
                numFleeces++;
            }
        }
        return numFleeces;
    }

    /// <summary>
    /// Kept under kTotalHintsUsed by the screens that use hints.
    /// </summary>
    public int GetTotalHintsUsed()
    {
        return SaveData.GetInt("kTotalHintsUsed", 0);
    }

    public int GetTotalSkipsUsed()
    {
        int numSkips = 0;
        foreach (LevelData level in m_Levels)
        {
            if (level.HasLevelBeenSkipped())
            {
                numSkips++;
            }
        }
        return numSkips;
    }

    /// <summary>
    /// The rewards (sheep styles) bought with wool; the free default style is no reward.
    /// </summary>
    public int GetTotalRewardsUnlocked()
    {
        int numRewards = 0;
        int numItems = ShopData.GetTotalShopItems();
        for (int i = 0; i < numItems; i++)
        {
            ShopData.ShopItemInformation item = ShopData.GetShopItem(i);
            if (item != null && item.ItemCurrencyType == ShopData.ShopItemInformation.ShopItemCurrency.kSIC_Wool &&
                item.ItemWoolAmount > 0 && item.HasBeenBought())
            {
                numRewards++;
            }
        }
        return numRewards;
    }

    /// <summary>
    /// Found in a level by its SecretLevelUnlocker: the secret level (numbered from 0 among the
    /// secret levels) shows on the map from now on. Kept on the server too, so other devices get it.
    /// </summary>
    public void SetSecretUnlocked(int secretNumber)
    {
        int levelNumber = LevelMan.GetSecretLevel(secretNumber);
        if (levelNumber < 0)
        {
            Log.ErrorOut("PlayerProgressMan::SetSecretUnlocked - there is no secret level " + secretNumber);
            return;
        }
        if (IsSecretUnlocked(levelNumber))
        {
            return;
        }

        Log.DebugOut("PlayerProgressMan::SetSecretUnlocked - secret level " + secretNumber + " is level " + levelNumber);
        string key = "Level" + levelNumber + "SecretUnlocked";
        SaveData.SetInt(key, 1, true);
        if (ServerMan.instance != null)
        {
            ServerMan.instance.SaveValue(key, 1, OnlineDefs.ValueMergeBehaviour.KeepHigh);
        }
    }

    /// <summary>
    /// The map's popup for a newly found secret level has been closed: MapNode then counts the
    /// level as no longer newly visible (its "WasHidden" flag).
    /// </summary>
    public void SecretUnlockPopUpSeen(int levelNumber)
    {
        if (!LevelMan.IsLevelNumberOK(levelNumber))
        {
            return;
        }

        string key = "Level" + levelNumber + "WasHidden";
        SaveData.SetInt(key, 1, true);
        if (ServerMan.instance != null)
        {
            ServerMan.instance.SaveValue(key, 1, OnlineDefs.ValueMergeBehaviour.KeepHigh);
        }
    }

    /// <summary>
    /// Told by the level's timer as the level scene starts.
    /// </summary>
    public void OnLevelStarted()
    {
        m_LevelFleeces = FindObjectsOfType<GoldenFleece>();
    }

    /// <summary>
    /// Called once as the level ends. Makes the result of the level being played (the saved
    /// CurrentLevel) from the sheep saved and the timer: the level star for saving the level's
    /// sheep to pass, the sheep star for its sheep target, the time star for finishing within the
    /// target time, the golden fleece if one was collected. A completed level adds its stars,
    /// fleece and score to the progress, earns wool for what it won the first time, and is
    /// reported to the server through EventMan.
    /// </summary>
    public void RecordLevelResults()
    {
        int levelNumber = SaveData.GetInt("CurrentLevel", -1);
        if (levelNumber < 0 || levelNumber >= m_Levels.Count)
        {
            Log.ErrorOut("PlayerProgressMan::RecordLevelResults - invalid current level " + levelNumber);
            return;
        }

        LevelData levelData = m_Levels[levelNumber];
        LevelResult result = new LevelResult();
        result.m_LevelNumber = levelNumber;
        result.m_PreviousHighscore = levelData.m_BestScore;

        if (SheepMan.Instance != null)
        {
            result.m_SheepSaved = SheepMan.Instance.GetNumSavedSheep();
        }

        bool inTargetTime = false;
        if (GameTimerMan.Instance != null)
        {
            result.m_TimeLeft = GameTimerMan.Instance.GetTimeLeft();
            inTargetTime = GameTimerMan.Instance.GetTimePlayed() <= GameTimerMan.Instance.GetTargetTime();
        }

        bool completed = result.m_SheepSaved > 0 && result.m_SheepSaved >= LevelMan.GetSheepToPass(levelNumber);
        result.m_AchievedStars[(int)LevelStarTypes.LevelStar] = completed;
        result.m_AchievedStars[(int)LevelStarTypes.SheepStar] = completed && result.m_SheepSaved >= LevelMan.GetSheepForStar(levelNumber);
        result.m_AchievedStars[(int)LevelStarTypes.TimeStar] = completed && inTargetTime;
        result.m_CollectedGoldenFleece = completed && WasGoldenFleeceCollected();

        int score = result.GetOverallScore();
        if (completed)
        {
            int starReward = kDefaultStarReward;
            int fleeceReward = kDefaultGoldenFleeceReward;
            if (AppConfigData.Instance != null)
            {
                starReward = AppConfigData.Instance.GetInt("level_rewards.star", kDefaultStarReward);
                fleeceReward = AppConfigData.Instance.GetInt("level_rewards.golden_fleece", kDefaultGoldenFleeceReward);
            }

            for (int i = 0; i < result.m_AchievedStars.Length; i++)
            {
                if (result.m_AchievedStars[i] && !levelData.m_Stars[i])
                {
                    levelData.m_Stars[i] = true;
                    result.m_CurrencyEarned += starReward;
                }
            }
            if (result.m_CollectedGoldenFleece && !levelData.m_GoldenFleece)
            {
                levelData.m_GoldenFleece = true;
                result.m_CurrencyEarned += fleeceReward;
            }
            levelData.m_BestScore = Mathf.Max(levelData.m_BestScore, score);

            // A hint lasts until the level it was used on has been completed
            SaveData.SetInt("HintsActive", 0, false);
        }

        m_LastLevelResult = result;
        SaveProgress();

        Log.DebugOut("PlayerProgressMan::RecordLevelResults - level " + levelNumber + (completed ? " completed" : " failed") +
                     ", sheep saved " + result.m_SheepSaved + ", time left " + result.m_TimeLeft +
                     ", stars " + result.m_AchievedStars[0] + "/" + result.m_AchievedStars[1] + "/" + result.m_AchievedStars[2] +
                     ", golden fleece " + result.m_CollectedGoldenFleece + ", score " + score + ", wool " + result.m_CurrencyEarned);

        if (result.m_CurrencyEarned > 0 && VirtualCurrencyMan.Instance != null)
        {
            VirtualCurrencyMan.Instance.AddToBalance(result.m_CurrencyEarned);
        }

        if (completed)
        {
            EventMan.OnLevelCompleted(levelNumber, levelData.GetLevelName(), score,
                result.m_AchievedStars[(int)LevelStarTypes.LevelStar],
                result.m_AchievedStars[(int)LevelStarTypes.SheepStar],
                result.m_AchievedStars[(int)LevelStarTypes.TimeStar],
                result.m_CollectedGoldenFleece, result.m_TimeLeft, result.m_SheepSaved);
        }
    }

    private bool WasGoldenFleeceCollected()
    {
        foreach (GoldenFleece fleece in m_LevelFleeces)
        {
            if (fleece != null && fleece.CollectedState == GoldenFleece.State.Collected)
            {
                return true;
            }
        }
        return false;
    }

    private bool IsSecretUnlocked(int levelNumber)
    {
        return SaveData.GetInt("Level" + levelNumber + "SecretUnlocked", 0) != 0;
    }

    // ------------------------------------------------------------------------
    // Saved progress: per level its best score, its stars as bits, and its flags

    private void LoadProgress()
    {
        m_Levels.Clear();
        int numLevels = LevelMan.GetNumLevels();
        for (int i = 0; i < numLevels; i++)
        {
            LevelData level = new LevelData(this, i);
            string prefix = "Level" + i;
            level.m_BestScore = SaveData.GetInt(prefix + "BestScore", 0);
            int stars = SaveData.GetInt(prefix + "Stars", 0);
            for (int star = 0; star < level.m_Stars.Length; star++)
            {
                level.m_Stars[star] = (stars & (1 << star)) != 0;
            }
            level.m_GoldenFleece = SaveData.GetInt(prefix + "GoldenFleece", 0) != 0;
            level.m_Skipped = SaveData.GetInt(prefix + "Skipped", 0) != 0;
            level.m_Unlocked = SaveData.GetInt(prefix + "BossUnlocked", 0) != 0;
            m_Levels.Add(level);
        }
    }

    private void SaveProgress()
    {
        for (int i = 0; i < m_Levels.Count; i++)
        {
            LevelData level = m_Levels[i];
            string prefix = "Level" + i;
            int stars = 0;
            for (int star = 0; star < level.m_Stars.Length; star++)
            {
                if (level.m_Stars[star])
                {
                    stars |= 1 << star;
                }
            }
            SaveData.SetInt(prefix + "BestScore", level.m_BestScore, false);
            SaveData.SetInt(prefix + "Stars", stars, false);
            SaveData.SetInt(prefix + "GoldenFleece", level.m_GoldenFleece ? 1 : 0, false);
            SaveData.SetInt(prefix + "Skipped", level.m_Skipped ? 1 : 0, false);
            SaveData.SetInt(prefix + "BossUnlocked", level.m_Unlocked ? 1 : 0, false);
        }
        SaveData.CommitToDisk();
    }

    // ------------------------------------------------------------------------
    // Progress from the server: "progress" is a list of level records as SubmitProgress,
    // ConsumeLevelSkip and ConsumeUnlockBoss send them (level counted from 1, highscore, star1 to
    // star3, fleece, skipped, unlocked). Merged keeping the best of what is here and what came.

    private void OnPlayerProgressReceived(JsonData data)
    {
        if (data == null || !data.IsObject || !data.Keys.Contains("progress"))
        {
            return;
        }
        JsonData records = data["progress"];
        if (records == null || !records.IsArray)
        {
            return;
        }

        int numMerged = 0;
        for (int i = 0; i < records.Count; i++)
        {
            JsonData record = records[i];
            if (record == null || !record.IsObject)
            {
                continue;
            }
            int levelNumber = ReadNumber(record, "level") - 1;
            if (levelNumber < 0 || levelNumber >= m_Levels.Count)
            {
                continue;
            }

            LevelData level = m_Levels[levelNumber];
            level.m_BestScore = Mathf.Max(level.m_BestScore, ReadNumber(record, "highscore"));
            for (int star = 0; star < level.m_Stars.Length; star++)
            {
                level.m_Stars[star] |= ReadFlag(record, "star" + (star + 1));
            }
            level.m_GoldenFleece |= ReadFlag(record, "fleece");
            level.m_Skipped |= ReadFlag(record, "skipped");
            level.m_Unlocked |= ReadFlag(record, "unlocked");
            numMerged++;
        }

        SaveProgress();
        Log.DebugOut("PlayerProgressMan::OnPlayerProgressReceived - " + numMerged + " levels merged, " + GetTotalStars() + " stars, highest level available " + GetHighestLevelAvailable());
        EventMan.OnProgressUpdated();
    }

    private static int ReadNumber(JsonData record, string key)
    {
        if (!record.Keys.Contains(key) || record[key] == null)
        {
            return 0;
        }
        JsonData value = record[key];
        int number = 0;
        if (value.IsInt)
        {
            number = (int)value;
        }
        else if (value.IsLong)
        {
            number = (int)(long)value;
        }
        else if (value.IsDouble)
        {
            number = (int)(double)value;
        }
        else if (value.IsString)
        {
            int.TryParse((string)value, out number);
        }
        return number;
    }

    private static bool ReadFlag(JsonData record, string key)
    {
        if (!record.Keys.Contains(key) || record[key] == null)
        {
            return false;
        }
        JsonData value = record[key];
        if (value.IsBoolean)
        {
            return (bool)value;
        }
        if (value.IsString)
        {
            return (string)value == "true" || (string)value == "1";
        }
        return ReadNumber(record, key) != 0;
    }
}
