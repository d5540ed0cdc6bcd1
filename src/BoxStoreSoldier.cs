/*
 * Runs the recruit-and-discharge soldier dialog for one master. Show rolls a per-soldier price and
 * snapshots the master's money and soldiers. The menu board leads to an add board or a free board,
 * and each board's slider turns a fraction of that snapshot into the pending change_money and
 * change_soldier deltas. MasterData is not touched until GoAddSoldier or GoFreeSoldier applies the
 * deltas and calls Close. Decide lets the AI drive the same calls from a coroutine, with
 * board_noclick blocking the player meanwhile. Show must run first, because every later step reads
 * m_mdata and soldier_rate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

////////////////////////////////////////////////////////////////////////////////
/// \class BoxStoreSoldier
///
/// this is box class
////////////////////////////////////////////////////////////////////////////////
public class BoxStoreSoldier : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by get(), so get() gives null until this object has awakened.
    /// </summary>
    private static BoxStoreSoldier instance;
    [SerializeField] private GameObject board_soldier_menu;
    [SerializeField] private Text txt_info;
    [SerializeField] private Button bt_add;
    [SerializeField] private Button bt_free;
    [SerializeField] private Button bt_exit;

    [SerializeField] private GameObject board_add_soldier;
    [SerializeField] private Text txt_add_money;
    [SerializeField] private Text txt_add_soldier;
    [SerializeField] private Slider slider_add_soldier;
    [SerializeField] private Text txt_add_info;
    [SerializeField] private Button bt_add_ok;
    [SerializeField] private Button bt_add_exit;

    [SerializeField] private GameObject board_free_soldier;
    [SerializeField] private Text txt_free_money;
    [SerializeField] private Text txt_free_soldier;
    [SerializeField] private Slider slider_free_soldier;
    [SerializeField] private Text txt_free_info;
    [SerializeField] private Button bt_free_ok;
    [SerializeField] private Button bt_free_exit;

    [SerializeField] private GameObject board_noclick;

    /// <summary>
    /// Cursor visibility saved by Show and restored by Decide and Close.
    /// </summary>
    private bool origin_has_cursor = false;
    private MasterData m_mdata = null;
    /// <summary>
    /// Money and soldiers as they were at Show time. They scale the add and free sliders, so a
    /// slider's full travel means all of the snapshot.
    /// </summary>
    private int origin_money = 0;
    private int origin_soldier = 0;
    /// <summary>
    /// Pending deltas, reset on every board switch. Recruiting makes change_money negative and
    /// change_soldier positive; discharging does the reverse.
    /// </summary>
    private int change_money = 0;
    private int change_soldier = 0;
    /// <summary>
    /// Price per soldier, rerolled on each Show and used by every cost calculation. The roll below
    /// always sets it to at least 2, so the divisions by it are never by zero.
    /// </summary>
    public int soldier_rate;

    public static BoxStoreSoldier get()
    {
        return instance;
    }

    private void Awake()
    {
        // Listeners are wired once here, and the object then hides itself until Show activates it.
        instance = gameObject.GetComponent<BoxStoreSoldier>();
        gameObject.SetActive(false);

        bt_add.onClick.AddListener(SelectAddSoldier);
        bt_free.onClick.AddListener(SelectFreeSoldier);
        bt_exit.onClick.AddListener(Close);

        slider_add_soldier.onValueChanged.AddListener(OnAddSoldierChange);
        bt_add_ok.onClick.AddListener(GoAddSoldier);
        bt_add_exit.onClick.AddListener(SelectMenu);

        slider_free_soldier.onValueChanged.AddListener(OnFreeSoldierChange);
        bt_free_ok.onClick.AddListener(GoFreeSoldier);
        bt_free_exit.onClick.AddListener(SelectMenu);
    }

    public void Show(MasterID master_id)
    {
        // Recenters the box and brings it to the front, since PlayAIThink may have moved it to a
        // far offset on an earlier AI turn.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        m_mdata = GameData.get().GetMasterData(master_id);
        board_soldier_menu.SetActive(true);
        board_add_soldier.SetActive(false);
        board_free_soldier.SetActive(false);
        // Random.Range(int,int) excludes the upper bound, so roll is 0..99 and the branches below
        // cover it fully.
        int roll = Random.Range(0, 100);

        // Rolls 0 to 29 all give 2, 30 to 74 give 3, 75 to 94 give 4 and 95 to 99 give 5, so the
        // chances are 30, 45, 20 and 5 percent.
        if (roll < 5)
        {
            soldier_rate = 2;
        }
        else if (roll < 30)
        {
            soldier_rate = 2;
        }
        else if (roll < 75)
        {
            soldier_rate = 3;
        }
        else if (roll < 95)
        {
            soldier_rate = 4;
        }
        else
        {
            soldier_rate = 5;
        }

        txt_info.text = MyGameTool.get().StrShow("每名士兵 " + soldier_rate.ToString() + "兩");
        // Snapshot taken after the price roll. The deltas are zeroed so a preview left from an
        // earlier visit is dropped.
        origin_money = m_mdata.m_money;
        origin_soldier = m_mdata.m_soldier;
        change_money = 0;
        change_soldier = 0;
    }

    public void Decide(int num_add_soldier)
    {
        // num_add_soldier is signed: positive recruits that many, negative discharges that many,
        // and zero just closes. The no-click board keeps the player out while the coroutine plays.
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink(num_add_soldier));
    }

    private IEnumerator PlayAIThink(int num_add_soldier)
    {
        // When AI turns are hidden, the box is shifted to the far offset and only a summary
        // message is shown, polled each frame until the message box deactivates. With
        // option_showpc, each step below is spaced by AIController.m_time_wait instead.
        if (!GameData.option_showpc && num_add_soldier != 0)
        {
            GetComponent<RectTransform>().anchoredPosition = new Vector2(2560f, 1920f);

            if (num_add_soldier > 0)
            {
                BoxGameMsg.get().Show("@招募士兵 @ 員", new string[]{ m_mdata.name, num_add_soldier.ToString() }, 1.0f);
            }
            else
            {
                BoxGameMsg.get().Show("@退伍士兵 @ 員", new string[] { m_mdata.name, (-num_add_soldier).ToString() }, 1.0f);
            }
            while (BoxGameMsg.get().gameObject.activeSelf)
            {
                yield return null;
            }
        }

        if (GameData.option_showpc)
        {
            yield return new WaitForSeconds(AIController.m_time_wait);
        }

        if (num_add_soldier > 0)
        {    // 招兵
            SelectAddSoldier();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            // Cost is soldiers times price: 10 soldiers at 3 gives -30. DoAddSoldier may still cut
            // the count to fit MAX_SOLDIER. This amount is not compared with the master's money
            // here.
            int money_use = num_add_soldier * soldier_rate;
            DoAddSoldier(-money_use);

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            GoAddSoldier();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
        }
        else if (num_add_soldier < 0)
        {   // 退兵
            SelectFreeSoldier();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            // num_add_soldier is already negative here, which matches DoFreeSoldier's signed
            // input.
            DoFreeSoldier(num_add_soldier);

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }

            GoFreeSoldier();

            if (GameData.option_showpc)
            {
                yield return new WaitForSeconds(AIController.m_time_wait);
            }
        }
        else
        {   // 不調整兵力
            Close();
        }
    }

    private void Close()
    {
        // Stops PlayAIThink as well, so when PlayAIThink itself calls Close nothing after that
        // point runs. The master info is refreshed because the apply steps changed MasterData just
        // before.
        StopAllCoroutines();
        GameController.get().Refresh_master_info();
        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    private void SelectMenu()
    {
        // Going back to the menu discards the pending deltas; nothing has been applied at this
        // point.
        change_money = 0;
        change_soldier = 0;
        board_soldier_menu.SetActive(true);
        board_add_soldier.SetActive(false);
        board_free_soldier.SetActive(false);
    }

    private void SelectAddSoldier()
    {
        change_money = 0;
        change_soldier = 0;
        board_soldier_menu.SetActive(false);
        board_add_soldier.SetActive(true);
        board_free_soldier.SetActive(false);
        // Zeroing the slider can raise onValueChanged, which recomputes the deltas through
        // DoAddSoldier with zero. The refresh then redraws from zero deltas either way.
        slider_add_soldier.value = 0;
        RefreshAddSoldier();
    }

    private void SelectFreeSoldier()
    {
        change_money = 0;
        change_soldier = 0;
        board_soldier_menu.SetActive(false);
        board_add_soldier.SetActive(false);
        board_free_soldier.SetActive(true);
        slider_free_soldier.value = 0;
        RefreshFreeSoldier();
    }

    public void RefreshAddSoldier()
    {
        // Shows the money left after the pending cost. It writes the slider back as money spent
        // over origin_money, so the slider snaps to what whole soldiers actually cost.
        txt_add_money.text = (m_mdata.m_money + change_money).ToString();
        txt_add_soldier.text = change_soldier.ToString();
        slider_add_soldier.value = origin_money > 0 ? (float)(-change_money) / origin_money : 0;
        txt_add_info.text = MyGameTool.get().StrShow("每名士兵 " + soldier_rate.ToString() + "兩");
    }

    public void RefreshFreeSoldier()
    {
        // Shows the money to be gained and the soldiers released as positive numbers, and writes
        // the slider back as released soldiers over origin_soldier.
        txt_free_money.text = change_money.ToString();
        txt_free_soldier.text = (-change_soldier).ToString();
        slider_free_soldier.value = origin_soldier > 0 ? (float)(-change_soldier) / origin_soldier : 0;
        txt_free_info.text = MyGameTool.get().StrShow("每名士兵 " + soldier_rate.ToString() + "兩");
    }

    private void OnAddSoldierChange(float val)
    {
        // Clamped to 0..1, then turned into a floored share of the money snapshot: origin_money
        // 100 at 0.37 spends up to 37.
        if (val < 0)
        {
            val = 0;
        }
        else if (val > 1)
        {
            val = 1;
        }
        DoAddSoldier(-Mathf.FloorToInt(val * origin_money));
    }

    private void DoAddSoldier(int money_delta)
    {    // 要花一些錢買的
        // money_delta is negative. Integer division truncates, the cap keeps m_soldier plus the
        // change within MAX_SOLDIER, and the cost is then recomputed from the final count. For
        // example, -37 at price 3 gives 12 soldiers for -36.
        change_money = money_delta;
        change_soldier = (-change_money) / soldier_rate;
        if (change_soldier + m_mdata.m_soldier > MasterData.MAX_SOLDIER)
        {
            change_soldier = MasterData.MAX_SOLDIER - m_mdata.m_soldier;
        }
        change_money = (-change_soldier) * soldier_rate;
        RefreshAddSoldier();
    }

    private void OnFreeSoldierChange(float val)
    {
        if (val < 0)
        {
            val = 0;
        }
        else if (val > 1)
        {
            val = 1;
        }
        DoFreeSoldier(-Mathf.FloorToInt(val * origin_soldier));
    }

    private void DoFreeSoldier(int soldier_delta)
    {    // 多少個士兵退伍
        // soldier_delta is negative. Income is released soldiers times price, capped so money
        // stays within MAX_MONEY, and the released count is then derived from that income.
        // Example: -10 at price 3 gives 30; with only 20 of room, change_money becomes 20 and
        // change_soldier becomes -6.
        change_money = (-soldier_delta) * soldier_rate;
        if(change_money + m_mdata.m_money > MasterData.MAX_MONEY)
        {
            change_money = MasterData.MAX_MONEY - m_mdata.m_money;
        }
        change_soldier = (-change_money) / soldier_rate;
        RefreshFreeSoldier();
    }

    private void GoAddSoldier()
    {
        // FindNewTran is fed the soldier count from before AddSoldier changes it, so this call
        // must stay ahead of the two Add calls. The value drops to 0 when the master ends up with
        // no soldiers.
        int new_tran = CityData.FindNewTran(m_mdata.m_soldier, m_mdata.m_tran, change_soldier, 50);
        m_mdata.AddMoney(change_money);
        m_mdata.AddSoldier(change_soldier);
        m_mdata.m_tran = m_mdata.m_soldier == 0 ? 0 : new_tran;
        Close();
    }

    private void GoFreeSoldier()
    {
        // change_money is positive and change_soldier negative here, so the same Add calls credit
        // money and remove soldiers.
        m_mdata.AddMoney(change_money);
        m_mdata.AddSoldier(change_soldier);
        Close();
    }
}
