/*
 * Tests for the main game's ruler-management boxes: the ruler overview, city list and city info,
 * money and soldier transfers, generals posted to cities, the general list and card, advisor,
 * weapon, trap and siege-force choices, and the general and ruler pickers. Each test starts
 * chapter 1 with NewGame(1) and opens a box with a "call Box.Show ..." command. It then drives the
 * box with mouse, click and slide commands and checks both the GameData objects from Data and the
 * texts found in the scene. Drag and drop is always done the same way: move the mouse over an
 * entry, click the area that picks it up, move over the target, then click the drop area.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class RulerScreenTests : HostTest
{
    /// <summary>
    /// Root path of the main game scene, shared by every box path below.
    /// </summary>
    const string M = "MainGame/";

    /// <summary>
    /// The list container's children are read in transform order, taking each child's txt_name
    /// text. The result follows the displayed order, so assertions on it check sorting as well as
    /// filtering.
    /// </summary>
    static string[] Names(string content) { return Find(content).transform.Cast<Transform>().Select(t => t.Find("txt_name").GetComponent<Text>().text).ToArray(); }

    [Fact]
    public void RulerOverviewShowsTheFiguresAndItsOwnButtonsWork()
    {
        NewGame(1);
        MasterData me = Data.GetMasterData(MasterID.LiuBe);
        // A non-zero bank balance makes txt_bank_money show a value that can be recognised.
        me.bank_money = 1500;
        // With SonKen's game over, the friendship group is expected to show only slot 1, as 50,
        // and no lines at all for slots 0 and 2.
        Data.GetMasterData(MasterID.SonKen).MasterGameOver();
        // With the flag true, the ruler's own buttons respond. With false, as for SouSou below,
        // the weapon button is disabled while viewing generals stays enabled.
        Run("call BoxMasterView.Show LiuBe true");
        string screen = Run("show");
        const string V = M + "BoxMasterView/";
        // Each pair is a field name and its expected text. Totals and monthly income come from
        // MasterData itself, so the test follows those formulas rather than fixing a number.
        foreach (var (field, value) in new[] { ("txt_master_name", "劉備"), ("txt_master_money", "5000"), ("txt_master_gen", "2"), ("txt_master_city", "2"),
            ("txt_master_fame", "20"), ("txt_master_interest", "150"), ("txt_bank_money", "1500"), ("txt_total_money", "" + me.NumTotalMoney()),
            ("txt_total_gen", "3"), ("txt_month_income", "" + me.GetTotalTax()), ("group_info_friend/1", "50") })
            Assert.Contains(V + field + ": " + value + "\n", screen);
        Assert.DoesNotContain("group_info_friend/0:", screen);
        Assert.DoesNotContain("group_info_friend/2:", screen);
        Run("click " + V + "bt_select_teacher");
        Assert.True(Find(M + "BoxSelectTeacher").activeSelf);
        // Choosing auto play closes the overview and switches the game controller to idle play.
        Run("click " + V + "bt_select_auto");
        Assert.False(Find(M + "BoxMasterView").activeSelf);
        Assert.True(GameController.get().is_idleplay);
        Run("call BoxMasterView.Show SouSou false");
        screen = Run("show");
        Assert.Contains(V + "bt_select_weapon (off)", screen);
        Assert.Contains(V + "bt_view_gen\n", screen);
    }

    [Fact]
    public void CityListFiltersSortsAndOpensACityReadOnly()
    {
        NewGame(1);
        const string V = M + "BoxCityView/", Rows = V + "board_city_list/group_item";
        // The 0.4 s wait lets the list fill. The list first shows only the viewing ruler's own
        // cities.
        Run("call BoxMasterView.Show LiuBe true", "click " + M + "BoxMasterView/bt_view_city", "wait 0.4");
        Assert.Equal(new[] { "北海", "平原" }, Names(Rows));
        Run("click " + V + "bt_view_all");
        // In chapter 1 the unfiltered list holds 9 cities.
        Assert.Equal("9", Text(V + "txt_total"));
        // Ruler button 1 limits the list to that ruler's cities.
        Run("click " + V + "group_bt_master/1");
        Assert.Equal(new[] { "許昌", "陳留" }, Names(Rows));
        // "#1" addresses the second row by index.
        Run("click " + Rows + "/#1");
        Assert.Equal("陳留", Text(M + "BoxCityInfo/txt_city_name"));
        // A city reached from another ruler's list opens read-only, so the money button is
        // disabled.
        Assert.Contains(M + "BoxCityInfo/bt_set_money (off)", Run("show"));
    }

    [Fact]
    public void CityInfoBuildsOncePerOpeningSellsForHalfAndNeedsTheMoney()
    {
        NewGame(1);
        const string I = M + "BoxCityInfo/group_construct/";
        MasterData me = Data.GetMasterData(MasterID.LiuBe);
        CityData city = Data.GetCityData(0);
        // The cost is read from CityData, so the test follows GetConCost. Slot 0 of the construct
        // group is the wall.
        int cost = city.GetConCost(ConstructID.Wall);
        Run("call BoxCityInfo.Show 0 true", "click " + I + "0/bt");
        // The confirm prompt shows the cost in red.
        Assert.Contains("護城河 <color=#c00000>" + cost + "</color> 兩", Run("show"));
        Run("click " + M + "BoxOnlyYesNo/bt_yes");
        Assert.True(city.has_construct[0]);
        Assert.Equal(5000 - cost, me.m_money);
        Assert.True(Find(I + "0/img").activeSelf);
        // After one build, a second build in the same opening of the box is refused.
        Run("click " + I + "1/bt");
        Assert.Contains("txt_msg: 每次只能進行一項建設", Run("show"));
        // Selling the same building is still allowed and refunds cost / 2 by integer division, so
        // an odd cost such as 301 gives back 150.
        Run("click " + I + "0/bt", "click " + M + "BoxOnlyYesNo/bt_yes");
        Assert.False(city.has_construct[0]);
        Assert.Equal(5000 - cost + cost / 2, me.m_money);
        me.m_money = 0;
        // Opening the box again resets the one-build limit. With no money, building slot 2 is
        // refused and nothing is built.
        Run("call BoxCityInfo.Show 0 true", "click " + I + "2/bt");
        Assert.Contains("txt_msg: 銀兩不足", Run("show"));
        Assert.False(city.has_construct[2]);
        // Hovering over the lord's name and clicking the info group opens that general's card.
        Run("mouse " + M + "BoxCityInfo/group_info_b/txt_gen_leader", "click " + M + "BoxCityInfo/group_info_b");
        Assert.Equal("關羽", Text(M + "BoxGenInfo/txt_gen_name"));
    }

    [Fact]
    public void MoneyAndSoldiersMoveBetweenRulerAndCityOnExit()
    {
        NewGame(1);
        MasterData me = Data.GetMasterData(MasterID.LiuBe);
        CityData city = Data.GetCityData(1);
        // Sliding to 0 does not move the money yet. The city still holds 6000 until the box is
        // closed.
        Run("call BoxCityInfo.Show 1 true", "click " + M + "BoxCityInfo/bt_set_money", "slide " + M + "BoxSetCityMoney/slider_money 0");
        Assert.Equal(6000, city.m_money);
        Run("click " + M + "BoxSetCityMoney/bt_exit");
        Assert.Equal(0, city.m_money);
        // On exit, all 6000 of the city's money goes to the ruler: 5000 + 6000 = 11000.
        Assert.Equal(11000, me.m_money);
        // A slider at 1 moves all of the ruler's soldiers into the city when the box is closed.
        Run("click " + M + "BoxCityInfo/bt_set_soldier", "slide " + M + "BoxSetCitySoldier/slider_soldier 1", "click " + M + "BoxSetCitySoldier/bt_exit");
        Assert.Equal(6600, city.m_soldier);
        Assert.Equal(0, me.m_soldier);
        // no general in the city: leaving asks, and the level it lost is reported
        Run("click " + M + "BoxCityInfo/bt_exit");
        Assert.Contains("txt_msg: 城內無守將，確定離開？", Run("show"));
        Run("click " + M + "BoxOnlyYesNo/bt_yes");
        Assert.False(Find(M + "BoxCityInfo").activeSelf);
        Assert.Contains("<color=#c00000>北海</color>從<color=#c00000>郡城</color>降格為<color=#c00000>鄉村</color>。", Data.m_game_message_city_down_list);
        me.m_money = 99999990;
        city.m_money = 100;
        // A slider at 1 would give the city 99999990 + 100, but the city's money is expected to
        // stop at 9999999.
        Run("call BoxSetCityMoney.Show 1", "slide " + M + "BoxSetCityMoney/slider_money 1", "click " + M + "BoxSetCityMoney/bt_exit");
        Assert.Equal(9999999, city.m_money);
    }

    [Fact]
    public void PostingGeneralsNeedsACityLord()
    {
        NewGame(1);
        const string D = M + "BoxSelectDefend/";
        CityData city = Data.GetCityData(1);
        Run("call BoxSelectDefend.Show 1");
        // The list offers the ruler's generals who are not yet posted.
        Assert.Equal(new[] { "諸葛亮", "張飛" }, Names(D + "board_gen_list/group_item"));
        // Zhang Fei is picked up from row #1 and dropped into defend slot 2. The slot stores his
        // general id, and his locate becomes the city id.
        Run("mouse " + D + "board_gen_list/group_item/#1", "click " + D + "area_drag_list", "mouse " + D + "group_defend_list/2", "click " + D + "area_drag_defend");
        Assert.Equal(1, city.m_gen_list[2]);
        Assert.Equal(1, Data.GetGenData(1).locate);
        Assert.Equal("張飛", Text(D + "group_defend_list/2"));
        // posted, he leaves the list, so he can't be posted twice
        Assert.Equal(new[] { "諸葛亮" }, Names(D + "board_gen_list/group_item"));
        Run("click " + D + "bt_exit");
        // Leaving is refused while slot 0, the lord's slot, is empty, and the box stays open.
        Assert.Contains("txt_msg: 請先指定城主", Run("show"));
        Assert.True(Find(D.TrimEnd('/')).activeSelf);
        // taking him out picks him up; dropped on the list he is back in it; then he is put down as the lord
        Run("click " + D + "area_drag_defend", "click " + D + "area_drag_list");
        Assert.Equal(new[] { "諸葛亮", "張飛" }, Names(D + "board_gen_list/group_item"));
        Run("mouse " + D + "board_gen_list/group_item/#1", "click " + D + "area_drag_list", "mouse " + D + "group_defend_list/0", "click " + D + "area_drag_defend", "click " + D + "bt_exit");
        // Only slot 0 holds him now, and slot 2 is back to -1. Picking him up from the defend list
        // emptied his old slot.
        Assert.Equal(new short[] { 1, -1, -1, -1, -1 }, city.m_gen_list);
        Assert.False(Find(D.TrimEnd('/')).activeSelf);
    }

    [Fact]
    public void GeneralListFiltersAndTheCardPagesThroughIt()
    {
        NewGame(1);
        const string V = M + "BoxGenView/", Rows = V + "board_gen_list/group_item";
        // The list first shows the opened ruler's generals.
        Run("call BoxGenView.Show LiuBe", "wait 0.4");
        Assert.Equal(new[] { "關羽", "張飛", "諸葛亮" }, Names(Rows));
        Run("click " + V + "bt_view_all");
        Assert.Equal("" + Data.gen_info.Count, Text(V + "txt_total"));
        // Ruler button 3 limits the list to that ruler's generals.
        Run("click " + V + "group_bt_master/3");
        Assert.Equal(new[] { "呂布", "華雄", "李儒" }, Names(Rows));
        Run("click " + Rows + "/#0");
        Assert.Equal("呂布", Text(M + "BoxGenInfo/txt_gen_name"));
        Assert.Equal("洛陽", Text(M + "BoxGenInfo/txt_locate"));
        // Paging down moves to the next row of the filtered list.
        Run("click " + M + "BoxGenInfo/bt_page_down");
        Assert.Equal("華雄", Text(M + "BoxGenInfo/txt_gen_name"));
        // Paging up twice from the second entry ends on the first entry, so paging up does not
        // wrap to the last one.
        Run("click " + M + "BoxGenInfo/bt_page_up", "click " + M + "BoxGenInfo/bt_page_up");
        Assert.Equal("呂布", Text(M + "BoxGenInfo/txt_gen_name"));
        // no general with that id: the card hides the photo and empties the bar
        Assert.Equal("called Show", Run("call BoxGenInfo.Show -1"));
        Assert.False(Find(M + "BoxGenInfo/img_gen").activeSelf);
        Assert.Equal(0, Find(M + "BoxGenInfo/img_hp_gen").GetComponent<Image>().fillAmount);
    }

    [Fact]
    public void AdvisorIsAppointedAndDismissed()
    {
        NewGame(1);
        const string T = M + "BoxSelectTeacher/";
        Run("call BoxMasterView.Show LiuBe true", "click " + M + "BoxMasterView/bt_select_teacher", "click " + T + "board_gen_list/group_item/#0");
        // Row #0 is general 2, who becomes the advisor.
        Assert.Equal(2, Data.GetMasterData(MasterID.LiuBe).id_teacher);
        Assert.Equal("諸葛亮", Text(T + "txt_gen_name"));
        Run("click " + T + "bt_exit", "wait 0.4");
        Assert.False(Find(M + "BoxSelectTeacher").activeSelf);
        Assert.Equal("諸葛亮", Text(M + "BoxMasterView/txt_teacher_name"));
        // Cancelling the advisor sets id_teacher back to -1.
        Run("click " + M + "BoxMasterView/bt_select_teacher", "click " + T + "bt_cancel_teacher");
        Assert.Equal(-1, Data.GetMasterData(MasterID.LiuBe).id_teacher);
    }

    [Fact]
    public void WeaponsMoveFromTheRulerToGeneralsAndBetweenThem()
    {
        NewGame(1);
        const string W = M + "BoxSelectWeapon/", Rows = W + "board_gen_list/group_item/";
        MasterData me = Data.GetMasterData(MasterID.LiuBe);
        // Weapon 5 is placed in the ruler's first slot before the box opens, so it is listed
        // first.
        me.m_id_weapon[0] = 5;
        Run("call BoxSelectWeapon.Show LiuBe");
        Assert.Equal(Data.GetWeaponData(5).name, Text(W + "group_weapon_list/0"));
        // with nothing dragged, a click on an empty slot changes nothing
        Run("mouse " + W + "group_weapon_list/5", "click " + W + "area_drag_list");
        // [..2] takes the first two slots. Slot 0 still holds 5 and slot 1 is still empty.
        Assert.Equal(new short[] { 5, -1 }, me.m_id_weapon[..2]);
        Assert.Equal(-1, me.m_id_weapon[5]);
        // The ids of the first two rows are kept now, because handing out the weapon can reorder
        // the rows.
        short first = Find(Rows + "#0").GetComponent<ItemGenList>().GetId(), second = Find(Rows + "#1").GetComponent<ItemGenList>().GetId();
        // the list is sorted by strength with the weapon, so a general's row can move
        string Row(short id) { return "mouse " + Rows + "#" + Find(Rows.TrimEnd('/')).transform.Cast<Transform>().ToList().FindIndex(t => t.GetComponent<ItemGenList>().GetId() == id); }
        // The weapon is picked up from ruler slot 0 and dropped on the first general.
        Run("mouse " + W + "group_weapon_list/0", "click " + W + "area_drag_list", Row(first), "click " + W + "area_drag_target");
        Assert.Equal(5, Data.GetGenData(first).m_weapon);
        Assert.Equal(-1, me.m_id_weapon[0]);
        // his weapon is picked up and handed to the next general
        Run(Row(first), "click " + W + "area_drag_target");
        Run(Row(second), "click " + W + "area_drag_target");
        Assert.Equal(-1, Data.GetGenData(first).m_weapon);
        Assert.Equal(5, Data.GetGenData(second).m_weapon);
        // and back to the ruler's slots
        Run(Row(second), "click " + W + "area_drag_target", "click " + W + "group_drag");
        Assert.Equal(-1, Data.GetGenData(second).m_weapon);
        Assert.Equal(5, me.m_id_weapon[0]);
        Assert.DoesNotContain("drag_name", Run("show"));
        // a list row past the last slot takes no click
        Transform extra = Object.Instantiate(Find(W + "group_weapon_list/0").transform, Find(W + "group_weapon_list").transform);
        // The clone is moved far below the existing rows.
        extra.localPosition = new Vector3(0, -400, 0);
        // The mouse is put over the clone by index. Clicking then must not pick anything up.
        Run("mouse " + W + "group_weapon_list/#10", "click " + W + "area_drag_list");
        Assert.DoesNotContain("drag_name", Run("show"));
    }

    [Fact]
    public void TrapsForSiegesTakeUpToTwoSlots()
    {
        NewGame(1);
        const string T = M + "BoxSelectTrap/";
        MasterData me = Data.GetMasterData(MasterID.LiuBe);
        // Traps 1, 3 and 4 fill the ruler's first three trap slots.
        me.m_id_trap[0] = 1; me.m_id_trap[1] = 3; me.m_id_trap[2] = 4;
        Run("call BoxSelectTrap.Show LiuBe");
        foreach (int i in new[] { 0, 1, 2 }) Run("mouse " + T + "group_trap_list/" + i, "click " + T + "area_drag_list");
        // Three entries are clicked, but only the first two get into the two use slots, as indexes
        // 0 and 1.
        Assert.Equal(new[] { 0, 1 }, me.m_trap_use_idx);
        // Use slot 1 holds list index 1, and that slot holds trap 3, so its name is shown.
        Assert.Equal(Data.GetTrapData(3).name, Text(T + "group_trap_use/1/txt_trap"));
        Run("mouse " + T + "group_trap_list/0", "click " + T + "area_drag_list");
        // Clicking list entry 0 again frees use slot 0 in place, and index 1 stays in slot 1
        // without moving.
        Assert.Equal(new[] { -1, 1 }, me.m_trap_use_idx);
        Run("mouse " + T + "group_trap_use/1", "click " + T + "area_drag_target");
        Assert.Equal(new[] { -1, -1 }, me.m_trap_use_idx);
        // Choosing and clearing traps for use does not change how many traps the ruler owns.
        Assert.Equal(3, me.GetNumTrap());
    }

    [Fact]
    public void SiegeForceTakesGeneralsAndSoldiersAndCancelMeansNoAttack()
    {
        NewGame(1);
        const string F = M + "BoxSelectAttCityGen/", Rows = F + "board_gen_list/group_item/";
        var box = BoxSelectAttCityGen.get();
        // Ground, and Water and Tree below, are passed as they stand.
        Run("call BoxSelectAttCityGen.Show LiuBe Ground");
        short a = Find(Rows + "#0").GetComponent<ItemGenList>().GetId(), b = Find(Rows + "#1").GetComponent<ItemGenList>().GetId();
        // The clicks on #1, #0, #1, #1 are expected to end with b in front of a.
        Run("click " + Rows + "#1", "click " + Rows + "#0", "click " + Rows + "#1", "click " + Rows + "#1");
        Run("slide " + F + "slider_soldier 0.5");
        // At half the slider, 1500 soldiers are shown for the fight.
        Assert.Equal("1500", Text(F + "txt_soldier_fight"));
        Run("click " + F + "bt_ok");
        Assert.Equal(new short[] { b, a, -1, -1, -1 }, box.id_select_gen_list);
        Assert.Equal(1500, box.num_fight_soldier);
        Run("call BoxSelectAttCityGen.Show LiuBe Water", "click " + F + "bt_exit");
        // Exit sets num_fight_soldier to 0, which stands for no attack.
        Assert.Equal(0, box.num_fight_soldier);
        // Decide chooses general 2 with 300 soldiers without any clicks. The box then closes by
        // itself once AIController.m_time_wait has passed.
        Run("call BoxSelectAttCityGen.Show LiuBe Tree", "call BoxSelectAttCityGen.Decide 2 300");
        Assert.Equal(new short[] { 2, -1, -1, -1, -1 }, box.id_select_gen_list);
        Assert.Equal("諸葛亮", Text(F + "group_select_gen/0"));
        Run("wait " + (AIController.m_time_wait + 0.1f));
        Assert.False(Find(F.TrimEnd('/')).activeSelf);
    }

    [Fact]
    public void PickersChooseAGeneralOrARuler()
    {
        NewGame(1);
        // Lowering general 2's hp is expected to put him at the top of the heal list.
        Data.GetGenData(2).m_hp = 40;
        Run("call BoxChooseGen.ShowHeal LiuBe");
        Assert.Equal(new[] { "諸葛亮", "張飛" }, Names(M + "BoxChooseGen/board_gen_list/group_item"));
        Run("click " + M + "BoxChooseGen/board_gen_list/group_item/#0", "click " + M + "BoxChooseGen/bt_ok");
        Assert.Equal(2, BoxChooseGen.get().id_gen_select);
        // With 300 taken from his hp, general 4 is the only entry ShowDie lists.
        Data.GetGenData(4).AddHp(-300);
        Run("call BoxChooseGen.ShowDie", "call BoxChooseGen.Decide 4");
        Assert.Equal(new[] { "許褚" }, Names(M + "BoxChooseGen/board_gen_list/group_item"));
        Assert.Equal(4, BoxChooseGen.get().id_gen_select);

        Run("call BoxSelectGen.Show LiuBe 0", "click " + M + "BoxSelectGen/board_gen_list/group_item/#0", "click " + M + "BoxSelectGen/bt_ok");
        Assert.Equal(0, BoxSelectGen.get().id_select_gen);
        // Leaving SouSou's picker with exit sets the choice to -1.
        Run("call BoxSelectGen.Show SouSou", "click " + M + "BoxSelectGen/bt_exit");
        Assert.Equal(-1, BoxSelectGen.get().id_select_gen);

        Data.GetMasterData(MasterID.SonKen).MasterGameOver();
        Run("call BoxSelectMaster.Show LiuBe");
        string screen = Run("show");
        // The viewing ruler's button 0 and the button of SonKen, whose game is over, are expected
        // to be disabled.
        Assert.Contains(M + "BoxSelectMaster/group_bt/0 (off)", screen);
        Assert.Contains(M + "BoxSelectMaster/group_bt/2 (off)", screen);
        Run("click " + M + "BoxSelectMaster/group_bt/1");
        Assert.Equal(MasterID.SouSou, BoxSelectMaster.get().id_master);
        // Decide marks button 3 as pressed and closes the box after m_time_wait, leaving DonChow
        // as the choice.
        Run("call BoxSelectMaster.Show LiuBe", "call BoxSelectMaster.Decide DonChow");
        Assert.Contains(M + "BoxSelectMaster/group_bt/3 (pressed)", Run("show"));
        Run("wait " + (AIController.m_time_wait + 0.1f));
        Assert.False(Find(M + "BoxSelectMaster").activeSelf);
        Assert.Equal(MasterID.DonChow, BoxSelectMaster.get().id_master);
    }
}
