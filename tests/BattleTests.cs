/*
 * Battle tests drive the game through the host: they start a chapter, invoke boxes and GameData by
 * "call" commands, advance time with "wait", then check what is shown and how rulers, cities and
 * generals changed. A typical flow asks GameData for a fight's out values through Outs, hands the
 * same strings to the board that replays the fight, waits for it to close, then gives them to the
 * result box. The record tests skip the scene, call GameData directly after InitGame and reseed
 * Random per case, so each case is repeatable. Liu and Cao re-read the live master data on every
 * access.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BattleTests : HostTest
{
    const string M = "MainGame/";
    /// <summary>
    /// Fetched through GameData on every read, so assertions see the master as the latest command
    /// left him.
    /// </summary>
    MasterData Liu { get { return Data.GetMasterData(MasterID.LiuBe); } }
    MasterData Cao { get { return Data.GetMasterData(MasterID.SouSou); } }

    /// <summary>
    /// Names of the group's direct children whose own active flag is set, in child order; a child
    /// hidden only by an inactive parent still counts.
    /// </summary>
    static string[] Shown(string group) { return Find(group).transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray(); }

    /// <summary>What a call printed of its out parameters, by name.</summary>
    System.Collections.Generic.Dictionary<string, string> Outs(string call)
    {
        // Turns the host's reply to a call, space-separated name=value words, into a map:
        // "id_gen_win=1 hp_att=150" gives id_gen_win 1 and hp_att 150; a word without '=' or a
        // repeated name throws, and text after a second '=' is dropped.
        return Run("call " + call).Split(' ').ToDictionary(w => w.Split('=')[0], w => w.Split('=')[1]);
    }

    void Act(MasterID master, short city)
    {
        // GetOtherCityAct's printed out values become Show's arguments in the order Values yields
        // them, so the board is set up from what the rules allow at that city.
        Run("call BoxSelectCityAct.Show " + string.Join(" ", Outs("GameData.GetOtherCityAct " + master + " " + city).Values));
    }

    [Fact]
    public void AtARivalsCityTheBoardShowsOnlyTheAllowedChoices()
    {
        NewGame(1);
        const string B = M + "BoxSelectCityAct/group_board/";
        Act(MasterID.LiuBe, 2);
        // TrimEnd drops the slash because Shown takes the group's own path; with money only
        // board_normal is visible, with four of its children active.
        Assert.Equal(new[] { "board_normal" }, Shown(B.TrimEnd('/')));
        Assert.Equal(4, Shown(B + "board_normal").Length);
        // A human click records the chosen action and closes the box at once, unlike the
        // computer's choice below.
        Run("click " + B + "board_normal/bt_go_field");
        Assert.Equal(CityActID.AttField, BoxSelectCityAct.get().id_cityact);
        Assert.False(Find(M + "BoxSelectCityAct").activeSelf);
        // With no money the no-pay board replaces the normal one, offering only these three
        // buttons in this child order.
        Liu.m_money = 0;
        Act(MasterID.LiuBe, 2);
        Assert.Equal(new[] { "board_nopay" }, Shown(B.TrimEnd('/')));
        Assert.Equal(new[] { "bt_go_sf", "bt_go_field", "bt_go_city" }, Shown(B + "board_nopay"));
        // The computer's Decide first shows its button pressed and leaves the box open; waiting a
        // tenth of a second past AIController.m_time_wait lets the delayed close happen before the
        // check.
        Run("call BoxSelectCityAct.Decide AttSF");
        Assert.Contains("button " + B + "board_nopay/bt_go_sf (pressed)", Run("show"));
        Run("wait " + (AIController.m_time_wait + 0.1f));
        Assert.False(Find(M + "BoxSelectCityAct").activeSelf);
        // The defending-city board has its own button, which records DefSelectCityBase.
        Run("call BoxSelectCityAct.ShowDefCity", "click " + B + "attcity/bt_go_defcity_base");
        Assert.Equal(CityActID.DefSelectCityBase, BoxSelectCityAct.get().id_cityact);
    }

    [Fact]
    public void OtherCityActFollowsGeneralsFriendshipMoneyAndSoldiers()
    {
        var data = GameData.get();
        data.InitGame(1);
        // Collects the four out flags as one row in a fixed order, pay, sf, field, take; the data
        // changes below accumulate, each case keeping the earlier ones.
        bool[] Choices(short city)
        {
            data.GetOtherCityAct(MasterID.LiuBe, city, out bool pay, out bool sf, out bool field, out bool take);
            return new[] { pay, sf, field, take };
        }
        Assert.Equal(new[] { true, true, true, true }, Choices(2));
        // a city without generals is simply entered, and so is one without a ruler
        Assert.Equal(new[] { false, false, false, true }, Choices(3));
        Assert.Equal(new[] { false, false, false, true }, Choices(8));
        // 499 soldiers in the city takes away only the field choice.
        data.GetCityData(2).m_soldier = 499;
        Assert.Equal(new[] { true, true, false, true }, Choices(2));
        // Friendship 100 with SouSou leaves paying as the only choice.
        data.GetMasterData(MasterID.LiuBe).SetFriendship(MasterID.SouSou, 100);
        Assert.Equal(new[] { true, false, false, false }, Choices(2));
        // With no money and no soldiers only sf remains.
        data.GetMasterData(MasterID.LiuBe).m_money = 0;
        data.GetMasterData(MasterID.LiuBe).m_soldier = 0;
        Assert.Equal(new[] { false, true, false, false }, Choices(2));
        // Setting locate to 0 on every general working for LiuBe leaves pay alone again, though
        // his money is still 0.
        foreach (var g in data.gen_info.Values.Where(g => g.work_id == MasterID.LiuBe)) g.locate = 0;
        Assert.Equal(new[] { true, false, false, false }, Choices(2));
    }

    [Fact]
    public void DuelIsReplayedThenItsResultTakesSoldiersHpAndExperience()
    {
        NewGame(1);
        GenData zhang = Data.GetGenData(1), xiahou = Data.GetGenData(3);
        CityData city = Data.GetCityData(2);
        // The record call prints its out values; the same strings go unchanged to the board and
        // the result, so all three describe one duel, whose final HP is the last entry of
        // m_record_pk_list.
        var said = Outs("GameData.MakePKRecord 1 3 false false");
        string win = said["id_gen_win"], hp_att = said["hp_att"], hp_def = said["hp_def"];
        var last = Data.m_record_pk_list.Last();
        // Winner 1 follows from HostTest's seed and NewGame's fixed steps; a change to either can
        // change it.
        Assert.Equal("1", win);
        Run("call BoxBoardPK.Show 1 3 " + win, "wait 1.5");
        Assert.Equal("張飛", Text(M + "BoxBoardPK/img_gen_att/txt_name"));
        // The talk line must be one of SFTALK.txt's lines with its first character removed and
        // then trimmed.
        Assert.Contains(Text(M + "BoxBoardPK/img_gen_att/board_talk/txt_talk"), System.IO.File.ReadAllLines(System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources/GameData/Talk/SFTALK.txt")).Select(l => l.Substring(1).Trim()));
        Run("wait 40");
        Assert.False(Find(M + "BoxBoardPK").activeSelf);
        // The defender's HP bar is final HP over 200, checked to three decimals: 150 HP gives
        // 0.75.
        Assert.Equal(last.hp_def / 200f, Find(M + "BoxBoardPK/img_gen_def/img_hp").GetComponent<Image>().fillAmount, 3);
        Assert.Contains("music Musics/FJ-0" + us_music.Map, Run("show"));
        int soldiers = city.m_soldier, exp = zhang.m_exp;
        Run("call BoxResultSf.Show " + win + " 1 3 " + hp_att + " " + hp_def);
        // Every soldier leaving the city joins LiuBe, who starts with 3000: 120 taken gives 3120.
        int caught = soldiers - city.m_soldier;
        Assert.InRange(caught, 1, soldiers);
        Assert.Equal(3000 + caught, Liu.m_soldier);
        Assert.Equal(last.hp_att, zhang.m_hp);
        Assert.Equal(last.hp_def, xiahou.m_hp);
        Assert.InRange(zhang.m_exp - exp, 15, 20);
        // A win means no toll, so LiuBe's money stays at the starting 5000.
        Assert.Equal("免繳過路費", Text(M + "BoxResultSf/txt_att_pay_msg"));
        Assert.Equal(new[] { "win" }, Shown(M + "BoxResultSf/group_att_result"));
        Assert.Equal(new[] { "1" }, Shown(M + "BoxResultSf/group_def_team_name"));
        Assert.Equal(5000, Liu.m_money);
    }

    [Fact]
    public void DuelLostWithoutTheTollMakesAGeneralDefect()
    {
        NewGame(1);
        CityData city = Data.GetCityData(2);
        // The toll is read before any result is applied; a draw (-1) costs half of it by integer
        // division, so a toll of 301 costs 150.
        int toll = city.GetPassCost();
        Run("call BoxResultSf.Show -1 1 3 150 150");
        Assert.Equal("繳一半過路費 " + toll / 2, Text(M + "BoxResultSf/txt_att_pay_msg"));
        Assert.Equal(5000 - toll / 2, Liu.m_money);
        // With 100 left, a loss to general 3 asks double the toll but takes only the 100 held, and
        // the message shows 100.
        Liu.m_money = 100;
        Run("call BoxResultSf.Show 3 1 3 150 150");
        Assert.Equal("繳雙倍過路費 100", Text(M + "BoxResultSf/txt_att_pay_msg"));
        Assert.Equal(0, Liu.m_money);
        // After that loss LiuBe keeps one general, SouSou has three, and a game message tells of
        // the defection.
        Assert.Equal(1, Liu.NumHaveGen());
        Assert.Equal(3, Cao.NumHaveGen());
        Assert.Contains(Data.m_game_message_list, m => m.Contains("叛逃加入"));
    }

    [Fact]
    public void DuelRecordsEndAsTheirRulesSay()
    {
        var data = GameData.get();
        data.InitGame(1);
        // Each seed restarts both generals from the same HP, 200 down to 44 in steps of 4, while
        // the two flags cycle through their combinations.
        for (int seed = 0; seed < 40; seed++)
        {
            Random.InitState(seed);
            GenData a = data.GetGenData(1), d = data.GetGenData(3);
            a.m_hp = d.m_hp = 200 - seed * 4;
            data.MakePKRecord(1, 3, seed % 2 == 0, seed % 3 == 0, out short win, out int hp_att, out int hp_def);
            var records = data.m_record_pk_list;
            var last = records.Last();
            // The record list must hold only this call's rounds, between 1 and 29.
            Assert.InRange(records.Count, 1, 29);
            // a round won by more than 3 HP steps its winner forward and its loser back
            int before_att = 200 - seed * 4, before_def = before_att, step = 0;
            foreach (var r in records)
            {
                // Example: from 200/200 to 190/180 the defender lost 20 against 10, more than 3
                // more, so step becomes 1 and the round must carry (1, -1).
                int lost_att = before_att - r.hp_att, lost_def = before_def - r.hp_def;
                step += lost_def > lost_att + 3 ? 1 : lost_att > lost_def + 3 ? -1 : 0;
                Assert.Equal((step, -step), (r.step_att, r.step_def));
                (before_att, before_def) = (r.hp_att, r.hp_def);
            }
            // Only the attacker's HP out value is compared with the last round.
            Assert.Equal(last.hp_att, hp_att);
            // End rules in priority: both down is a draw; the attacker down or at step -5 gives
            // general 3; the defender likewise gives 1; otherwise a draw needs all 29 rounds and a
            // decision at least 10.
            if (last.hp_att <= 0 && last.hp_def <= 0) Assert.Equal(-1, win);
            else if (last.hp_att <= 0 || last.step_att <= -5) Assert.Equal(3, win);
            else if (last.hp_def <= 0 || last.step_def <= -5) Assert.Equal(1, win);
            else if (win == -1) Assert.Equal(29, records.Count);
            else Assert.True(records.Count >= 10);
        }
    }

    [Fact]
    public void FieldBattleOnItsTerrainThenLossesSkillsAndToll()
    {
        NewGame(1);
        GenData zhang = Data.GetGenData(1);
        CityData city = Data.GetCityData(2);
        var said = Outs("GameData.MakeFieldRecord 1 3 Tree false false");
        int win = int.Parse(said["id_gen_win"]), cost_att = int.Parse(said["cost_soldier_att"]), cost_def = int.Parse(said["cost_soldier_def"]);
        Run("call BoxBoardField.Show 1 3 " + win + " Tree " + cost_att + " " + cost_def, "wait 1");
        // After one second only the tree background of the board is active.
        Assert.Equal(new[] { "img_tree" }, Shown(M + "BoxBoardField/group_bk"));
        Run("wait 60");
        Assert.False(Find(M + "BoxBoardField").activeSelf);
        Assert.Contains("music Musics/FJ-0" + us_music.Map, Run("show"));
        // Snapshots taken before the result; the toll is read afterwards, from the city as the
        // result left it.
        int tree = zhang.war_tree, soldiers = city.m_soldier;
        Run("call BoxResultField.Show " + win + " 1 3 " + cost_att + " " + cost_def + " Tree");
        int toll = city.GetPassCost();
        Assert.Equal(3000 - cost_att, Liu.m_soldier);
        // The city cannot go below zero: 300 soldiers and cost_def 450 leave 0.
        Assert.Equal(System.Math.Max(0, soldiers - cost_def), city.m_soldier);
        // General 1 gains 1 to 3 in his Tree skill and loses 20 to 35 HP from 200.
        Assert.InRange(zhang.war_tree - tree, 1, 3);
        Assert.InRange(200 - zhang.m_hp, 20, 35);
        // Winner 1 pays nothing, winner 3 means double toll, anything else half toll.
        Assert.Equal(win == 1 ? 5000 : win == 3 ? 5000 - 2 * toll : 5000 - toll / 2, Liu.m_money);
        // cost_att 499 gives 71, 500 gives 70.
        Assert.Equal(cost_att < 500 ? 71 : 70, Liu.m_tran);
    }

    [Fact]
    public void FieldBattleAgainstBanditsChangesFame()
    {
        NewGame(1);
        var said = Outs("GameData.MakeFieldRecord 1 -1 Ground false false");
        int win = int.Parse(said["id_gen_win"]), cost_att = int.Parse(said["cost_soldier_att"]), cost_def = int.Parse(said["cost_soldier_def"]);
        Run("call BoxBoardField.Show 1 -1 " + win + " Ground " + cost_att + " " + cost_def, "wait 1");
        // Defender -1 is shown as 山賊 on the board.
        Assert.Equal("山賊", Text(M + "BoxBoardField/img_gen_def/txt_name"));
        Run("wait 60");
        Assert.False(Find(M + "BoxBoardField").activeSelf);
        Run("call BoxResultField.Show " + win + " 1 -1 " + cost_att + " " + cost_def + " Ground");
        // Against them the defending team group shows only its child named none, and no toll is
        // taken.
        Assert.Equal(new[] { "none" }, Shown(M + "BoxResultField/group_def_team_name"));
        if (win == 1) Assert.InRange(Liu.m_fame, 21, 23);
        else Assert.InRange(Liu.m_fame, 15, 17);
        Assert.Equal(5000, Liu.m_money);
    }

    [Fact]
    public void FieldRecordsPitPowersThatDecideTheWinner()
    {
        var data = GameData.get();
        data.InitGame(1);
        for (int seed = 0; seed < 30; seed++)
        {
            Random.InitState(seed);
            // Even seeds fight general 3; odd seeds fight -2, -1 or -3 (seeds 1, 3, 5), and the
            // terrain cycles through the first three FieldLWWID values.
            short def = (short)(seed % 2 == 0 ? 3 : -1 - seed % 3);
            data.MakeFieldRecord(1, def, (FieldLWWID)(seed % 3), seed % 4 == 0, seed % 5 == 0, out short win, out int cost_att, out int cost_def);
            Assert.InRange(cost_att, 0, 500);
            Assert.InRange(cost_def, 0, 500);
            // The side that lost fewer soldiers wins: cost_att 120 and cost_def 300 give 1, the
            // reverse gives the defender's id, equal losses give -1, which for defender -1 is also
            // its own win.
            Assert.Equal(cost_def > cost_att ? 1 : cost_att > cost_def ? def : (short)-1, win);
        }
    }

    [Fact]
    public void SiegeTakesTheForceThenHpExperienceSkillsAndFame()
    {
        NewGame(1);
        const string F = M + "BoxSelectAttCityGen/";
        // Gives LiuBe trap 2 in slot 0 with use index 0, so the force box lists its name.
        Liu.m_id_trap[0] = 2;
        Liu.m_trap_use_idx[0] = 0;
        // Picks the first two generals, moves the soldier slider to 1 and confirms; the box then
        // holds the chosen generals and soldier count.
        Run("call BoxSelectAttCityGen.Show LiuBe Ground", "click " + F + "board_gen_list/group_item/#0", "click " + F + "board_gen_list/group_item/#1",
            "slide " + F + "slider_soldier 1", "click " + F + "bt_ok");
        var force = BoxSelectAttCityGen.get();
        Assert.Equal(Data.GetTrapData(2).name, Text(F + "group_select_trap/0"));
        short[] gens = force.id_select_gen_list;
        CityData city = Data.GetCityData(2);
        int city_soldiers = city.m_soldier;
        // The generals go as one comma-joined argument; the three trailing flags follow the order
        // that Loss below names walls, down and up.
        var said = Outs("GameData.MakeAttCityRecord LiuBe 2 Ground " + string.Join(",", gens) + " " + force.num_fight_soldier + " true false false");
        var win = System.Enum.Parse<MasterID>(said["id_master_win"]);
        int cost_att = int.Parse(said["cost_soldier_att"]), cost_def = int.Parse(said["cost_soldier_def"]);
        // The board gets the garrison as it was before the record.
        Run("call BoxBoardAttCity.Show " + string.Join(",", gens) + " 2 " + win + " " + force.num_fight_soldier + " " + city_soldiers + " " + cost_att + " " + cost_def, "wait 60");
        Assert.False(Find(M + "BoxBoardAttCity").activeSelf);
        Assert.Contains("music Musics/FJ-0" + us_music.Map, Run("show"));
        int fame = Liu.m_fame, ground = Data.GetGenData(gens[0]).war_ground;
        Run("call BoxResultAttCity.Show " + win + " LiuBe 2 " + string.Join(",", gens) + " " + string.Join(",", city.m_gen_list) + " " + cost_att + " " + cost_def + " Ground");
        Assert.Equal(Data.GetGenData(gens[0]).name, Text(M + "BoxResultAttCity/group_att/0/txt_name"));
        Assert.Equal("夏侯惇", Text(M + "BoxResultAttCity/group_def/0/txt_name"));
        // The second attacker's HP is 200 minus the HP cost shown on his row.
        Assert.Equal(200 - int.Parse(Text(M + "BoxResultAttCity/group_att/1/txt_cost_hp")), Data.GetGenData(gens[1]).m_hp);
        Assert.InRange(Data.GetGenData(gens[0]).war_ground - ground, 1, 3);
        // Fame rises by 3 on a LiuBe win, falls by 2 on a SouSou win and stays on a draw.
        Assert.Equal(win == MasterID.LiuBe ? fame + 3 : win == MasterID.SouSou ? fame - 2 : fame, Liu.m_fame);
    }

    [Fact]
    public void SiegeRecordsCapLossesAndWallsAndTrapsWeigh()
    {
        var data = GameData.get();
        data.InitGame(1);
        MasterData liu = data.GetMasterData(MasterID.LiuBe);
        // Five slots with unused ones at -1, so generals 1 and 2 attack with 3000 soldiers.
        short[] gens = { 1, 2, -1, -1, -1 };
        int Loss(bool walls, bool down, bool up)
        {
            // Reseeding with 5 on every call makes runs differ only in the three flags.
            Random.InitState(5);
            data.MakeAttCityRecord(liu, 2, FieldLWWID.Ground, gens, 3000, walls, down, up, out MasterID win, out int cost_att, out int cost_def);
            Assert.InRange(cost_att, 0, 3000);
            Assert.InRange(cost_def, 0, data.GetCityData(2).m_soldier);
            // The side with more soldiers left wins and equal leaves MasterID.Null: 3000 - 900 =
            // 2100 against 1500 - 600 = 900 gives LiuBe.
            Assert.Equal(3000 - cost_att > data.GetCityData(2).m_soldier - cost_def ? MasterID.LiuBe
                : 3000 - cost_att < data.GetCityData(2).m_soldier - cost_def ? MasterID.SouSou : MasterID.Null, win);
            return cost_att;
        }
        // With walls, the up flag costs the attacker more than down; walls cost more than none.
        Assert.True(Loss(true, false, true) > Loss(true, true, false));
        Assert.True(Loss(true, false, false) > Loss(false, false, false));
        liu.m_id_trap[0] = 9;
        liu.m_trap_use_idx[0] = 0;
        Random.InitState(5);
        // Same seed with trap 9 in use, then with the slot's use index at -1; the trap must not
        // lower the defender's losses.
        data.MakeAttCityRecord(liu, 2, FieldLWWID.Ground, gens, 3000, true, false, false, out _, out int with_trap, out int def_with_trap);
        Random.InitState(5);
        liu.m_trap_use_idx[0] = -1;
        data.MakeAttCityRecord(liu, 2, FieldLWWID.Ground, gens, 3000, true, false, false, out _, out int _, out int def_without);
        Assert.True(def_with_trap >= def_without);
    }
}
