/*
 * Shows the outcome of a field battle between two commanders as a popup and applies its effects in
 * the same Show call. A null defender record means the defender has no general. In that case the
 * team display falls back through MasterID.Null, a fixed name is shown, and only the attacker's
 * records change. Soldier losses go to the defender's city when the defender stands in one,
 * otherwise to its master. Money moves only when such a city exists, and fame changes only when
 * there is no defender general. The panel closes itself after twice the message wait time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxResultField : MonoBehaviour {
    private static BoxResultField instance=null;
    [SerializeField]
    private Transform group_att_team_name;
    [SerializeField]
    private Transform group_att_result;
    [SerializeField]
    private Text txt_att_soldier_down;
    [SerializeField]
    private Text txt_att_gen_name;
    [SerializeField]
    private Text txt_att_hp_down;
    [SerializeField]
    private Text txt_att_exp_add;

    [SerializeField]
    private Transform group_def_team_name;
    [SerializeField]
    private Transform group_def_result;
    [SerializeField]
    private Text txt_def_soldier_down;
    [SerializeField]
    private Text txt_def_gen_name;
    [SerializeField]
    private Text txt_def_hp_down;
    [SerializeField]
    private Text txt_def_exp_add;

    [SerializeField]
    private Text txt_att_pay_msg;


    [SerializeField]
    private Button bt_close;
    /// <summary>
    /// Holds -1 until the first Show, then keeps the last winner id; Close does not reset it.
    /// </summary>
    public short m_idgen_win = -1;
    public static BoxResultField get() {
        return instance;
    }

    private void Awake() {
        instance = gameObject.GetComponent<BoxResultField>();
        gameObject.SetActive(false);
        bt_close.onClick.AddListener(delegate {
            Close();
        });
    }

    public void Show(short id_gen_win,short id_gen_att,short id_gen_def, int cost_soldier_att, int cost_soldier_def,FieldLWWID lww) {
        m_idgen_win = id_gen_win;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        // Only the defender side is null-checked, so id_gen_att must resolve to a general whose
        // work_id names a master.
        GenData gen_data_att = GameData.get().GetGenData(id_gen_att);
        MasterData md_att = GameData.get().GetMasterData(gen_data_att.work_id);

        GenData gen_data_def = GameData.get().GetGenData(id_gen_def);
        MasterData md_def = ((gen_data_def != null) ? GameData.get().GetMasterData(gen_data_def.work_id) : null);

        // The defender's location is looked up as a city. When one is found, it bears the soldier
        // loss, any training gain and the pass-cost branch.
        CityData city_data_def = ((gen_data_def != null) ? GameData.get().GetCityData(gen_data_def.locate) : null);

        if (gen_data_def != null) {
            if (city_data_def == null) {
                md_def.AddSoldier(-cost_soldier_def);
            } else {
                city_data_def.AddSoldier(-cost_soldier_def);
            }
        }
        md_att.AddSoldier(-cost_soldier_att);

        // Each value is rolled separately for each side: experience 10 to 15, HP loss 20 to 35 and
        // lww gain 1 to 3, since the upper bound is excluded.
        int add_exp_att = Random.Range(0, 6) + 10;
        int add_exp_def = Random.Range(0, 6) + 10;
        int cost_hp_att = Random.Range(0,  16) + 20;
        int cost_hp_def = Random.Range(0, 16) + 20;
        int add_lww_att = Random.Range(1, 3 + 1);
        int add_lww_def = Random.Range(1, 3 + 1);


        SetTeamName(group_att_team_name, md_att.id);
        txt_att_gen_name.text = MyGameTool.get().StrShow(gen_data_att.name);
        txt_att_soldier_down.text = cost_soldier_att.ToString();
        txt_att_hp_down.text = cost_hp_att.ToString();
        txt_att_exp_add.text = add_exp_att.ToString();

        if (md_def != null) {
            SetTeamName(group_def_team_name, md_def.id);
        } else {
            SetTeamName(group_def_team_name, MasterID.Null);
        }
        txt_def_gen_name.text = MyGameTool.get().StrShow(gen_data_def != null ? gen_data_def.name : "山賊");
        txt_def_soldier_down.text = cost_soldier_def.ToString();
        txt_def_hp_down.text = cost_hp_def.ToString();
        txt_def_exp_add.text = add_exp_def.ToString();

        bool is_exit = false;
        // With no city, pay_money stays 0 in every branch, and the payment block below also
        // requires the city.
        int pay_money = ((city_data_def != null) ? city_data_def.GetPassCost() : 0);
        if (id_gen_win == id_gen_att) {
            pay_money = 0;
            SetResult(group_att_result, "win");
            SetResult(group_def_result, "lose");
            txt_att_pay_msg.text =MyGameTool.get().StrShow( (city_data_def != null) ? "免繳過路費" : "");
        } else if (id_gen_win == id_gen_def) {
            // Doubled and capped as in a city attack: a cost of 100 becomes 200, and an attacker
            // holding 150 pays 150 with is_exit set.
            pay_money *=2;
            if (pay_money > md_att.m_money) {
                is_exit = true;
                pay_money = md_att.m_money;
            }

            SetResult(group_att_result, "lose");
            SetResult(group_def_result, "win");
            txt_att_pay_msg.text =MyGameTool.get().StrShow( (city_data_def != null) ? "繳雙倍過路費 " + pay_money.ToString() : "");
        } else {
            pay_money /= 2;
            if (pay_money > md_att.m_money) {
                is_exit = true;
                pay_money = md_att.m_money;
            }
            SetResult(group_att_result, "draw");
            SetResult(group_def_result, "draw");
            txt_att_pay_msg.text =MyGameTool.get().StrShow( (city_data_def != null) ? "繳一半過路費 " + pay_money.ToString() : "");
        }

        // A loss under 500 soldiers adds 1 through AddTran: 499 counts, 500 does not. The
        // defender's share goes to its city if present, otherwise to its master, and to no one
        // when there is no defender general.
        if (cost_soldier_att < 500) {
            md_att.AddTran(1);
        }
        if (cost_soldier_def < 500) {
            if (city_data_def != null) {
                city_data_def.AddTran(1);
            } else if (gen_data_def != null) {
                md_def.AddTran(1);
            }
        }

        // The rolled values are applied after the labels are set, so the panel shows exactly what
        // was added or removed.
        gen_data_att.AddExp(add_exp_att);
        if (gen_data_def != null) {
            gen_data_def.AddExp(add_exp_def);
        }

        gen_data_att.AddHp(-cost_hp_att);
        if (gen_data_def != null) {
            gen_data_def.AddHp(-cost_hp_def);
        }

        gen_data_att.AddLww(lww, add_lww_att);
        if (gen_data_def != null) {
            gen_data_def.AddLww(lww, add_lww_def);
        }

        if (city_data_def != null) {
            md_att.AddMoney(-pay_money);
            md_def.AddMoney(pay_money);
            if (is_exit) {
                md_att.GenExit(md_def.id);
            }
        }else if (gen_data_def == null){
            if (id_gen_win == id_gen_att) {
                int add_fame = Random.Range(0, 3) + 1;
                md_att.AddFame(add_fame);
                GameData.get().AddGameMessage("@聲望提昇 @ 點", new string[] { md_att.name, add_fame.ToString() });
            } else {
                int add_fame = Random.Range(0, 3) + 3;
                md_att.AddFame(-add_fame);
                GameData.get().AddGameMessage("@聲望下降 @ 點", new string[] { md_att.name, add_fame.ToString() });
            }
        }

        float wait_time = GameData.GetMsgWaitTime();
        // Clearing earlier coroutines makes the latest Show's timer the only one that closes the
        // panel.
        StopAllCoroutines();
        StartCoroutine(PlayAutoClose(wait_time * 2));
    }
    public void Close() {
        StopAllCoroutines();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows only the child at the master's index; ids outside 0 to 3, which may include
    /// MasterID.Null, map to child 4.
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
