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

    /// <summary>A new game of the chapter from the title, ruler 0 human, then the main scene.</summary>
    protected void NewGame(int chap)
    {
        const string select = "Title/group_select_master/";
        Run("click Title/group_menu/bt_newgame_" + chap, "click " + select + "group_master/0/group_bt_auto/bt_man",
            "click " + select + "bt_select_ok", "wait 2.1", "scene Scenes/MainGame");
    }

    protected static UnityEngine.GameObject Find(string path) { return GameHost.Find(path); }
    protected static string Text(string path) { return Find(path).GetComponent<UnityEngine.UI.Text>().text; }
    protected static GameData Data { get { return GameData.get(); } }

    public void Dispose()
    {
        Assert.Empty(UnityEngine.Runtime.errors);
        Directory.Delete(dataDir, true);
    }
}
