/*
 * Boots to the lobby and drives the menus with clicks and keys, reading panels from the host's
 * [panel] lines. It checks muting, level loading, tap to start, respawn at checkpoint 0, pause,
 * the C, H and E keys, the camera's follow pace and the HUD timer's format. Only some tests start
 * a level; the rest stay on the menus shown after boot.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : HostTest {
    [Fact]
    public void BootShowsTheLobbyWithMenuMusicAndAnInactiveCharacter() {
        // Right after boot the game is in its menu step, with the lobby shown, menu music playing
        // and the character object inactive.
        Assert.Equal(GameManager.STEP.menu, GameManager.manager.step);
        Assert.True(Saw("[panel] Lobby"));
        Assert.True(Saw("[sound] M_MusicMenu PlaySound"));
        Assert.False(CharacterManager.manager.gameObject.activeSelf);
        Assert.Equal("Character", CharacterManager.manager.name);
    }

    [Fact]
    public void MenuButtonsSwitchPanelsThroughTheBlackScreenAndMute() {
        Play("click Credits", "wait 0.5");
        // Last takes the latest [panel] line, so the check sees the panel now shown, not an
        // earlier one.
        Assert.EndsWith("[panel] Credits", host.Output.Last(l => l.StartsWith("[panel]")));
        Play("click Back", "wait 0.5", "click Play", "wait 0.5");
        Assert.EndsWith("[panel] LevelSelect", host.Output.Last(l => l.StartsWith("[panel]")));
        // Mute sets the listener volume to 0 and Unmute back to 1; Quit only raises the engine's
        // quit flag.
        Play("click Mute Button");
        Assert.Equal(0f, AudioListener.volume);
        Play("click Unmute Button");
        Assert.Equal(1f, AudioListener.volume);
        Play("click Back", "wait 0.5", "click Quit");
        Assert.True(Engine.quitRequested);
    }

    [Fact]
    public void AFadeWithNoChangeOfPanelKeepsThePanel() {
        // After Mute is clicked on the level select and half a second passes, the latest panel
        // must still be LevelSelect.
        Play("click Play", "wait 0.5", "click Mute Button", "wait 0.5");
        Assert.EndsWith("[panel] LevelSelect", host.Output.Last(l => l.StartsWith("[panel]")));
    }

    [Fact]
    public void ALevelButtonLoadsThatLevelAndTapToStartPlaysIt() {
        Play("click Play", "wait 0.5", "click Level1", "wait 0.1");
        // Within 0.1 s the loader shows the level's heading and its loader texture; by 0.6 s the
        // level is loaded and asks for a tap.
        Assert.True(Saw("Loader/LoadingText: Heading to The Leg ..."));
        Assert.Equal("loader_level1", HUDManager.manager.uiGO.transform.Find("Loader/Background").GetComponent<UITexture>().mainTexture.name);
        Play("wait 0.5");
        Assert.Equal("Level1", Application.loadedLevelName);
        Assert.True(Saw("Loader/LoadingText: Tap to start"));
        Play("click CliclToStart", "wait 0.1");
        // The tap starts the run with the HUD, a collectible count of 0, a zeroed timer, level
        // music and the character at CharacterInitPos.
        Assert.Equal(GameManager.STEP.run, GameManager.manager.step);
        Assert.True(Saw("[panel] HUD") && Saw("CollectibleCounter/Label: 0") && Saw("Timer/Label: 00 : 00"));
        Assert.True(Saw("[sound] M_MusicLevel_01 PlaySound"));
        Assert.Equal(GameObject.Find("CharacterInitPos").transform.position, CharacterManager.manager.transform.position);
        // In-game time is not counted until 6 s after the start, which is why StartLevel waits 6.5
        // s.
        Assert.False(TimeManager.manager.ShouldCountInGame);
        Play("wait 6");
        Assert.True(TimeManager.manager.ShouldCountInGame);
        Assert.True(InputManager.capture);
    }

    [Theory]
    [InlineData("Tutoriel")]
    [InlineData("Level2")]
    public void ADeathRightAfterTheStartRespawnsAtCheckpointZeroAtTheStart(string level) {
        StartLevel(level);
        // K kills the character at once; 3 s later it has 2 lives and sits within 0.2 of (1, 1,
        // -1).
        Play("key K", "wait 3");
        Assert.True(Saw("[lives] 2 at checkpoint 0"));
        Assert.True(Vector3.Distance(new Vector3(1f, 1f, -1f), CharacterManager.manager.transform.position) < 0.2f);
        // A swipe dragged right and down slings it left past x -3, so the respawned character
        // takes input.
        Play("swipe 500 400 620 356 0.1", "wait 1");
        Assert.True(CharacterManager.manager.transform.position.x < -3f); // slung left
    }

    [Fact]
    public void NextLevelGoesFromTheSelectedLevelToTheNext() {
        // With no level clicked, Next must load Level2.
        Play("click Play", "wait 0.5", "click Next", "wait 0.5");
        Assert.True(Saw("Heading to The Arm ..."));
        Assert.Equal("Level2", Application.loadedLevelName);
    }

    [Fact]
    public void PauseStopsTimeAndInputAndResumes() {
        StartLevel("Tutoriel");
        // P pauses: time scale 0, input capture off, and play time frozen over a second.
        Play("key P");
        Assert.EndsWith("[panel] HUD, Pause", host.Output.Last(l => l.StartsWith("[panel]")));
        Assert.Equal(0f, Time.timeScale);
        Assert.False(InputManager.capture);
        float counted = TimeManager.manager.GamePlayTime;
        Play("wait 1");
        Assert.Equal(counted, TimeManager.manager.GamePlayTime);
        // Resume restores both, and a second of play adds at least 0.9 s; the Pause Button and
        // Menu then lead back to the same panels.
        Play("click Resume", "wait 1");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(InputManager.capture);
        Assert.True(TimeManager.manager.GamePlayTime > counted + 0.9f);
        Play("click Pause Button", "wait 1");
        Assert.EndsWith("[panel] HUD, Pause", host.Output.Last(l => l.StartsWith("[panel]")));
        Play("click Menu", "wait 1", "click Play", "wait 0.5");
        Assert.EndsWith("[panel] LevelSelect", host.Output.Last(l => l.StartsWith("[panel]")));
    }

    [Fact]
    public void KeysToggleCutsceneAndHudAndEndTheGame() {
        StartLevel("Tutoriel");
        // C toggles the cutscene step, which stops in-game counting, H hides the HUD, and E ends
        // the game with the EndLevel panel.
        Play("key C");
        Assert.Equal(GameManager.STEP.cutscene, GameManager.manager.step);
        Assert.False(TimeManager.manager.ShouldCountInGame);
        Play("key C", "key H");
        Assert.Equal(GameManager.STEP.run, GameManager.manager.step);
        Assert.False(HUDManager.manager.uiGO.activeSelf);
        Play("key H", "key E", "wait 0.5");
        Assert.Equal(GameManager.STEP.gameEnd, GameManager.manager.step);
        Assert.EndsWith("[panel] EndLevel", host.Output.Last(l => l.StartsWith("[panel]")));
    }

    [Fact]
    public void AfterACutsceneTheCameraFollowsAtItsOwnPace() {
        StartLevel("Tutoriel");
        Transform cam = Camera.main.transform;
        // Step moves the character 3 units right, measures how far the camera follows in the next
        // 0.1 s, then lets it settle for 3 s. After a cutscene on and off, that distance must be
        // within 20 percent of the earlier one.
        float Step() {
            float x = cam.position.x;
            CharacterManager.manager.transform.position += Vector3.right * 3f;
            Play("wait 0.1");
            float moved = cam.position.x - x;
            Play("wait 3");
            return moved;
        }
        float before = Step();
        Play("key C", "key C");
        Assert.InRange(Step(), before * 0.8f, before * 1.2f);
    }

    [Fact]
    public void TheHudTimerCountsPlayTimeEveryHalfSecond() {
        StartLevel("Tutoriel");
        // 2.5 s of play must show 2 s on the label.
        Play("wait 2.5");
        Assert.True(Saw("Timer/Label: 00 : 02"));
        // formatTimer gives minutes and whole seconds, truncated: 125 and 125.37 both give 02 :
        // 05, 9.7 gives 00 : 09, and infinity gives dashes.
        Assert.Equal("00 : 59", HUDManager.manager.formatTimer(59f));
        Assert.Equal("02 : 05", HUDManager.manager.formatTimer(125f));
        Assert.Equal("02 : 05", HUDManager.manager.formatTimer(125.37f)); // whole seconds
        Assert.Equal("00 : 09", HUDManager.manager.formatTimer(9.7f));
        Assert.Equal("-- : --", HUDManager.manager.formatTimer(float.PositiveInfinity));
    }
}
