/*
 * Runs the clinic shop window, where a master pays a registration fee to add GenData.max_hp to one
 * general's hp. Show fixes the fee from the master's current money and lists generals sorted by
 * hp. Player clicks and the computer's path from Decide through PlayAIThink both go through
 * OnBtGenList, Refresh, and then OnBtOk or OnBtCancel. Either way the window ends in DelayClose
 * and Close, which depend on the selected id, fee and cursor state that Show stores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxStoreHeal : MonoBehaviour
{
    // === 存放自身實體 ===
    static BoxStoreHeal instance;

    // === 連結用物件 ===
    [SerializeField] Image img_gen;
    [SerializeField] Image img_hp_gen;
    [SerializeField] Text txt_gen_name;
    [SerializeField] ItemTalk item_talk;
    [SerializeField] Text txt_info;
    [SerializeField] BoardGenList board_gen_list;
    [SerializeField] Button bt_ok;
    [SerializeField] Button bt_exit;
    [SerializeField] GameObject board_noclick;

    // === 自訂變數 ===
    bool origin_has_cursor;    // 紀錄滑鼠游標原始狀態
    MasterID m_master_id;      // 玩家方
    MasterData m_mdata;        // 玩家方的資料
    short id_select_gen;       // 選取的武將
    int cost_money;            // 治療費用

    /// <summary>
    /// Returns the component stored by Awake, so it is null until Awake has run.
    /// </summary>
    public static BoxStoreHeal get()
    {
        return instance;
    }

    /// <summary>
    /// Hides the window on load and wires the buttons once, so reopening the window never adds
    /// duplicate listeners.
    /// </summary>
    void Awake()
    {
        // === 設定自身實體 ===
        instance = gameObject.GetComponent<BoxStoreHeal>();

        // === 隱藏視窗 ===
        gameObject.SetActive(false);

        // === 設定監聽按鈕 ===
        bt_ok.onClick.AddListener(OnBtOk);
        bt_exit.onClick.AddListener(OnBtCancel);
    }

    // === 顯示醫館店家 ===
    public void Show(MasterID masterID)
    {
        // 初始化
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        // 顯示滑鼠游標
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        // 讀取對白
        if (m_talk_begin.Count == 0)
        {
            // The talk file is read on the first Show, or again whenever it produced no '0' lines.
            ReadTalkData();
        }

        // 其餘初始化
        m_master_id = masterID;
        m_mdata = GameData.get().GetMasterData(m_master_id);

        // 顯示老闆訊息
        item_talk.ShowBlue(GetRandString(m_talk_begin), true);

        id_select_gen = -1;
        // The fee is fixed when the window opens, using integer division: with 10000 money it is
        // 500 + 500 = 1000. It does not change if money changes later.
        cost_money = 500 + m_mdata.m_money / 20;

        // 清除武將清單之選取，重新整理清單
        board_gen_list.Init(m_master_id, GenData.Locate_Master, SortWayID.Hp, true);
        board_gen_list.Refresh(true);
        // The list is sorted by hp and passes clicked ids to OnBtGenList for selection and redraw.
        board_gen_list.SetClickFun(OnBtGenList);

        // 重新整理
        Refresh();
    }

    // === AI執行醫館決策 ===
    public void Decide(short id_gen)
    {
        // 停止動作
        board_noclick.SetActive(true);
        // Input is blocked and the cursor restored before the computer's choice runs. A negative
        // id_gen makes it leave.
        Cursor.visible = origin_has_cursor;

        // 執行AI思考
        StartCoroutine(PlayAIThink(id_gen));
    }

    // === 控制AI思考流程的Ienumerator ===
    IEnumerator PlayAIThink(short id_gen)
    {
        // 顯示電腦動作時多等待
        if (GameData.option_showpc)
        {
            yield return new WaitForSeconds(AIController.m_time_wait);
        }

        // Checking the fee here sends an unaffordable choice to OnBtCancel, so the window never
        // stalls on the no-money line.
        if (id_gen >= 0 && cost_money <= m_mdata.m_money)
        {
            // 判斷治療武將
            OnBtGenList(id_gen);

            // 第2次延遲
            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }


            OnBtOk();
        }
        else
        {
            // 離開醫館
            OnBtCancel();
        }

        // 不顯示電腦動作時，等訊息顯示結束後才關閉
        if (!GameData.option_showpc)
        {
            // When computer actions are hidden, the window moves off screen while the message
            // runs, and Close then ends the pending DelayClose through StopAllCoroutines.
            if (id_gen >= 0)
            {
                // 不顯示醫館
                GetComponent<RectTransform>().anchoredPosition = new Vector2(2560, 1920);

                // 顯示AI動作
                BoxGameMsg.get().Show("@進入醫館治療受傷武將", m_mdata.name, 1.0f);

                // 等待顯示結束
                while (BoxGameMsg.get().gameObject.activeSelf)
                {
                    yield return null;
                }
            }

            // 關閉視窗
            Close();
        }
    }

    // === 關閉醫館 ===
    void Close()
    {
        // 移除武將方塊
        board_gen_list.RemoveItem();

        // 關閉事件
        StopAllCoroutines();

        // 隱藏視窗
        gameObject.SetActive(false);
        // Stopping coroutines first keeps a leftover DelayClose from closing the window after it
        // is shown again.
        Cursor.visible = origin_has_cursor;
    }

    // 玩家按下取消
    void OnBtCancel()
    {
        // 初始化
        id_select_gen = -1;

        // 顯示老闆訊息
        item_talk.ShowBlue(GetRandString(m_talk_end), false);

        // 等待後關閉
        StartCoroutine(DelayClose());
    }

    // === 等待一段時間後關閉視窗 ===
    IEnumerator DelayClose()
    {
        // 停止動作
        board_noclick.SetActive(true);

        // 等待後關閉
        yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        Close();

    }

    // === 玩家進入醫館 ===
    void OnBtOk()
    {
        // Too little money shows the no-money line and keeps the window open for another choice.
        if (cost_money > m_mdata.m_money)
        {
            // 老闆訊息：金額不足
            item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
            return;
        }

        // 取出選取的武將物件
        GenData gdata = GameData.get().GetGenData(id_select_gen);
        // Returns with nothing charged when no general matches id_select_gen, for example -1 right
        // after Show.
        if (gdata == null)
        {
            return;
        }

        // 治療武將
        gdata.AddHp(GenData.max_hp);

        // 扣金錢
        m_mdata.AddMoney(-cost_money);

        // 顯示老闆訊息
        item_talk.Show("<color=#C01D17>" + gdata.name + "</color><color=#234C90>" + GetRandString(m_talk_buy) + "</color>", false);

        // 刷新武將數據
        GameController.get().Refresh_master_info();

        // 等待後關閉
        StartCoroutine(DelayClose());
    }

    // === 刷新視窗 ===
    void Refresh()
    {
        // 設定訊息
        string str_info = "每名武將僅收掛號費 " + cost_money.ToString() + "兩";
        // The fee text and the highlight come from cost_money and id_select_gen, so Refresh must
        // follow any change to them.
        txt_info.text = MyGameTool.get().StrShow(str_info);

        // 刷新點亮狀態
        board_gen_list.SetLight(new short[] { id_select_gen });

        // 找武將數據
        GenData gdata = GameData.get().GetGenData(id_select_gen);
        if (gdata == null)
        {
            // 關閉武將圖
            img_gen.gameObject.SetActive(false);

            // 刷新體力圖
            img_hp_gen.fillAmount = 0;

            // 設定武將名稱
            txt_gen_name.text = "";
            return;
        }

        // 讀取武將大圖
        img_gen.gameObject.SetActive(true);
        // The portrait is loaded from Resources on each Refresh. The bar uses m_hp / 200f, so 50
        // hp fills 0.25.
        img_gen.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(gdata.id));

        // 刷新體力圖
        img_hp_gen.fillAmount = gdata.m_hp / 200f;

        // 設定武將名稱
        txt_gen_name.text = MyGameTool.get().StrShow(gdata.name);
    }

    // 按下武將清單的物件時，設定此被點選的物件
    void OnBtGenList(short id_gen)
    {
        // Selection only changes the display; OnBtOk charges the fee.
        id_select_gen = id_gen;
        Refresh();
    }

    // 讀取對白
    void ReadTalkData()
    {
        // 讀取檔案
        string str_all = (Resources.Load("GameData/Talk/DOCTOR") as TextAsset).text;
        // Splitting on '\n' alone leaves any '\r', which the later Trim() removes.
        string[] str_line_list = str_all.Split('\n');

        // 初始化讀取容器
        m_talk_begin.Clear();
        m_talk_buy.Clear();
        m_talk_end.Clear();
        m_talk_no_money.Clear();

        // 將資料放入清單中
        foreach (string str_line in str_line_list)
        {
            // 略過空白
            if (str_line.Trim().Equals(""))
            {
                continue;
            }

            // 略過非對話說明
            if (str_line[0].Equals('/'))
            {
                continue;
            }

            // Codes map '0' to opening, '1' to no money, '2' to purchase and '3' to leaving. Any
            // other first character is skipped.
            switch (str_line[0])
            {
                case '0': m_talk_begin.Add(str_line.Substring(1).Trim()); break;
                case '1': m_talk_no_money.Add(str_line.Substring(1).Trim()); break;
                case '2': m_talk_buy.Add(str_line.Substring(1).Trim()); break;
                case '3': m_talk_end.Add(str_line.Substring(1).Trim()); break;
            }
        }

    }
    // 亂數取出對話
    string GetRandString(List<string> str_list)
    {
        // Returns an empty line for an empty list. Otherwise it picks a random index from 0 to
        // Count - 1.
        if (str_list.Count == 0)
        {
            return "";
        }
        return str_list[Random.Range(0, str_list.Count)];
    }

    // 對白清單
    List<string> m_talk_begin = new List<string>();
    /// <summary>
    /// These lists are created when the component is built, so ReadTalkData and the Count check
    /// never see null.
    /// </summary>
    List<string> m_talk_buy = new List<string>();
    List<string> m_talk_end = new List<string>();
    List<string> m_talk_no_money = new List<string>();
}
