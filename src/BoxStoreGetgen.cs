/*
 * Runs a recruiting shop where a master may hire one of up to four randomly offered unemployed
 * officers. Show picks the offers, caches each price from GetGenCost and fills the slots through
 * Refresh. Clicking a slot leads to GoStoreBuy, which quotes the price in that slot's talk bubble
 * and opens a yes/no box whose yes branch calls DoStoreBuy. DoStoreBuy charges the master, assigns
 * the officer and closes the shop after a delay. Decide runs a purchase for a computer master with
 * board_noclick active, so the yes/no callbacks stay inert and PlayAIThink calls DoStoreBuy
 * itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// 挖人
public class BoxStoreGetgen : MonoBehaviour
{
    static BoxStoreGetgen instance;

    public static BoxStoreGetgen get()
    {
        return instance;
    }

    [SerializeField] Transform group_store_list;
    [SerializeField] Transform group_talk;
    [SerializeField] Button area_bt_store;
    [SerializeField] Button bt_exit;
    [SerializeField] GameObject board_noclick;

    bool origin_has_cursor;
    MasterID m_master_id;
    MasterData m_mdata;
    /// <summary>
    /// A slot value of -1 marks an empty slot; Refresh hides such a slot and GetGenCost prices it
    /// at -1.
    /// </summary>
    public short[] id_store_item = new short[4];    // 商品gen_id
    public int[] cost_store_item = new int[4];      // 商品價錢   // 快取值。不要一直計算。
    /// <summary>
    /// One talk bubble per slot, taken in order from group_talk's children.
    /// </summary>
    ItemTalk[] item_talk_list = new ItemTalk[4];

    void Awake()
    {
        instance = gameObject.GetComponent<BoxStoreGetgen>();
        gameObject.SetActive(false);

        area_bt_store.onClick.AddListener(OnClickBtStore);
        bt_exit.onClick.AddListener(OnBtCancel);

        // Bounded by both lengths, so with fewer than four talk children the trailing entries stay
        // null.
        for (int idx = 0; (idx<item_talk_list.Length) && (idx<group_talk.childCount); idx++) {
            item_talk_list[idx] = group_talk.GetChild(idx).GetComponent<ItemTalk>();
        }
    }

    public void Show(MasterID master_id)
    {
        // Re-centres the panel, undoing the off-screen offset that PlayAIThink applies while its
        // message shows.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        // Talk lines are loaded once, on the first Show.
        if (m_talk_right_a.Count == 0)
            ReadTalkData();

        m_master_id = master_id;
        m_mdata = GameData.get().GetMasterData(m_master_id);

        #region 更新 商品
        for (int idx = 0; idx < item_talk_list.Length; idx++)
            item_talk_list[idx].Close();
        List<short> gen_idx_list = new List<short>();
        foreach (KeyValuePair<short, GenData> pair_ite in GameData.get().gen_info) {
            GenData gen_obj = pair_ite.Value;
            // Only unemployed officers are offered; GenData.Locate_DIE excludes the rest.
            if (gen_obj.work_id != MasterID.Null)
                continue;
            if (gen_obj.locate == GenData.Locate_DIE)
                continue;
            gen_idx_list.Add(gen_obj.id);
        }
        // Draws without replacement, so the offers are distinct; when there are fewer than four
        // candidates, the remaining slots get -1.
        for (int idx = 0; idx < id_store_item.Length; idx++) {
            if (gen_idx_list.Count == 0) {
                id_store_item[idx] = -1;
                continue;
            }
            int rand_idx = UnityEngine.Random.Range(0, gen_idx_list.Count);
            id_store_item[idx] = gen_idx_list[rand_idx];
            gen_idx_list.RemoveAt(rand_idx);
        }
        // Prices are computed once per Show from the master's current fame and money.
        for (int idx = 0; idx < cost_store_item.Length; idx++)
            cost_store_item[idx] = GetGenCost(id_store_item[idx]);
        #endregion

        Refresh();
    }

    // 決策(share)
    public void Decide(int idx_buy)
    {
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink(idx_buy));
    }

    IEnumerator PlayAIThink(int idx)
    {
        // Waits only when the computer's turn is shown.
        if (GameData.option_showpc)
            yield return new WaitForSeconds(AIController.m_time_wait);

        // For a valid, filled slot, GoStoreBuy shows the quote and the yes/no box, the box
        // receives Decide(true) and is closed, and then DoStoreBuy is called directly, because
        // board_noclick makes the box's own callbacks return early. Any other idx leaves the shop
        // without buying.
        if (idx >= 0 && idx < id_store_item.Length && id_store_item[idx] >= 0) {
            GoStoreBuy(idx);
            BoxOnlyYesNo.get().Decide(true);
            if (GameData.option_showpc)
                yield return new WaitForSeconds(AIController.m_time_wait);
            BoxOnlyYesNo.get().Close();
            DoStoreBuy(idx);
        } else
            OnBtCancel();

        if (GameData.option_showpc == false) {  // 玩家的電腦 -> 遊戲會顯示訊息
            if (idx >= 0 && idx < id_store_item.Length && id_store_item[idx] >= 0) {
                // The panel is moved off-screen while the join message shows; Show re-centres it
                // next time.
                GetComponent<RectTransform>().anchoredPosition = new Vector2(2560f, 1920f);
                GenData gen_data = GameData.get().GetGenData(id_store_item[idx]);
                BoxGameMsg.get().Show("@加入@陣營", new string[] {gen_data.name, m_mdata.name}, 1.0f);
                while (BoxGameMsg.get().gameObject.activeSelf)
                    yield return null;
            }
            Close();
        }
    }

    void Close()
    {
        // Stops any pending DelayClose or computer-turn coroutine before hiding.
        StopAllCoroutines();
        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    void OnBtCancel()
    {
        for (int idx = 0; idx < item_talk_list.Length; idx++)
            item_talk_list[idx].Close();
        ItemTalk item_talk = null;
        // Makes up to 20 random picks for a filled slot to speak the farewell; if none is found,
        // as when every slot is empty, the shop closes without a line.
        for (int count_try = 0; count_try < 20; count_try++) {
            int idx_item = UnityEngine.Random.Range(0, id_store_item.Length);
            if (id_store_item[idx_item] < 0)
                continue;
            item_talk = item_talk_list[idx_item];
            break;
        }
        if (item_talk != null)
            item_talk.ShowBlue(GetRandString(m_talk_end), false);
        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        // Blocks clicks, which also makes the yes/no callbacks return early.
        board_noclick.SetActive(true);
        yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        Close();
    }

    // 刷新商品
    void Refresh()
    {
        // Iterates over the displayed slots; a slot beyond id_store_item or without officer data
        // is hidden.
        for (int idx = 0; idx < group_store_list.childCount; idx++) {
            Transform tran_item = group_store_list.GetChild(idx);
            GenData gen_data = (idx<id_store_item.Length)? GameData.get().GetGenData(id_store_item[idx]) : null;
            if (gen_data != null) {
                // 商品存在
                tran_item.GetComponent<Image>().sprite = Resources.Load<Sprite>(
                    GameData.GetGenPhotoPath(gen_data.id));
                tran_item.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(gen_data.name);
                tran_item.gameObject.SetActive(true);
            } else {
                // 商品[售完]
                tran_item.gameObject.SetActive(false);
            }
        }
    }

    // 欲購買 商品
    void OnClickBtStore()
    {
        // Takes the slot nearest the mouse. Hidden slots can be picked, and GoStoreBuy then
        // returns when the slot has no officer data.
        int idx_click = FindClickListIdx(group_store_list);
        if (idx_click < 0 || idx_click >= id_store_item.Length)
            return;
        GoStoreBuy(idx_click);
    }

    // 準備購買商品
    void GoStoreBuy(int idx_click)
    {
        GenData gen_data = GameData.get().GetGenData(id_store_item[idx_click]);
        if (gen_data == null)
            return; //防呆
        int cost_money = cost_store_item[idx_click];
        // Dialogue depends on hope_id: this master, none, or another master. This is the same
        // three-way split that GetGenCost uses for prices.
        List<string> list_start = (gen_data.hope_id == m_mdata.id)? m_talk_right_a :
            ((gen_data.hope_id == MasterID.Null)? m_talk_neutral_a : m_talk_wrong_a);
        List<string> list_end = (gen_data.hope_id == m_mdata.id)? m_talk_right_b :
            ((gen_data.hope_id == MasterID.Null)? m_talk_neutral_b : m_talk_wrong_b);
        ItemTalk item_talk = item_talk_list[idx_click];
        for (int idx_tk = 0; idx_tk < item_talk_list.Length; idx_tk++)
            item_talk_list[idx_tk].Close();
        // The quote is an opening line followed by a closing line whose '@' marks are replaced by
        // the price.
        item_talk.ShowBlue(GetRandString(list_start)
            + GetParamsMsg(GetRandString(list_end), ""+cost_money), false);
        BoxOnlyYesNo.get().Show(() => {
            if (board_noclick.activeSelf)
                return;     // 偵測是否要關閉BoxOnlyYesNo
            // Money is checked on confirmation, not when quoting.
            if (m_mdata.m_money < cost_money) {
                item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
                return;
            }
            DoStoreBuy(idx_click);
        }, () => {
            if (board_noclick.activeSelf)
                return;     // 偵測是否要關閉BoxOnlyYesNo
            item_talk.ShowBlue(GetRandString(m_talk_dont), true);
        });
    }

    // 執行購買商品
    void DoStoreBuy(int idx_click)
    {
        GenData gen_data = GameData.get().GetGenData(id_store_item[idx_click]);
        int cost_money = cost_store_item[idx_click];
        item_talk_list[idx_click].ShowBlue(GetRandString(m_talk_buy), true);

        m_mdata.AddMoney(-cost_money);
        // Setting work_id also keeps the officer out of future offers, since Show lists only
        // officers whose work_id is Null.
        gen_data.work_id = m_master_id;
        Refresh();
        GameController.get().Refresh_master_info();

        StartCoroutine(DelayClose());
    }

    // 取得 人才的市價
    int GetGenCost(short id_gen)
    {
        GenData gen_data = GameData.get().GetGenData(id_gen);
        if (gen_data == null)
            return -1;
        int result = 0;
        // Fame is mapped to a divisor: 0 gives 51, 1 to 150 gives fame + 50, 151 to 200 stays as
        // is, and above 200 gives 200. Higher fame therefore lowers the price.
        int compare_fame;     // 設定成 [51~200] 之間
        if (m_mdata.m_fame == 0)
            compare_fame = 51;
        else if (m_mdata.m_fame > 200)
            compare_fame = 200;
        else if (m_mdata.m_fame > 150)
            compare_fame = m_mdata.m_fame;
        else
            compare_fame = m_mdata.m_fame + 50;
        // Integer arithmetic. Example: m_str 80, m_iq 70, fame 100 (divisor 150) and money 20000.
        // An officer hoping for this master costs 150×1200/150 + 500 = 1700, an unaligned one 5000
        // + 1000 = 6000, and one hoping for another master 10000 + 2000 = 12000.
        if (gen_data.hope_id == MasterID.Null)
            result = (gen_data.m_str + gen_data.m_iq) * 5000 / compare_fame + m_mdata.m_money / 20;
        else if (gen_data.hope_id == m_mdata.id)
            result = (gen_data.m_str + gen_data.m_iq) * 1200 / compare_fame + m_mdata.m_money / 40;
        else
            result = (gen_data.m_str + gen_data.m_iq) * 10000 / compare_fame + m_mdata.m_money / 10;
        return result;
    }

    int FindClickListIdx(Transform group_find)
    {
        Vector3 pos_mouse = Camera.main
            .ScreenToWorldPoint(Input.mousePosition);
        float dis_shortest = float.MaxValue;
        // Stays -1 only when the group has no children.
        int idx_find = -1;
        for (int idx = 0; idx < group_find.childCount; idx++) {
            Transform tran_ite = group_find.GetChild(idx);
            float dis_ite = Vector3.Distance(pos_mouse, tran_ite.position);
            if (dis_ite < dis_shortest) {
                dis_shortest = dis_ite;
                idx_find = idx;
            }
        }
        return idx_find;
    }

    // 對話資料
    List<string> m_talk_right_a = new List<string>();
    List<string> m_talk_right_b = new List<string>();
    List<string> m_talk_wrong_a = new List<string>();
    List<string> m_talk_wrong_b = new List<string>();
    List<string> m_talk_neutral_a = new List<string>();
    List<string> m_talk_neutral_b = new List<string>();
    List<string> m_talk_no_money = new List<string>();
    List<string> m_talk_buy = new List<string>();
    List<string> m_talk_dont = new List<string>();
    List<string> m_talk_end = new List<string>();
    void ReadTalkData()
    {
        // In GETMAN, each line starts with a digit from 0 to 9 that selects one of the lists
        // above, in declaration order. Blank lines and lines starting with '/' are skipped.
        string str_all = (Resources.Load("GameData/Talk/GETMAN") as TextAsset).text;
        string[] str_line_list = str_all.Split('\n');
        m_talk_right_a.Clear();
        m_talk_right_b.Clear();
        m_talk_wrong_a.Clear();
        m_talk_wrong_b.Clear();
        m_talk_neutral_a.Clear();
        m_talk_neutral_b.Clear();
        m_talk_no_money.Clear();
        m_talk_buy.Clear();
        m_talk_dont.Clear();
        m_talk_end.Clear();
        foreach (string str_line in str_line_list) {
            if (str_line.Trim().Equals(""))
                continue;
            if (!str_line[0].Equals('/')) {
                switch (str_line[0]) {
                case '0':
                    m_talk_right_a.Add(str_line.Substring(1).Trim());
                    break;
                case '1':
                    m_talk_right_b.Add(str_line.Substring(1).Trim());
                    break;
                case '2':
                    m_talk_wrong_a.Add(str_line.Substring(1).Trim());
                    break;
                case '3':
                    m_talk_wrong_b.Add(str_line.Substring(1).Trim());
                    break;
                case '4':
                    m_talk_neutral_a.Add(str_line.Substring(1).Trim());
                    break;
                case '5':
                    m_talk_neutral_b.Add(str_line.Substring(1).Trim());
                    break;
                case '6':
                    m_talk_no_money.Add(str_line.Substring(1).Trim());
                    break;
                case '7':
                    m_talk_buy.Add(str_line.Substring(1).Trim());
                    break;
                case '8':
                    m_talk_dont.Add(str_line.Substring(1).Trim());
                    break;
                case '9':
                    m_talk_end.Add(str_line.Substring(1).Trim());
                    break;
                }
            }
        }
    }
    string GetRandString(List<string> str_list)
    {
        // An empty category yields an empty string.
        if (str_list.Count == 0)
            return "";
        return str_list[UnityEngine.Random.Range(0, str_list.Count)];
    }

    // 字串竦換參數
    public static string GetParamsMsg(string msg_no_params, string str_param)
    {
        // Every '@' is replaced by the coloured parameter: "a@b" with "5" gives
        // "a<color=#C01D17>5</color>b", and text without '@' comes back unchanged.
        string[] str_part_list = msg_no_params.Split('@');
        string result = "";
        for (int i = 0; i < str_part_list.Length; i++) {
            result += str_part_list[i];
            if (i < str_part_list.Length - 1)
                result += "<color=#C01D17>" + str_param + "</color>";
        }
        return result;
    }
}
