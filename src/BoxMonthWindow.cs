/*
 * Runs the monthly report: for each living master, in master_order, it shows a summary card for a
 * fixed wait, then fades to a ranking of every master by total money and shows a random comment
 * for each living one. Show hides the cursor, loads the comment lines once, picks music and starts
 * the PlayShowMonth coroutine, which drives the rest of the sequence. Fades go through
 * PlayScreenBlack on a black overlay image. Closing, by button or after four seconds in idle play,
 * fades out, points the camera at the first living master, restores map music and the cursor state
 * saved in Show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxMonthWindow : MonoBehaviour
{
    private static BoxMonthWindow instance;

    /// <summary>
    /// Maps each master id to its row in the ranking panel, keyed by child index, so rows must
    /// follow the order of the MasterID values.
    /// </summary>
    private Dictionary<MasterID, Transform> group_info_master = new Dictionary<MasterID, Transform>();
    [SerializeField]
    private GameObject group_master_info;
    [SerializeField]
    private Transform group_talk;
    [SerializeField]
    private GameObject group_master_rank;
    [SerializeField]
    private Image img_master;
    [SerializeField]
    private Text txt_master_name;
    [SerializeField]
    private Text txt_total_money;
    [SerializeField]
    private Text txt_total_soldier;
    [SerializeField]
    private Text txt_total_city;
    [SerializeField]
    private Text txt_total_gen;
    [SerializeField]
    private Text txt_month_tax;
    [SerializeField]
    private Text txt_month_soldier;
    [SerializeField]
    private Text txt_month_bankmoney;
    [SerializeField]
    private Transform group_master;
    [SerializeField]
    private Button bt_select_exit;
    [SerializeField]
    private Image img_black;

    /// <summary>
    /// Four comment bubbles, one per rank position, filled from the first children of group_talk.
    /// </summary>
    private ItemTalk[] item_talk_list = new ItemTalk[4];
    private List<string> m_talk_head = new List<string>();
    private List<string> m_talk_center = new List<string>();
    private List<string> m_talk_tail = new List<string>();
    /// <summary>
    /// Cursor visibility as it was before Show, put back by Close.
    /// </summary>
    private bool origin_has_cursor;

    public static BoxMonthWindow get() { return instance; }

    void Awake()
    {
        instance = gameObject.GetComponent<BoxMonthWindow>();
        gameObject.SetActive(false);
        for (int i = 0; i < group_master.childCount; i++)
        {
            group_info_master[(MasterID)i] = group_master.GetChild(i);
        }
        bt_select_exit.onClick.AddListener(OnBtClose);
        // Stops at whichever is smaller, the four slots or the children present, so extra children
        // are ignored and missing ones leave null slots.
        for (int i = 0; i < item_talk_list.Length && i < group_talk.childCount; i++)
        {
            item_talk_list[i] = group_talk.GetChild(i).GetComponent<ItemTalk>();
        }
    }

    public void Show()
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);

        origin_has_cursor = Cursor.visible;
        Cursor.visible = false;
        
        img_black.gameObject.SetActive(false);
        // Comments are loaded only while the head list is empty, so a file with no head lines is
        // read again on every Show.
        if (m_talk_head.Count == 0)
        {
            ReadTalkData();
        }
        // Random.Range with integer bounds excludes the upper one, so this picks track 10 or 19.
        GameData.PlayMusic(10 + 9 * UnityEngine.Random.Range(0, 2));
        StartCoroutine(PlayShowMonth());
    }

    private IEnumerator PlayShowMonth()
    {
        for (int i = 0; i < GameData.get().master_order.Length; i++)
        {
            MasterID id = GameData.get().master_order[i];
            MasterData mdata = GameData.get().GetMasterData(id);
            // Dead masters get no card and no wait.
            if (mdata.IsDie())
                continue;
            ShowInfo(id);
            yield return new WaitForSeconds(GameData.GetMsgWaitTime());
        }

        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        yield return StartCoroutine(PlayScreenBlack(true));
        group_master_info.SetActive(false);
        group_master_rank.SetActive(true);
        List<MasterData> mdata_rank_list = new List<MasterData>();
        foreach (KeyValuePair<MasterID, MasterData> kvp in GameData.get().master_info)
        {
            mdata_rank_list.Add(kvp.Value);
        }
        // Subtracting a from b sorts by total money from highest to lowest: with a at 300 and b at
        // 500 the result is positive, so b comes first.
        mdata_rank_list.Sort(delegate (MasterData a, MasterData b)
        {
            return b.NumTotalMoney() - a.NumTotalMoney();
        });
        ShowDataRank(mdata_rank_list);
        // Comment bubbles are hidden while the screen is black so none stay visible when the
        // ranking fades in.
        for(int i = 0; i < item_talk_list.Length; i++)
        {
            item_talk_list[i].Close();
        }
        yield return StartCoroutine(PlayScreenBlack(false));
        
        for (int i = 0; i < mdata_rank_list.Count; i++)
        {
            MasterData mdata = mdata_rank_list[i];
            if (mdata.IsDie())
                continue;
            ItemTalk item_talk = item_talk_list[i];
            // The first ranked master gets a head comment, the last a tail comment and the rest a
            // center one; with one master only the head list is used.
            List<string> str_list = i == 0 ? m_talk_head : (i == mdata_rank_list.Count - 1 ? m_talk_tail : m_talk_center);
            item_talk.ShowBlue(GetRandString(str_list), false);
            yield return new WaitForSeconds(GameData.GetMsgWaitTime());
            item_talk.Close();
        }

        // The cursor returns once the comments end, so the exit button can be clicked.
        Cursor.visible = true;

        // In idle play nobody presses exit, so the window closes itself four seconds later.
        if (GameController.get().is_idleplay)
        {
            yield return new WaitForSeconds(4);
            StartCoroutine(PlayClose());
        }
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    private void OnBtClose()
    {
        StartCoroutine(PlayClose());
    }

    private IEnumerator PlayClose()
    {
        yield return StartCoroutine(PlayScreenBlack(true));
        group_master_info.SetActive(false);
        group_master_rank.SetActive(false);
        // The camera goes to the first master in master_order who is still alive; if none is, it
        // does not move.
        foreach (MasterID id in GameData.get().master_order)
        {
            if (!GameData.get().GetMasterData(id).IsDie())
            {
                GameController.get().SetCameraOnMaster(id);
                break;
            }
        }
        GameController.get().PlayMapWalkMusic();
        yield return StartCoroutine(PlayScreenBlack(false));
        Close();
    }

    public void ShowInfo(MasterID master_id)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        group_master_info.SetActive(true);
        group_master_rank.SetActive(false);

        MasterData mdata = GameData.get().master_info[master_id];
        img_master.sprite = Resources.Load<Sprite>(GameData.GetMasterBigPhotoPath(mdata.id));
        txt_master_name.text = MyGameTool.get().StrShow(mdata.name);
        txt_total_money.text = mdata.NumTotalMoney() + "";
        txt_total_soldier.text = mdata.NumTotalSoldier() + "";
        txt_total_city.text = mdata.NumHaveCity() + "";
        txt_total_gen.text = mdata.NumTotalGen() + "";
        txt_month_tax.text = mdata.month_add_tax + "";
        txt_month_soldier.text = mdata.month_add_soldier + "";
        txt_month_bankmoney.text = mdata.month_add_bankmoney + "";
    }

    public void ShowDataRank(List<MasterData> mdata_rank_list)
    {
        group_master_info.SetActive(false);
        group_master_rank.SetActive(true);
        for (int order = 0; order < mdata_rank_list.Count; order++)
        {
            MasterData mdata = mdata_rank_list[order];
            // Moving each row to the end in rank order leaves the children sorted by rank once the
            // loop ends.
            Transform root = group_info_master[mdata.id];
            root.SetAsLastSibling();
            Image img_master = root.Find("img_master").GetComponent<Image>();
            Image img_name = root.Find("img_name_master").GetComponent<Image>();
            Text txt_order = root.Find("txt_order").GetComponent<Text>();
            Transform group_bt = root.Find("group_bt_auto");
            Button bt_man = group_bt.Find("bt_man").GetComponent<Button>();
            Button bt_pc = group_bt.Find("bt_pc").GetComponent<Button>();
            Transform group_info = root.Find("group_info");
            Text txt_money = group_info.Find("txt_money").GetComponent<Text>();
            Text txt_soldier = group_info.Find("txt_soldier").GetComponent<Text>();
            Text txt_city = group_info.Find("txt_city").GetComponent<Text>();
            Text txt_gen = group_info.Find("txt_gen").GetComponent<Text>();

            // Manual is clickable when the master is automatic and the reverse, so only the button
            // for switching mode can be pressed.
            bt_man.interactable = mdata.is_auto;
            bt_pc.interactable = !mdata.is_auto;

            // Dead masters keep their row but lose portrait, name, rank number and figures.
            bool isDie = mdata.IsDie();
            img_master.gameObject.SetActive(!isDie);
            img_name.gameObject.SetActive(!isDie);
            txt_order.text = isDie ? "" : (order + 1) + "";
            txt_money.text = isDie ? "" : mdata.NumTotalMoney() + "";
            txt_soldier.text = isDie ? "" : mdata.NumTotalSoldier() + "";
            txt_city.text = isDie ? "" : mdata.NumHaveCity() + "";
            txt_gen.text = isDie ? "" : mdata.NumTotalGen() + "";
        }
    }

    private IEnumerator PlayScreenBlack(bool is_black)
    {
        float time_start = Time.time;
        float time_total = 0.5f;
        img_black.gameObject.SetActive(true);
        while (true)
        {
            // The fade lasts half a second: after 0.25 s progress is 0.5, so the alpha is 0.5
            // whether darkening or clearing.
            float progress = (Time.time - time_start) / time_total;
            if (progress >= 1)
                break;
            img_black.color = new Color(0, 0, 0, is_black ? progress : 1 - progress);
            yield return null;
        }
        // The loop ends before reaching exactly 1, so the final alpha is set here; after clearing,
        // the overlay is hidden so it stops covering the window.
        img_black.color = new Color(0, 0, 0, is_black ? 1 : 0);
        img_black.gameObject.SetActive(is_black);
    }

    private void ReadTalkData()
    {
        TextAsset file = Resources.Load("GameData/Talk/MONTH") as TextAsset;
        // Lines are split on newlines only; Trim later removes a trailing carriage return from
        // each comment.
        string[] content = file.text.Split('\n');
        m_talk_head.Clear();
        m_talk_center.Clear();
        m_talk_tail.Clear();
        foreach (string info in content)
        {
            if (info.Trim().Equals(""))
            {
                continue;
            }
            // Lines starting with '/' are skipped; the first character picks the list, 0 for head,
            // 1 for tail, 2 for center, and lines starting with any other character are dropped.
            if (info[0].Equals('/'))
                continue;
            switch (info[0])
            {
                case '0':
                    m_talk_head.Add(info.Substring(1).Trim());
                    break;
                case '1':
                    m_talk_tail.Add(info.Substring(1).Trim());
                    break;
                case '2':
                    m_talk_center.Add(info.Substring(1).Trim());
                    break;
            }
        }
    }

    private string GetRandString(List<string> str_list)
    {
        // Empty lists give an empty comment instead of an index error.
        if (str_list.Count == 0)
        {
            return "";
        }
        else
        {
            return str_list[UnityEngine.Random.Range(0, str_list.Count)];
        }
    }
}
