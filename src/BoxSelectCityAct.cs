using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxSelectCityAct : MonoBehaviour
{
    static BoxSelectCityAct instance;

    [SerializeField]
    Transform group_board;

    [SerializeField]
    GameObject board_noclick;

    // 暫存 
    bool origin_has_cursor;
    MyButton bt_go_pay;
    MyButton bt_go_sf;
    MyButton bt_go_field;
    MyButton bt_go_city;
    MyButton bt_go_defcity_fight;
    MyButton bt_go_defcity_base;

    // 我決定的動作
    public CityActID id_cityact;

    public static BoxSelectCityAct get()
    {
        return instance;
    }

    void Awake()
    {
        instance = gameObject.GetComponent<BoxSelectCityAct>();
        gameObject.SetActive(false);
    }

    public void Show(bool _can_pay, bool _can_sf, bool _can_field, bool _can_city)
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        board_noclick.SetActive(false);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;

        // 選擇開啟的 版型
        Transform stay_board =
            (_can_pay && _can_sf && _can_field && _can_city) ? SelectBoard("board_normal") :
            (!_can_pay && _can_sf && _can_field && _can_city) ? SelectBoard("board_nopay") :
            (_can_pay && _can_sf && !_can_field && _can_city) ? SelectBoard("board_nofield") :
            (_can_pay && _can_sf && !_can_field && !_can_city) ? SelectBoard("board_nosoldier") :
            (!_can_pay && _can_sf && !_can_field && _can_city) ? SelectBoard("board_nopayfield") :
            (_can_pay && !_can_sf && !_can_field && !_can_city) ? SelectBoard("board_onlypay") :
            (!_can_pay && _can_sf && !_can_field && !_can_city) ? SelectBoard("board_onlysf") :
            (!_can_pay && _can_sf && _can_field && !_can_city) ? SelectBoard("board_sffield") :
            SelectBoard("board_normal");

        // 按鈕
        bt_go_pay = stay_board.Find("bt_go_pay").GetComponent<MyButton>();
        bt_go_sf = stay_board.Find("bt_go_sf").GetComponent<MyButton>();
        bt_go_field = stay_board.Find("bt_go_field").GetComponent<MyButton>();
        bt_go_city = stay_board.Find("bt_go_city").GetComponent<MyButton>();

        // 開關
        bt_go_pay.gameObject.SetActive(_can_pay);
        bt_go_sf.gameObject.SetActive(_can_sf);
        bt_go_field.gameObject.SetActive(_can_field);
        bt_go_city.gameObject.SetActive(_can_city);

        // 監聽
        bt_go_pay.onClick.AddListener(OnBtGoPay);
        bt_go_sf.onClick.AddListener(OnBtGoSf);
        bt_go_field.onClick.AddListener(OnBtGoField);
        bt_go_city.onClick.AddListener(OnBtGoCity);
    }
    public void ShowDefCity()
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        board_noclick.SetActive(false);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;

        // 直接選擇版模
        Transform stay_board = SelectBoard("attcity");
        bt_go_defcity_fight = stay_board.Find("bt_go_defcity_fight").GetComponent<MyButton>();
        bt_go_defcity_base = stay_board.Find("bt_go_defcity_base").GetComponent<MyButton>();

        // 開關
        bt_go_defcity_fight.gameObject.SetActive(true);
        bt_go_defcity_base.gameObject.SetActive(true);

        bt_go_defcity_fight.onClick.AddListener(OnBtGoDefCityFight);
        bt_go_defcity_base.onClick.AddListener(OnBtGoDefCityBase);
    }

    public void Decide(CityActID _act_id)
    {
        id_cityact = _act_id;
        // A button field is set only after Show or ShowDefCity has looked it up, so the null test
        // skips the highlight before that.
        if(id_cityact == CityActID.AttPay && bt_go_pay != null)
        {
            bt_go_pay.ShowDownImg();
        }
        else if(id_cityact == CityActID.AttSF && bt_go_sf != null)
        {
            bt_go_sf.ShowDownImg();
        }
        else if (id_cityact == CityActID.AttField && bt_go_field != null)
        {
            bt_go_field.ShowDownImg();
        }
        else if (id_cityact == CityActID.AttCity && bt_go_city != null)
        {
            bt_go_city.ShowDownImg();
        }
        else if (id_cityact == CityActID.DefSelectCityFight && bt_go_defcity_fight != null)
        {
            bt_go_defcity_fight.ShowDownImg();
        }
        else if (id_cityact == CityActID.DefSelectCityBase && bt_go_defcity_base != null)
        {
            bt_go_defcity_base.ShowDownImg();
        }

        board_noclick.SetActive(true); // 防止在點擊行動到關閉 中的任何移動事件
        Cursor.visible = origin_has_cursor;

        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }

    void Close()
    {
        // Assumes every child of every board has a Button component.
        foreach(Transform board in group_board)
        {
            foreach(Transform child in board)
            {
                child.GetComponent<Button>().onClick.RemoveAllListeners();
            }
        }
        // Also closes the game message box.
        BoxGameMsg.get().Close();

        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    void OnBtGoPay()
    {
        id_cityact = CityActID.AttPay;
        Close();
    }

    void OnBtGoSf()
    {
        id_cityact = CityActID.AttSF;
        Close();
    }

    void OnBtGoField()
    {
        id_cityact = CityActID.AttField;
        Close();
    }

    void OnBtGoCity()
    {
        id_cityact = CityActID.AttCity;
        Close();
    }

    void OnBtGoDefCityFight()
    {
        id_cityact = CityActID.DefSelectCityFight;
        Close();
    }

    void OnBtGoDefCityBase()
    {
        id_cityact = CityActID.DefSelectCityBase;
        Close();
    }

    Transform SelectBoard(string txt_boardname)
    {
        Transform find = null;
        foreach (Transform bd in group_board)
        {
            // Activates only the board with the matching name and hides all the others.
            bool on = bd.name.Equals(txt_boardname);
            if (on)
            {
                find = bd;
            }
            bd.gameObject.SetActive(on);
        }

        // 避免找不到
        if (find == null)
        {
            // If no board has that name, the first child is returned, but it is not made active
            // here.
            find = group_board.GetChild(0);
        }

        return find;
    }
}
