/*
 * Shows the outcome of a fight between an attacking and a defending general, and applies its
 * effects to the game data when it opens. Show reads both generals, their masters and the
 * defender's city, rolls experience, and computes hit point loss from the hit points left after
 * the fight. It then moves soldiers to the winner's side and settles a toll that depends on the
 * result. Finally it starts a timer that closes the panel. Access goes through the static instance
 * that Awake sets, so Awake must run before get() returns anything.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxResultSf : MonoBehaviour
{
    static BoxResultSf instance;

    [SerializeField] Transform group_att_team_name;
    [SerializeField] Transform group_att_result;

    [SerializeField] Text txt_att_gen_name;
    [SerializeField] Text txt_att_hp_down;
    [SerializeField] Text txt_att_exp_add;

    [SerializeField] Transform group_def_team_name;
    [SerializeField] Transform group_def_result;

    [SerializeField] Text txt_def_gen_name;
    [SerializeField] Text txt_def_hp_down;
    [SerializeField] Text txt_def_exp_add;

    [SerializeField] Text txt_att_pay_msg;

    [SerializeField] Button bt_close;

    /// <summary>
    /// Holds the winner id passed to the most recent Show.
    /// </summary>
    public short m_idgen_win;

    public static BoxResultSf get()
    {
        return instance;
    }

    void Awake()
    {
        instance = gameObject.GetComponent<BoxResultSf>();

        gameObject.SetActive(false);

        bt_close.onClick.AddListener(Close);
    }

    public void Show(short id_gen_win, short id_gen_att, short id_gen_def, int hp_att, int hp_def)
    {
        m_idgen_win = id_gen_win;
        // Moving the panel to the last sibling makes it draw above the other UI under the same
        // parent.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        // 抓資料
        GenData att_data = GameData.get().GetGenData(id_gen_att);
        MasterData att_master = GameData.get().GetMasterData(att_data.work_id);
        GenData def_data = GameData.get().GetGenData(id_gen_def);
        MasterData def_master = GameData.get().GetMasterData(def_data.work_id);
        CityData target_city = GameData.get().GetCityData(def_data.locate);

        // 琢磨一下 等級（兩人不同）
        int att_add_exp = Random.Range(0, 6) + 15;
        int def_add_exp = Random.Range(0, 6) + 15;

        // 琢磨一個生命
        int att_cost_hp = att_data.m_hp - hp_att;
        int def_cost_hp = def_data.m_hp - hp_def;

        SetTeamName(group_att_team_name, att_master.id);
        txt_att_gen_name.text = MyGameTool.get().StrShow(att_data.name);
        txt_att_hp_down.text = att_cost_hp + "";
        txt_att_exp_add.text = att_add_exp + "";

        SetTeamName(group_def_team_name, def_master.id);
        txt_def_gen_name.text = MyGameTool.get().StrShow(def_data.name);
        txt_def_hp_down.text = def_cost_hp + "";
        txt_def_exp_add.text = def_add_exp + "";

        // 計算城池
        bool is_empty_pay = false;
        // With no city the toll starts at 0, and the pay message below stays empty.
        int cost_move = target_city != null ? target_city.GetPassCost() : 0;

        if (id_gen_win == att_data.id)
        {
            // 攻擊者 勝利

            // 計算捉
            int num_catch = Random.Range(0, 300) + att_data.m_str;
            if (target_city != null)
            {
                if(num_catch > target_city.m_soldier)
                {
                    num_catch = target_city.m_soldier;
                }
                target_city.AddSoldier(-num_catch);
            }
            else
            {
                if (num_catch > def_master.m_soldier)
                {
                    num_catch = def_master.m_soldier;
                }
                def_master.AddSoldier(-num_catch);
            }
            att_master.AddSoldier(num_catch);
            // The array supplies, in order, the count, the general's name and the master's name
            // for the three @ marks.
            GameData.get().AddGameMessage("@ 名士兵仰慕@， 叛逃加入@軍。", new string[] { num_catch + "", att_data.name, att_master.name });


            // 過關了 免費
            cost_move = 0;

            SetResult(group_att_result, "win");
            SetResult(group_def_result, "lose");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(target_city != null ? "免繳過路費" : "");
        }
        else if (id_gen_win == def_data.id)
        {
            // 防守者 勝利

            // 計算捉
            int num_catch = Random.Range(0, 300) + def_data.m_str;
            if(num_catch > att_master.m_soldier)
            {
                num_catch = att_master.m_soldier;
            }
            att_master.AddSoldier(-num_catch);
            if (target_city != null)
            {
                target_city.AddSoldier(num_catch);
            }
            else
            {
                def_master.AddSoldier(num_catch);
            }
            GameData.get().AddGameMessage("@ 名士兵仰慕@， 叛逃加入@軍。", new string[] { num_catch + "", def_data.name, def_master.name });

            // 遇到防守者 加倍
            cost_move *= 2;

            // 計算錢
            if (cost_move > att_master.m_money)
            {
                is_empty_pay = true;
                cost_move = att_master.m_money;
            }

            SetResult(group_att_result, "lose");
            SetResult(group_def_result, "win");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(target_city != null ? "繳雙倍過路費 " + cost_move : "");
        }
        else
        {
            // 平手
            // 計算捉
            int num_catch = Random.Range(0, 300) + def_data.m_str;
            if (num_catch > att_master.m_soldier)
            {
                num_catch = att_master.m_soldier;
            }
            att_master.AddSoldier(-num_catch);
            if (target_city != null)
            {
                target_city.AddSoldier(num_catch);
            }
            else
            {
                def_master.AddSoldier(num_catch);
            }
            GameData.get().AddGameMessage("@ 名士兵仰慕@， 叛逃加入@軍。", new string[] { num_catch + "", def_data.name, def_master.name });

            // 過路費
            cost_move /= 2;

            // 計算錢
            if (cost_move > att_master.m_money)
            {
                is_empty_pay = true;
                cost_move = att_master.m_money;
            }

            SetResult(group_att_result, "draw");
            SetResult(group_def_result, "draw");
            txt_att_pay_msg.text = MyGameTool.get().StrShow(target_city != null ? "繳一半過路費 " + cost_move : "");
        }

        // 拿錢
        att_master.AddMoney(-cost_move);
        def_master.AddMoney(cost_move);

        // 改資料
        att_data.AddExp(att_add_exp);
        def_data.AddExp(def_add_exp);
        att_data.AddHp(-att_cost_hp);
        def_data.AddHp(-def_cost_hp);

        // 錢不夠走人
        if (is_empty_pay)
        {
            // Runs only when the toll used up all of the attacker's money, and passes the
            // defending master's id.
            att_master.GenExit(def_master.id);
        }

        // 時間
        float wait_time = GameData.GetMsgWaitTime();
        // Stopping the running coroutines first means that a repeated Show restarts the timer
        // instead of letting an older one close the new result. The panel waits twice the message
        // wait time.
        StopAllCoroutines();
        StartCoroutine(PlayAutoClose(wait_time * 2));
    }

    public void Close()
    {
        // Stops the auto-close coroutine, so a manual close leaves no timer pending.
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    void SetTeamName(Transform group_teamname, MasterID master_id)
    {
        // Ids outside 0 to 3 map to child index 4. Only the child whose index matches stays
        // active.
        int idx = (int)master_id;
        if (idx < 0 || idx >= 4)
        {
            idx = 4;
        }
        for (int i = 0; i < group_teamname.childCount; i++)
        {
            group_teamname.GetChild(i).gameObject.SetActive(idx == i);
        }
    }

    void SetResult(Transform group_result, string str)
    {
        foreach (Transform child in group_result)
        {
            // Shows only the child named "win", "lose" or "draw".
            child.gameObject.SetActive(child.name.Equals(str));
        }
    }

    IEnumerator PlayAutoClose(float wait_time)
    {
        yield return new WaitForSeconds(wait_time);
        Close();
    }
}
