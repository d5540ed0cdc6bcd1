/*
 * Shows short messages in a singleton panel whose child boards are swapped per kind: plain text
 * sized by visible length, general level-ups, owner-tagged events, and city or store pictures
 * placed at the mouse. Each Show variant brings the panel to the front, picks a board through
 * SelectBoard and fills it. It then starts an auto-close coroutine unless time_base or the game's
 * wait setting is negative. WaitAsk variants pass -1, so their message stays until it is closed.
 * Parameterised variants put each parameter in place of an @ through GetParamsMsg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxGameMsg : MonoBehaviour
{
    static BoxGameMsg instance;

    // == 本盒子包裹好幾個 不同的 小盒子 , 在這個橫版冊 範圍 , 不把 Text 綁定在這上面
    [SerializeField] Transform group_board; // 大小區分以外 , 小盒子的時間設定 也可以 區分
    [SerializeField] Button bt_close;


    // ==================
    public static BoxGameMsg get()
    { return instance; }
    private void Awake()
    {
        instance = this.gameObject.GetComponent<BoxGameMsg>();
        this.gameObject.SetActive(false);
        // =========
        bt_close.onClick.AddListener(OnBtClose);
    }

    // time_base < 0 : 不自動關閉 , 等玩家自行關閉
    public void Show(string msg, float time_base =1f)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // ==========
        int len = GetStrLengthNoRich(msg);
        // Picks a board by visible length with tags excluded: up to 15 characters is small, 16 to
        // 39 is mid, and anything longer is big. A 20-character message uses msg_mid.
        Transform b_select = len <= 15 ? SelectBoard("msg_small")
            : (len <= 39?SelectBoard("msg_mid"): SelectBoard("msg_big"));

        Text txt_msg = b_select.Find("txt_msg").GetComponent<Text>();
        // =========
        txt_msg.text = MyGameTool.get().StrShow(msg);

        // The delay is the setting times time_base, so 2 seconds times 0.5 gives 1 second. A
        // negative value in either one disables auto close.
        float wait_auto_close = GameData.GetMsgWaitTime();
        // Stops an earlier auto-close so it cannot hide this new message early.
        StopAllCoroutines();
        if (wait_auto_close >= 0 && time_base >= 0)
        {
            StartCoroutine(PlayAutoClose(wait_auto_close * time_base));
        }
    }
    public void Show(string msg_no_params, string[] str_params, float time_base = 1f)
    {
        string view = GetParamsMsg(msg_no_params, str_params);

        // ===========
        Show(view, time_base);
    }
    public void Show(string msg_no_params, string str_param, float time_base = 1f)
    {
        Show(msg_no_params, new string[] { str_param }, time_base);
    }




    // == 武將升級
    public void ShowGenLvUp(GenData gdata, float time_base = 1f)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        GameData.PlaySound(GameData.SoundID.endLv);
        // ==========
        Transform b_select = SelectBoard("genlvup");
        b_select.Find("img_gen").GetComponent<Image>().sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(gdata.id));
        b_select.Find("txt_msg").GetComponent<Text>().text 
            = MyGameTool.get().StrShow( "<color=#c00000>" + gdata.name + "</color>升級了" );
        b_select.Find("txt_addstr").GetComponent<Text>().text = "" + gdata.flag_lvup_AddStr;
        b_select.Find("txt_addiq").GetComponent<Text>().text = "" + gdata.flag_lvup_AddIq;
        b_select.Find("txt_addtran").GetComponent<Text>().text = "" + gdata.flag_lvup_AddTran;

        gdata.ClearFlagLvup();
        // ===========
        float wait_auto_close = GameData.GetMsgWaitTime();
        StopAllCoroutines();
        if (wait_auto_close >= 0 && time_base >= 0)
        {
            StartCoroutine(PlayAutoClose(wait_auto_close * time_base));
        }
    }
    // 守護誰?
    public void WaitAskGetCity()
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // No auto close is started, so the get_city board stays up until Close is called.
        StopAllCoroutines();
        SelectBoard("get_city");
    }

    // ------
    public void WaitAsk(string msg)
    {
        Show(msg, -1);
    }
    public void WaitAsk(string msg_no_params, string[] str_params)
    {
        Show(msg_no_params, str_params, -1);
    }
    public void WaitAsk(string msg_no_params, string str_param)
    {
        Show(msg_no_params, str_param, -1);
    }

    // ==================
    public void ShowThing(MasterID id_master, string msg, float time_base = 1f)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // ==========
        Transform b_select = SelectBoard("thing");
        Transform g_master = b_select.Find    ("group_master");
        // 篩選 子國
        for(int i=0; i< g_master.childCount; i++)
        {
            Transform child = g_master.GetChild(i);
            // Only the child whose name is the master's numeric value stays visible, so master 3
            // shows the child named 3.
            child.gameObject.SetActive(child.name.Equals("" + (int)id_master));
        }
        //
        b_select.Find("txt_msg").GetComponent<Text>().text = MyGameTool.get().StrShow(msg);
        //
        float wait_auto_close = GameData.GetMsgWaitTime();
        StopAllCoroutines();
        if (wait_auto_close >= 0 && time_base >= 0)
        {
            StartCoroutine(PlayAutoClose(wait_auto_close * time_base));
        }
        
    }
    public void ShowThing(MasterID id_master, string msg_no_params, string str_param, float time_base = 1f)
    {
        this.ShowThing(id_master, msg_no_params, new string[] { str_param }, time_base);
    }
    public void ShowThing(MasterID id_master, string msg_no_params, string[] str_params, float time_base = 1f)
    {
        string view = GetParamsMsg(msg_no_params, str_params);

        // ===========
        ShowThing(id_master, view, time_base);
    }
    public static string GetParamsMsg(string msg_no_params, string[] str_params)
    {
        // Splits on @ and appends parameter i after piece i. For example, "A @ B @" with one
        // parameter x gives "A " + red x + " B ". Extra @ markers vanish and extra parameters are
        // dropped.
        string[] split_text = msg_no_params.Split('@');
        string view = "";
        for (int i = 0; i < split_text.Length; i++)
        {
            view += split_text[i];
            if (i < split_text.Length - 1 && i < str_params.Length)
            {
                view += "<color=#c00000>" + str_params[i] + "</color>";
            }
        }
        return view;
    }
    public void WaitAskThing(MasterID id_master,string msg)
    {
        ShowThing(id_master, msg, -1);
    }
    public void WaitAskThing(MasterID id_master, string msg_no_params, string str_param)
    {
        ShowThing(id_master, msg_no_params, new string[] { str_param }, -1);
    }
    public void WaitAskThing(MasterID id_master, string msg_no_params, string[] str_params)
    {
        ShowThing(id_master, msg_no_params, str_params, -1);
    }

    // ------- city
    public void ShowCity(short id_city, float time_base = 1f)
    {
        CityData cdata = GameData.get().GetCityData(id_city);
        // An unknown city id leaves the panel as it was.
        if (cdata == null) { return; }

        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // ==========
        Transform b_select = SelectBoard("map_info");
        //
        Image img = b_select.GetComponent<Image>();
        img.sprite = Resources.Load<Sprite>(GameData.GetCityNameImgPath(cdata.name)); 

        // out any rect , transform can set 2 , but range can't out
        Vector3 click_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
       
        // Places the picture at the mouse's world position with z forced to 0.
        img.transform.position = new Vector3(click_pos.x, click_pos.y, 0);
        // =======
        float wait_auto_close = GameData.GetMsgWaitTime();
        StopAllCoroutines();
        if (wait_auto_close >= 0 && time_base >= 0)
        {
            StartCoroutine(PlayAutoClose(wait_auto_close * time_base));
        }
    }
    // ---- store
    public void ShowStore(StoreID id_store, float time_base = 1f)
    {
        // StoreID.Null shows nothing.
        if(id_store == StoreID.Null) { return; }

        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // ==========
        Transform b_select = SelectBoard("map_info");
        //
        Image img = b_select.GetComponent<Image>();
        img.sprite = Resources.Load<Sprite>(GameData.GetStoreImgPath(id_store));

        // out any rect , transform can set 2 , but range can't out
        Vector3 click_pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        img.transform.position = new Vector3(click_pos.x, click_pos.y, 0);
        // =======
        float wait_auto_close = GameData.GetMsgWaitTime();
        StopAllCoroutines();
        if (wait_auto_close >= 0 && time_base >= 0)
        {
            StartCoroutine(PlayAutoClose(wait_auto_close * time_base));
        }
    }

    // ==========
    public void Close()
    {
        // Stopping the coroutines keeps a pending auto-close from firing after the panel is
        // reopened.
        StopAllCoroutines();
        this.gameObject.SetActive(false);
    }
    void OnBtClose()
    {
        // 玩家手動關掉 , 不要會自動關閉的 訊息
        StopAllCoroutines();
        Close();
        
    }


    // ============
    Transform SelectBoard(string txt_boardname)
    {
        Transform select = null;
        foreach (Transform board in group_board)
        {
            bool it_visible = board.name.Equals(txt_boardname);
            if (it_visible) { select = board; }
            board.gameObject.SetActive(it_visible);

        }
        // Falls back to the first board when no name matches.
        if (select == null) { select = group_board.GetChild(0); }

        return select;
    }
    // 裸字數
    public  static int GetStrLengthNoRich(string msg_with_rich)
    {
        // Counts characters outside <...> tags. The inner loop moves i to the closing >, and an
        // unclosed < skips the rest of the string. For example, "<color=#c00000>Li</color>ok"
        // counts 4.
        int len = 0;
        for(int i= 0; i< msg_with_rich.Length; i++)
        {
            if (msg_with_rich[i].Equals('<'))
            {
                for(int j= i+1; j< msg_with_rich.Length; j++)
                {
                    i = j;
                    if (msg_with_rich[j].Equals('>')) { break; }
                }
            }
            else
            {
                len++;
            }
        }
        return len;
    }

    //
    IEnumerator PlayAutoClose(float wait_time)
    {
        // WaitForSeconds uses scaled time, so the delay follows Time.timeScale.
        yield return new WaitForSeconds(wait_time);
        this.Close();
    }
}
