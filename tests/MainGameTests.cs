/*
 * Main-scene tests start a chapter through the title (NewGame) or load a scene directly (Start),
 * drive it with click, call, wait and mouse commands, and read back what the host reports: show's
 * "path: value" lines, active flags, colours, sprites, positions and played sounds. A few only
 * call GameData after InitGame, with no scene at all. The small map, message boxes, yes/no box,
 * dice, month report, map arrows and cities, camera, map viewer and title rows each get their own
 * test.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MainGameTests : HostTest
{
    const string Msg = "MainGame/BoxGameMsg/group_board/";

    /// <summary>
    /// Counts direct children made from the named prefab, as Unity names an instantiated copy of X
    /// "X(Clone)".
    /// </summary>
    static int Count(Transform group, string prefab) { return group.Cast<Transform>().Count(t => t.name == prefab + "(Clone)"); }

    [Fact]
    public void MainSceneDrawsTheSmallMapAndTheCurrentRuler()
    {
        NewGame(2);
        var data = GameData.get();
        // The turn order lists each master once, and order_info gives each master's index in it.
        Assert.Equal(data.master_order.Length, data.master_order.Distinct().Count());
        foreach (var m in data.master_info.Values)
        {
            Assert.Equal(data.master_order[data.order_info[m.id]], m.id);
            // NewGame makes row 0 human; in chapter 2 that is LiuBe, so every other master is
            // computer-run.
            Assert.Equal(m.id != MasterID.LiuBe, m.is_auto);
        }
        MasterData current = data.GetMasterData(data.master_order[0]);
        string screen = Run("show");
        // The trailing newline keeps a longer value from matching by prefix.
        Assert.Contains("MainGame/txt_master_name: " + current.name + "\n", screen);
        Assert.Contains("MainGame/txt_master_money: " + current.m_money + "\n", screen);
        Assert.Contains("MainGame/txt_master_soldier: " + current.m_soldier + "\n", screen);
        // Concatenating an enum uses its member name, so the expected path ends in "Map".
        Assert.Contains("music Musics/FJ-0" + us_music.Map, screen);

        Transform items = Find("MainGame/BoardSmallMap/group_item").transform;
        ushort[] map = data.map_data;
        // A tile that is both river and road counts only as river; road icons cover the rest.
        Assert.Equal(map.Count(t => MapController.Get_Is_River(t)), Count(items, "river"));
        Assert.Equal(map.Count(t => MapController.Get_Is_Road(t) && !MapController.Get_Is_River(t)), Count(items, "road"));
        Assert.Equal(12, Count(items, "store"));
        Assert.Equal(1, Count(items, "king"));
        Assert.Equal(4, Count(items, "master"));
        // each city's icon at its place (column 48 + x / 4, row 48 - y / 4), coloured by its owner
        var colour = items.Cast<Transform>().Where(t => t.name == "city(Clone)")
            .ToDictionary(t => (int)(48 - t.localPosition.y / 4) * 96 + (int)(48 + t.localPosition.x / 4), t => t.GetComponent<Image>().color);
        // Example of the key: localPosition (-8, 12) is column 46, row 45, tile 4366; the keys
        // must be exactly the cities' tiles, and two icons on one tile would throw.
        Assert.Equal(data.city_info.Values.Select(c => c.map_pos).OrderBy(p => p), colour.Keys.OrderBy(p => p));
        var byOwner = data.city_info.Values.GroupBy(c => c.m_owner).ToList();
        // One owner's cities share a colour and different owners get different colours.
        Assert.All(byOwner, g => Assert.Single(g.Select(c => colour[c.map_pos]).Distinct()));
        Assert.Equal(byOwner.Count, byOwner.Select(g => colour[g.First().map_pos]).Distinct().Count());
        // each ruler's marker at his place in his colour; the current ruler's white and on top
        var markers = items.Cast<Transform>().Where(t => t.name == "master(Clone)")
            .ToDictionary(t => (int)(48 - t.localPosition.y / 4) * 96 + (int)(48 + t.localPosition.x / 4));
        // The current ruler's marker is the last child, so it is drawn over the others.
        Assert.Equal(markers[current.map_pos], items.Cast<Transform>().Last());
        // Other markers take the colour of the first city their master owns, so every master needs
        // a city or First throws.
        foreach (var m in data.master_info.Values)
            Assert.Equal(m == current ? Color.white : colour[data.city_info.Values.First(c => c.m_owner == m.id).map_pos], markers[m.map_pos].GetComponent<Image>().color);
    }

    [Fact]
    public void TiltingTheSmallMapAndBack()
    {
        NewGame(1);
        Transform items = Find("MainGame/BoardSmallMap/group_item").transform;
        // Each click toggles the map between a (45, 0, -45) tilt and flat.
        Run("click MainGame/BoardSmallMap/bt_changeShow");
        Assert.Equal(new Vector3(45, 0, -45), items.localEulerAngles);
        Run("click MainGame/BoardSmallMap/bt_changeShow");
        Assert.Equal(Vector3.zero, items.localEulerAngles);
    }

    [Fact]
    public void MessagesPickTheirBoardFillParametersAndCloseAfterTheMessageTime()
    {
        NewGame(1);
        // The text after "@ " is wrapped in the red colour tag; a short text uses msg_small, still
        // up at 1.4 s and gone by 1.6 s.
        Run("call BoxGameMsg.Show 你好@ 劉備");
        Assert.Contains(Msg + "msg_small/txt_msg: 你好<color=#c00000>劉備</color>\n", Run("show"));
        Run("wait 1.4");
        Assert.Contains("msg_small", Run("show"));
        Run("wait 0.2");
        Assert.DoesNotContain("BoxGameMsg", Run("show"));
        // Sixteen characters move to msg_mid; forty use msg_big, which hides msg_mid.
        Run("call BoxGameMsg.Show 一二三四五六七八九十一二三四五六");
        Assert.Contains(Msg + "msg_mid/", Run("show"));
        Run("call BoxGameMsg.WaitAsk " + new string('長', 40));
        string screen = Run("show");
        Assert.Contains(Msg + "msg_big/", screen);
        Assert.DoesNotContain("msg_mid", screen);
        // A WaitAsk box outlives the timer and stays until bt_close is clicked.
        Run("wait 5");
        Assert.Contains(Msg + "msg_big/", Run("show"));
        Run("click MainGame/BoxGameMsg/bt_close");
        Assert.DoesNotContain("BoxGameMsg", Run("show"));
        // an earlier message's timer closes neither the city question nor a waiting thing
        Run("call BoxGameMsg.Show 你好", "call BoxGameMsg.WaitAskGetCity", "wait 2");
        Assert.True(Find(Msg + "get_city").activeInHierarchy);
        Run("call BoxGameMsg.ShowThing SonKen 得到", "call BoxGameMsg.WaitAskThing SonKen 等", "wait 2");
        Assert.True(Find(Msg + "thing").activeInHierarchy);
    }

    [Fact]
    public void GenLevelUpThingCityAndStoreShowTheirBoards()
    {
        NewGame(1);
        GenData gen = GameData.get().GetGenData(0);
        // A pending strength gain of 3 appears on the level-up board and is then cleared to 0.
        gen.flag_lvup_AddStr = 3;
        Run("call BoxGameMsg.ShowGenLvUp 0");
        string screen = Run("show");
        Assert.Contains(Msg + "genlvup/txt_msg: <color=#c00000>" + gen.name + "</color>升級了\n", screen);
        Assert.Contains(Msg + "genlvup/txt_addstr: 3\n", screen);
        Assert.Equal(0, gen.flag_lvup_AddStr);
        Run("call BoxGameMsg.ShowThing SonKen 得到@ 寶物");
        Transform rulers = Find(Msg + "thing/group_master").transform;
        // ShowThing for SonKen activates only the ruler child named 2.
        Assert.Equal(new[] { "2" }, rulers.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name));
        Assert.Contains(Msg + "thing/txt_msg: 得到<color=#c00000>寶物</color>", Run("show"));
        Run("call BoxGameMsg.ShowCity 0");
        Assert.True(Find(Msg + "map_info").activeSelf);
        // The sprite's name must equal the path GetCityNameImgPath gives for the city.
        Assert.Equal(GameData.GetCityNameImgPath(GameData.get().GetCityData(0).name), Find(Msg + "map_info").GetComponent<Image>().sprite.name);
        Run("call BoxGameMsg.ShowStore Casino");
        Assert.Equal(GameData.GetStoreImgPath(StoreID.Casino), Find(Msg + "map_info").GetComponent<Image>().sprite.name);
        // Asking for store Null after Close leaves the box closed.
        Run("call BoxGameMsg.Close", "call BoxGameMsg.ShowStore Null");
        Assert.False(Find("MainGame/BoxGameMsg").activeSelf);
    }

    [Fact]
    public void YesNoRunsTheChosenCallbackAndTheComputersChoiceClosesAfterTheWait()
    {
        NewGame(1);
        string said = "";
        BoxOnlyYesNo.get().Show(() => said = "yes", () => said = "no");
        // Each button runs its own callback and closes the box.
        Run("click MainGame/BoxOnlyYesNo/bt_no");
        Assert.Equal("no", said);
        Assert.False(Find("MainGame/BoxOnlyYesNo").activeSelf);
        BoxOnlyYesNo.get().Show(() => said = "yes", () => said = "no");
        Run("click MainGame/BoxOnlyYesNo/bt_yes");
        Assert.Equal("yes", said);
        BoxOnlyYesNo.get().Show(() => said = "again", null);
        // The computer's Decide shows bt_yes pressed and sets is_yes, yet said is still "yes": the
        // new callback has not run yet.
        Run("call BoxOnlyYesNo.Decide true");
        string screen = Run("show");
        Assert.Contains("button MainGame/BoxOnlyYesNo/bt_yes (pressed)", screen);
        Assert.True(BoxOnlyYesNo.get().is_yes);
        Assert.Equal("yes", said);
        // 0.1 s before AIController.m_time_wait the box is open; 0.1 s after it is closed.
        Run("wait " + (AIController.m_time_wait - 0.1f));
        Assert.True(Find("MainGame/BoxOnlyYesNo").activeSelf);
        Run("wait 0.2");
        Assert.False(Find("MainGame/BoxOnlyYesNo").activeSelf);
    }

    [Fact]
    public void DiceSpinWhileWaitingAndStopOnTheRolledFace()
    {
        NewGame(1);
        Transform dice = Find("MainGame/BoardRollDice").transform;
        string Face() { return dice.Cast<Transform>().Single(t => t.gameObject.activeSelf).name; }
        // Before rolling, child 0 is the face shown; while waiting the active face changes within
        // 0.2 s.
        Assert.Equal("image MainGame/BoardRollDice/0: 0", Run("show MainGame/BoardRollDice"));
        Run("call BoardRollDice.GoWait");
        string first = Face();
        Run("wait 0.2");
        Assert.NotEqual(first, Face());
        // After a roll of 5 and four seconds, child 12 is the face shown and the dice sound is in
        // SoundSource's played list.
        Run("call BoardRollDice.PlayGoDice 5", "wait 4");
        Assert.Equal("image MainGame/BoardRollDice/12: 12", Run("show MainGame/BoardRollDice"));
        Assert.Contains("Sounds/M0" + enPlaySoundType.Dice, Find("SoundSource").GetComponent<AudioSource>().played);
    }

    [Fact]
    public void MonthReportShowsEachRulerThenTheRankingAndClosesOnTheMap()
    {
        NewGame(3);
        var data = GameData.get();
        // SonKen's 12345 in the bank earns 1230 at month end.
        data.GetMasterData(MasterID.SonKen).bank_money = 12345;
        Run("call GameData.OnMonthOver", "call BoxMonthWindow.Show");
        const string box = "MainGame/BoxMonthWindow/";
        MasterData first = data.GetMasterData(data.master_order[0]);
        string screen = Run("show");
        Assert.Contains(box + "group_master_info/txt_master_name: " + first.name + "\n", screen);
        Assert.Contains(box + "group_master_info/txt_month_tax: " + first.month_add_tax + "\n", screen);
        Assert.Contains(box + "group_master_info/txt_month_soldier: " + first.month_add_soldier + "\n", screen);
        Assert.Equal(1230, data.GetMasterData(MasterID.SonKen).month_add_bankmoney);
        // The report shows the first ruler in turn order, the second after 1.5 s.
        Run("wait 1.5");
        Assert.Contains(data.GetMasterData(data.master_order[1]).name, Run("show"));
        Run("wait 6");
        screen = Run("show");
        // Children named by master id carry ranks 1 to 4 by NumTotalMoney, highest first; equal
        // totals would keep master_info order here.
        var ranked = data.master_info.Values.OrderByDescending(m => m.NumTotalMoney()).ToList();
        for (int i = 0; i < 4; i++)
            Assert.Contains(box + "group_master_rank/group_master/" + (int)ranked[i].id + "/txt_order: " + (i + 1) + "\n", screen);
        Assert.Contains(box + "group_master_rank/group_master/" + (int)ranked[0].id + "/group_info/txt_money: " + ranked[0].NumTotalMoney(), screen);
        Assert.Contains(box + "group_master_rank/group_talk/0/txt_talk: <color=#234C90>", screen);
        Assert.Contains("music Musics/FJ-", screen);
        // Exiting closes the box, brings back map music and centres the camera's x on the first
        // ruler in turn order.
        Run("wait 6", "click " + box + "group_master_rank/bt_select_exit", "wait 1.1");
        Assert.False(Find("MainGame/BoxMonthWindow").activeSelf);
        Assert.Contains("music Musics/FJ-0" + us_music.Map, Run("show"));
        Vector2 at = MapController.get().GetMasterMapPos(data.master_order[0]);
        Assert.Equal(MapController.GetPosFromXY((int)at.x, (int)at.y).x, Camera.main.transform.position.x, 3);
    }

    [Fact]
    public void MonthOverPaysTaxRecruitsAndInterest()
    {
        var data = GameData.get();
        data.InitGame(1);
        CityData city = data.GetCityData(0);
        // Construction slot 4 is set before tax and recruitment are read, so the expectations
        // include it.
        city.has_construct[4] = true;
        int money = city.m_money, tax = city.GetCityTax() - city.GetCityOut(), recruit = city.GetCityRecruit(), soldier = city.m_soldier;
        MasterData owner = data.GetMasterData(city.m_owner), other = data.GetMasterData(MasterID.DonChow);
        // Bank money stops at 99999999: 99999990 gains only 9, while 199 gains 10.
        owner.bank_money = 99999990;
        other.bank_money = 199;
        data.OnMonthOver();
        Assert.Equal(money + tax, city.m_money);
        Assert.Equal(soldier + recruit, city.m_soldier);
        Assert.Equal(0, data.GetCityData(1).GetCityRecruit());
        Assert.Equal(99999999, owner.bank_money);
        Assert.Equal(9, owner.month_add_bankmoney);
        Assert.Equal(10, other.month_add_bankmoney);
        Assert.True(city.m_people > 150000);
    }

    [Fact]
    public void MapPiecesTurnArrowsAndShowCityLevelAndFlag()
    {
        GameData.get().InitGame(1);
        // Sets up an arrow and a fixed order with every master human, then loads MainGame without
        // the title.
        GameData.get().arrow_info.Add(MapDir.Right);
        GameData.get().order_info = new System.Collections.Generic.Dictionary<MasterID, int> { [MasterID.LiuBe] = 0, [MasterID.SouSou] = 1, [MasterID.SonKen] = 2, [MasterID.DonChow] = 3 };
        GameData.get().auto_info = GameData.get().master_info.Keys.ToDictionary(id => id, id => false);
        Start("Scenes/MainGame");
        Transform arrow = Find("Map/arrow_0").transform;
        string Frame() { return arrow.Cast<Transform>().Single(t => t.gameObject.activeSelf).name; }
        // Frame 0 is Right; turning Left shows frame 7 at 0.1 s and rests on 4 by 0.4 s, playing
        // M09.
        Assert.Equal("0", Frame());
        Run("call MapArrow.SetDir Left", "wait 0.1");
        Assert.Equal("7", Frame());
        Run("wait 0.3");
        Assert.Equal("4", Frame());
        Assert.Contains("Sounds/M09", Find("SoundSource").GetComponent<AudioSource>().played);
        // With true the arrow jumps straight to Up, frame 2.
        Run("call MapArrow.SetDir Up true");
        Assert.Equal("2", Frame());
        Assert.Equal(MapDir.Up, arrow.GetComponent<MapArrow>().GetDir());

        CityData city = GameData.get().GetCityData(2);
        Find("Map/city_2").GetComponent<MapCity>().Refresh();
        // Refresh sets city 2's animator to its level's left state and its flag to flag_1; city
        // 8's flag is flag_null.
        Assert.Equal("animator Map/city_2: lv_" + city.GetLevel() + "_left\nanimator Map/city_2/flag: flag_1", Run("show Map/city_2"));
        Find("Map/city_8").GetComponent<MapCity>().Refresh();
        Assert.Equal("flag_null", Find("Map/city_8/flag").GetComponent<Animator>().state);
    }

    [Fact]
    public void CameraGoesToARulerAndIdlePlayIsSet()
    {
        NewGame(4);
        Run("call GameController.SetCameraOnMaster SonKen");
        MasterData m = GameData.get().GetMasterData(MasterID.SonKen);
        // map_pos is row × 96 + column: 4366 gives column 46, row 45.
        Vector3 at = MapController.GetPosFromXY(m.map_pos % 96, m.map_pos / 96);
        Assert.Equal(at.x, Camera.main.transform.position.x, 3);
        Assert.Equal(at.y, Camera.main.transform.position.y, 3);
        // Idle play starts off until SetIsIdleplay turns it on.
        Assert.False(GameController.get().is_idleplay);
        Run("call GameController.SetIsIdleplay true");
        Assert.True(GameController.get().is_idleplay);
    }

    [Fact]
    public void MapViewerLaysOutChapterFoursTiles()
    {
        Start("Scenes/EditMap");
        Transform ground = Find("EditMap/tran_ground").transform;
        // One tile per cell of the 96 × 96 map, 9216, in map order.
        Assert.Equal(9216, ground.childCount);
        ushort[] tiles = ReadMapData.get().getData(4).dataList;
        // IndexOf gives the first 0x03 tile; -1 for none would make GetChild throw.
        int bridge = System.Array.IndexOf(tiles, (ushort)0x03);
        Transform tile = ground.GetChild(bridge);
        // Tile prefabs are named by value in hex without padding: 0x03 becomes 0x3.
        Assert.Equal("0x3(Clone)", tile.name);
        Assert.Equal(MapController.GetPosFromXY(bridge % 96, bridge / 96), tile.localPosition);
        Assert.Equal("0x1D(Clone)", ground.GetChild(System.Array.IndexOf(tiles, (ushort)(0x10 + StoreID.King))).name);
    }

    [Fact]
    public void CameraFitsTheScreenAndTheRowUnderThePointerLights()
    {
        NewGame(1);
        // 5f first keeps it in float: 5 × 983040 / 737280 ≈ 6.667, where int arithmetic would give
        // 6.
        Assert.Equal(5f * 1280 * 768 / (1024 * 720), Camera.main.orthographicSize, 3);
        Run("scene Scenes/Title", "click Title/group_menu/bt_newgame_1");
        const string row = "Title/group_select_master/group_master/";
        // Hovering row 1 lights it: outline on, money text gold, row_light sprite.
        Run("mouse " + row + "1");
        Assert.True(Find(row + "1/img_out_light").activeSelf);
        Assert.Equal(new Color(1f, 0.9f, 0.3f), Find(row + "1/group_info/txt_money").GetComponent<Text>().color);
        Assert.Equal("Images/ui/row_light", Find(row + "1").GetComponent<Image>().sprite.name);
        // Moving to row 2 restores row 1 and lights row 2.
        Run("mouse " + row + "2");
        Assert.False(Find(row + "1/img_out_light").activeSelf);
        Assert.Equal(Color.white, Find(row + "1/group_info/txt_money").GetComponent<Text>().color);
        Assert.True(Find(row + "2/img_out_light").activeSelf);
    }
}
