/*
 * Runs a horse-race betting panel. Show loads the master's data and the dialogue, then calls Init,
 * which names the horses, gives each a random pool stake, ranks them and opens betting. While
 * betting is open, Update turns clicks on the info rows into 1000-unit bets or refunds, and each
 * one calls RefreshBet to recompute payout rates and redraw the master's money. GoPlay starts
 * PlayMoveHorse, which picks a winner weighted by pool stake, animates the race so that horse
 * crosses first, then pays rate times stake. Decide runs the same path for a computer player, and
 * Close refunds any stake still on the board and hides the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxStoreHorse : MonoBehaviour
{
    /// <summary>
    /// Singleton set in Awake and returned by get(), so other code can reach the panel while it is
    /// hidden.
    /// </summary>
    private static BoxStoreHorse instance;
    /// <summary>
    /// Betting state for one horse. Index i matches child i of group_info_list, img_ground and
    /// group_point_map.
    /// </summary>
    private class Horse_Info
    {
        public string name;
        public int rank;
        /// <summary>
        /// The master's own stake on this horse. Close returns it if no race has paid out.
        /// </summary>
        public int my_bet;
        /// <summary>
        /// Whole pool on this horse, including my_bet. BetCancel only removes what BetAdd added, so
        /// it never falls below the random base set in Init and RefreshBet never divides by zero.
        /// </summary>
        public int total_bet;
        /// <summary>
        /// Payout multiple: pool total over this horse's total_bet, recomputed by RefreshBet.
        /// </summary>
        public float rate;
    }


    [SerializeField] private Transform img_ground;
    [SerializeField] private Transform group_point_map;
    [SerializeField] private Button bt_play;
    [SerializeField] private Button bt_exit;
    [SerializeField] private Transform group_info_list;
    [SerializeField] private ItemTalk item_talk;
    [SerializeField] private Texture2D cursorCoin;
    [SerializeField] private GameObject board_noclick;

    /// <summary>
    /// Cursor visibility captured by Show and restored by Decide and Close.
    /// </summary>
    private bool origin_has_cursor;
    private MasterData m_mdata;
    private Animator[] m_horse_list;
    private RectTransform[] m_point_list;
    /// <summary>
    /// Start positions captured once in Awake so Init can reset the track on every visit.
    /// </summary>
    private Vector2 m_ground_origin_pos;
    private Vector2[] m_horse_origin_pos;
    private Vector2[] m_point_origin_pos;
    /// <summary>
    /// Set true only by Init and cleared at the start of PlayMoveHorse. It gates clicks, GoPlay and
    /// OnBtCancel, and PlayAIThink waits on it.
    /// </summary>
    public bool m_is_can_bet = false;
    private Horse_Info[] horse_info_list;


    public static BoxStoreHorse get() { return instance; }
    private void Awake()
    {
        instance = gameObject.GetComponent<BoxStoreHorse>();
        // The panel starts hidden. Show activates it.
        gameObject.SetActive(false);
        bt_play.onClick.AddListener(GoPlay);
        bt_exit.onClick.AddListener(OnBtCancel);
        m_ground_origin_pos = img_ground.GetComponent<RectTransform>().anchoredPosition;
        // One Animator per child of img_ground. Child order defines the horse index that the
        // marker and info lists share.
        m_horse_list = new Animator[img_ground.childCount];
        m_horse_origin_pos = new Vector2[img_ground.childCount];
        for (int i = 0; i < m_horse_list.Length; i++)
        {
            m_horse_list[i] = img_ground.GetChild(i).GetComponent<Animator>();
            m_horse_origin_pos[i] = m_horse_list[i].GetComponent<RectTransform>().anchoredPosition;
        }
        m_point_list = new RectTransform[group_point_map.childCount];
        m_point_origin_pos = new Vector2[group_point_map.childCount];
        for (int i = 0; i < m_point_list.Length; i++)
        {
            m_point_list[i] = group_point_map.GetChild(i).GetComponent<RectTransform>();
            m_point_origin_pos[i] = m_point_list[i].GetComponent<RectTransform>().anchoredPosition;
        }
        // The row count of group_info_list sets how many horses take part in betting, the draw and
        // the payout.
        horse_info_list = new Horse_Info[group_info_list.childCount];
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            horse_info_list[i] = new Horse_Info();
        }
    }
    private void Update()
    {
        GoSetBet();
    }
    /// <summary>
    /// Called every frame. The early returns stop clicks from counting while betting is closed or
    /// any talk, message or yes/no box is open.
    /// </summary>
    private void GoSetBet()
    {
        if (!m_is_can_bet)
        {
            return;
        }
        if (item_talk.gameObject.activeSelf)
        {
            return;
        }
        if (BoxGameMsg.get().gameObject.activeSelf)
        {
            return;
        }
        if (BoxOnlyYesNo.get().gameObject.activeSelf)
        {
            return;
        }
        // The mouse is turned into world space and then into the list's local space, so it can be
        // tested against the list's rect.
        Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector3 pos_local = group_info_list.transform.InverseTransformPoint(pos_mouse);
        if (!group_info_list.GetComponent<RectTransform>().rect.Contains(pos_local))
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            return;
        }
        // The nearest row by world distance gives the horse, through its sibling index.
        Transform clickobj = FindClickListTran(group_info_list);
        if (clickobj == null)
        {
            return;
        }
        int clickidx = clickobj.GetSiblingIndex();
        if (clickidx < 0 || clickidx >= horse_info_list.Length)
        {
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            return;
        }
        Cursor.SetCursor(cursorCoin, Vector2.zero, CursorMode.Auto);
        // Acts on button release, one 1000 step per click: left adds a stake, right removes one.
        if (Input.GetMouseButtonUp(0))
        {
            BetAdd(clickidx);
            return;
        }
        if (Input.GetMouseButtonUp(1))
        {
            BetCancel(clickidx);
            return;
        }
    }

    public void Show(MasterID master_id)
    {
        base.transform.SetAsLastSibling();
        gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);
        m_mdata = GameData.get().GetMasterData(master_id);
        // Dialogue lines load on the first visit, and again on any visit where the begin list is
        // still empty.
        if (m_talk_begin.Count == 0)
        {
            ReadTalkData();
        }
        Init();
        item_talk.ShowBlue(GetRandString(m_talk_begin), true);
    }
    /// <summary>
    /// Entry point for a computer player. It blocks clicks with board_noclick, restores the cursor
    /// and hands control to PlayAIThink.
    /// </summary>
    public void Decide()
    {
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        StartCoroutine(PlayAIThink());
    }
    private System.Collections.IEnumerator PlayAIThink()
    {
        // The AI bets only when it can cover one 1000 stake and computer turns are being shown. It
        // puts one stake on a random horse and starts the race.
        if (m_mdata.m_money >= 1000 && GameData.option_showpc)
        {
            yield return new WaitForSeconds(AIController.m_time_wait);
            int clickidx = Random.Range(0, horse_info_list.Length);
            BetAdd(clickidx);
            yield return new WaitForSeconds(AIController.m_time_wait);
            GoPlay();
            yield return new WaitForSeconds(AIController.m_time_wait);
            // Polls once per frame until m_is_can_bet is true again.
            while (!m_is_can_bet)
            {
                yield return null;
            }
        }
        OnBtCancel();
        // When computer turns are hidden, it closes at once instead of waiting for DelayClose.
        if (!GameData.option_showpc)
        {
            Close();
        }
    }

    /// <summary>
    /// Returns every stake still on the board to the master. After a race, PlayMoveHorse has
    /// already set them to zero, so nothing is paid back twice.
    /// </summary>
    private void Close()
    {
        for (int i=0; i<horse_info_list.Length; i++)
        {
            m_mdata.AddMoney(horse_info_list[i].my_bet);
            horse_info_list[i].my_bet = 0;
        }
        gameObject.SetActive(false);
        Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
        Cursor.visible = origin_has_cursor;
    }
    /// <summary>
    /// Does nothing once betting has closed, so the exit button cannot close the panel during a
    /// race.
    /// </summary>
    private void OnBtCancel()
    {
        if (!m_is_can_bet)
        {
            return;
        }
        item_talk.ShowBlue(GetRandString(m_talk_end), false);
        StartCoroutine(DelayClose());
    }
    private System.Collections.IEnumerator DelayClose()
    {
        board_noclick.SetActive(true);
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }
    /// <summary>
    /// Bets move in fixed steps of 1000, up to 9000 per horse (nine clicks). The money leaves the
    /// master at once, and raising total_bet changes every horse's rate. Example: a pool of 60000
    /// with 10000 on this horse gives a rate of 6.000 before the bet and 61000/11000 ≈ 5.545 after.
    /// </summary>
    private void BetAdd(int idx)
    {
        if (m_mdata.m_money < 1000)
        {
            item_talk.ShowBlue("主公您沒有銀兩了！", true);
            return;
        }
        if (horse_info_list[idx].my_bet >= 9000)
        {
            item_talk.ShowBlue("本賭場單項賭資限額 " + 9000 + " 兩", true);
            return;
        }
        horse_info_list[idx].my_bet += 1000;
        horse_info_list[idx].total_bet += 1000;
        m_mdata.AddMoney(-1000);
        RefreshBet();
    }
    /// <summary>
    /// Undoes one BetAdd step. It is ignored when less than 1000 is staked, which keeps my_bet and
    /// total_bet from going negative.
    /// </summary>
    private void BetCancel(int idx)
    {
        if (horse_info_list[idx].my_bet < 1000)
        {
            return;
        }
        horse_info_list[idx].my_bet -= 1000;
        horse_info_list[idx].total_bet -= 1000;
        m_mdata.AddMoney(1000);
        RefreshBet();
    }
    /// <summary>
    /// Resets the track to its start positions. m_point_list is read with the horse index, so
    /// group_point_map needs at least as many children as img_ground.
    /// </summary>
    private void Init()
    {
        img_ground.GetComponent<RectTransform>().anchoredPosition = m_ground_origin_pos;
        for (int i = 0; i < m_horse_list.Length; i++)
        {
            m_horse_list[i].speed = 0;
            m_horse_list[i].GetComponent<RectTransform>().anchoredPosition = m_horse_origin_pos[i];
            m_point_list[i].GetComponent<RectTransform>().anchoredPosition = m_point_origin_pos[i];
        }

        // Names are drawn without replacement, so no two horses share a name in one race.
        List<string> name_pool = new List<string>
        {
            "的盧",
            "赤兔",
            "爪黃飛電",
            "絕影",
            "逍遙",
            "追風",
            "發夢王",
        };
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            Horse_Info info = horse_info_list[i];
            int rand_idx = Random.Range(0, name_pool.Count);
            info.name = name_pool[rand_idx];
            name_pool.RemoveAt(rand_idx);
            info.my_bet = 0;
            // Integer Random.Range excludes its upper bound, so pools run from 5000 to 50000 in
            // steps of 1000.
            info.total_bet = Random.Range(5, 51) * 1000;
        }
        // Rank is 1 plus the number of horses with a strictly larger pool, so ties share a rank.
        // Example: pools 20000, 30000 and 20000 give ranks 2, 1 and 2.
        for (int i=0; i<horse_info_list.Length; i++)
        {
            horse_info_list[i].rank = 1;
            for (int j = 0; j < horse_info_list.Length; j++)
            {
                if (horse_info_list[i].total_bet < horse_info_list[j].total_bet)
                {
                    horse_info_list[i].rank++;
                }
            }
        }
        RefreshBet();
        m_is_can_bet = true;
    }
    /// <summary>
    /// Rate is the pool total divided by the horse's pool, so larger pools pay less. Example: pools
    /// 10000, 30000 and 20000 sum to 60000 and give rates 6.000, 2.000 and 3.000. It ends by asking
    /// GameController to redraw the master's money after any stake change.
    /// </summary>
    private void RefreshBet()
    {
        int total_sum = 0;
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            total_sum += horse_info_list[i].total_bet;
        }
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            horse_info_list[i].rate = ((float)total_sum / (float)horse_info_list[i].total_bet);
        }
        for (int i=0; i<horse_info_list.Length && i<group_info_list.childCount; i++)
        {
            Transform obj = group_info_list.GetChild(i);
            obj.Find("txt_horse_name").GetComponent<Text>().text = MyGameTool.get().StrShow(horse_info_list[i].name);
            obj.Find("txt_last_rank").GetComponent<Text>().text = horse_info_list[i].rank.ToString();
            // Left blank with no stake, so only real bets appear in the row.
            obj.Find("txt_my_bet").GetComponent<Text>().text = horse_info_list[i].my_bet <= 0 ? "" : horse_info_list[i].my_bet.ToString();
            obj.Find("txt_total_bet").GetComponent<Text>().text = horse_info_list[i].total_bet.ToString();
            obj.Find("txt_rate").GetComponent<Text>().text = horse_info_list[i].rate.ToString("f3");
        }
        GameController.get().Refresh_master_info();
    }
    /// <summary>
    /// Starts the race only if at least one horse has a stake. Otherwise it shows a prompt and
    /// betting stays open.
    /// </summary>
    private void GoPlay()
    {
        if (!m_is_can_bet)
        {
            return;
        }
        bool flag_has_bet = false;
        for (int i=0; i<horse_info_list.Length; i++)
        {
            if (horse_info_list[i].my_bet > 0)
            {
                flag_has_bet = true;
                break;
            }
        }
        if (!flag_has_bet)
        {
            item_talk.ShowBlue("主公，您還沒有下注。", true);
            return;
        }
        StartCoroutine(PlayMoveHorse());
    }
    private System.Collections.IEnumerator PlayMoveHorse()
    {
        // Betting is closed first, which stops GoSetBet, GoPlay and OnBtCancel from acting during
        // the race.
        m_is_can_bet = false;
        bt_play.interactable = false;
        bt_exit.interactable = false;
        Cursor.visible = false;
        int total_sum = 0;
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            total_sum += horse_info_list[i].total_bet;
        }
        // Weighted draw. With stakes 10000, 30000, 20000 and lucky = 35000, the first horse takes
        // off 10000 and the second wins because 25000 < 30000.
        int lucky = Random.Range(0, total_sum);
        int win_idx = 0;
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            if (lucky < horse_info_list[i].total_bet)
            {
                win_idx = i;
                break;
            }
            else
            {
                lucky -= horse_info_list[i].total_bet;
            }
        }

        // Speeds are in marker units per second. Every horse starts at 40, which maps to an
        // Animator speed of 1.
        float[] horse_spd = new float[m_horse_list.Length];
        for (int i = 0; i < m_horse_list.Length; i++)
        {
            m_horse_list[i].speed = 1;
            horse_spd[i] = 40f;
        }
        GameData.PlaySound(11);
        // Frame time is measured with Time.time between yields. The running sound 12 repeats every
        // 3.2 seconds.
        float time_last = Time.time;
        float time_playsound = time_last;
        while (true)
        {
            float now_time = Time.time;
            float delta_time = now_time - time_last;
            if (now_time >= time_playsound)
            {
                GameData.PlaySound(12);
                time_playsound = now_time + 3.2f;
            }

            bool flag_over = false;
            float posx_min = float.MaxValue;
            for (int i = 0; i < m_horse_list.Length; i++)
            {
                // Markers move left, and each horse's x is derived from its marker by scaling by
                // 1090/680 and adding 80. Example: a marker at 340 puts the horse at 625.
                m_point_list[i].anchoredPosition += Vector2.left * horse_spd[i] * delta_time;
                m_horse_list[i].GetComponent<RectTransform>().anchoredPosition = new Vector2(m_point_list[i].anchoredPosition.x * 1090f / 680f + 80f, m_horse_list[i].GetComponent<RectTransform>().anchoredPosition.y);
                float posx = m_point_list[i].anchoredPosition.x;
                if (posx < posx_min)
                {
                    posx_min = posx;
                }
                // A horse finishes when its marker reaches x ≤ 0. The break stops the scan, so
                // posx_min on that frame covers only the horses checked up to the finisher.
                if (m_point_list[i].anchoredPosition.x <= 0)
                {
                    flag_over = true;
                    break;
                }
            }

            // Each speed moves by up to ±2 per frame and is kept between 30 and 60.
            for (int i = 0; i < horse_spd.Length; i++)
            {
                horse_spd[i] += Random.Range(-2f, 2f);
                if (horse_spd[i] < 30f)
                {
                    horse_spd[i] = 30f;
                }
                else if (horse_spd[i] > 60f)
                {
                    horse_spd[i] = 60f;
                }
            }
            // Once the leading marker is below 340, the winner's speed is raised to at least the
            // largest spd_i / x_i * x_win among the rivals, so its remaining time is no longer
            // than any rival's. Example: a rival at 200 going 50 needs 4 s, so a winner at 240 is
            // set to 60. This can exceed 60 for one frame; the next frame clamps it and then
            // raises it again.
            if (posx_min < 340f)
            {
                float limit_spd = 0;
                for (int i = 0; i < horse_spd.Length; i++)
                {
                    if (i != win_idx)
                    {
                        float limit_spd_arg = (horse_spd[i] / m_point_list[i].anchoredPosition.x) * m_point_list[win_idx].anchoredPosition.x;
                        if (limit_spd_arg > limit_spd)
                        {
                            limit_spd = limit_spd_arg;
                        }
                    }
                }
                if (horse_spd[win_idx] < limit_spd)
                {
                    horse_spd[win_idx] = limit_spd;
                }
            }
            for (int i = 0; i < horse_spd.Length; i++)
            {
                m_horse_list[i].speed = horse_spd[i] / 40f;
            }

            // The ground follows the leader: posx_min 680 gives -224, 340 gives 0 and 0 gives 224.
            img_ground.GetComponent<RectTransform>().anchoredPosition = new Vector2(-posx_min / 680f * 448f + 224f, 0);

            if (flag_over)
            {
                break;
            }
            time_last = now_time;
            yield return null;
        }
        for (int i = 0; i < m_horse_list.Length; i++)
        {
            m_horse_list[i].speed = 0;
        }
        
        item_talk.ShowBlue(GetRandString(m_talk_first) + " <color=#C01D17>" + horse_info_list[win_idx].name + "</color>", true);
        // Waits until the winner announcement is dismissed.
        while (item_talk.gameObject.activeSelf)
        {
            yield return null;
        }
        yield return new WaitForSeconds(1f);
        int money_win = 0;
        int money_cost = 0;
        float time_total = 4f;
        // Flashes the stake text for 4 seconds, and only when the master bet on the winner.
        for(int i = 0;i< horse_info_list.Length && i< group_info_list.childCount;i++)
        {
            Transform obj = group_info_list.GetChild(i);
            if (i == win_idx && horse_info_list[i].my_bet > 0)
            {
                yield return StartCoroutine(PlayFlashText(obj.Find("txt_my_bet").GetComponent<Text>(), time_total));
            }
        }
        // money_cost is every stake the master placed, and money_win is floor(rate × stake) on the
        // winner. Stakes were already taken in BetAdd, so the full return is added. Example: rate
        // 3.0 on a 2000 stake pays 6000 against a cost of 2000, which counts as a win. Stakes are
        // set to zero here so Close refunds nothing.
        for (int i = 0; i < horse_info_list.Length; i++)
        {
            money_cost += horse_info_list[i].my_bet;
            if (i == win_idx)
            {
                money_win += Mathf.FloorToInt(horse_info_list[i].rate * horse_info_list[i].my_bet);
            }
            horse_info_list[i].my_bet = 0;
        }
        if (money_win > money_cost)
        {
            GameData.PlaySound(26);
            item_talk.ShowBlue(GetRandString(m_talk_win), true);
        }
        else if (money_win < money_cost)
        {
            GameData.PlaySound(27);
            item_talk.ShowBlue(GetRandString(m_talk_lose), true);
        }
        else
        {
            item_talk.ShowBlue(GetRandString(m_talk_draw), true);
        }
        m_mdata.AddMoney(money_win);
        GameController.get().Refresh_master_info();
        while (item_talk.gameObject.activeSelf)
        {
            yield return null;
        }
        bt_play.interactable = true;
        bt_exit.interactable = true;
        Cursor.visible = true;
        Close();
    }
    /// <summary>
    /// With f the fractional part of elapsed × 3, the blend weight is |f − 0.5| / 0.5. It is full
    /// blue at f = 0 and white at f = 0.5, giving three pulses per second, and the text is left
    /// white at the end.
    /// </summary>
    private System.Collections.IEnumerator PlayFlashText(Text txt_obj, float time_total)
    {
        Color col_origin = new Color(1, 1, 1);
        Color col_change = new Color(0.25f, 0.25f, 1f);
        float time_start = Time.time;
        while (true)
        {
            if (Time.time > time_start + time_total)
            {
                break;
            }
            float flash_num = (Time.time - time_start) * 3f;
            float flash_rate = Mathf.Abs(flash_num - Mathf.Floor(flash_num) - 0.5f) / 0.5f;
            txt_obj.color = Color.Lerp(col_origin, col_change, flash_rate);
            yield return null;
        }
        txt_obj.color = col_origin;
    }
    /// <summary>
    /// Returns the child whose position is nearest the mouse, with no hit test. It returns null
    /// only when the group has no children, so GoSetBet checks the list rect first.
    /// </summary>
    private Transform FindClickListTran(Transform group_find)
    {
        Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        float len_min = float.MaxValue;
        Transform ret = null;
        for (int i = 0; i < group_find.childCount; i++)
        {
            Transform obj = group_find.GetChild(i);
            float len = Vector3.Distance(pos_mouse, obj.position);
            if (len < len_min)
            {
                len_min = len;
                ret = obj;
            }
        }
        return ret;
    }


    /// <summary>
    /// Each line is keyed by its first character: 0 begin, 1 win, 2 lose, 3 draw, 4 end, 8 the
    /// prefix for the winner announcement. Lines starting with '/' and unknown keys are skipped,
    /// and Trim removes the key and any trailing carriage return left by splitting on '\n'.
    /// </summary>
    private void ReadTalkData()
    {
        TextAsset data = Resources.Load("GameData/Talk/HORSE") as TextAsset;
        string[] data_list = data.text.Split('\n');
        m_talk_begin.Clear();
        m_talk_win.Clear();
        m_talk_lose.Clear();
        m_talk_draw.Clear();
        m_talk_end.Clear();
        m_talk_first.Clear();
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
            else if (line[0].Equals('1'))
            {
                m_talk_win.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('2'))
            {
                m_talk_lose.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('3'))
            {
                m_talk_draw.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('4'))
            {
                m_talk_end.Add(line.Substring(1).Trim());
                continue;
            }
            else if (line[0].Equals('8'))
            {
                m_talk_first.Add(line.Substring(1).Trim());
                continue;
            }
        }
    }
    /// <summary>
    /// An empty category gives an empty string instead of an index error.
    /// </summary>
    private string GetRandString(List<string> str_list)
    {
        if (str_list.Count == 0)
        {
            return "";
        }
        return str_list[Random.Range(0, str_list.Count)];
    }
    /// <summary>
    /// Filled by ReadTalkData; each list holds the lines for one dialogue category.
    /// </summary>
    private List<string> m_talk_begin = new List<string>();
    private List<string> m_talk_win = new List<string>();
    private List<string> m_talk_lose = new List<string>();
    private List<string> m_talk_draw = new List<string>();
    private List<string> m_talk_end = new List<string>();
    private List<string> m_talk_first = new List<string>();
}
