using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test plays in its own data folder (GAME_DATA_DIR), with no cloud unless it sets one, Random
/// seeded, starting from the scene it names.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string dataDir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
    GameHost host;

    protected HostTest()
    {
        Directory.CreateDirectory(dataDir);
        Environment.SetEnvironmentVariable("GAME_DATA_DIR", dataDir);
        Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", null);
        UnityEngine.Random.InitState(7);
    }

    protected GameHost Host { get { return host ??= new GameHost(); } }

    /// <summary>Starts at a scene other than the title.</summary>
    protected void Start(string scene) { host = new GameHost(scene); }

    /// <summary>Runs the commands, one a line; returns what the last one said.</summary>
    protected string Run(params string[] commands)
    {
        string said = "";
        foreach (var c in commands) said = Host.Execute(c);
        return said;
    }

    public void Dispose()
    {
        Assert.Empty(UnityEngine.Runtime.errors);
        Directory.Delete(dataDir, true);
    }
}
