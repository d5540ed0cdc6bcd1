/*
 * Runs a three-bowl dice game in which a master stakes money in steps of 1000 on a bowl, a die
 * point or odd/even, and is paid by fixed multiples. Show resets the stakes and reveals a die
 * under the middle bowl. Update then polls the mouse every frame, so clicks over the bet area add
 * or remove stakes. GoPlay starts PlayMoveBowl, which hides the die, shuffles the bowls with
 * PlaySwapBowl, lifts a winning bowl and pays out. m_is_can_bet is the shared gate: it is cleared
 * for the whole round and set again only by Init, while Decide drives the same flow for a computer
 * master through PlayAIThink.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

// 反倍數賭場
public class BoxStoreCasino : MonoBehaviour
{
    /// <summary>
    /// Set in Awake; get returns null until this component has woken.
    /// </summary>
    static BoxStoreCasino instance;

    public static BoxStoreCasino get()
    {
        return instance;
    }

    [SerializeField] Transform group_bowl_dice;
    [SerializeField] Transform group_dice;
    [SerializeField] Transform group_bet_list;
    /// <summary>
    /// Raised height of a bowl in anchored units; the lift and lower animations treat a resting
    /// bowl as y 0 and a raised one as this value.
    /// </summary>
    float m_bowl_height = 270f;
    [SerializeField] Button area_bt_bet;
    [SerializeField] Button bt_play;
    [SerializeField] Button bt_exit;
    [SerializeField] ItemTalk item_talk;

    [SerializeField] Texture2D cursorCoin;
    [SerializeField] GameObject board_noclick;

    /// <summary>
    /// Cursor visibility from before Show, restored by Close and by Decide.
    /// </summary>
    bool origin_has_cursor;
    MasterData m_mdata;
    /// <summary>
    /// Resting anchored positions of the three bowls, captured once in Awake. Swaps move the bowls,
    /// but every round snaps them back to these slots, and the die is placed by index into this
    /// array.
    /// </summary>
    Vector2[] pos_bowl_list = new Vector2[3];
    RectTransform[] rt_bowl_list = new RectTransform[3];
    /// <summary>
    /// Stake per bet cell, indexed by sibling order in group_bet_list. Money leaves the master when
    /// a stake is added, so these values are held until a round pays out or Close refunds them.
    /// </summary>
    int[] money_bet_list;

    void Awake()
    {
        instance = gameObject.GetComponent<BoxStoreCasino>();
        gameObject.SetActive(false);

        bt_play.onClick.AddListener(GoPlay);
        bt_exit.onClick.AddListener(OnBtCancel);

        for (int idx = 0; idx < 3; idx++) {
            // Bowls are looked up by the names img_bowl_1 to img_bowl_3; the loop's 0-based index
            // is shifted by one to match.
            rt_bowl_list[idx] = group_bowl_dice.Find("img_bowl_"+(idx+1)).GetComponent<RectTransform>();
            pos_bowl_list[idx] = rt_bowl_list[idx].anchoredPosition;
        }
        // One stake slot per bet cell, so a cell's sibling index and its stake index line up.
        money_bet_list = new int[group_bet_list.childCount];
    }

    public bool m_is_can_bet;
    /// <summary>
    /// Polled every frame so that both mouse buttons can be read: left adds a stake and right
    /// removes one.
    /// </summary>
    void Update()
    {
        GoSetBet();
    }

    void GoSetBet()
    {
        // Clicks are ignored while a round is running, during the computer's turn, or while any
        // talk bubble, game message or yes/no box is open.
        if (m_is_can_bet == false)
            return;
        if (board_noclick.activeSelf)
            return;
        if (item_talk.gameObject.activeSelf)
            return;
        if (BoxGameMsg.get().gameObject.activeSelf)
            return;
        if (BoxOnlyYesNo.get().gameObject.activeSelf)
            return;

        // The mouse's world point is mapped into the bet area's local space and tested against its
        // rect; outside the rect the default cursor is restored.
        Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 pt = area_bt_bet.transform.InverseTransformPoint(pos_mouse);
        bool has_contain = area_bt_bet.GetComponent<RectTransform>().rect.Contains(pt);
        if (has_contain == false) {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            return;
        }

        // Picks the bet cell whose pivot is nearest the mouse. Cells hidden by RefreshBet for
        // having no stake are still candidates, so an empty cell can receive its first bet.
        Transform tran_click = FindClickListTran(group_bet_list);
        if (tran_click == null)
            return;
        int idx_bet = tran_click.GetSiblingIndex();
        if (idx_bet < 0 || idx_bet >= money_bet_list.Length) {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            return;
        }

        Cursor.SetCursor(cursorCoin, Vector2.zero, CursorMode.Auto);
        // Reacts on button release, so each click changes a stake by exactly one step of 1000.
        if (Input.GetMouseButtonUp(0))
            BetAdd(idx_bet);
        else if (Input.GetMouseButtonUp(1))
            BetCancel(idx_bet);
    }

    public void Show(MasterID master_id)
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        m_mdata = GameData.get().GetMasterData(master_id);

        // Talk lines are loaded once, on the first Show.
        if (m_talk_begin.Count == 0)
            ReadTalkData();

        Init();

        // Bowls are brought in front of the die and returned to their resting spots. The middle
        // bowl is then raised so the die placed under bowl 2 (1-based) can be seen.
        for (int idx = 0; idx < 3; idx++) {
            rt_bowl_list[idx].transform.SetAsLastSibling();
            rt_bowl_list[idx].anchoredPosition = pos_bowl_list[idx];
        }
        rt_bowl_list[1].anchoredPosition = pos_bowl_list[1] + (Vector2.up * m_bowl_height);
        // Integer Random.Range excludes its upper bound, giving a face from 1 to 6.
        SetDicePosPoint(2, UnityEngine.Random.Range(1,7));

        item_talk.ShowBlue(GetRandString(m_talk_begin), true);
    }

    // 決策(share)
    public void Decide()
    {
        // Blocks player clicks for the computer's turn.
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink());
    }

    IEnumerator PlayAIThink()
    {
        // A computer master only plays when it can afford one stake and its turn is shown. It bets
        // 1000 on one random cell, starts the round, then waits until Init reopens betting.
        if (m_mdata.m_money >= 1000 && GameData.option_showpc) {
            yield return new WaitForSeconds(AIController.m_time_wait);
            int bet_idx = UnityEngine.Random.Range(0, money_bet_list.Length);
            BetAdd(bet_idx);

            yield return new WaitForSeconds(AIController.m_time_wait);
            GoPlay();

            yield return new WaitForSeconds(AIController.m_time_wait);
            while (m_is_can_bet == false)
                yield return null;
        }

        // When the turn is not shown, Close runs at once instead of after the delayed farewell.
        OnBtCancel();
        if (GameData.option_showpc == false)
            Close();
    }

    /// <summary>
    /// Refunds every stake still on the table, so bets placed but never played go back to the
    /// master; stakes from a played round were already zeroed by Init.
    /// </summary>
    void Close()
    {
        for (int idx = 0; idx < money_bet_list.Length; idx++) {
            m_mdata.AddMoney(money_bet_list[idx]);
            money_bet_list[idx] = 0;
        }
        GameController.get().Refresh_master_info();
        gameObject.SetActive(false);
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        Cursor.visible = origin_has_cursor;
    }

    void OnBtCancel()
    {
        // Leaving is refused while a round is running.
        if (m_is_can_bet == false)
            return;
        item_talk.ShowBlue(GetRandString(m_talk_end), false);
        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        board_noclick.SetActive(true);
        // board_noclick blocks further clicks while the farewell line is shown.
        yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        Close();
    }

    // 下注
    void BetAdd(int idx)
    {
        // Each stake is exactly 1000, so a master with less cannot bet.
        if (m_mdata.m_money < 1000) {
            item_talk.ShowBlue("主公您沒有銀兩了！", true);
            return;
        }
        // Caps a cell at 9000: starting from 0 in steps of 1000, this check stops the tenth bet.
        if (money_bet_list[idx] >= 9000) {
            item_talk.ShowBlue("本賭場單項賭資限額 " + 9000 + " 兩", true);
            return;
        }
        money_bet_list[idx] += 1000;
        m_mdata.AddMoney(-1000);
        RefreshBet();
    }

    void BetCancel(int idx)
    {
        // Never removes more than was staked; a cell holding nothing is left alone.
        if (money_bet_list[idx] < 1000)
            return;
        money_bet_list[idx] -= 1000;
        m_mdata.AddMoney(1000);
        RefreshBet();
    }

    /// <summary>
    /// Clears all stakes without refunding them; after a round, the money has already been settled
    /// by the payout.
    /// </summary>
    void Init()
    {
        for (int idx = 0; idx < money_bet_list.Length; idx++) {
            money_bet_list[idx] = 0;
        }
        RefreshBet();
        m_is_can_bet = true;
    }

    void RefreshBet()
    {
        for (int idx = 0; (idx<money_bet_list.Length) && (idx<group_bet_list.childCount); idx++) {
            Transform tran_cell = group_bet_list.GetChild(idx);
            // A cell is shown only while it holds a stake.
            tran_cell.gameObject.SetActive(money_bet_list[idx] > 0);

            tran_cell.Find("txt_money").GetComponent<Text>().text = ("" + money_bet_list[idx]);
        }
        GameController.get().Refresh_master_info();
    }

    // 設定骰子點數
    void SetDicePosPoint(int idx_bowl, int point_dice)
    {
        // idx_bowl is 1-based (1 to 3), unlike rt_bowl_list; an out-of-range bowl or face is
        // ignored.
        if (idx_bowl < 1 || idx_bowl > 3)
            return;
        if (point_dice < 1 || point_dice > 6)
            return;
        group_dice.GetComponent<RectTransform>().anchoredPosition = pos_bowl_list[idx_bowl-1];
        // Shows only the die child whose name is the face number, for example the child named "4"
        // for point 4.
        foreach (Transform tran_d in group_dice)
            tran_d.gameObject.SetActive(tran_d.name.Equals(""+point_dice));
    }

    // 開始投注
    void GoPlay()
    {
        if (m_is_can_bet == false)
            return;
        // A round needs at least one non-zero stake.
        bool has_bet = false;
        for (int idx = 0; idx < money_bet_list.Length; idx++) {
            if (money_bet_list[idx] > 0) {
                has_bet = true;
                break;
            }
        }
        if (has_bet == false) {
            item_talk.ShowBlue("主公，您還沒有下注。", true);
            return;
        }

        StartCoroutine(PlayMoveBowl());
    }

    // 執行 移動
    IEnumerator PlayMoveBowl()
    {
        // Betting, both buttons and the cursor stay locked for the whole round.
        m_is_can_bet = false;
        bt_play.interactable = false;
        bt_exit.interactable = false;
        Cursor.visible = false;
        // The winning bowl (1 to 3) and face (1 to 6) are fixed before any animation. The shuffle
        // is only visual, because the bowls are snapped back to their resting slots before the die
        // is placed.
        int win_idx_bowl = UnityEngine.Random.Range(1,4);
        int win_point_dice = UnityEngine.Random.Range(1,7);

        float time_start = Time.time;
        float time_total = 0.5f;
        while (true) {
            float percent = (Time.time-time_start)/time_total;
            if (percent >= 1f)
                percent = 1f;
            for (int idx = 0; idx < 3; idx++) {
                float diff_y = 0f;
                // Over 0.5 s, lowers any bowl still raised from the previous reveal; bowls already
                // at rest stay at y 0.
                if (rt_bowl_list[idx].anchoredPosition.y > 0f)
                    diff_y = m_bowl_height * (1f-percent);
                rt_bowl_list[idx].anchoredPosition = new Vector2(
                    pos_bowl_list[idx].x,
                    diff_y);
            }
            if (percent >= 1f)
                break;
            yield return null;
        }
        group_dice.gameObject.SetActive(false);

        // Makes exactly ten swaps of two different bowls: a draw with equal indices steps the
        // counter back and is retried.
        for (int idx_swap = 0; idx_swap < 10; idx_swap++) {
            int idx_a = UnityEngine.Random.Range(0,3);
            int idx_b = UnityEngine.Random.Range(0,3);
            if (idx_a == idx_b) {
                idx_swap += -1;
                continue;
            }

            yield return StartCoroutine(PlaySwapBowl(idx_a, idx_b));
        }
        // Undoes the net reordering left by the shuffle.
        for (int idx = 0; idx < rt_bowl_list.Length; idx++) {
            rt_bowl_list[idx].anchoredPosition = pos_bowl_list[idx];
        }
        group_dice.gameObject.SetActive(true);
        SetDicePosPoint(win_idx_bowl, win_point_dice);

        // Over 0.5 s, the winning bowl is lifted from 0 to m_bowl_height, revealing the die.
        RectTransform rt_win_bowl = rt_bowl_list[win_idx_bowl-1];
        time_start = Time.time;
        time_total = 0.5f;
        while (true) {
            float percent = (Time.time-time_start)/time_total;
            if (percent >= 1f)
                percent = 1f;
            float y = m_bowl_height * percent;
            rt_win_bowl.anchoredPosition = new Vector2(
                pos_bowl_list[win_idx_bowl-1].x,
                y);
            if (percent >= 1f)
                break;
            yield return null;
        }

        // 開碗得分
        int money_win = 0;
        int money_cost = 0;
        // The parity of the face selects the bet_odd or bet_even cell.
        string odd_or_even = (win_point_dice % 2 == 0) ? "even" : "odd";

        time_total = 2f;
        // Each winning cell's amount flashes for 2 s before payout. Cells are matched by name:
        // bet_bowl_N, bet_point_N and bet_odd or bet_even.
        for (int idx = 0; (idx<money_bet_list.Length) && (idx<group_bet_list.childCount); idx++) {
            Transform tran_cell = group_bet_list.GetChild(idx);
            if (tran_cell.name.Equals("bet_bowl_" + win_idx_bowl)
             || tran_cell.name.Equals("bet_point_" + win_point_dice)
             || tran_cell.name.Equals("bet_" + odd_or_even)) {
                StartCoroutine(PlayFlashText(
                    tran_cell.Find("txt_money").GetComponent<Text>(), time_total));
            }
        }
        yield return new WaitForSeconds(time_total);

        // Payout returns stake times multiplier: bowl ×3, point ×6, odd/even ×2, and losing cells
        // pay nothing. Example: 2000 on bet_point_4 and 1000 on bet_even with a 4 rolled gives
        // money_win 14000 against money_cost 3000.
        for (int idx = 0; (idx<money_bet_list.Length) && (idx<group_bet_list.childCount); idx++) {
            Transform tran_cell = group_bet_list.GetChild(idx);
            money_cost += money_bet_list[idx];
            if (tran_cell.name.Equals("bet_bowl_" + win_idx_bowl))
                money_win += money_bet_list[idx] * 3;
            else if (tran_cell.name.Equals("bet_point_" + win_point_dice))
                money_win += money_bet_list[idx] * 6;
            else if (tran_cell.name.Equals("bet_" + odd_or_even))
                money_win += money_bet_list[idx] * 2;
        }
        // Comparing the gross return with the total stake picks the win, lose or draw line and
        // sound.
        if (money_win > money_cost) {
            GameData.PlaySound(26);
            item_talk.ShowBlue(GetRandString(m_talk_win), true);
        }
        else if (money_win < money_cost) {
            GameData.PlaySound(27);
            item_talk.ShowBlue(GetRandString(m_talk_lose), true);
        }
        else
            item_talk.ShowBlue(GetRandString(m_talk_draw), true);
        
        // Stakes were deducted when they were placed, so only money_win is added here.
        m_mdata.AddMoney(money_win);
        GameController.get().Refresh_master_info();

        // The next round opens only after the result bubble closes. Init then clears the settled
        // stakes so that Close will not refund them.
        while (item_talk.gameObject.activeSelf)
            yield return null;
        bt_play.interactable = true;
        bt_exit.interactable = true;
        Cursor.visible = true;
        Init();
    }

    // 執行 文字閃爍
    IEnumerator PlayFlashText(Text txt_obj, float time_total)
    {
        // Base colour is orange; the flash moves toward blue.
        Color col_origin = new Color(0.96f, 0.43f, 0f);
        Color col_change = new Color(0f, 0f, 1f);
        float time_start = Time.time;
        while (true) {
            if (Time.time > time_start+time_total)
                break;
            float t = (Time.time-time_start)*3f;
            // Triangle wave: t runs three cycles per second, and lerp falls from 1 to 0 and back
            // each cycle. The text starts blue and is orange mid-cycle; at t 0.25, |0.25 - 0.5| /
            // 0.5 gives 0.5.
            float lerp = Mathf.Abs(t - Mathf.Floor(t) - 0.5f)/0.5f;
            txt_obj.color = Color.Lerp(col_origin, col_change, lerp);
            yield return null;
        }
        // Restores the base colour when time runs out.
        txt_obj.color = col_origin;
    }

    // 執行 交換碗
    IEnumerator PlaySwapBowl(int idx_a, int idx_b)
    {
        RectTransform rt_a = rt_bowl_list[idx_a];
        RectTransform rt_b = rt_bowl_list[idx_b];
        Vector2 v2_a_origin = rt_a.anchoredPosition;
        Vector2 v2_b_origin = rt_b.anchoredPosition;

        // Both bowls travel half a circle around their midpoint. The bowl right of centre starts
        // at angle 0 and passes over the top, the left one starts at π and passes below, and each
        // ends where the other began.
        Vector2 p_center = (rt_a.anchoredPosition + rt_b.anchoredPosition)/2;
        float circle_r = Vector2.Distance(rt_a.anchoredPosition, p_center);
        float angle_start_a = (rt_a.anchoredPosition.x > p_center.x)? 0f : Mathf.PI;
        float angle_start_b = (rt_b.anchoredPosition.x > p_center.x)? 0f : Mathf.PI;

        float time_start = Time.time;
        float time_total = 0.5f;
        while (true) {
            float percent = (Time.time-time_start)/time_total;
            // Breaks before drawing at percent 1; the exact final positions are set after the
            // loop.
            if (percent >= 1f)
                break;
            float angle_a = angle_start_a + Mathf.PI*percent;
            float angle_b = angle_start_b + Mathf.PI*percent;
            rt_a.anchoredPosition = circle_r*(new Vector2(
                    Mathf.Cos(angle_a),
                    Mathf.Sin(angle_a)))
                + p_center;
            rt_b.anchoredPosition = circle_r*(new Vector2(
                    Mathf.Cos(angle_b),
                    Mathf.Sin(angle_b)))
                + p_center;
            yield return null;
        }
        // Exact exchange of the start positions, so no rounding from the arc remains.
        rt_a.anchoredPosition = v2_b_origin;
        rt_b.anchoredPosition = v2_a_origin;
    }

    Transform FindClickListTran(Transform group_find)
    {
        // Nearest-pivot search over all children, inactive ones included; it returns null only
        // when the group has no children.
        Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float dis_shortest = float.MaxValue;
        Transform tran_find = null;
        for (int idx = 0; idx < group_find.childCount; idx++) {
            Transform tran_ite = group_find.GetChild(idx);
            float dis_ite = Vector3.Distance(pos_mouse, tran_ite.position);
            if (dis_ite < dis_shortest) {
                dis_shortest = dis_ite;
                tran_find = tran_ite;
            }
        }
        return tran_find;
    }

    // 對話資料
    void ReadTalkData()
    {
        // In the CASINO text asset, each line starts with a category digit: 0 opening, 1 win, 2
        // lose, 3 draw, 4 farewell. Blank lines and lines starting with '/' are skipped, other
        // leading characters are ignored, and the lists are cleared first so a reload does not
        // duplicate lines.
        string str_all = (Resources.Load("GameData/Talk/CASINO") as TextAsset).text;
        // Splitting on '\n' can leave a trailing '\r', which the Trim calls remove.
        string[] str_line_list = str_all.Split('\n');
        m_talk_begin.Clear();
        m_talk_win.Clear();
        m_talk_lose.Clear();
        m_talk_draw.Clear();
        m_talk_end.Clear();
        foreach (string str_line in str_line_list) {
            if (str_line.Trim().Equals(""))
                continue;
            if (!str_line[0].Equals('/')) {
                switch (str_line[0]) {
                case '0':
                    m_talk_begin.Add(str_line.Substring(1).Trim());
                    break;
                case '1':
                    m_talk_win.Add(str_line.Substring(1).Trim());
                    break;
                case '2':
                    m_talk_lose.Add(str_line.Substring(1).Trim());
                    break;
                case '3':
                    m_talk_draw.Add(str_line.Substring(1).Trim());
                    break;
                case '4':
                    m_talk_end.Add(str_line.Substring(1).Trim());
                    break;
                }
            }
        }
    }

    List<string> m_talk_begin = new List<string>();
    List<string> m_talk_win = new List<string>();
    List<string> m_talk_lose = new List<string>();
    List<string> m_talk_draw = new List<string>();
    List<string> m_talk_end = new List<string>();
    string GetRandString(List<string> str_list)
    {
        // An empty category yields an empty string instead of throwing.
        if (str_list.Count == 0)
            return "";
        return str_list[UnityEngine.Random.Range(0, str_list.Count)];
    }
}
