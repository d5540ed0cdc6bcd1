/*
 * Tests for saving through the in-game option box, loading from both the option box and the title,
 * mirroring saves into a cloud folder, and the option box's settings. Saves are save_N.dat files
 * in dataDir, and slot 7 is the autosave that the player cannot choose. ChangeTheGame alters one
 * piece of each kind of game state, so a save and load round trip can show each piece is kept. The
 * cloud tests point STEAM_CLOUD_DIR at a fresh temporary folder and delete it at the end.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class SaveLoadTests : HostTest
{
    const string Box = "MainGame/box_save_load/", TitleBox = "Title/group_box_saveload/";

    /// <summary>
    /// The short wait lets the save finish before the file is checked.
    /// </summary>
    void SaveTo(int slot) { Run("call BoxOption.Show", "click MainGame/BoxOption/bt_save", "click " + Box + "group_item/" + slot, "wait 0.1"); }

    /// <summary>A chapter 1 game that has moved on: money, a general's place, a city's owner, the map, the day and the turn.</summary>
    static void ChangeTheGame()
    {
        var data = GameData.get();
        data.GetMasterData(MasterID.LiuBe).m_money = 12345;
        data.GetMasterData(MasterID.LiuBe).m_id_weapon[0] = 3;
        // General 1 is posted to defend slot 2 of city 0. After loading, the test expects his
        // locate to be 0 and that slot to hold 1.
        data.GetCityData(0).SetGenGoDef(1, 2);
        data.GetCityData(8).ChangeCityOwner(MasterID.SonKen);
        // Index 3000 is a map tile that gets a road item.
        data.roaditem_info[3000] = RoadItemID.Twister;
        data.round_day = 395;
        data.idx_order = 2;
    }

    [Fact]
    public void SavingWritesTheSlotAndShowsItsChapterAndDate()
    {
        NewGame(1);
        // Day 395 is expected to show in the slot as year 185, month 2, date 6, next to the
        // chapter name.
        GameData.get().round_day = 395;
        SaveTo(0);
        Assert.True(File.Exists(Path.Combine(dataDir, "save_0.dat")));
        string screen = Run("show");
        Assert.Contains(Box + "group_item/0/board/txt_chap: 黃巾之亂\n", screen);
        Assert.Contains(Box + "group_item/0/board/txt_year: 185\n", screen);
        Assert.Contains(Box + "group_item/0/board/txt_month: 2\n", screen);
        Assert.Contains(Box + "group_item/0/board/txt_date: 6\n", screen);
    }

    [Fact]
    public void SavingOnAFilledSlotAsksFirstAndTheAutosaveSlotRefuses()
    {
        NewGame(1);
        SaveTo(0);
        byte[] first = File.ReadAllBytes(Path.Combine(dataDir, "save_0.dat"));
        GameData.get().GetMasterData(MasterID.LiuBe).m_money = 1;
        // Slot 0 now holds a file, so saving there again asks for confirmation first.
        Run("click " + Box + "group_item/0");
        Assert.Contains("msg_small/txt_msg: 檔案已存在，確定覆蓋？", Run("show"));
        Run("click MainGame/BoxOnlyYesNo/bt_no", "wait 0.1");
        // Answering no must leave the file byte for byte unchanged.
        Assert.Equal(first, File.ReadAllBytes(Path.Combine(dataDir, "save_0.dat")));
        Run("click " + Box + "group_item/0", "click MainGame/BoxOnlyYesNo/bt_yes", "wait 0.1");
        // Answering yes writes the changed money, so the bytes differ.
        Assert.NotEqual(first, File.ReadAllBytes(Path.Combine(dataDir, "save_0.dat")));
        // Slot 7 is refused for a manual save, and no file is written.
        Run("click " + Box + "group_item/7");
        Assert.Contains("txt_msg: 此為自動存檔，請選其他位置", Run("show"));
        Assert.False(File.Exists(Path.Combine(dataDir, "save_7.dat")));
    }

    [Fact]
    public void LoadingFromTheTitleBringsTheGameBack()
    {
        NewGame(1);
        ChangeTheGame();
        // Each ruler's m_order is stored before saving, so it can be compared after loading.
        var order = GameData.get().master_info.Values.ToDictionary(m => m.id, m => m.m_order);
        SaveTo(1);
        // a damaged slot is not loaded
        File.WriteAllBytes(Path.Combine(dataDir, "save_4.dat"), File.ReadAllBytes(Path.Combine(dataDir, "save_1.dat"))[..20]);
        // The title is passed through the new game panel and back before the load box is opened.
        Run("scene Scenes/Title", "click Title/group_menu/bt_newgame_2", "click Title/group_select_master/bt_select_exit");
        // Slot 3 is empty and slot 4 is cut short. Neither click may leave the title.
        Run("click Title/group_menu/bt_load", "click " + TitleBox + "group_item/3", "click " + TitleBox + "group_item/4", "wait 0.1");
        Assert.Equal("Scenes/Title", Runtime.activeScene);
        Run("click " + TitleBox + "group_item/1", "wait 0.1");
        Assert.Equal("Scenes/MainGame", Runtime.activeScene);
        var data = GameData.get();
        Assert.Equal(1, data.m_id_chap);
        Assert.Equal(12345, data.GetMasterData(MasterID.LiuBe).m_money);
        Assert.Equal(3, data.GetMasterData(MasterID.LiuBe).m_id_weapon[0]);
        Assert.Equal(0, data.GetGenData(1).locate);
        Assert.Equal(1, data.GetCityData(0).m_gen_list[2]);
        Assert.Equal(MasterID.SonKen, data.GetCityData(8).m_owner);
        Assert.Equal(RoadItemID.Twister, data.roaditem_info[3000]);
        Assert.Equal(395, data.round_day);
        Assert.Equal(2, data.idx_order);
        Assert.All(data.master_info.Values, m => Assert.Equal(order[m.id], m.m_order));
        // After loading, every ruler except LiuBe is expected to be computer-run.
        Assert.All(data.master_info.Values, m => Assert.Equal(m.id != MasterID.LiuBe, m.is_auto));
        // The top bar shows the money of master_order[2], the ruler whose turn idx_order points
        // to.
        Assert.Contains("MainGame/txt_master_money: " + data.GetMasterData(data.master_order[2]).m_money, Run("show"));
    }

    [Fact]
    public void LoadingFromTheOptionsBringsTheSaveBack()
    {
        NewGame(1);
        GameData.get().GetMasterData(MasterID.SouSou).m_soldier = 4321;
        SaveTo(2);
        GameData.get().GetMasterData(MasterID.SouSou).m_soldier = 1;
        // The save box is cancelled first, then the same box is opened again for loading.
        Run("click " + Box + "bt_cancel", "click MainGame/BoxOption/bt_load", "click " + Box + "group_item/2", "wait 0.1");
        Assert.Equal(4321, GameData.get().GetMasterData(MasterID.SouSou).m_soldier);
        // A successful load also closes the option box.
        Assert.False(Find("MainGame/BoxOption").activeSelf);
        // a damaged slot leaves the running game as it was
        File.WriteAllBytes(Path.Combine(dataDir, "save_4.dat"), File.ReadAllBytes(Path.Combine(dataDir, "save_2.dat"))[..20]);
        Run("call BoxOption.Show", "click MainGame/BoxOption/bt_load", "click " + Box + "group_item/4", "wait 0.1");
        Assert.Equal(4321, GameData.get().GetMasterData(MasterID.SouSou).m_soldier);
    }

    [Fact]
    public void AnArrowTurnedOnTheMapIsSavedTurned()
    {
        NewGame(1);
        // Two arrows are stored. The scene is reloaded, and the first arrow is turned left on the
        // map.
        GameData.get().arrow_info.AddRange(new[] { MapDir.Down, MapDir.Up });
        Run("scene Scenes/MainGame", "call MapArrow.SetDir Left true");
        SaveTo(2);
        Run("click " + Box + "bt_cancel", "click MainGame/BoxOption/bt_load", "click " + Box + "group_item/2", "wait 0.1");
        // Only the first entry, once Down, changes. The second keeps Up.
        Assert.Equal(new[] { MapDir.Left, MapDir.Up }, GameData.get().arrow_info);
        Assert.Equal("image Map/arrow_0/4: 4", Run("show Map/arrow_0"));
    }

    [Fact]
    public void TheAutosaveGoesToTheLastSlotThatTheTitleLists()
    {
        NewGame(3);
        // The chapter 3 autosave is expected in slot 7 of the title's load list.
        Run("call FileSaveLoad.SaveAutoFile", "scene Scenes/Title", "click Title/group_menu/bt_load");
        Assert.Contains(TitleBox + "group_item/7/board/txt_chap: 一統中原", Run("show"));
    }
}

public class CloudSaveTests : HostTest
{
    /// <summary>
    /// Each test instance gets its own folder name, so cloud files are not shared between tests.
    /// </summary>
    readonly string cloudDir = Path.Combine(Path.GetTempPath(), "game-cloud-" + Guid.NewGuid().ToString("N"));

    string Local(int slot) { return Path.Combine(dataDir, "save_" + slot + ".dat"); }
    string Cloud(int slot) { return Path.Combine(cloudDir, "save_" + slot + ".dat"); }

    [Fact]
    public void EachSaveAlsoGoesIntoTheCloud()
    {
        // The cloud folder is set before the game starts, so the manual save into slot 0 is
        // expected to be mirrored there.
        Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", cloudDir);
        NewGame(1);
        Run("call BoxOption.Show", "click MainGame/BoxOption/bt_save", "click MainGame/box_save_load/group_item/0", "wait 0.1");
        Assert.Equal(File.ReadAllBytes(Local(0)), File.ReadAllBytes(Cloud(0)));
        Directory.Delete(cloudDir, true);
    }

    [Fact]
    public void AtStartTheNewerCopyOfEachSlotWins()
    {
        Directory.CreateDirectory(cloudDir);
        // Two write times an hour apart decide which copy is newer.
        DateTime old = DateTime.UtcNow.AddHours(-2), newer = DateTime.UtcNow.AddHours(-1);
        // Slot 2 exists only in the cloud. Slot 3 is newer locally. Slot 4 is newer in the cloud.
        File.WriteAllBytes(Cloud(2), new byte[] { 2, 10, 0, 0, 0 });
        File.WriteAllBytes(Local(3), new byte[] { 3, 30, 0, 0, 0 });
        File.WriteAllBytes(Cloud(3), new byte[] { 3, 31, 0, 0, 0 });
        File.SetLastWriteTimeUtc(Local(3), newer);
        File.SetLastWriteTimeUtc(Cloud(3), old);
        File.WriteAllBytes(Local(4), new byte[] { 4, 40, 0, 0, 0 });
        File.WriteAllBytes(Cloud(4), new byte[] { 4, 41, 0, 0, 0 });
        File.SetLastWriteTimeUtc(Local(4), old);
        File.SetLastWriteTimeUtc(Cloud(4), newer);
        // The variable is set after the files are written, and the 0.1 s wait runs the sync at
        // start.
        Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", cloudDir);
        Run("wait 0.1");
        // The slot found only in the cloud is copied down unchanged.
        Assert.Equal(new byte[] { 2, 10, 0, 0, 0 }, File.ReadAllBytes(Local(2)));
        // The newer local slot 3 is copied up over the older cloud copy.
        Assert.Equal(new byte[] { 3, 30, 0, 0, 0 }, File.ReadAllBytes(Cloud(3)));
        // the uploaded slot takes the cloud copy's time, so the next start copies nothing back
        Assert.Equal(File.GetLastWriteTimeUtc(Cloud(3)), File.GetLastWriteTimeUtc(Local(3)), TimeSpan.FromSeconds(1));
        // The newer cloud slot 4 replaces the local copy.
        Assert.Equal(new byte[] { 4, 41, 0, 0, 0 }, File.ReadAllBytes(Local(4)));
        Run("click Title/group_menu/bt_load");
        // The downloaded slot 2 appears in the title's list with a chapter name.
        Assert.Contains("group_item/2/board/txt_chap: 群雄割據", Run("show"));
        Directory.Delete(cloudDir, true);
    }

    [Fact]
    public void WithoutTheCloudTheGameSavesLocallyOnly()
    {
        NewGame(1);
        Directory.CreateDirectory(cloudDir);
        // The cloud folder is only set after the game has started. The autosave is then expected
        // locally only.
        Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", cloudDir);
        Run("call FileSaveLoad.SaveAutoFile", "wait 0.1");
        Assert.True(File.Exists(Local(7)));
        Assert.Empty(Directory.GetFiles(cloudDir));
        Directory.Delete(cloudDir, true);
    }
}

public class OptionTests : HostTest
{
    const string Option = "MainGame/BoxOption/";

    [Fact]
    public void OptionsShowTheSettingsAndTheSpeedsChangeThem()
    {
        NewGame(1);
        Run("call BoxOption.Show");
        string screen = Run("show");
        // The game and message speeds start at 5, and music at 1.
        Assert.Contains("slider " + Option + "slider_game_speed: 5\n", screen);
        Assert.Contains("slider " + Option + "slider_msg_speed: 5\n", screen);
        Assert.Contains("slider " + Option + "slider_music: 1\n", screen);
        Run("slide " + Option + "slider_game_speed 8", "slide " + Option + "slider_msg_speed 9.6");
        Assert.Equal(8, GameData.option_gamespeed);
        // A message speed of 9.6 is stored as the whole number 10.
        Assert.Equal(10, GameData.option_msgspeed);
        // Message speed 10 gives a 0.5 s wait, and game speed 8 gives 0.17 s for a ruler's move.
        Assert.Equal(0.5f, GameData.GetMsgWaitTime());
        Assert.Equal(0.17f, GameData.GetMasterGoWaitTime());
        Run("click " + Option + "bt_continue");
        Assert.False(Find("MainGame/BoxOption").activeSelf);
    }

    [Fact]
    public void VolumesChangeThePlayersAndAreKeptAcrossRuns()
    {
        NewGame(1);
        Run("call BoxOption.Show", "slide " + Option + "slider_music 0.3", "slide " + Option + "slider_sound 0.6");
        // Volume changes reach the AudioSources at once, checked to three decimal places.
        Assert.Equal(0.3f, Find("MusicSource").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.6f, Find("SoundSource").GetComponent<AudioSource>().volume, 3);
        // After a restart into the title, both volumes are still in effect.
        Start("Scenes/Title");
        Assert.Equal(0.3f, Find("MusicSource").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.6f, Find("SoundSource").GetComponent<AudioSource>().volume, 3);
        // players that a script looks up before they wake keep themselves and their volumes
        Runtime.Reset();
        Runtime.Build(() =>
        {
            new GameObject("MusicSource").AddComponent<MusicController>();
            new GameObject("SoundSource").AddComponent<SoundController>();
            new GameObject("LiveSource").AddComponent<LiveController>();
            MusicController.get(); SoundController.get(); LiveController.get();
        });
        Runtime.Frame();
        Assert.Equal(0.3f, Find("MusicSource").GetComponent<AudioSource>().volume, 3);
        Assert.Equal(0.6f, Find("SoundSource").GetComponent<AudioSource>().volume, 3);
        // LiveSource is expected at 0.7.
        Assert.Equal(0.7f, Find("LiveSource").GetComponent<AudioSource>().volume, 3);
    }

    [Fact]
    public void ShowBattleAndShowComputerTurnsSwitch()
    {
        NewGame(1);
        Run("call BoxOption.Show", "click " + Option + "bt_showbattle_off");
        Assert.False(GameData.option_showbattle);
        string screen = Run("show");
        // The option chosen is shown as a disabled button, and the other one stays enabled.
        Assert.Contains(Option + "bt_showbattle_off (off)\n", screen);
        Assert.Contains(Option + "bt_showbattle_on\n", screen);
        Run("click " + Option + "bt_showpc_off");
        Assert.False(GameData.option_showpc);
        Run("click " + Option + "bt_showbattle_on", "click " + Option + "bt_showpc_on");
        Assert.True(GameData.option_showbattle && GameData.option_showpc);
    }

    [Fact]
    public void LanguageButtonsSwitchCharactersAndRefreshTheRulersInfo()
    {
        NewGame(1);
        // The turn is set to SonKen, so the top bar shows his name, which the language buttons
        // must redraw.
        GameData.get().idx_order = System.Array.IndexOf(GameData.get().master_order, MasterID.SonKen);
        Run("call BoxOption.Show", "click " + Option + "bt_lang_cn");
        Assert.Contains("MainGame/txt_master_name: 孙权\n", Run("show"));
        // The language now in use has its button disabled.
        Assert.Contains(Option + "bt_lang_cn (off)", Run("show"));
        Run("click " + Option + "bt_lang_tw");
        Assert.Contains("MainGame/txt_master_name: 孫權\n", Run("show"));
    }

    [Fact]
    public void BackToTitleAsksFirst()
    {
        NewGame(1);
        Run("call BoxOption.Show", "click " + Option + "bt_gotitle");
        Assert.Contains("txt_msg: 確定退出遊戲？", Run("show"));
        // Answering no stays in the main game. Only yes goes back to the title.
        Run("click MainGame/BoxOnlyYesNo/bt_no");
        Assert.Equal("Scenes/MainGame", Runtime.activeScene);
        Run("call BoxOption.Show", "click " + Option + "bt_gotitle", "click MainGame/BoxOnlyYesNo/bt_yes");
        Assert.Equal("Scenes/Title", Runtime.activeScene);
    }
}
