/*
 * Checks the persistent key-value store and the level progress built on it. Program.Begin with a
 * folder starts a run whose SaveData lives there, so switching folders shows that stores are
 * separate and returning to one shows what lasted. The progress test plays a level by reporting
 * saved sheep through PlayLevel, then reads stars, best score and unlocking from
 * PlayerProgressMan.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The game's local store and the player's progress, run in the start's first scene.
public class GameDataTests
{
    [Fact]
    public void SaveDataKeepsWhatIsCommittedBetweenRuns()
    {
        string first = GameRun.NewFolder("game-tests", "save-a"), second = GameRun.NewFolder("game-tests", "save-b");
        Program.Begin(first);
        SaveData.SetInt("GoreStatus", 1);
        SaveData.SetString("ActiveSheepTexture", "CH_Sheep_003", false);
        SaveData.CommitToDisk();
        SaveData.SetInt("CurrentLevel", 5, false);

        // A different folder is a separate store: nothing set in the first run shows up here.
        Program.Begin(second);
        Assert.False(SaveData.HasKey("GoreStatus"));

        Program.Begin(first);
        Assert.Equal(1, SaveData.GetInt("GoreStatus"));
        Assert.Equal("CH_Sheep_003", SaveData.GetString("ActiveSheepTexture", "CH_Sheep_001"));
        // Set without a write and never committed: gone with the run.
        Assert.Equal(-1, SaveData.GetInt("CurrentLevel", -1));
        // A value is read back as the kind it was set as.
        Assert.Equal(7, SaveData.GetInt("ActiveSheepTexture", 7));
    }

    /// <summary>
    /// Plays one level: sets CurrentLevel, reports sheepSaved saves on a fresh SheepMan, records
    /// the results and destroys the SheepMan at once so that the next call's instance is the only
    /// one. Returns the result that this recording produced.
    /// </summary>
    private static PlayerProgressMan.LevelResult PlayLevel(int level, int sheepSaved)
    {
        SaveData.SetInt("CurrentLevel", level, false);
        GameObject sheep = new GameObject("SheepMan");
        SheepMan sheepMan = sheep.AddComponent<SheepMan>();
        for (int i = 0; i < sheepSaved; i++)
            sheepMan.OnSheepSaved();
        PlayerProgressMan.Instance.RecordLevelResults();
        Object.DestroyImmediate(sheep);
        return PlayerProgressMan.Instance.LastLevelResult;
    }

    [Fact]
    public void ALevelsResultGivesItsStarsAndKeepsTheBest()
    {
        Program.Begin(GameRun.NewFolder("game-tests", "progress"));
        PlayerProgressMan progress = PlayerProgressMan.Instance;
        // Thresholds for level 0; star > pass is needed so that pass - 1, pass and star give three
        // distinct outcomes.
        int pass = LevelMan.GetSheepToPass(0), star = LevelMan.GetSheepForStar(0);
        Assert.True(star > pass);
        Assert.Equal(0, progress.GetTotalStars());
        Assert.False(progress.GetLevelData(1).IsLevelAvailabe());

        PlayerProgressMan.LevelResult failed = PlayLevel(0, pass - 1);
        Assert.False(failed.m_AchievedStars[(int)PlayerProgressMan.LevelStarTypes.LevelStar]);
        Assert.Equal(0, progress.GetTotalStars());

        PlayerProgressMan.LevelResult passed = PlayLevel(0, pass);
        Assert.True(passed.m_AchievedStars[(int)PlayerProgressMan.LevelStarTypes.LevelStar]);
        Assert.False(passed.m_AchievedStars[(int)PlayerProgressMan.LevelStarTypes.SheepStar]);
        Assert.Equal(1, progress.GetTotalStars());
        // Passing level 0, which earns its LevelStar, is what makes level 1 available.
        Assert.True(progress.GetLevelData(1).IsLevelAvailabe());
        int best = progress.GetLevelData(0).GetBestScore();

        PlayerProgressMan.LevelResult full = PlayLevel(0, star);
        Assert.True(full.m_AchievedStars[(int)PlayerProgressMan.LevelStarTypes.SheepStar]);
        Assert.Equal(2, progress.GetTotalStars());
        Assert.True(progress.GetLevelData(0).GetBestScore() > best);

        // A weaker run later takes nothing away.
        PlayLevel(0, pass);
        // The total stays at 2 and SheepStar is kept: stars and the best score only go up.
        Assert.Equal(2, progress.GetTotalStars());
        Assert.True(progress.GetLevelData(0).HasAchievedStar(PlayerProgressMan.LevelStarTypes.SheepStar));
    }
}
