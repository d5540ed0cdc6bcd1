/*
 * Tests the main game's shop boxes by running scripted host commands (call, mouse, click, release,
 * slide, wait, show) and then checking master and general data. Each test starts game 1 with
 * NewGame(1) and opens a box with "call X.Show". Player tests use LiuBe, who starts with 5000, and
 * click through the box. Computer tests use SouSou, who starts with 8000, and call Decide twice:
 * first with GameData.option_showpc on, where results appear only after waiting, and then with it
 * off, where a message line appears and the box closes quickly. Said and Holds match the box's
 * talk text against the category lines of a Talk file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StoreTests : HostTest
{
    /// <summary>
    /// Every confirmation goes through the shared yes/no box at YesNo, clicked after area_bt_store
    /// or area_bt_master.
    /// </summary>
    const string M = "MainGame/", YesNo = "MainGame/BoxOnlyYesNo/";
    /// <summary>
    /// These are looked up again on each access, so an assert always reads the master data as it is
    /// after the last Run.
    /// </summary>
    MasterData Me { get { return Data.GetMasterData(MasterID.LiuBe); } }
    MasterData Cao { get { return Data.GetMasterData(MasterID.SouSou); } }


    /// <summary>The text at path holds one of the Talk file's lines of that category.</summary>
    static void Said(string path, string file, char category) { Assert.True(Holds(path, file, category), path + ": " + Text(path)); }

    /// <summary>
    /// Reads the Talk file from the build output directory on each call. Lines that are only the
    /// category character are skipped. For each other line, the text after the category character
    /// is trimmed and cut at its first '@', and only that part is compared. So a line "3abc@x"
    /// passes when the shown text contains "abc".
    /// </summary>
    static bool Holds(string path, string file, char category)
    {
        return File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources/GameData/Talk/" + file + ".txt"))
            .Where(l => l.Length > 1 && l[0] == category).Any(l => Text(path).Contains(l.Substring(1).Trim().Split('@')[0]));
    }

    /// <summary>
    /// This is a static game option, so each test that turns it on switches it off again before its
    /// second Decide.
    /// </summary>
    static void Computer(bool shown) { GameData.option_showpc = shown; }

    [Fact]
    public void BankSplitsCashAndDepositOnLeaving()
    {
        NewGame(1);
        const string B = M + "BoxStoreBank/";
        Run("call BoxStoreBank.Show LiuBe");
        Assert.Equal("現在利息：10%", Text(B + "txt_info"));
        // The slider at 0.4 of the 5000 in hand marks 2000 for deposit. Cash still reads 5000
        // until bt_exit turns the marked amount into 3000 in hand and 2000 in the bank.
        Run("slide " + B + "slider_money 0.4");
        Assert.Equal("2000", Text(B + "txt_bank_money"));
        Assert.Equal(5000, Me.m_money);
        Run("click " + B + "bt_exit");
        Assert.Equal(3000, Me.m_money);
        Assert.Equal(2000, Me.bank_money);
    }

    [Fact]
    public void BankComputerDepositsAndWithdraws()
    {
        NewGame(1);
        Computer(true);
        // When the turn is shown, the deposit lands only after the animation: nothing has moved at
        // 0.5 s, but by 2.5 s 3000 is banked and 8000 has become 5000 in hand.
        Run("call BoxStoreBank.Show SouSou", "call BoxStoreBank.Decide 3000", "wait 0.5");
        Assert.Equal(0, Cao.bank_money);
        Run("wait 2");
        Assert.Equal(3000, Cao.bank_money);
        Assert.Equal(5000, Cao.m_money);
        Assert.False(Find(M + "BoxStoreBank").activeSelf);
        Computer(false);
        // In both runs the balance ends at Decide's argument. Going from 3000 to 1000 returns
        // 2000, so cash goes from 5000 to 7000.
        Run("call BoxStoreBank.Show SouSou", "call BoxStoreBank.Decide 1000");
        Assert.Contains("txt_msg: <color=#c00000>曹操</color>進入錢莊提款", Run("show"));
        Run("wait 2");
        Assert.Equal(1000, Cao.bank_money);
        Assert.Equal(7000, Cao.m_money);
        Assert.False(Find(M + "BoxStoreBank").activeSelf);
    }

    [Fact]
    public void BookRaisesTheChosenGeneralsSkillsForItsPrice()
    {
        NewGame(1);
        const string B = M + "BoxStoreBook/";
        GenData kongming = Data.GetGenData(2);
        // The asserts rely on row #1 of the general list being general 2.
        Run("call BoxStoreBook.Show LiuBe", "click " + B + "group_board_gen/board_gen_list/group_item/#1", "click " + B + "group_board_gen/bt_gen_ok");
        Said(B + "group_board_book/item_talk/txt_talk", "BOOKS", '0');
        // id_store_item holds the store's ids in row order, so element 0 is the book shown in row
        // 0 and bought below.
        BookData book = Data.GetBookData(BoxStoreBook.get().id_store_item[0]);
        int ground = kongming.war_ground, water = kongming.war_water;
        Run("mouse " + B + "group_board_book/group_store_list/0", "click " + B + "group_board_book/area_bt_store", "click " + YesNo + "bt_yes");
        Assert.Equal(5000 - book.m_price, Me.m_money);
        Assert.Equal(ground + book.m_ground, kongming.war_ground);
        Assert.Equal(water + book.m_water, kongming.war_water);
        Said(B + "group_board_book/item_talk/txt_talk", "BOOKS", '3');
        // After a purchase the box closes by itself once the closing talk has had 1.6 s.
        Run("wait 1.6");
        Assert.False(Find(B.TrimEnd('/')).activeSelf);
    }

    [Fact]
    public void BookComputerBuysWithAndWithoutShowingItsTurn()
    {
        NewGame(1);
        GenData xun = Data.GetGenData(5);
        Computer(true);
        // Decide 5 0 has general 5 read the row-0 book. Five seconds is long enough for the shown
        // turn to finish and charge SouSou's 8000.
        Run("call BoxStoreBook.Show SouSou", "call BoxStoreBook.Decide 5 0", "wait 5");
        BookData book = Data.GetBookData(BoxStoreBook.get().id_store_item[0]);
        Assert.Equal(8000 - book.m_price, Cao.m_money);
        Computer(false);
        int tree = xun.war_tree;
        // When the turn is not shown, the row-1 book's tree bonus is already applied as the
        // message appears, before any wait.
        Run("call BoxStoreBook.Show SouSou", "call BoxStoreBook.Decide 5 1");
        Assert.Contains("進入藏經閣閱覽兵書", Run("show"));
        Assert.Equal(tree + Data.GetBookData(BoxStoreBook.get().id_store_item[1]).m_tree, xun.war_tree);
        Run("wait 2");
        Assert.False(Find(M + "BoxStoreBook").activeSelf);
    }

    [Fact]
    public void CasinoPaysBowlFaceAndOddEvenAndGivesBackStakesOnLeaving()
    {
        NewGame(1);
        const string C = M + "BoxStoreCasino/";
        Run("call BoxStoreCasino.Show LiuBe");
        Said(C + "item_talk/txt_talk", "CASINO", '0');
        Run("wait 1.6");
        // Left releases over a cell stake money on it. Bet_odd is clicked twice.
        foreach (var cell in new[] { "bet_bowl_1", "bet_point_1", "bet_odd", "bet_odd" }) Run("mouse " + C + "group_bet_list/" + cell, "release left");
        // The right release, still over bet_odd, leaves 1000 there. The asserts show 3000 of the
        // 5000 on the table, with 2000 left in hand.
        Run("release right");
        Assert.Equal("1000", Text(C + "group_bet_list/bet_odd/txt_money"));
        Assert.Equal(2000, Me.m_money);
        // Twelve seconds cover the whole round, including payout.
        Run("click " + C + "bt_play", "wait 12");
        Transform dice = Find(C + "group_dice").transform;
        // Only one child of group_dice is active after the roll, and its name is the face number.
        int face = int.Parse(dice.Cast<Transform>().Single(t => t.gameObject.activeSelf).name);
        // The cast binds before the division, so x = -200 gives bowl 1, x = 0 gives bowl 2 and x =
        // 200 gives bowl 3.
        int bowl = (int)dice.localPosition.x / 200 + 2;
        // Winning bets pay 3000 for the bowl, 6000 for the face and 2000 for odd. For example,
        // bowl 1 with face 3 gives 2000 + 3000 + 2000 = 7000.
        Assert.Equal(2000 + (bowl == 1 ? 3000 : 0) + (face == 1 ? 6000 : 0) + (face % 2 == 1 ? 2000 : 0), Me.m_money);
        int money = Me.m_money;
        // A stake placed and not played is returned on leaving, so cash ends where it was before
        // it was placed.
        Run("mouse " + C + "group_bet_list/bet_even", "release left", "click " + C + "bt_exit", "wait 1.6");
        Assert.False(Find(C.TrimEnd('/')).activeSelf);
        Assert.Equal(money, Me.m_money);
    }

    [Fact]
    public void CasinoComputerPlaysOneRoundOnlyWhenShown()
    {
        NewGame(1);
        Computer(true);
        Run("call BoxStoreCasino.Show SouSou", "call BoxStoreCasino.Decide", "wait 1.6");
        // the player's clicks during the computer's turn place no bet: only the computer's 1000 is down
        Run("mouse " + M + "BoxStoreCasino/group_bet_list/bet_even", "release left");
        Assert.Equal(7000, Cao.m_money);
        // That makes 18 s in all from Decide, enough for the round and the box closing.
        Run("wait 16.4");
        Assert.False(Find(M + "BoxStoreCasino").activeSelf);
        // SouSou's single 1000 stake returns either nothing or one of the three payouts seen in
        // the player test.
        Assert.Contains(Cao.m_money - 7000, new[] { 0, 2000, 3000, 6000 });
        Computer(false);
        int money = Cao.m_money;
        Run("call BoxStoreCasino.Show SouSou", "call BoxStoreCasino.Decide");
        // When the turn is not shown, the computer skips the casino: the box is already closed and
        // cash is unchanged.
        Assert.False(Find(M + "BoxStoreCasino").activeSelf);
        Assert.Equal(money, Cao.m_money);
    }

    [Fact]
    public void TavernHiresAtItsPriceAfterRefusalAndBye()
    {
        NewGame(1);
        const string T = M + "BoxStoreGetgen/";
        var tavern = BoxStoreGetgen.get();
        Run("call BoxStoreGetgen.Show LiuBe");
        // Game 1's tavern offers generals 12 to 15 in some row order, so the test finds general
        // 12's row first.
        Assert.Equal(new short[] { 12, 13, 14, 15 }, tavern.id_store_item.OrderBy(i => i));
        int i = Array.IndexOf(tavern.id_store_item, (short)12);
        GenData pang = Data.GetGenData(12);
        Assert.Equal(pang.name, Text(T + "group_store_list/" + i + "/txt_name"));
        // he hopes for this ruler: (str + iq) * 1200 / (fame + 50) + money / 40
        Assert.Equal((pang.m_str + pang.m_iq) * 1200 / 70 + 5000 / 40, tavern.cost_store_item[i]);
        Run("mouse " + T + "group_store_list/" + i, "click " + T + "area_bt_store");
        // The asked price appears in red inside the selected general's talk.
        Assert.Contains("<color=#C01D17>" + tavern.cost_store_item[i] + "</color>", Text(T + "group_talk/" + i + "/txt_talk"));
        Said(T + "group_talk/" + i + "/txt_talk", "GETMAN", '0');
        // Saying no gives a category-8 line and leaves him unemployed.
        Run("click " + YesNo + "bt_no");
        Said(T + "group_talk/" + i + "/txt_talk", "GETMAN", '8');
        Assert.Equal(MasterID.Null, pang.work_id);
        // The row is still selected after the refusal, so clicking area_bt_store again asks a
        // second time.
        Run("wait 1.6", "click " + T + "area_bt_store", "click " + YesNo + "bt_yes");
        Assert.Equal(MasterID.LiuBe, pang.work_id);
        Assert.Equal(5000 - tavern.cost_store_item[i], Me.m_money);
        Said(T + "group_talk/" + i + "/txt_talk", "GETMAN", '7');
        Run("wait 1.6");
        Assert.False(Find(T.TrimEnd('/')).activeSelf);
        Run("call BoxStoreGetgen.Show LiuBe", "click " + T + "bt_exit");
        // Leaving gives a category-9 line in at least one of the four talk slots.
        Assert.Contains(Enumerable.Range(0, 4), k => Holds(T + "group_talk/" + k + "/txt_talk", "GETMAN", '9'));
    }

    [Fact]
    public void TavernComputerHiresWithAndWithoutShowingItsTurn()
    {
        NewGame(1);
        var tavern = BoxStoreGetgen.get();
        Computer(true);
        // Decide 0 hires the general in row 0 of the offer.
        Run("call BoxStoreGetgen.Show SouSou", "call BoxStoreGetgen.Decide 0", "wait 4");
        Assert.Equal(MasterID.SouSou, Data.GetGenData(tavern.id_store_item[0]).work_id);
        Assert.False(Find(M + "BoxStoreGetgen").activeSelf);
        Computer(false);
        // Any master can be shown here, not only LiuBe or SouSou.
        Run("call BoxStoreGetgen.Show DonChow", "call BoxStoreGetgen.Decide 1");
        Assert.Contains("陣營", Run("show"));
        Assert.Equal(MasterID.DonChow, Data.GetGenData(tavern.id_store_item[1]).work_id);
        Run("wait 2");
        Assert.False(Find(M + "BoxStoreGetgen").activeSelf);
    }

    [Fact]
    public void GymTrainsStrengthAtTheCostOfHp()
    {
        NewGame(1);
        const string G = M + "BoxStoreGym/";
        Run("call BoxStoreGym.Show LiuBe");
        // txt_info is space-separated with the fee as its second token, ending in 兩.
        int fee = int.Parse(Text(G + "txt_info").Split(' ')[1].TrimEnd('兩'));
        Assert.InRange(fee, 2000, 2900);
        GenData gen = Find(G + "board_gen_list/group_item/#0").GetComponent<ItemGenList>().GetData();
        int str = gen.m_str;
        Run("click " + G + "board_gen_list/group_item/#0", "click " + G + "bt_ok");
        // The gain is a 25th of the distance to 255, so str 80 gains 175 / 25 = 7 and becomes 87.
        Assert.Equal(str + (255 - str) / 25, gen.m_str);
        Assert.InRange(gen.m_hp, 175, 190);
        Assert.Equal(5000 - fee, Me.m_money);
        Said(G + "item_talk/txt_talk", "KONGFU", '2');
    }

    [Fact]
    public void GymComputerTrainsWithAndWithoutShowingItsTurn()
    {
        NewGame(1);
        GenData gen = Data.GetGenData(4);
        int str = gen.m_str;
        Computer(true);
        // Decide 4 trains general 4, with the same strength gain as the player's training.
        Run("call BoxStoreGym.Show SouSou", "call BoxStoreGym.Decide 4", "wait 4");
        Assert.Equal(str + (255 - str) / 25, gen.m_str);
        Assert.False(Find(M + "BoxStoreGym").activeSelf);
        Computer(false);
        Run("call BoxStoreGym.Show SouSou", "call BoxStoreGym.Decide 4");
        Assert.Contains("進入武館提昇武將武力", Run("show"));
        Run("wait 2");
        Assert.False(Find(M + "BoxStoreGym").activeSelf);
    }

    [Fact]
    public void ClinicHealsToFullForTheFee()
    {
        NewGame(1);
        const string H = M + "BoxStoreHeal/";
        Data.GetGenData(1).m_hp = 50;
        // Row #0 is general 1, who was hurt to 50 just above.
        Run("call BoxStoreHeal.Show LiuBe", "click " + H + "board_gen_list/group_item/#0", "click " + H + "bt_ok");
        Assert.Equal(200, Data.GetGenData(1).m_hp);
        // The fee is 500 plus a 20th of the 5000 in hand, which is 750 and leaves 4250.
        Assert.Equal(5000 - (500 + 5000 / 20), Me.m_money);
        Said(H + "item_talk/txt_talk", "DOCTOR", '2');
    }

    [Fact]
    public void ClinicComputerHealsWithAndWithoutShowingItsTurn()
    {
        NewGame(1);
        Data.GetGenData(4).m_hp = 30;
        Computer(true);
        Run("call BoxStoreHeal.Show SouSou", "call BoxStoreHeal.Decide 4", "wait 4");
        Assert.Equal(200, Data.GetGenData(4).m_hp);
        // The hp is reset so the unshown run has something to heal again.
        Data.GetGenData(4).m_hp = 30;
        Computer(false);
        Run("call BoxStoreHeal.Show SouSou", "call BoxStoreHeal.Decide 4");
        Assert.Contains("進入醫館治療受傷武將", Run("show"));
        Assert.Equal(200, Data.GetGenData(4).m_hp);
    }

    /// <summary>What each horse would pay on 1000: the odds, total over the horse's stakes.</summary>
    static int[] Payouts(string rows)
    {
        // Each row's total stake on that horse is read from its txt_total_bet text.
        var totals = Enumerable.Range(0, 5).Select(i => int.Parse(Text(rows + i + "/txt_total_bet"))).ToArray();
        // For example, a horse with 10000 of 50000 staked pays 5000 on a 1000 stake.
        return totals.Select(t => Mathf.FloorToInt((float)totals.Sum() / (float)t * 1000)).ToArray();
    }

    [Fact]
    public void HorseRacePaysTheOddsOnTheWinner()
    {
        NewGame(1);
        const string H = M + "BoxStoreHorse/", Rows = H + "group_info_list/";
        Run("call BoxStoreHorse.Show LiuBe");
        Said(H + "item_talk/txt_talk", "HORSE", '0');
        Run("wait 1.6");
        // Five left releases put 1000 on each horse and use up the whole 5000.
        for (int i = 0; i < 5; i++) Run("mouse " + Rows + i, "release left");
        Assert.Equal("1000", Text(Rows + "4/txt_my_bet"));
        Assert.Equal(0, Me.m_money);
        int[] payouts = Payouts(Rows);
        Run("click " + H + "bt_play", "wait 45");
        Assert.False(Find(H.TrimEnd('/')).activeSelf);
        // Only the winning horse pays, so final cash is exactly one of the five payouts.
        Assert.Contains(Me.m_money, payouts);
    }

    [Fact]
    public void HorseComputerBetsOnlyWhenShown()
    {
        NewGame(1);
        const string Rows = M + "BoxStoreHorse/group_info_list/";
        Computer(true);
        Run("call BoxStoreHorse.Show SouSou", "call BoxStoreHorse.Decide", "wait 1.5");
        // The computer stakes 1000 on exactly one horse, found by its txt_my_bet.
        int horse = Enumerable.Range(0, 5).Single(i => Text(Rows + i + "/txt_my_bet") == "1000");
        int payout = Payouts(Rows)[horse];
        Run("wait 45");
        Assert.False(Find(M + "BoxStoreHorse").activeSelf);
        // SouSou's 8000 minus the stake ends at 7000 if the horse loses, or 7000 plus its odds if
        // it wins.
        Assert.Contains(Cao.m_money, new[] { 7000, 7000 + payout });
        Computer(false);
        int money = Cao.m_money;
        Run("call BoxStoreHorse.Show SouSou", "call BoxStoreHorse.Decide");
        Assert.False(Find(M + "BoxStoreHorse").activeSelf);
        Assert.Equal(money, Cao.m_money);
    }

    [Fact]
    public void StrategiesAreBoughtIntoAFreeSlotAndGivenAway()
    {
        NewGame(1);
        const string S = M + "BoxStoreMethod/";
        Run("call BoxStoreMethod.Show LiuBe");
        Said(S + "item_talk/txt_talk", "METHOD", '0');
        MethodData method = Data.GetMethodData(BoxStoreMethod.get().id_store_item[0]);
        Run("mouse " + S + "group_store_list/0", "click " + S + "area_bt_store", "click " + YesNo + "bt_yes");
        Assert.Equal(method.id, Me.m_id_method[0]);
        Assert.Equal(5000 - method.m_price, Me.m_money);
        // A bought row disappears from the store list and shows up in the master's list instead.
        Assert.False(Find(S + "group_store_list/0").activeSelf);
        Assert.Equal(method.name, Text(S + "group_master_list/0/txt_name"));
        // Giving a strategy away empties its slot and refunds nothing.
        Run("mouse " + S + "group_master_list/0", "click " + S + "area_bt_master", "click " + YesNo + "bt_yes");
        Assert.Equal(0, Me.GetNumMethod());
        Assert.Equal(5000 - method.m_price, Me.m_money);
    }

    [Fact]
    public void StrategiesComputerBuysWithAndWithoutShowingItsTurn()
    {
        NewGame(1);
        Computer(true);
        // The comma list names two store rows, so two strategies are bought. The later Decide with
        // row 2 adds a third.
        Run("call BoxStoreMethod.Show SouSou", "call BoxStoreMethod.Decide 0 0,1", "wait 8");
        Assert.Equal(2, Cao.GetNumMethod());
        Assert.False(Find(M + "BoxStoreMethod").activeSelf);
        Computer(false);
        Run("call BoxStoreMethod.Show SouSou", "call BoxStoreMethod.Decide 0 2");
        Assert.Contains("到錦囊鋪購買錦囊妙計", Run("show"));
        Assert.Equal(3, Cao.GetNumMethod());
    }

    [Fact]
    public void BarracksRecruitAtTheVisitsPriceAndDischargeForMoney()
    {
        NewGame(1);
        const string B = M + "BoxStoreSoldier/";
        Run("call BoxStoreSoldier.Show LiuBe");
        // The rate is read after Show, because each visit sets its own price.
        int rate = BoxStoreSoldier.get().soldier_rate;
        Assert.Equal("每名士兵 " + rate + "兩", Text(B + "board_soldier_menu/txt_info"));
        // Half of the 5000 buys 2500 / rate soldiers. At rate 25 that would be 100 recruits, added
        // to the 3000 on hand.
        Run("click " + B + "board_soldier_menu/bt_add", "slide " + B + "board_add_soldier/slider_add_soldier 0.5");
        int recruits = 2500 / rate;
        Assert.Equal("" + recruits, Text(B + "board_add_soldier/txt_add_soldier"));
        Run("click " + B + "board_add_soldier/bt_add_ok");
        Assert.Equal(3000 + recruits, Me.m_soldier);
        Assert.Equal(5000 - recruits * rate, Me.m_money);
        // The new tran is whatever CityData.FindNewTran gives for the 3000 veterans joined by the
        // recruits.
        Assert.Equal(CityData.FindNewTran(3000, 70, recruits, 50), Me.m_tran);
        Run("call BoxStoreSoldier.Show LiuBe", "click " + B + "board_soldier_menu/bt_free", "slide " + B + "board_free_soldier/slider_free_soldier 0.1");
        // The slider at 0.1 discharges a tenth of the soldiers. Each is paid at this visit's rate,
        // which may differ from the first visit's.
        int rate2 = BoxStoreSoldier.get().soldier_rate, freed = (3000 + recruits) / 10, money = Me.m_money;
        Run("click " + B + "board_free_soldier/bt_free_ok");
        Assert.Equal(3000 + recruits - freed, Me.m_soldier);
        Assert.Equal(money + freed * rate2, Me.m_money);
    }

    [Fact]
    public void BarracksComputerRecruitsAndDischarges()
    {
        NewGame(1);
        Computer(true);
        // SouSou's 4000 soldiers gain 300, each paid at the visit's rate.
        Run("call BoxStoreSoldier.Show SouSou", "call BoxStoreSoldier.Decide 300", "wait 4");
        Assert.Equal(4300, Cao.m_soldier);
        Assert.Equal(8000 - 300 * BoxStoreSoldier.get().soldier_rate, Cao.m_money);
        Computer(false);
        // A negative count discharges that many instead of recruiting them.
        Run("call BoxStoreSoldier.Show SouSou", "call BoxStoreSoldier.Decide -100");
        Assert.Contains("txt_msg: <color=#c00000>曹操</color>退伍士兵 <color=#c00000>100</color> 員", Run("show"));
        Run("wait 2");
        Assert.Equal(4200, Cao.m_soldier);
        Assert.False(Find(M + "BoxStoreSoldier").activeSelf);
    }

    [Fact]
    public void SiegeMachinesAreBoughtAndSoldAtTwoThirds()
    {
        NewGame(1);
        const string T = M + "BoxStoreTrap/";
        Run("call BoxStoreTrap.Show LiuBe");
        Said(T + "item_talk/txt_talk", "TRAP", '0');
        TrapData trap = Data.GetTrapData(BoxStoreTrap.get().id_store_item[3]);
        Run("mouse " + T + "group_store_list/3", "click " + T + "area_bt_store", "click " + YesNo + "bt_yes");
        Assert.Equal(trap.id, Me.m_id_trap[0]);
        Assert.Equal(5000 - trap.m_price, Me.m_money);
        // The sale price uses integer division, so a 1000 machine would sell for 666.
        Assert.Equal("" + trap.m_price * 2 / 3, Text(T + "group_master_list/0/txt_money"));
        // This makes master slot 0 the one in use in the second use position, so the sale has a
        // use to clear.
        Me.m_trap_use_idx[1] = 0;
        Run("mouse " + T + "group_master_list/0", "click " + T + "area_bt_master", "click " + YesNo + "bt_yes");
        Assert.Equal(0, Me.GetNumTrap());
        // sold, it is out of use
        Assert.Equal(new[] { -1, -1 }, Me.m_trap_use_idx);
        Assert.Equal(5000 - trap.m_price + trap.m_price * 2 / 3, Me.m_money);
    }

    [Fact]
    public void SiegeMachinesComputerSellsThenBuys()
    {
        NewGame(1);
        var store = BoxStoreTrap.get();
        // SouSou gets trap 9 in slot 0 so the computer has something to sell.
        Cao.m_id_trap[0] = 9;
        Computer(true);
        Run("call BoxStoreTrap.Show SouSou");
        TrapData bought = Data.GetTrapData(store.id_store_item[2]);
        // Decide 0 2 sells slot 0 and buys row 2. The money asserts add trap 9's GetSellMoney and
        // subtract the new price.
        Run("call BoxStoreTrap.Decide 0 2", "wait 7");
        Assert.Equal(new short[] { bought.id }, Cao.m_id_trap.Where(t => t >= 0));
        Assert.Equal(8000 + Data.GetTrapData(9).GetSellMoney() - bought.m_price, Cao.m_money);
        Assert.False(Find(M + "BoxStoreTrap").activeSelf);
        Computer(false);
        // An empty list sells nothing. Buying row 0 gives SouSou a second machine.
        Run("call BoxStoreTrap.Show SouSou", "call BoxStoreTrap.Decide [] 0");
        Assert.Contains("進機關房買賣攻城機關", Run("show"));
        Assert.Equal(2, Cao.GetNumTrap());
    }

    [Fact]
    public void WeaponsAreBoughtWithinTheWorldsStockAndSoldAtTwoThirds()
    {
        NewGame(1);
        const string W = M + "BoxStoreWeapon/";
        Run("call BoxStoreWeapon.Show LiuBe");
        Said(W + "item_talk/txt_talk", "WEAPON", '0');
        var store = BoxStoreWeapon.get();
        var used = WeaponData.Num_using_list();
        // Stock is finite: for every weapon offered, the copies in use plus the copies on the
        // shelf stay within m_num.
        Assert.All(store.id_store_item.GroupBy(id => id), g => Assert.True(used[g.Key] + g.Count() <= Data.GetWeaponData(g.Key).m_num));
        // The cheapest of the ten rows is bought, so the 5000 surely covers it.
        int row = Enumerable.Range(0, 10).OrderBy(i => Data.GetWeaponData(store.id_store_item[i]).m_price).First();
        WeaponData weapon = Data.GetWeaponData(store.id_store_item[row]);
        Run("mouse " + W + "group_store_list/" + row, "click " + W + "area_bt_store");
        Said(W + "item_talk/txt_talk", "WEAPON", '1');
        Run("click " + YesNo + "bt_yes");
        Assert.Equal(weapon.id, Me.m_id_weapon[0]);
        Assert.Equal(5000 - weapon.m_price, Me.m_money);
        Run("mouse " + W + "group_master_list/0", "click " + W + "area_bt_master", "click " + YesNo + "bt_yes");
        Assert.Equal(0, Me.GetNumWeapon());
        Assert.Equal(5000 - weapon.m_price + weapon.m_price * 2 / 3, Me.m_money);
        // with three left in the world's stock, the other seven slots stay empty
        used = WeaponData.Num_using_list();
        // Every weapon's stock is set to exactly its copies in use, except weapon 0, which gets
        // three spare.
        foreach (var w in Data.weapon_info.Values) w.m_num = used[w.id] + (w.id == 0 ? 3 : 0);
        Run("call BoxStoreWeapon.Show LiuBe");
        Assert.Equal(new short[] { -1, -1, -1, -1, -1, -1, -1, 0, 0, 0 }, store.id_store_item.OrderBy(id => id));
    }

    [Fact]
    public void WeaponsComputerSellsThenBuys()
    {
        NewGame(1);
        var store = BoxStoreWeapon.get();
        // SouSou gets weapon 7 in slot 0 so the computer has something to sell.
        Cao.m_id_weapon[0] = 7;
        Computer(true);
        Run("call BoxStoreWeapon.Show SouSou");
        WeaponData bought = Data.GetWeaponData(store.id_store_item[1]);
        Run("call BoxStoreWeapon.Decide 0 1", "wait 7");
        Assert.Equal(new short[] { bought.id }, Cao.m_id_weapon.Where(w => w >= 0));
        Assert.Equal(8000 + Data.GetWeaponData(7).GetSellMoney() - bought.m_price, Cao.m_money);
        Computer(false);
        // This selling of slot 0 while buying row 0 leaves SouSou's weapon count at one.
        Run("call BoxStoreWeapon.Show SouSou", "call BoxStoreWeapon.Decide 0 0");
        Assert.Contains("進武器店買賣武器", Run("show"));
        Assert.Equal(1, Cao.GetNumWeapon());
    }

    [Fact]
    public void StoresRefuseWithoutRoomAndChangeNothing()
    {
        NewGame(1);
        // All ten slots of each kind are filled with id 0, and cash is made ample, so only the
        // lack of room can stop a purchase.
        for (int i = 0; i < 10; i++) { Me.m_id_weapon[i] = 0; Me.m_id_trap[i] = 0; Me.m_id_method[i] = 0; }
        Me.m_money = 99999;
        foreach (var (store, rows, file) in new[] { ("BoxStoreWeapon", "group_store_list", "WEAPON"), ("BoxStoreTrap", "group_store_list", "TRAP"), ("BoxStoreMethod", "group_store_list", "METHOD") })
        {
            Run("call " + store + ".Show LiuBe", "wait 1.6", "mouse " + M + store + "/" + rows + "/0", "click " + M + store + "/area_bt_store", "click " + YesNo + "bt_yes");
            // Each box answers with its no-room line, which is category 4 in the trap file and
            // category 5 in the other two.
            Said(M + store + "/item_talk/txt_talk", file, file == "TRAP" ? '4' : '5');
            Assert.Equal(99999, Me.m_money);
            Run("click " + M + store + "/bt_exit", "wait 1.6");
        }
    }

    [Fact]
    public void StoresRefuseWithoutMoneyAndChangeNothing()
    {
        NewGame(1);
        Me.m_money = 0;
        // General 1 is hurt so that the clinic has something to charge for.
        Data.GetGenData(1).m_hp = 50;
        foreach (var (store, file, category) in new[] { ("BoxStoreWeapon", "WEAPON", '4'), ("BoxStoreTrap", "TRAP", '3'), ("BoxStoreMethod", "METHOD", '4') })
        {
            Run("call " + store + ".Show LiuBe", "wait 1.6", "mouse " + M + store + "/group_store_list/0", "click " + M + store + "/area_bt_store", "click " + YesNo + "bt_yes");
            Said(M + store + "/item_talk/txt_talk", file, category);
            Run("click " + M + store + "/bt_exit", "wait 1.6");
        }
        foreach (var (store, file) in new[] { ("BoxStoreGym", "KONGFU"), ("BoxStoreHeal", "DOCTOR") })
        {
            // Unlike the item stores, the gym and clinic stay open after refusing.
            Run("call " + store + ".Show LiuBe", "click " + M + store + "/board_gen_list/group_item/#0", "click " + M + store + "/bt_ok");
            Said(M + store + "/item_talk/txt_talk", file, '1');
            Assert.True(Find(M + store).activeSelf);
        }
        Assert.Equal(50, Data.GetGenData(1).m_hp);
        Run("call BoxStoreCasino.Show LiuBe", "wait 1.6", "mouse " + M + "BoxStoreCasino/group_bet_list/bet_odd", "release left");
        // The color tags are stripped so that only the words are compared.
        Assert.Equal("主公您沒有銀兩了！", Text(M + "BoxStoreCasino/item_talk/txt_talk").Replace("<color=#234C90>", "").Replace("</color>", ""));
        // Every count and the cash are zero, which means no store took or gave anything.
        Assert.Equal(0, Me.GetNumWeapon() + Me.GetNumTrap() + Me.GetNumMethod() + Me.m_money);
    }
}
