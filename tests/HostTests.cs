/*
 * Gives each test a host booted to the main menu on its own temporary save folder, with helpers
 * that feed it scripted input and search its output. Disposal fails the test if the engine counted
 * any error, then deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A fresh host on its own save folder, booted to the main menu.</summary>
public abstract class HostTest : IDisposable {
    protected readonly string data = Path.Combine(Path.GetTempPath(), "giants-test-" + Guid.NewGuid().ToString("N"));
    protected Host host;

    protected HostTest() { host = new Host(data).Boot(); }

    protected Host Play(params string[] lines) { return host.Play(lines); }
    protected bool Saw(string text) { return host.Output.Any(l => l.Contains(text)); }
    protected void StartLevel(string level) { Play("click Play", "wait 0.5", "click " + level, "wait 0.5", "click CliclToStart", "wait 6.5"); }

    public void Dispose() {
        Assert.Equal(0, Engine.errorCount);
        try { Directory.Delete(data, true); } catch (IOException) { }
    }
}
