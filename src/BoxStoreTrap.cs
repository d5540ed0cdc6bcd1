/*
 * Runs the trap shop for one master. Show restocks ten store slots with random trap ids, loads the
 * shop's talk lines once, and Refresh draws both the store list and the master's own traps. A
 * click on either list picks the nearest row and asks through BoxOnlyYesNo. On yes, DoStoreBuy or
 * DoMasterSell changes MasterData, counts the trade, checks for the cheat restock and redraws.
 * Decide replays the same sell-then-buy steps for the AI from a coroutine while board_noclick is
 * up. Leaving shows a farewell line and closes after a delay.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

////////////////////////////////////////////////////////////////////////////////
/// \class BoxStoreTrap
///
/// 商店
////////////////////////////////////////////////////////////////////////////////
public class BoxStoreTrap : MonoBehaviour
{
    private static BoxStoreTrap instance;
    [SerializeField] private ItemTalk item_talk;
    [SerializeField] private Transform group_store_list;
    [SerializeField] private Transform group_master_list;
    [SerializeField] private Button area_bt_store;
    [SerializeField] private Button area_bt_master;
    [SerializeField] private Button bt_exit;
    [SerializeField] private GameObject board_noclick;

    private bool origin_has_cursor = false;
    private MasterID m_master_id;
    private MasterData m_mdata = null;
    /// <summary>
    /// Trap ids for the ten store slots. A bought slot is set to -1, and Refresh and GoStoreBuy
    /// treat any slot whose lookup gives null as empty.
    /// </summary>
    public short[] id_store_item = new short[10];
    private List<string> m_talk_begin = new List<string>();  // 攻城機關-商店-配話
    private List<string> m_talk_end = new List<string>();  // 攻城機關-商店-離開配話
    private List<string> m_talk_no_money = new List<string>();  // 攻城機關-商店-買不起-配話
    private List<string> m_talk_no_space = new List<string>();  // 攻城機關-商店-無空間-配話
    /// <summary>
    /// Trades made since the last Show; only CheckIsSuperShop reads them.
    /// </summary>
    private int count_buy = 0;
    private int count_sell = 0;

    public static BoxStoreTrap get()
    {
        return instance;
    }

    private void Awake()
    {
        instance = gameObject.GetComponent<BoxStoreTrap>();
        gameObject.SetActive(false);

        area_bt_store.onClick.AddListener(OnClickBtStore);
        area_bt_master.onClick.AddListener(OnClickBtMaster);
        bt_exit.onClick.AddListener(OnBtCancel);
    }

    public void Show(MasterID master_id)
    {
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        // Talk lines are read from resources once and then reused. If the file holds no '0' lines,
        // this list stays empty and the file is reread on every Show.
        if(m_talk_begin.Count == 0)
        {
            ReadTalkData();
        }

        m_master_id = master_id;
        m_mdata = GameData.get().GetMasterData(m_master_id);
        item_talk.ShowBlue(GetRandString(m_talk_begin), true);

        for (int i = 0; i < id_store_item.Length; i++)
        {
            // Integer Random.Range excludes its upper bound, hence the +1 so ID_Store_Max can be
            // rolled. Every Show restocks all ten slots and resets both trade counts.
            id_store_item[i] = (short)Random.Range(TrapData.ID_Store_Min, TrapData.ID_Store_Max + 1);
        }
        
        count_buy = 0;
        count_sell = 0;
        Refresh();
    }

    public void Decide(List<int> idx_sell, List<int> idx_buy)
    {
        // The AI sells every index in idx_sell, then buys every index in idx_buy. Raising
        // board_noclick first matters: the yes callbacks in GoStoreBuy and GoMasterSell return at
        // once while it is active, so trades happen only through the explicit Do calls in
        // PlayAIThink.
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink(idx_sell, idx_buy));
    }

    private IEnumerator PlayAIThink(List<int> idx_sell, List<int> idx_buy)
    {
        if (GameData.option_showpc)
        {
            yield return new WaitForSeconds(AIController.m_time_wait);
        }

        foreach (int idx in idx_sell)
        {   // 賣
            GoMasterSell(idx);

            // 確定賣出兵器
            BoxOnlyYesNo.get().Decide(true);

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            // The trap at this index is read and removed by DoMasterSell, which makes no further
            // check of its own.
            DoMasterSell(idx);

            // 關閉
            BoxOnlyYesNo.get().Close();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
        }

        foreach (int idx in idx_buy)
        {   // 買
            GoStoreBuy(idx);

            // 確定買進兵器
            BoxOnlyYesNo.get().Decide(true);

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            // Called directly, so the money and space checks that sit only in GoStoreBuy's yes
            // callback are not made for AI purchases.
            DoStoreBuy(idx);

            // 關閉
            BoxOnlyYesNo.get().Close();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
        }

        // 離開
        OnBtCancel();

        // OnBtCancel has already started DelayClose. In the hidden path, a summary is shown only
        // if something was traded, and Close then stops DelayClose along with this coroutine. With
        // option_showpc, DelayClose does the closing after the message wait.
        if (!GameData.option_showpc)
        {
            if (idx_buy.Count > 0 || idx_sell.Count > 0)
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(2560f, 1920f);
                BoxGameMsg.get().Show("@進機關房買賣攻城機關", m_mdata.name, 1.0f);
                while (BoxGameMsg.get().gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            Close();
        }
    }

    private void Close()
    {
        // Master info is not refreshed here, because DoStoreBuy and DoMasterSell each refresh it
        // after every trade.
        StopAllCoroutines();
        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    private void OnBtCancel()
    {
        item_talk.ShowBlue(GetRandString(m_talk_end), false);
        StartCoroutine(DelayClose());
    }

    private IEnumerator DelayClose()
    {
        // Raising board_noclick during the farewell line also makes any still-open yes callback
        // return without trading.
        board_noclick.SetActive(true);
        yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        Close();
    }

    private void Refresh()
    {
        // Store rows past the ten slots, and slots whose id gives no trap data, are blanked and
        // hidden.
        for (int i = 0; i < group_store_list.childCount; i++)
        {
            Transform item_trap = group_store_list.GetChild(i);
            TrapData tdata = (i < id_store_item.Length) ? GameData.get().GetTrapData(id_store_item[i]) : null;

            if (tdata != null)
            {    // 顯示
                item_trap.Find("txt_trap").GetComponent<Text>().text = MyGameTool.get().StrShow(tdata.name);
                item_trap.Find("txt_money").GetComponent<Text>().text = tdata.m_price.ToString();
                item_trap.gameObject.SetActive(true);
            }
            else
            {    // 隱藏
                item_trap.Find("txt_trap").GetComponent<Text>().text = "";
                item_trap.Find("txt_money").GetComponent<Text>().text = "";
                item_trap.gameObject.SetActive(false);
            }
        }

        // Master rows take the master's trap at the same index and show its sell price, not the
        // store price.
        for (int i = 0; i < group_master_list.childCount; i++)
        {
            Transform item_trap = group_master_list.GetChild(i);
            TrapData tdata = m_mdata.GetTrapData(i);

            if (tdata != null)
            {    // 顯示
                item_trap.Find("txt_trap").GetComponent<Text>().text = MyGameTool.get().StrShow(tdata.name);
                item_trap.Find("txt_money").GetComponent<Text>().text = tdata.GetSellMoney().ToString();
                item_trap.gameObject.SetActive(true);
            }
            else
            {    // 隱藏
                item_trap.Find("txt_trap").GetComponent<Text>().text = "";
                item_trap.Find("txt_money").GetComponent<Text>().text = "";
                item_trap.gameObject.SetActive(false);
            }
        }
    }

    private void OnClickBtStore()
    {
        // One button covers the whole list, so the row is found by mouse distance. Indices past
        // the ten slots are ignored.
        int idx_click = FindClickListIdx(group_store_list);
        if (idx_click < 0 || idx_click >= id_store_item.Length)
        {
            return;
        }

        GoStoreBuy(idx_click);
    }

    private void GoStoreBuy(int idx_click)
    {
        TrapData tdata = GameData.get().GetTrapData(id_store_item[idx_click]);

        if (tdata == null)
        {
            return;
        }

        item_talk.Show("<color=#C01D17>" + tdata.name + "</color> 攻擊力 + <color=#C01D17>" + tdata.m_attack + "</color>\n"
            + "<color=#234C90>" + tdata.m_info + "</color>" + "\n主公是否決定購買？", false);

        // 選擇是否購買
        BoxOnlyYesNo.get().Show(delegate ()
        {  // yes
            // Checks run when yes is pressed, in this order: blocked input, price against current
            // money, then free trap space. Each failure only shows a talk line and leaves the shop
            // unchanged.
            if (board_noclick.activeSelf)
            {
                return;
            }
            if (m_mdata.m_money < tdata.m_price)
            {
                item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
                return;
            }
            if (!m_mdata.GetTrapIsHaveSpace())
            {
                item_talk.ShowBlue(GetRandString(m_talk_no_space), true);
                return;
            }
            DoStoreBuy(idx_click);
        }, delegate ()
        {  // no
            item_talk.Close();
        });
    }

    private void DoStoreBuy(int idx_click)
    {
        item_talk.Close();
        // The trap is looked up again before the slot is cleared to -1, which stops a second
        // purchase of that slot. No money or space check is made here.
        TrapData tdata = GameData.get().GetTrapData(id_store_item[idx_click]);
        id_store_item[idx_click] = -1;
        m_mdata.AddMoney(-tdata.m_price);
        m_mdata.AddTrapID(tdata.id);
        count_buy++;

        CheckIsSuperShop();
        Refresh();
        GameController.get().Refresh_master_info();
    }

    private void OnClickBtMaster()
    {
        int idx_click = FindClickListIdx(group_master_list);
        // The master list is bounded by the same ten used for the store slots.
        if (idx_click < 0 || idx_click >= id_store_item.Length)
        {
            return;
        }

        GoMasterSell(idx_click);
    }

    private void GoMasterSell(int idx_click)
    {
        TrapData tdata = m_mdata.GetTrapData(idx_click);

        if(tdata == null)
        {
            return;
        }

        item_talk.Show("<color=#C01D17>" + tdata.name + "</color> 攻擊力 + <color=#C01D17>" + tdata.m_attack + "</color>\n"
            + "<color=#234C90>" + tdata.m_info + "</color>" + "\n主公是否決定要賣？", false);

        // 選擇是否出售
        BoxOnlyYesNo.get().Show(delegate ()
        {  // yes
            if (board_noclick.activeSelf)
            {
                return;
            }
            DoMasterSell(idx_click);
        }, delegate ()
        {  // no
            item_talk.Close();
        });
    }

    private void DoMasterSell(int idx_click)
    {
        item_talk.Close();
        // The trap must be read before DelTrapIdx removes it, because its sell money is credited
        // afterwards.
        TrapData tdata = m_mdata.GetTrapData(idx_click);
        m_mdata.DelTrapIdx(idx_click);
        m_mdata.AddMoney(tdata.GetSellMoney());
        count_sell++;

        CheckIsSuperShop();
        Refresh();
        GameController.get().Refresh_master_info();
    }

    private void CheckIsSuperShop()
    {
        // count_buy can reach 10 only by buying all ten rolled slots, since a bought slot cannot
        // be bought again. Together with ten or more sales and an empty trap list, every slot
        // becomes ID_Cheat. Once a refilled slot is bought, the count passes 10 and this no longer
        // fires.
        if(count_buy == 10 && count_sell >= 10 && m_mdata.GetNumTrap() == 0)
        {
            for (int i = 0; i < id_store_item.Length; i++)
            {
                id_store_item[i] = TrapData.ID_Cheat;
            }
        }
    }

    private int FindClickListIdx(Transform group_find)
    {
        // The mouse is mapped through Camera.main into world space and compared with each row's
        // position. The nearest row wins even when the click is far from all rows, and -1 comes
        // back only for an empty group.
        Vector3 mouse_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        float find_dist = float.MaxValue;
        int find_idx = -1;

        for (int i = 0; i < group_find.childCount; i++)
        {
            Transform child_trans = group_find.GetChild(i);
            float dist = Vector3.Distance(mouse_pos, child_trans.position);
            if (dist < find_dist)
            {
                find_dist = dist;
                find_idx = i;
            }
        }

        return find_idx;
    }

    private void ReadTalkData()
    {
        // Each non-blank line not starting with '/' is sorted by its first character: '0' opening
        // lines, '2' farewells, '3' no money, '4' no space. Other first characters are dropped.
        // The rest of the line is trimmed, which also strips a carriage return left by splitting
        // on '\n'.
        string[] talk_list = (Resources.Load("GameData/Talk/TRAP") as TextAsset).text.Split('\n');

        m_talk_begin.Clear();
        m_talk_end.Clear();
        m_talk_no_money.Clear();
        m_talk_no_space.Clear();

        foreach (string one_talk in talk_list)
        {
            if (!one_talk.Trim().Equals(""))
            {
                if (!one_talk[0].Equals('/'))
                {
                    switch (one_talk[0])
                    {
                        case '0':
                            m_talk_begin.Add(one_talk.Substring(1).Trim());
                            break;
                        case '2':
                            m_talk_end.Add(one_talk.Substring(1).Trim());
                            break;
                        case '3':
                            m_talk_no_money.Add(one_talk.Substring(1).Trim());
                            break;
                        case '4':
                            m_talk_no_space.Add(one_talk.Substring(1).Trim());
                            break;
                    }
                }
            }
        }
    }

    private string GetRandString(List<string> str_list)
    {
        // An empty list returns an empty string instead of indexing. Integer Random.Range excludes
        // Count, so the index stays in range.
        if (str_list.Count == 0)
        {
            return "";
        }

        return str_list[Random.Range(0, str_list.Count)];
    }
}
