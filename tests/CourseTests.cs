/*
 * Drives a freshly loaded Tutoriel with scripted input strings passed to Play (swipes, key
 * presses, GUI clicks, waits), then checks the singleton managers, HUD labels and the host's
 * output lines. The helpers below only read state: Label resolves a UILabel under the HUD root,
 * Collectible picks one child of a checkpoint's collectible group, and LastPanel returns the
 * latest "[panel]" line. Most tests reach checkpoints either with a Sling or with the "Next
 * Checkpoint" debug click.
 */
using UnityEngine;
using Xunit;

/// <summary>The Tutoriel's course (host/TutorielCourse.cs): a shallow sling left stops 16 further
/// on, at checkpoints 1 to 3 (x -16, -32, -46; checkpoint 0 is at the start); thorns at -21, the end portal at -55, the void past -60.</summary>
public class CourseTests : HostTest {
    /// <summary>
    /// Both swipes start at (500, 400); Sling drags (120, -44) and Hop only (60, -10). From
    /// checkpoint 1 a Hop ends on the thorns at -21, which the first test relies on.
    /// </summary>
    const string Sling = "swipe 500 400 620 356 0.1", Hop = "swipe 500 400 560 390 0.1";

    /// <summary>
    /// xUnit builds a new instance for each Fact, so every test begins at checkpoint 0 with 3
    /// lives.
    /// </summary>
    public CourseTests() { StartLevel("Tutoriel"); }

    CharacterManager Character { get { return CharacterManager.manager; } }
    ScenarioManager Scenario { get { return ScenarioManager.manager; } }
    /// <summary>
    /// A wrong path makes Find return null, so GetComponent fails with a NullReferenceException
    /// rather than an assertion.
    /// </summary>
    UILabel Label(string path) { return HUDManager.manager.uiGO.transform.Find(path).GetComponent<UILabel>(); }
    GameObject Collectible(int cp, int i) { return Scenario.listOfCollectibles[cp].transform.GetChild(i).gameObject; }
    /// <summary>
    /// Null when no panel was shown, which makes the EndsWith assertions fail.
    /// </summary>
    string LastPanel() { return host.Output.FindLast(l => l.StartsWith("[panel]")); }

    [Fact]
    public void DeathsRespawnAtTheActiveCheckpointUntilTheLastLifeEndsTheGame() {
        Play(Sling, "wait 3");
        Assert.Equal(1, Scenario.checkPointActiveID);
        Assert.True(Saw("[sound] SFX_Checkpoint") && Saw("[lives] 3 at checkpoint 1"));
        // The death costs a life (3 to 2) and respawns the character and the camera at checkpoint
        // 1, x -16.
        Play(Hop, "wait 2.5");
        Assert.True(Saw("[sound] SFX_Death") && Saw("[lives] 2 at checkpoint 1"));
        Assert.True(Vector3.Distance(new Vector3(-16f, 1f, -1f), Character.transform.position) < 0.1f);
        Assert.Equal(-16f, Camera.main.transform.position.x, 0);
        // Each K press costs a life, as the counts show: 2 to 1 here, and the next press takes the
        // last one and returns to the main menu's Lobby.
        Play("key K", "wait 2");
        Assert.Equal(1, Scenario.lives);
        Play("key K", "wait 0.5");
        Assert.Equal(GameManager.STEP.menu, GameManager.manager.step);
        Assert.Equal("MainMenu", Application.loadedLevelName);
        Assert.EndsWith("Lobby", LastPanel());
    }

    [Fact]
    public void ADelayedDeathComesAfterItsDelay() {
        Play(Sling, "wait 3");
        // Past the void at -60. Lives are still 3 after 1.3 s and 2 after 1.7 s, so the death
        // lands within that window.
        Character.transform.position = new Vector3(-66f, -2f, 0f);
        Play("wait 1.3");
        Assert.Equal(3, Scenario.lives);
        Play("wait 0.4");
        Assert.Equal(2, Scenario.lives);
    }

    [Fact]
    public void ReachingTheActiveCheckpointAgainDoesNotRefillLives() {
        Play(Sling, "wait 3", "key K", "wait 2");
        // Lives are 2 after the K death; checkpoint 1 is already active, so they stay 2, while the
        // new checkpoint 2 refills them to 3 and plays its halo clip.
        Scenario.reachCheckpoint(1);
        Assert.Equal(2, Scenario.lives);
        Scenario.reachCheckpoint(2);
        Assert.Equal(3, Scenario.lives);
        Assert.True(Scenario.listOfCheckpoint[2].transform.Find("Halo").animation.IsPlaying("checkpoint_01"));
    }

    [Fact]
    public void NextCheckpointJumpsAheadAndEndsTheLevelAfterTheLast() {
        for (int i = 1; i < 4; i++) {
            Play("key P", "click Next Checkpoint", "wait 1.5");
            Assert.Equal(i, Scenario.checkPointActiveID);
            // Precision 1 rounds both x values to one decimal place.
            Assert.Equal(Scenario.listOfCheckpoint[i].transform.position.x, Character.transform.position.x, 1);
        }
        // A fourth press, with checkpoint 3 already the last, ends the level instead.
        Play("key P", "click Next Checkpoint", "wait 0.5");
        Assert.Equal(GameManager.STEP.gameEnd, GameManager.manager.step);
        Assert.EndsWith("EndLevel", LastPanel());
    }

    [Fact]
    public void CollectiblesBreakHideAndScoreAndADeathCallBringsBackTheGroupsFromACheckpoint() {
        Play(Sling, "wait 3");
        Assert.Equal("2", Label("HUD/CollectibleCounter/Label").text);
        Assert.True(Saw("[sound] SFX_Collectible"));
        Play(Hop, "wait 1");
        Assert.Equal("3", Label("HUD/CollectibleCounter/Label").text);
        // Groups 0 and 1 each lost their first collectible; the death call at checkpoint 1
        // restores only group 1.
        Assert.False(Collectible(0, 0).activeSelf || Collectible(1, 0).activeSelf);
        CollectibleManager.manager.playerDeath(1);
        Assert.False(Collectible(0, 0).activeSelf);
        Assert.True(Collectible(1, 0).activeSelf);
    }

    [Fact]
    public void TheEndPortalStopsTheTimerAndTheEndScreenShowsScoreTimeAndBest() {
        // Three debug jumps skip the collectibles, so the end screen counts only the one this
        // Sling picks up: "1 / 6".
        for (int i = 0; i < 3; i++) Play("key P", "click Next Checkpoint", "wait 1.5");
        Play(Sling, "wait 0.8");
        Assert.False(TimeManager.manager.ShouldCountInGame);
        Assert.Equal(CharacterManager.STATE.transitionLevel, Character.state);
        Play("wait 6");
        Assert.EndsWith("EndLevel", LastPanel());
        string time = HUDManager.manager.formatTimer(TimeManager.manager.GamePlayTimeInSec);
        Assert.Matches(@"^\d\d : \d\d$", time);
        Assert.Equal("1 / 6", Label("EndLevel/Fader/EndCollectibleCounter/Label").text);
        Assert.Equal(time, Label("EndLevel/Fader/Timer/Label").text);
        // With no earlier best, this run's time becomes the best.
        Assert.Equal("Best : " + time, Label("EndLevel/Fader/BestTime").text);
    }

    [Fact]
    public void TheBestTimeIsKeptOnlyWhenShorterAndShowsDashesWithoutOne() {
        Assert.Equal("-- : --", HUDManager.manager.formatTimer(PlayersManager.manager.GetLevelBestTime("Tutoriel")));
        PlayersManager.manager.SetLevelBestTime("Tutoriel", 1f);
        Play("wait 2");
        // The 2 s wait makes this run longer than the stored 1 s best, so "00 : 01" is kept.
        Character.transform.position = new Vector3(-55f, 1f, 0f);
        Play("wait 6");
        Assert.Equal("Best : 00 : 01", Label("EndLevel/Fader/BestTime").text);
        Assert.Equal(1f, PlayersManager.manager.GetLevelBestTime("Tutoriel"));
    }

    [Fact]
    public void HintsShowAfterTheirDelayOnLandingAndHangingAndHideOnExit() {
        UILabel hint = Label("HUD/Hints/Label");
        UISprite tap = hint.transform.Find("Sprite/Tap_Sprite").GetComponent<UISprite>(), swipe = hint.transform.Find("Sprite/Swype_Sprite").GetComponent<UISprite>();
        Play(Sling, "wait 2.8");
        // Still empty at 2.8 s and set by 3.4 s, so the landing hint waits out its delay.
        Assert.Equal("", hint.text);
        Play("wait 0.6");
        Assert.StartsWith("Hey! My name is Ezira", hint.text);
        Assert.True(swipe.enabled && !tap.enabled);
        Play(Sling, "wait 0.5");
        Assert.False(hint.enabled);
        Play("wait 3");
        Assert.StartsWith("See this glowing wall", hint.text);
        Assert.True(tap.enabled && !swipe.enabled);
        // Swipe, tap, then wait, which ends with the character hanging and the hang hint shown.
        Play("swipe 500 400 530 300 0.1", "wait 0.6", "tap 500 400", "wait 1.1");
        Assert.Equal(CharacterManager.STATE.hang, Character.state);
        Assert.StartsWith("Great! Now you can throw me again", hint.text);
    }
}
