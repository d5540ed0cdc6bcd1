/*
 * Shows the outcome of an attack on a city as a popup and applies its effects to game data in the
 * same call. Show first blanks the attacker and defender rows. It then fills one row per listed
 * commander with a random HP loss and experience gain and applies those changes. Finally it picks
 * the win, lose or draw branch by comparing the winner with both masters, which settles fame and
 * the pass cost. Other code reaches the panel through get(), and each Show starts a timer that
 * closes it after twice the message wait time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxResultAttCity : MonoBehaviour {
    /// <summary>
    /// Set in Awake, so get() returns null until this object has woken; if several copies exist,
    /// the last one to wake is the one returned.
    /// </summary>
    private static BoxResultAttCity instance = null;
    [SerializeField]
    private Transform group_att_team_name;
    [SerializeField]
    private Transform group_att_result;
    [SerializeField]
    private Text txt_att_soldier_down;

    [SerializeField]
    private Transform group_def_team_name;
    [SerializeField]
    private Transform group_def_result;
    [SerializeField]
    private Text txt_def_soldier_down;

    [SerializeField]
    private Text txt_att_pay_msg;

    [SerializeField]
    private Transform group_att;
    [SerializeField]
    private Transform group_def;


    [SerializeField]
    private Button bt_close;
    public static BoxResultAttCity get() {
        return instance;
    }

    /// <summary>
    /// The panel hides itself as soon as it wakes, so it stays invisible until Show is called; the
    /// close listener is registered once per instance.
    /// </summary>
    private void Awake() {
        instance = gameObject.GetComponent<BoxResultAttCity>();
        gameObject.SetActive(false);
        bt_close.onClick.AddListener(delegate {
            Close();
        });
    }

    /// <summary>
    /// Negative entries in id_gen_att and id_gen_def count as empty slots, and ids whose GenData
    /// lookup returns null get no row. The same lww value goes to AddLww for every commander shown.
    /// </summary>
    public void Show(MasterID id_master_win, MasterID id_master_att, short id_city_def, short[] id_gen_att, short[] id_gen_def
        , int cost_soldier_att, int cost_soldier_def, FieldLWWID lww) {
        // Moving to the last sibling draws the panel above the other children of its parent.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        // city_data_def.m_owner is read right away, so id_city_def must name an existing city.
        CityData city_data_def = GameData.get().GetCityData(id_city_def);
        MasterData md_att = GameData.get().GetMasterData(id_master_att);
        MasterData md_def = GameData.get().GetMasterData(city_data_def.m_owner);
        // Blanking every row first keeps text from an earlier Show off the rows this battle leaves
        // unused.
        foreach (Transform row in group_att) {
            row.Find("txt_name").GetComponent<Text>().text = "";
            row.Find("txt_cost_hp").GetComponent<Text>().text = "";
            row.Find("txt_add_exp").GetComponent<Text>().text = "";
        }
        foreach (Transform row in group_def) {
            row.Find("txt_name").GetComponent<Text>().text = "";
            row.Find("txt_cost_hp").GetComponent<Text>().text = "";
            row.Find("txt_add_exp").GetComponent<Text>().text = "";
        }
        int count_att = 0;
        int count_def = 0;
        // Only non-negative ids count toward the experience share; for example {3, -1, 7} gives
        // count_att = 2.
        for (int i = 0; i < id_gen_att.Length; i++) {
            if (id_gen_att[i] < 0) {
                continue;
            }
            count_att++;
        }
        for (int i = 0; i < id_gen_def.Length; i++) {
            if (id_gen_def[i] < 0) {
                continue;
            }
            count_def++;
        }
        // Floor the count at 1 so the 20 / count divisions below never divide by zero when every
        // slot is empty.
        if (count_att == 0) {
            count_att = 1;
        }
        if (count_def == 0) {
            count_def = 1;
        }
        int row_idx = 0;

        // row_idx tracks the next free row, so rows stay packed even when skipped slots sit between
        // valid ids; group_att needs at least as many children as valid commanders.
        for (int i = 0; i < id_gen_att.Length; i++) {
            GenData gen_data = GameData.get().GetGenData(id_gen_att[i]);

            if (gen_data != null) {
                // Integer Random.Range excludes its upper bound, so HP loss falls in 20 to 40 and
                // the lww gain in 1 to 3.
                int cost_hp = Random.Range(0, 21) + 20;
                // Experience is 20 split evenly plus 0 or 1: with two commanders each gains 10 or
                // 11, and with three, integer division gives 6 or 7.
                int add_exp = Random.Range(0, 2) + 20 / count_att;
                int add_lww = Random.Range(0, 3) + 1;
                Transform row = group_att.GetChild(row_idx);
                row.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(gen_data.name);
                row.Find("txt_cost_hp").GetComponent<Text>().text = cost_hp.ToString();
                row.Find("txt_add_exp").GetComponent<Text>().text = add_exp.ToString();
                row_idx++;
                gen_data.AddExp(add_exp);
                gen_data.AddHp(-cost_hp);
                gen_data.AddLww(lww, add_lww);
            }
        }
        // Defender rows are filled from the top of group_def by the same rules as the attackers.
        row_idx = 0;

        for (int i = 0; i < id_gen_def.Length; i++) {
            GenData gen_data = GameData.get().GetGenData(id_gen_def[i]);
            if (gen_data != null) {
                int cost_hp = Random.Range(0, 21) + 20;
                int add_exp = Random.Range(0, 2) + 20 / count_def;
                int add_lww = Random.Range(0, 3) + 1;
                Transform row = group_def.GetChild(row_idx);
                row.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(gen_data.name);
                row.Find("txt_cost_hp").GetComponent<Text>().text = cost_hp.ToString();
                row.Find("txt_add_exp").GetComponent<Text>().text = add_exp.ToString();
                row_idx++;
                gen_data.AddExp(add_exp);
                gen_data.AddHp(-cost_hp);
                gen_data.AddLww(lww, add_lww);
            }
        }

        SetTeamName(group_att_team_name, md_att.id);
        txt_att_soldier_down.text = cost_soldier_att.ToString();

        SetTeamName(group_def_team_name, md_def.id);
        txt_def_soldier_down.text = cost_soldier_def.ToString();

        bool is_exit = false;
        // The outcome scales the city's pass cost: zero if the attacker wins, doubled if the
        // defender wins, halved and rounded down on a draw. A cost of 150 becomes 300 or 75.
        int pay_money = city_data_def.GetPassCost();
        // The winner is matched by master id. An id equal to neither master falls to the draw
        // branch, where fame is left alone. Otherwise the winner gains 3 fame, the loser loses 2,
        // and each change is logged as a game message.
        if (id_master_win == md_att.id) {
            pay_money = 0;
            md_att.AddFame(3);
            GameData.get().AddGameMessage("@聲望提昇 @ 點", new string[] { md_att.name, 3.ToString() });
            md_def.AddFame(-2);
            GameData.get().AddGameMessage("@聲望下降 @ 點", new string[] { md_def.name, 2.ToString() });
            SetResult(group_att_result, "win");
            SetResult(group_def_result, "lose");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(city_data_def != null ? "免繳過路費" : "");
        } else if (id_master_win == md_def.id) {
            pay_money *= 2;
            // The fee is capped at the attacker's money. With a fee of 300 and 200 on hand, 200 is
            // paid and is_exit is set; exactly enough money pays in full with no exit.
            if (pay_money > md_att.m_money) {
                is_exit = true;
                pay_money = md_att.m_money;
            }

            md_att.AddFame(-2);
            GameData.get().AddGameMessage("@聲望下降 @ 點", new string[] { md_att.name, 2.ToString() });
            md_def.AddFame(3);
            GameData.get().AddGameMessage("@聲望提昇 @ 點", new string[] { md_def.name, 3.ToString() });
            SetResult(group_att_result, "lose");
            SetResult(group_def_result, "win");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(
            city_data_def != null ? "繳雙倍過路費 " + pay_money.ToString() : "");
        } else {
            pay_money /= 2;
            if (pay_money > md_att.m_money) {
                is_exit = true;
                pay_money = md_att.m_money;
            }
            SetResult(group_att_result, "draw");
            SetResult(group_def_result, "draw");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(
            city_data_def != null ? "繳一半過路費 " + pay_money.ToString() : "");
        }
        // The capped fee moves from the attacker to the defending owner, and GenExit runs only
        // after that payment.
        if (city_data_def != null) {
            md_att.AddMoney(-pay_money);
            md_def.AddMoney(pay_money);
            if (is_exit) {
                md_att.GenExit(md_def.id);
            }
        }
        float wait_time = GameData.GetMsgWaitTime();
        // Stopping coroutines first cancels any timer left from an earlier Show, so only the
        // latest one closes the panel.
        StopAllCoroutines();
        StartCoroutine(PlayAutoClose(wait_time * 2));
    }
    public void Close() {
        // Stopping coroutines cancels the pending auto-close when the panel is shut early.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the child whose index equals the master id stays active. Ids outside 0 to 3 map to
    /// child 4, and if the group has fewer children, none stays visible.
    /// </summary>
    void SetTeamName(Transform group_teamname, MasterID master_id) {
        int id = (int)master_id;
        if (id < 0 || id >= 4) {
            id = 4;
        }
        for (int i = 0; i < group_teamname.childCount; i++) {
            group_teamname.GetChild(i).gameObject.SetActive(id == i);
        }

    }
    /// <summary>
    /// Only children named exactly str, such as "win", "lose" or "draw", stay active; all others
    /// are hidden.
    /// </summary>
    void SetResult(Transform group_result, string str) {
        foreach (Transform child in group_result) {
            child.gameObject.SetActive(child.name.Equals(str));
        }
    }
    IEnumerator PlayAutoClose(float wait_time) {
        yield return new WaitForSeconds(wait_time);
        Close();
    }

}
