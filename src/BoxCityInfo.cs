/*
 * Shows one city's details in a singleton panel and lets the player buy or sell buildings when the
 * caller allows it. Show records the city, its owner, the level at opening and the build
 * permission, then calls Refresh to fill every label. Construct buttons are wired in Awake by
 * child order and go through OnBtConstruct, which asks for confirmation via BoxGameMsg and
 * BoxOnlyYesNo before changing money and buildings. Close passes the opening level and the current
 * level to CheckLevelChange and restores the cursor visibility saved in Show. OnBtExit may ask for
 * confirmation first when the city has no soldiers or no generals.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxCityInfo : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by get. The panel starts inactive, so Show has to turn it on.
    /// </summary>
    static BoxCityInfo instance;

    [SerializeField] Text txt_city_name;
    [SerializeField] Text txt_master_name;
    [SerializeField] Text txt_level;
    [SerializeField] Image img_leader;
    [SerializeField] Image img_hp_leader;
    [SerializeField] Text txt_leader_name;
    [SerializeField] Text txt_people;
    [SerializeField] Text txt_money;
    [SerializeField] Text txt_soldier;
    [SerializeField] Text txt_tran;
    [SerializeField] Text txt_month_tax;
    [SerializeField] Text txt_month_soldier;
    [SerializeField] Text txt_my_pay;
    [SerializeField] Text txt_people_add;
    [SerializeField] Text txt_pass_pay;
    [SerializeField] Text txt_num_gen;
    [SerializeField] Text txt_gen_leader;
    [SerializeField] Text txt_gen_teacher;
    [SerializeField] Text txt_gen_other_0;
    [SerializeField] Text txt_gen_other_1;
    [SerializeField] Text txt_gen_other_2;
    [SerializeField] Button group_info_b;
    [SerializeField] Transform group_construct;
    [SerializeField] Button bt_select_gen;
    [SerializeField] Button bt_set_soldier;
    [SerializeField] Button bt_set_money;
    [SerializeField] Button bt_exit;

    /// <summary>
    /// Cursor visibility saved by Show and put back by Close or Decide.
    /// </summary>
    bool origin_has_cursor;
    short m_id_city;
    CityData m_cdata;
    MasterData m_mdata;
    /// <summary>
    /// Level captured in Show, so that Close can hand both the old and the new level to
    /// CheckLevelChange.
    /// </summary>
    int m_lv_before;
    bool m_isCanBuild;
    /// <summary>
    /// Buildings bought since the last Show. Show resets it to 0, and any value above 0 blocks
    /// another purchase. Selling does not lower it.
    /// </summary>
    int m_numBuild;

    // =========================
    public static BoxCityInfo get()
    { return instance; }
    private void Awake()
    {
        instance = this.gameObject.GetComponent<BoxCityInfo>();
        this.gameObject.SetActive(false);
        int pro_idx = 0;
        // Each child gets a listener with its sibling index. idx is copied on every pass so each
        // lambda keeps its own value. The same index serves as the has_construct slot and the
        // ConstructID in Refresh and OnBtConstruct.
        foreach (Transform child in group_construct)
        {
            Button bt_construct = child.transform.Find("bt").GetComponent<Button>();
            int idx = pro_idx;
            bt_construct.onClick.AddListener(() => { OnBtConstruct(idx); });
            pro_idx++;
        }
        group_info_b.onClick.AddListener(OnBtGenList);
        bt_select_gen.onClick.AddListener(OnBtSelectGen);
        bt_set_soldier.onClick.AddListener(OnBtSetSoldier);
        bt_set_money.onClick.AddListener(OnBtSetMoney);
        bt_exit.onClick.AddListener(OnBtExit);
    }
    // ==============
    // is_can_build : 如果是我家的城 , 才能賣 , 才能買,才能訓兵 , 才能 募兵
    // 全國都 可以查詢一般資訊
    public void Show(short cityid, bool _is_can_build = false)
    {
        m_id_city = cityid;
        m_cdata = GameData.get().GetCityData(m_id_city);
        // Refresh copes with a null owner here by showing an empty master name.
        m_mdata = GameData.get().GetMasterData(m_cdata.m_owner);
        m_lv_before = m_cdata.GetLevel();
        m_isCanBuild = _is_can_build;
        m_numBuild = 0;
        //
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // Saved before the cursor is forced visible, so closing can restore the caller's setting.
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;

        BoxGenInfo.get().SetFun(null, null);
        Refresh();
    }
    public void Decide()
    {
        Cursor.visible = origin_has_cursor;
        Close();
    }

    // ==========
    void OnBtExit()
    {
        // 如果點選離開 , 檢查有沒有防守城的將軍 , 如果沒有, 提示玩家
        // 檢查 soldier 為 0 , 提示玩家 城內無兵力
        if (m_isCanBuild && m_cdata.m_soldier == 0)
        {
            // With no auto close, the question stays open. BoxOnlyYesNo runs Close only on Yes,
            // and the return keeps the panel open until then.
            BoxGameMsg.get().WaitAsk("城內無兵力，確定離開？");
            BoxOnlyYesNo.get().Show(Close, null);
            return;
        }
        // Only reached when the city has soldiers, so a city with neither soldiers nor generals
        // shows just the soldier prompt.
        if (m_isCanBuild && m_cdata.GetNumGen() == 0)
        {
            BoxGameMsg.get().WaitAsk("城內無守將，確定離開？");
            BoxOnlyYesNo.get().Show(Close, null);
            return;
        }

        Close();
    }

    // ===============
    void Close()
    {
        // Runs on every close, including after purchases and sales made while the panel was open.
        int lv_now = m_cdata.GetLevel();
        m_cdata.CheckLevelChange(m_lv_before, lv_now);

        this.gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    // ==============
    public void Refresh()
    {
        // Rebuilds every label from m_cdata and m_mdata. Show calls it, and so does each confirmed
        // buy or sell.
        txt_city_name.text = MyGameTool.get().StrShow(m_cdata.name);
        txt_master_name.text = MyGameTool.get().StrShow(m_mdata != null ? m_mdata.name : "");
        txt_level.text = MyGameTool.get().StrShow(m_cdata.GetNameLevel());

        //取得武將資料
        GenData leader_gen = GameData.get().GetGenData(m_cdata.m_gen_list[0]);
        // Slot 0 of m_gen_list is shown as the leader. When GetGenData returns null, the name is
        // left empty and the portrait is hidden.
        txt_leader_name.text = MyGameTool.get().StrShow(leader_gen != null ? leader_gen.name : "");

        if (leader_gen == null)
        {
            img_leader.gameObject.SetActive(false);
            img_hp_leader.fillAmount = 0;
        }
        else
        {
            img_leader.gameObject.SetActive(true);
            img_leader.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(leader_gen.id));

            // The float cast avoids integer division. For example, m_hp 30 with max_hp 100 gives
            // 0.3, which is not above 0.5, so the bar turns red.
            img_hp_leader.fillAmount = leader_gen.m_hp / (float)GenData.max_hp;
            img_hp_leader.color = img_hp_leader.fillAmount > 0.5f ? Color.white : Color.red;
        }

        txt_people.text = "" + m_cdata.m_people;
        txt_money.text = "" + m_cdata.m_money;
        txt_soldier.text = "" + m_cdata.m_soldier;
        txt_tran.text = "" + m_cdata.m_tran;

        txt_month_tax.text = "" + m_cdata.GetCityTax();
        txt_month_soldier.text = "" + m_cdata.GetCityRecruit();
        txt_my_pay.text = "" + m_cdata.GetCityOut();
        txt_people_add.text = "" + m_cdata.GetCityPopRate();
        txt_pass_pay.text = "" + m_cdata.GetPassCost();
        txt_num_gen.text = "" + m_cdata.GetNumGen();

        // -
        int pro_idx = 0;
        // Reads slots 0 to 4 of m_gen_list in this order, so the array must hold at least five
        // entries or the indexing throws.
        foreach (Text txt in new Text[]{ txt_gen_leader,txt_gen_teacher,txt_gen_other_0,txt_gen_other_1,txt_gen_other_2 } ) 
        {
            GenData src_gen = GameData.get().GetGenData(m_cdata.m_gen_list[pro_idx]);
            txt.text = MyGameTool.get().StrShow(src_gen != null ? src_gen.name : "");
            pro_idx ++;
        }

        pro_idx = 0;
        // Walks the construct entries in child order, matching the index mapping used by the
        // listeners from Awake. Each child must have children named img and txt_cost.
        foreach( Transform child in group_construct)
        {
            Transform img_origin = child.transform.Find("img");
            img_origin.gameObject.SetActive(m_cdata.has_construct[pro_idx]);

            Transform tr_cost = child.transform.Find("txt_cost");
            Text txt_cost = tr_cost.GetComponent<Text>();
            txt_cost.text = "" + m_cdata.GetConCost((ConstructID)pro_idx);

            pro_idx++;
        }

        // Only these three buttons are disabled. Construct buttons stay clickable, and
        // OnBtConstruct returns early on its own when building is not allowed.
        bt_select_gen.interactable = m_isCanBuild;
        bt_set_soldier.interactable = m_isCanBuild;
        bt_set_money.interactable = m_isCanBuild;
    }

    // =========================
    void OnBtConstruct(int idx)
    {
        if (!m_isCanBuild)
        {
            return;
        }

        // Effect texts indexed by the construct index. There are six entries, so group_construct
        // may have no more than six children.
        string[] str_effect = new string[]
        {
            "可增加城市防禦力","可增加城市的稅收","可加快人口的成長"
            ,"可以訓練士兵","可以進行徵兵","提升駐城武將智力"
        };


        int cost_money = m_cdata.GetConCost((ConstructID)idx);
        // Integer halving rounds down, so a cost of 75 sells for 37.
        int sell_money = cost_money / 2;
        if (!m_cdata.has_construct[idx])
        {
            // Allows one purchase per opening of the panel.
            if (m_numBuild > 0) 
            {
                BoxGameMsg.get().Show("每次只能進行一項建設", 1f); return;
            }
            //
            if (m_mdata.m_money < cost_money)
            {
                // Affordability is checked against the owner's money, not the city's.
                BoxGameMsg.get().Show("銀兩不足", 1f); return;
            }
            // GetParamsMsg replaces the @ in the prompt with this cost and shows it in red.
            string view_cost = "" + cost_money;
            BoxGameMsg.get().WaitAsk(
                CityData.GetNameCon(idx) + " @ 兩"
                + "\n" + str_effect[idx] + "\n是否確定興建？", view_cost);
            // All changes happen inside the Yes callback, so cancelling leaves money, buildings
            // and m_numBuild untouched.
            BoxOnlyYesNo.get().Show(() => 
            {
                    m_mdata.AddMoney(-cost_money);
                m_cdata.has_construct[idx] = true;
                m_numBuild++;
                this.Refresh();
                    // 改變囊中物 ( 省略處理 所有 情境下的 文字敘述 ) 
                    GameController.get().Refresh_master_info();
            }
            , null);
        }
        else
        {
            // Selling has no per-opening limit and refunds half the cost to the owner.
            string view_get_money = "" + sell_money;
            BoxGameMsg.get().WaitAsk(CityData.GetNameCon(idx) + " @ 兩"
                + "\n" + str_effect[idx] + "\n是否確定賣掉？", view_get_money);
            BoxOnlyYesNo.get().Show(() =>
            {
                m_mdata.AddMoney(sell_money);
                m_cdata.has_construct[idx] = false;
                Refresh();
                    // 改變囊中物 ( 省略處理 所有 情境下的 文字敘述 ) 
                    GameController.get().Refresh_master_info();
                }
            , null);
        }
        
    }

    // ==================
    void OnBtGenList()
    {
        // The slot is found by the child nearest the mouse, not by which child was hit, so the
        // child order under group_info_b must follow m_gen_list.
        int idx_click = FindClickListIdx(group_info_b.transform);
        if(idx_click < 0 || idx_click >= m_cdata.m_gen_list.Length) { return; }

        short gen_id = m_cdata.m_gen_list[idx_click];
        // A negative id opens nothing.
        if (gen_id < 0) { return; }
        BoxGenInfo.get().Show(gen_id);
    }
    void OnBtSelectGen()
    {
        BoxSelectDefend.get().Show(m_id_city); 
    }
    void OnBtSetSoldier()
    {
        BoxSetCitySoldier.get().Show(m_id_city);
    }
    void OnBtSetMoney()
    {
        BoxSetCityMoney.get().Show(m_id_city);
    }

    // ============
    int FindClickListIdx(Transform group_find)
    {
        // Converts the mouse position to world space with the main camera and returns the index of
        // the closest child, or -1 when there are no children. Because the comparison is strict, a
        // tie keeps the earlier child.
        Vector3 click_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float dis_min = float.MaxValue;
        int idx_min = -1;
        //
        for (int i = 0; i < group_find.childCount; i++)
        {
            Vector3 child_pos = group_find.GetChild(i).position;
            float dis = Vector3.Distance(click_pos, child_pos);
            //
            if (dis < dis_min)
            {
                dis_min = dis;
                idx_min = i;
            }
        }
        return idx_min;
    }
}
