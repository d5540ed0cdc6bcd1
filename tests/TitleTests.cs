/*
 * Tests the title screen through the host: the menu buttons, version text and music, the credits
 * panel, the save/load box, the simplified-Chinese display option, and quitting. Save slots are
 * created by writing small save files into dataDir before the load box is opened, and the box then
 * shows a board only for slots that have a file. Each test works from the screen text returned by
 * "show".
 */
using System.IO;
using Xunit;

public class TitleTests : HostTest
{
    const string Menu = "Title/group_menu/", Box = "Title/group_box_saveload/";

    [Fact]
    public void TitleOpensWithMenuVersionAndMusic()
    {
        string screen = Run("show");
        foreach (var bt in new[] { "bt_load", "bt_newgame_1", "bt_newgame_2", "bt_newgame_3", "bt_newgame_4", "bt_credit", "bt_game_exit" })
            Assert.Contains("button " + Menu + bt + "\n", screen);
        Assert.Contains("text Title/txt_ver: " + UnityEngine.Application.version, screen);
        // The home music is FJ-0 followed by the us_music.Home value.
        Assert.Contains("music Musics/FJ-0" + us_music.Home, screen);
        Assert.DoesNotContain("group_select_master", screen);
    }

    [Fact]
    public void CreditsOpenAndClose()
    {
        Assert.DoesNotContain("bt_close_credit", Run("show"));
        Run("click " + Menu + "bt_credit");
        Assert.Contains("button Title/bt_close_credit", Run("show"));
        Run("click Title/bt_close_credit");
        Assert.DoesNotContain("bt_close_credit", Run("show"));
    }

    [Fact]
    public void LoadBoxListsEightEmptySlotsAndCloses()
    {
        Run("click " + Menu + "bt_load");
        string screen = Run("show");
        for (int i = 0; i < 8; i++) Assert.Contains("button " + Box + "group_item/" + i + "\n", screen);
        // A slot with no save file has no board, so no slot text appears.
        Assert.DoesNotContain("/board/", screen);
        Run("click " + Box + "bt_cancel");
        Assert.DoesNotContain(Box, Run("show"));
    }

    [Fact]
    public void LoadBoxShowsASavedSlotsChapterAndDate()
    {
        // chapter 1, day 395 of the game: the chapter's start year + 1, month 2, day 6
        File.WriteAllBytes(Path.Combine(dataDir, "save_2.dat"), new byte[] { 1, 0x8b, 0x01, 0, 0 });
        Run("click " + Menu + "bt_load");
        string screen = Run("show");
        Assert.Contains(Box + "group_item/2/board/txt_chap: 黃巾之亂\n", screen);
        Assert.Contains(Box + "group_item/2/board/txt_year: 185\n", screen);
        Assert.Contains(Box + "group_item/2/board/txt_month: 2\n", screen);
        Assert.Contains(Box + "group_item/2/board/txt_date: 6", screen);
        // Slot 1 has no file, so it shows no board even though slot 2 is filled.
        Assert.DoesNotContain("group_item/1/board", screen);
    }

    [Fact]
    public void SimplifiedCharactersConvertTextButKeepTagsDigitsAndParameters()
    {
        string text = "<color=#c00000>劉備</color>讀取中1@";
        // With the option off, StrShow returns the text unchanged.
        Assert.Equal(text, MyGameTool.get().StrShow(text));
        GameData.option_lang_cn = true;
        // Only the characters change: the color tag, the digit and the trailing @ stay the same.
        Assert.Equal("<color=#c00000>刘备</color>读取中1@", MyGameTool.get().StrShow(text));
        File.WriteAllBytes(Path.Combine(dataDir, "save_0.dat"), new byte[] { 2, 0, 0, 0, 0 });
        Run("click " + Menu + "bt_load");
        // The chapter name in the load box goes through the same conversion.
        Assert.Contains("group_item/0/board/txt_chap: 群雄割据", Run("show"));
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        // Host.Ended turns true only when the exit button is clicked.
        Assert.False(Host.Ended);
        Run("click " + Menu + "bt_game_exit");
        Assert.True(Host.Ended);
    }
}
