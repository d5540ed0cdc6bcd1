/*
 * Tests for the title screen's new game panel and for the chapter data that GameData.InitGame sets
 * up. The UI tests click buttons through Run, read the text dump that "show" returns, and look for
 * whole lines under the ruler-select panel. The last two tests call InitGame directly on the
 * shared GameData.get() object. The board test then checks the 96 by 96 tile map of chapters 1 to
 * 4 against geometric rules.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NewGameTests : HostTest
{
    /// <summary>
    /// Every per-ruler row path starts with Rows, which lies under the select panel root Select.
    /// </summary>
    const string Select = "Title/group_select_master/", Rows = Select + "group_master/";

    /// <summary>
    /// Row(0, "group_info/txt_money") gives
    /// "Title/group_select_master/group_master/0/group_info/txt_money". Callers append ": value\n"
    /// so that a whole dump line must match, and "5000" cannot match inside "50000".
    /// </summary>
    static string Row(int i, string child) { return Rows + i + "/" + child; }

    [Fact]
    public void NewGameShowsEachRulersFiguresFromTheChapterFiles()
    {
        // The number after bt_newgame_ selects the chapter, as the chapter 3 test shows through
        // Story_Chap_3 and m_id_chap.
        Run("click Title/group_menu/bt_newgame_1");
        string screen = Run("show");
        Assert.Contains(Row(0, "group_info/txt_money: 5000\n"), screen);
        Assert.Contains(Row(0, "group_info/txt_soldier: 3000\n"), screen);
        Assert.Contains(Row(0, "group_info/txt_city: 2\n"), screen);
        Assert.Contains(Row(0, "group_info/txt_gen: 3\n"), screen);
        // While the select panel is open, the menu group is expected to be gone from the dump.
        Assert.DoesNotContain("group_menu", screen);
        // Exit brings the menu back so that chapter 4 can be opened in the same run. Its rows must
        // then show chapter 4's figures in place of chapter 1's.
        Run("click " + Select + "bt_select_exit", "click Title/group_menu/bt_newgame_4");
        screen = Run("show");
        Assert.Contains(Row(1, "group_info/txt_money: 20000\n"), screen);
        Assert.Contains(Row(1, "group_info/txt_city: 3\n"), screen);
        Assert.Contains(Row(3, "group_info/txt_city: 1\n"), screen);
        Assert.Contains(Row(0, "group_info/txt_gen: 6\n"), screen);
    }

    [Fact]
    public void HumanOrComputerPerRowDisablesTheChosenButton()
    {
        // Only row 2 is switched to human. Row 1 is left alone, and its computer button is still
        // disabled, so rows start out as computer.
        Run("click Title/group_menu/bt_newgame_2", "click " + Row(2, "group_bt_auto/bt_man"));
        string screen = Run("show");
        Assert.Contains(Row(2, "group_bt_auto/bt_man (off)\n"), screen);
        Assert.Contains(Row(2, "group_bt_auto/bt_pc\n"), screen);
        Assert.Contains(Row(1, "group_bt_auto/bt_pc (off)\n"), screen);
        // Choosing computer again moves the disabled state back to bt_pc.
        Run("click " + Row(2, "group_bt_auto/bt_pc"));
        Assert.Contains(Row(2, "group_bt_auto/bt_pc (off)\n"), Run("show"));
    }

    [Fact]
    public void StartWithNoHumanShowsTheNoticeForTwoSeconds()
    {
        // No row was made human, so OK only shows the notice and does not leave the title.
        Run("click Title/group_menu/bt_newgame_1", "click " + Select + "bt_select_ok");
        Assert.Contains(Select + "group_no_man/board/Text: 未選擇玩家。", Run("show"));
        // At 1.8 s the notice is still shown. After another 0.3 s, 2.1 s in total, it must be
        // gone, while the panel and the Title scene remain.
        Run("wait 1.8");
        Assert.Contains("group_no_man", Run("show"));
        Run("wait 0.3");
        string screen = Run("show");
        Assert.DoesNotContain("group_no_man", screen);
        Assert.Contains(Select + "bt_select_ok", screen);
        Assert.Equal("Scenes/Title", Runtime.activeScene);
    }

    [Fact]
    public void StartWithHumansDrawsTheTurnOrderAndOpensTheStory()
    {
        // Rows 0 and 2 are made human in chapter 3 before the start.
        Run("click Title/group_menu/bt_newgame_3", "click " + Row(0, "group_bt_auto/bt_man"),
            "click " + Row(2, "group_bt_auto/bt_man"), "click " + Select + "bt_select_ok");
        // once started, the choices and the screen stay
        Run("click " + Row(0, "group_bt_auto/bt_pc"), "click " + Select + "bt_select_exit", "wait 1");
        string screen = Run("show");
        var data = GameData.get();
        // For each row, the text after that row's "txt_order: " label, up to the line end, is the
        // turn number shown.
        var shown = Enumerable.Range(0, 4).Select(i => screen.Split(Row(i, "txt_order: "))[1].Split('\n')[0]).ToArray();
        // Sorted, the four shown numbers must be exactly 1 to 4, so each position is drawn once.
        Assert.Equal(new[] { "1", "2", "3", "4" }, shown.OrderBy(s => s));
        // The screen shows order_info plus one, so order_info is zero-based.
        for (int i = 0; i < 4; i++) Assert.Equal(shown[i], (data.order_info[(MasterID)i] + 1).ToString());
        // Only rows 0 and 2 are human. Clicking bt_pc on row 0 after the start must not have
        // changed auto_info.
        Assert.Equal(new[] { false, true, false, true }, Enumerable.Range(0, 4).Select(i => data.auto_info[(MasterID)i]));
        // The total wait since OK is now 2.1 s, and by then the chapter 3 story scene must be
        // loaded.
        Run("wait 1.1");
        Assert.Equal("Scenes/Story_Chap_3", Runtime.activeScene);
        Assert.Equal(3, data.m_id_chap);
    }

    [Fact]
    public void BackReturnsToTheMenu()
    {
        Run("click Title/group_menu/bt_newgame_1", "click " + Select + "bt_select_exit");
        string screen = Run("show");
        Assert.Contains("button Title/group_menu/bt_newgame_1", screen);
        Assert.DoesNotContain(Select, screen);
    }

    [Fact]
    public void InitGamePostsEachCityLeaderAndReplaysGeneralsLevels()
    {
        var data = GameData.get();
        data.InitGame(1);
        CityData city = data.GetCityData(0);
        // m_gen_list[0] holds the lord's general id. The test expects him to work for the city's
        // owner and to be located in that city.
        GenData leader = data.GetGenData(city.m_gen_list[0]);
        Assert.Equal(city.m_owner, leader.work_id);
        Assert.Equal(city.id, leader.locate);
        // 關羽: str 97 and exp 600 (level 5) gain 2 + (97 - 70) / 6 a level
        Assert.Equal(97 + 5 * 6, leader.m_str);
        Assert.Equal(200, leader.m_hp);
        // A city without an owner has no lord, so its slot 0 is -1.
        Assert.All(data.city_info.Values.Where(c => c.m_owner == MasterID.Null), c => Assert.Equal(-1, c.m_gen_list[0]));
        // A chapter outside 1 to 4 is expected to fall back to chapter 1.
        data.InitGame(5);
        Assert.Equal(1, data.m_id_chap);
    }

    [Fact]
    public void EveryChaptersBoardKeepsTheMapRules()
    {
        var data = GameData.get();
        for (int chap = 1; chap <= 4; chap++)
        {
            data.InitGame(chap);
            // The map is 96 columns by 96 rows, 9216 tiles, and a tile's index is row * 96 + col.
            ushort[] map = data.map_data;
            bool Road(int col, int row) { return MapController.Get_Is_Road(map[row * 96 + col]); }
            // A tile counts as beside the road when one of its four straight neighbours is road.
            // Diagonal neighbours do not count.
            bool BesideRoad(int pos) { return Road(pos % 96 + 1, pos / 96) || Road(pos % 96 - 1, pos / 96) || Road(pos % 96, pos / 96 + 1) || Road(pos % 96, pos / 96 - 1); }
            // The allowed area is columns 18 to 77 and rows 19 to 78. For example, index 19 * 96 +
            // 18 = 1842 is its top-left tile.
            bool Inside(int pos) { return pos % 96 >= 18 && pos % 96 <= 77 && pos / 96 >= 19 && pos / 96 <= 78; }
            var roads = Enumerable.Range(0, 9216).Where(p => MapController.Get_Is_Road(map[p])).ToList();
            Assert.All(roads, p => Assert.True(Inside(p)));
            // a closed road: every road tile has exactly two road neighbours
            Assert.All(roads, p => Assert.Equal(2, new[] { p + 1, p - 1, p + 96, p - 96 }.Count(q => roads.Contains(q))));
            // At least one road tile must also be a river tile.
            Assert.Contains(roads, p => MapController.Get_Is_River(map[p]));
            foreach (var m in data.master_info.Values)
            {
                Assert.Contains(m.map_pos, roads);
                // map_dir picks the step from {1, -96, -1, 96}: 0 is one column right, 1 is one
                // row up, 2 is one column left, 3 is one row down. The tile ahead of each ruler
                // must also be road.
                int ahead = m.map_pos + new[] { 1, -96, -1, 96 }[(int)m.map_dir];
                Assert.Contains(ahead, roads);
            }
            // Each city stands off the road but touches it, inside the allowed area.
            Assert.All(data.city_info.Values, c => Assert.True(BesideRoad(c.map_pos) && Inside(c.map_pos) && !Road(c.map_pos % 96, c.map_pos / 96)));
            // No two cities may share a tile.
            Assert.Equal(data.city_info.Count, data.city_info.Values.Select(c => c.map_pos).Distinct().Count());
            // Each store id from Casino to King must appear on at least one tile. FindIndex takes
            // the first such tile, and that tile must border the road.
            for (StoreID id = StoreID.Casino; id <= StoreID.King; id++)
            {
                int pos = System.Array.FindIndex(map, t => MapController.Get_Store_ID(t) == id);
                Assert.True(pos >= 0 && BesideRoad(pos) && Inside(pos), chap + " " + id);
            }
            // A tile value of 1 must decode to no store.
            Assert.Equal(StoreID.Null, MapController.Get_Store_ID(0x01));
        }
    }
}
