/*
 * xUnit tests that drive a game host through scripted input and check that player progress
 * survives a restart. Each test starts a level, moves the character onto a collectible and sends
 * keys or clicks. It then quits and boots a new Host on the same data folder, and reads players,
 * reached levels, collectibles and best times back through PlayersManager.manager. The last test
 * checks that SQLiteManager hands out one cached handle per name and keeps it across a scene load.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveTests : HostTest {
    static PlayersManager PM { get { return PlayersManager.manager; } }

    /// <summary>
    /// Moves the character onto the first object tagged Collectibles, waits for the pickup, then
    /// presses E. Callers read EndLevel labels right after this, so it leaves the end screen
    /// showing.
    /// </summary>
    void TakeFirstCollectibleAndEnd() {
        CharacterManager.manager.transform.position = GameObject.FindWithTag("Collectibles").transform.position;
        Play("wait 1.5", "key E", "wait 1");
    }

    [Fact]
    public void PlayedLevelIsSavedAndFoundAgainAfterARestart() {
        StartLevel("Tutoriel");
        Assert.True(File.Exists(Path.Combine(data, "Giants.db")));
        TakeFirstCollectibleAndEnd();
        // Splits only on the first ": ", so an output line such as "EndLevel/Fader/Timer/Label:
        // 12.3" yields "12.3". That text is matched against the best-time label later.
        string time = host.Output.Last(l => l.Contains("EndLevel/Fader/Timer/Label")).Split(": ", 2)[1];
        Play("click Next", "wait 0.5", "click CliclToStart", "wait 0.5");
        Assert.Equal(0, Engine.errorCount);
        host.Quit();

        // The new Host reads the same folder, so every assert below checks what was saved to disk,
        // not what was held in memory.
        host = new Host(data).Boot();
        Assert.Equal("Player1", Assert.Single(PM.players).name);
        Assert.Equal(2, PM.currentPlayerReachedLevel);
        Assert.Equal(1, PM.currentPlayerCollectiblesGotten);
        StartLevel("Tutoriel");
        // Level 1 has one row per collectible for the player, whether it was taken or not.
        Assert.Equal(PM.levelMaxScore, PM.currentPlayerCollectibles.Count(c => c.idlevel == 1));
        PM.FetchCollectiblesInLevel(1);
        Assert.Equal(1, PM.currentPlayerScore);
        // Once the collectibles are fetched, the one already taken is missing from the scene.
        Assert.Equal(PM.levelMaxScore - 1, GameObject.FindGameObjectsWithTag("Collectibles").Length);
        Play("wait 2.5", "key E");
        Assert.True(Saw("EndLevel/Fader/BestTime: Best : " + time));
        PM.ResetLevelBestTime("Tutoriel");
        // Positive infinity stands for a level with no best time recorded.
        Assert.True(float.IsPositiveInfinity(PM.GetLevelBestTime("Tutoriel")));
    }

    [Fact]
    public void GoingToTheBackgroundRightAfterComingBackStillSaves() {
        StartLevel("Tutoriel");
        CharacterManager.manager.transform.position = GameObject.FindWithTag("Collectibles").transform.position;
        Play("wait 1.5");
        host.Quit();
        // Quitting and then sending a pause message with false mimics a return from the
        // background. The E press that follows must still be saved by the second quit.
        Engine.Message(SQL.manager.gameObject, "OnApplicationPause", false); // back in the game
        Play("key E");
        host.Quit();

        host = new Host(data).Boot();
        Assert.Equal(1, PM.currentPlayerCollectiblesGotten);
    }

    [Fact]
    public void ANewlyReachedLevelCountsItsScoreFromZero() {
        StartLevel("Tutoriel");
        TakeFirstCollectibleAndEnd();
        Play("click Next", "wait 1", "click CliclToStart", "wait 7", "swipe 500 400 478 344 0.1", "wait 1.5", "key E", "wait 1");
        Assert.Equal("1 / 1", host.Output.Last(l => l.Contains("EndCollectibleCounter/Label")).Split(": ", 2)[1]);
        Assert.Equal(1, PM.players[0].currentScore);
    }

    [Fact]
    public void MultiplayerStartsWithNoDefaultPlayerAndAddedPlayersAreKept() {
        // Both runs use the "multi" folder. Run 0 adds Bob and Ann to an empty list, and run 1
        // reloads them without creating Player1.
        for (int run = 0; run < 2; run++) {
            host = new Host(Path.Combine(data, "multi"));
            Engine.LoadScene("MainMenu");
            PM.allowMultiplePlayers = true;
            host.Frames(5);
            if (run == 0) {
                Assert.Empty(PM.players);
                PM.AddPlayer("Bob");
                PM.AddPlayer("Ann");
            }
        }
        Assert.True(PM.PlayerAlreadyExists("Ann"));
        Assert.False(PM.PlayerAlreadyExists("Player1"));
        PM.currentPlayerIndex = 1;
        Assert.Equal("Bob", PM.currentPlayerName);
        Assert.Equal(1, PM.currentPlayerIndex);
    }

    [Fact]
    public void CollectiblesBelongToThePlayerWhoPlayed() {
        StartLevel("Tutoriel");
        TakeFirstCollectibleAndEnd();
        Play("click Menu", "wait 1");
        PM.AddPlayer("Ann");
        PM.currentPlayerIndex = PM.PlayerIndex("Ann");
        StartLevel("Tutoriel");
        Play("key E", "wait 0.5");
        DBPlayer ann = PM.players.Find(p => p.name == "Ann"), one = PM.players.Find(p => p.name == "Player1");
        Assert.Equal(PM.levelMaxScore, ann.collectibles.Count);
        Assert.Equal(PM.levelMaxScore, one.collectibles.Count);
        // Both players get a full set of rows, but only Player1 has the collectible marked as
        // taken.
        Assert.Equal(0, ann.collectibles.Count(c => c.taken == 1));
        Assert.Equal(1, one.collectibles.Count(c => c.taken == 1));
    }

    [Fact]
    public void SQLiteManagerKeepsOneHandlePerNameAcrossLoads() {
        SQLiteAsync a = SQLiteManager.Instance.GetSQLiteAsync("a");
        Assert.Same(a, SQLiteManager.Instance.GetSQLiteAsync("a"));
        Assert.NotSame(a, SQLiteManager.Instance.GetSQLiteAsync("b"));
        Play("click Play", "wait 0.5", "click Tutoriel", "wait 1");
        Assert.Equal("Tutoriel", Engine.loadedScene);
        Assert.NotNull(GameObject.Find("SQLiteManager"));
        // The manager object outlives the scene load, so the handle cached under "a" is still the
        // same instance.
        Assert.Same(a, SQLiteManager.Instance.GetSQLiteAsync("a"));
        SQL.manager.ListTables();
    }
}
