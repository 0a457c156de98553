/*
 * Checks the debug tools and the log filter. The first test drives the Tutoriel's debug tools
 * through typed names, GUI buttons and function keys and reads the resulting positions, animation
 * states and input capture. The second resets Log's private static list of refused senders by
 * reflection, then counts the lines printed for an allowed and a refused sender.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class DebugToolsTests : HostTest {
    static AnimationState State(string tool, string clip) { return GameObject.Find("Tutoriel/DebugTools/" + tool).animation[clip]; }

    [Fact]
    public void DebugToolsActWhilePlayingTheTutoriel() {
        StartLevel("Tutoriel");
        Transform character = CharacterManager.manager.transform;
        float x = character.position.x;
        // Pos9 leaves x unchanged to two decimals; Pos2 moves the character to x 30 and activates
        // checkpoint 1.
        Play("type Pos9", "gui GoTo");
        Assert.Equal(x, character.position.x, 2);
        Play("type Pos2", "gui GoTo", "wait 0.2");
        Assert.Equal(30f, character.position.x, 1);
        Assert.Equal(1, ScenarioManager.manager.checkPointActiveID);

        Play("key F1", "wait 0.5", "key F2", "wait 0.5", "key F7");
        Assert.True(State("AnimTest", "checkpoint_02").enabled);
        Assert.False(State("AnimTest", "checkpoint_01").enabled);
        Assert.True(State("CharacterAnimation", "clip7").enabled);

        // Opening Scenes releases input capture and lists level buttons; pressing it again
        // restores capture.
        Play("gui Scenes");
        Assert.False(InputManager.capture);
        Assert.Contains("Button: Level3C", GUI.drawn);
        Play("gui Scenes");
        Assert.True(InputManager.capture);
        Play("gui Scenes", "gui Level3C");
        Assert.True(Saw("Level 'Level3C' couldn't be loaded"));
    }

    [Fact]
    public void LogPrintsAllowedSendersAndRefusesOthersOnce() {
        // Static state outlives a test, so the list is emptied for the "denied once" count to
        // start clean.
        typeof(Log).GetField("refusedSenders", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, new List<SENDER>());
        Log.Message(SENDER.RALTATO, "hello");
        Log.Message(SENDER.OBTAVO, "hidden");
        Log.Message(SENDER.OBTAVO, "hidden");
        Assert.Contains(host.Output, l => l.Contains("[RALTATO@") && l.EndsWith("hello"));
        Assert.Single(host.Output, l => l.Contains("OBTAVO has been denied once"));
        Assert.DoesNotContain(host.Output, l => l.Contains("hidden"));
    }
}
