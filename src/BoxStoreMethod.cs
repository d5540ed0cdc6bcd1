/*
 * Runs a shop where a master buys or gives away method items. Show fills ten store slots from
 * GameData's method table, weighted by each method's hit rate, and Refresh draws them next to the
 * master's own methods. A click picks the nearest row and asks for confirmation through
 * BoxOnlyYesNo; DoStoreBuy or DoMasterSell then change the master's money and methods and redraw.
 * Decide replays a list of purchases for a computer player, and board_noclick marks that mode so
 * the confirm callbacks do nothing. Close stops every coroutine on the panel and hides it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxStoreMethod : MonoBehaviour
{
    private static BoxStoreMethod instance;

    /// <summary>
    /// Method ids on sale, one per store row. A bought slot is set to -1.
    /// </summary>
    public short[] id_store_item = new short[10];
    [SerializeField] private ItemTalk item_talk;
    [SerializeField] private Transform group_store_list;
    [SerializeField] private Transform group_master_list;
    [SerializeField] private Button area_bt_store;
    [SerializeField] private Button area_bt_master;
    [SerializeField] private Button bt_exit;
    [SerializeField] private GameObject board_noclick;


    private bool origin_has_cursor;
    /// <summary>
    /// Set on each Show. Purchases and gifts apply to m_mdata.
    /// </summary>
    private MasterID m_master_id;
    private MasterData m_mdata;

    public static BoxStoreMethod get() { return instance; }
    private void Awake()
    {
        instance = gameObject.GetComponent<BoxStoreMethod>();
        gameObject.SetActive(false);
        area_bt_store.onClick.AddListener(OnClickBtStore);
        area_bt_master.onClick.AddListener(OnClickBtMaster);
        bt_exit.onClick.AddListener(OnBtCancel);
    }
    public void Show(MasterID master_id)
    {
        // Moved back to the origin because PlayAIThink can park the panel off screen.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        base.transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);
        if (m_talk_begin.Count == 0)
        {
            ReadTalkData();
        }
        m_master_id = master_id;
        m_mdata = GameData.get().GetMasterData(m_master_id);
        item_talk.ShowBlue(GetRandString(m_talk_begin), true);

        // Each slot draws an id in [0, len) and keeps it only if Random.Range(0, 11) ≤ m_hitrate;
        // otherwise i-- retries the same slot. Example: a hit rate of 3 keeps a draw of 0 to 3, a
        // 4 in 11 chance. The same id can fill more than one slot.
        int len = GameData.get().method_info.Count;
        for (int i= 0; i<id_store_item.Length;i++)
        {
            id_store_item[i] = (short)Random.Range(0, len);
            MethodData method_data = GameData.get().GetMethodData(id_store_item[i]);
            if(Random.Range(0, 11) > method_data.m_hitrate)
            {
                i--;
            }
        }
        Refresh();
    }
    /// <summary>
    /// Computer player entry. idx_buy holds store slot indexes; board_noclick is raised before
    /// PlayAIThink runs.
    /// </summary>
    public void Decide(List<int> idx_sell, List<int> idx_buy)
    {
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink(idx_sell, idx_buy));
    }
    private System.Collections.IEnumerator PlayAIThink(List<int> idx_sell, List<int> idx_buy)
    {
        if (GameData.option_showpc)
        {
            yield return new WaitForSeconds(AIController.m_time_wait);
        }

        // Each buy shows the normal prompt, then calls DoStoreBuy directly. The yes callback
        // returns at once while board_noclick is active, so the purchase is not applied a second
        // time. Pauses happen only when computer turns are shown.
        foreach (int idx in idx_buy)
        {
            GoStoreBuy(idx);
            BoxOnlyYesNo.get().Decide(true);
            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
            DoStoreBuy(idx);
            BoxOnlyYesNo.get().Close();
            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
        }
        OnBtCancel();
        if (!GameData.option_showpc)
        {
            // With computer turns hidden, the panel is moved off screen while a game message
            // reports the purchase, and closing waits for that message.
            if (idx_buy.Count > 0)
            {
                GetComponent<RectTransform>().anchoredPosition = new Vector2(2560f, 1920f);
                BoxGameMsg.get().Show("@到錦囊鋪購買錦囊妙計", m_mdata.name, 1f);
                while (BoxGameMsg.get().gameObject.activeSelf)
                {
                    yield return null;
                }
            }
            Close();
        }
    }

    /// <summary>
    /// StopAllCoroutines also ends a DelayClose or PlayAIThink still running on this panel.
    /// </summary>
    private void Close()
    {
        StopAllCoroutines();
        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }
    private void OnBtCancel()
    {
        // Shows a farewell line and always closes after the delay, with board_noclick blocking
        // clicks in the meantime.
        item_talk.ShowBlue(GetRandString(m_talk_end), false);
        StartCoroutine(DelayClose());
    }
    private System.Collections.IEnumerator DelayClose()
    {
        board_noclick.SetActive(true);
        yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        Close();
    }
    /// <summary>
    /// Store child i shows slot i; children beyond the slots, or whose lookup gives null, are
    /// hidden. Master child i shows the master's i-th method, with the price left blank.
    /// </summary>
    private void Refresh()
    {
        for (int i = 0; i < group_store_list.childCount; i++)
        {
            Transform obj = group_store_list.GetChild(i);
            MethodData method_data = (i < id_store_item.Length) ? GameData.get().GetMethodData(id_store_item[i]) : null;
            if (method_data != null)
            {
                obj.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(method_data.name);
                obj.Find("txt_money").GetComponent<Text>().text = method_data.m_price.ToString();
                obj.gameObject.SetActive(true);
            }
            else
            {
                obj.gameObject.SetActive(false);
            }
        }

        for (int i = 0; i < group_master_list.childCount; i++)
        {
            Transform obj = group_master_list.GetChild(i);
            MethodData method_data = m_mdata.GetMethodData(i);
            if (method_data != null)
            {
                obj.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(method_data.name);
                obj.Find("txt_money").GetComponent<Text>().text = "";
                obj.gameObject.SetActive(true);
            }
            else
            {
                obj.gameObject.SetActive(false);
            }
        }
    }


    private void OnClickBtStore()
    {
        // Nearest row index; indexes outside the slot array are ignored.
        int select_idx = FindClickListIdx(group_store_list);
        if (select_idx < 0 || select_idx >= id_store_item.Length)
        {
            return;
        }
        GoStoreBuy(select_idx);
    }
    /// <summary>
    /// Yes checks money first and then free space before buying; a failed check shows a talk line
    /// and leaves the slot unchanged. No closes the prompt.
    /// </summary>
    private void GoStoreBuy(int idx_click)
    {
        MethodData method_data = GameData.get().GetMethodData(id_store_item[idx_click]);
        if (method_data == null)
        {
            return;
        }
        item_talk.Show("<color=#C01D17>" + method_data.name + "</color>\n<color=#234C90>" + method_data.m_remark + "</color>\n主公是否決定購買？", false);
        BoxOnlyYesNo.get().Show(
            () =>
            {
                if (board_noclick.activeSelf)
                {
                    return;
                }
                if (m_mdata.m_money < method_data.m_price)
                {
                    item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
                    return;
                }
                if (!m_mdata.GetMethodIsHaveSpace())
                {
                    item_talk.ShowBlue(GetRandString(m_talk_no_space), true);
                    return;
                }
                DoStoreBuy(idx_click);
                return;
            },
            () =>
            {
                item_talk.Close();
                return;
            });
    }
    /// <summary>
    /// The method is read before its slot is cleared, so its price and id are still available. The
    /// -1 stops the slot from being bought again.
    /// </summary>
    private void DoStoreBuy(int idx_click)
    {
        item_talk.Close();
        MethodData method_data = GameData.get().GetMethodData(id_store_item[idx_click]);
        id_store_item[idx_click] = -1;
        m_mdata.AddMoney(-method_data.m_price);
        m_mdata.AddMethodID(method_data.id);
        Refresh();
        GameController.get().Refresh_master_info();
    }


    private void OnClickBtMaster()
    {
        int select_idx = FindClickListIdx(group_master_list);
        if (select_idx < 0 || select_idx >= id_store_item.Length)
        {
            return;
        }
        GoMasterSell(select_idx);
    }
    /// <summary>
    /// Asks to confirm giving the method away. DoMasterSell removes it by position and adds no
    /// money.
    /// </summary>
    private void GoMasterSell(int idx_click)
    {
        MethodData method_data = m_mdata.GetMethodData(idx_click);
        if (method_data == null)
        {
            return;
        }
        item_talk.Show("<color=#C01D17>" + method_data.name + "</color>\n<color=#234C90>" + method_data.m_remark + "</color>\n主公是否決定捐贈？", false);
        BoxOnlyYesNo.get().Show(
            () =>
            {
                if (board_noclick.activeSelf)
                {
                    return;
                }
                DoMasterSell(idx_click);
                return;
            },
            () =>
            {
                item_talk.Close();
                return;
            });
    }
    private void DoMasterSell(int idx_click)
    {
        item_talk.Close();
        m_mdata.DelMethodIdx(idx_click);
        Refresh();
        GameController.get().Refresh_master_info();
    }

    /// <summary>
    /// Index of the child nearest the mouse. It returns -1 only when the group has no children.
    /// </summary>
    private int FindClickListIdx(Transform group_find)
    {
        Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float len_min = float.MaxValue;
        int ret = -1;
        for (int i = 0; i < group_find.childCount; i++)
        {
            Transform obj = group_find.GetChild(i);
            float len = Vector3.Distance(pos_mouse, obj.position);
            if (len < len_min)
            {
                len_min = len;
                ret = i;
            }
        }
        return ret;
    }


    /// <summary>
    /// Keys by first character: 0 begin, 2 sell, 3 end, 4 not enough money, 5 no space. Lines
    /// starting with '/', blank lines and other keys are skipped.
    /// </summary>
    private void ReadTalkData()
    {
        TextAsset data = Resources.Load("GameData/Talk/METHOD") as TextAsset;
        string[] data_list = data.text.Split('\n');
        m_talk_begin.Clear();
        m_talk_sell.Clear();
        m_talk_end.Clear();
        m_talk_no_money.Clear();
        m_talk_no_space.Clear();
        foreach (string line in data_list)
        {
            if (line.Trim().Equals(""))
            {
                continue;
            }
            else if (line[0].Equals('/'))
            {
                continue;
            }
            else if (line[0].Equals('0'))
            {
                m_talk_begin.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('2'))
            {
                m_talk_sell.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('3'))
            {
                m_talk_end.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('4'))
            {
                m_talk_no_money.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('5'))
            {
                m_talk_no_space.Add(line.Substring(1).Trim());
                continue;
            }
        }
    }
    /// <summary>
    /// An empty category gives an empty string.
    /// </summary>
    private string GetRandString(List<string> str_list)
    {
        if (str_list.Count == 0)
        {
            return "";
        }
        return str_list[Random.Range(0, str_list.Count)];
    }

    private List<string> m_talk_begin = new List<string>();
    private List<string> m_talk_sell = new List<string>();
    private List<string> m_talk_end = new List<string>();
    private List<string> m_talk_no_money = new List<string>();
    private List<string> m_talk_no_space = new List<string>();
}
