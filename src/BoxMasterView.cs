/*
 * Shows one master's summary: portrait, teacher, own and total resources, income, interest and
 * friendship with each other master. Show loads the master record and enables the four action
 * buttons only when isMe is true; the view buttons stay usable for any master. Each button hands
 * the stored master id to another popup, while the auto button closes this one and switches the
 * game to idle play. Refresh reads everything again from GameData, so it can be called after
 * another popup changes the master.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxMasterView : MonoBehaviour
{
    private static BoxMasterView instance;

    [SerializeField]
    private Image img_master;
    [SerializeField]
    private Text txt_master_name;
    [SerializeField]
    private Image img_teacher;
    [SerializeField]
    private Image img_hp_teacher;
    [SerializeField]
    private Text txt_teacher_name;
    [SerializeField]
    private Text txt_master_money;
    [SerializeField]
    private Text txt_master_soldier;
    [SerializeField]
    private Text txt_master_tran;
    [SerializeField]
    private Text txt_master_gen;
    [SerializeField]
    private Text txt_master_city;
    [SerializeField]
    private Text txt_master_fame;
    [SerializeField]
    private Text txt_master_interest;
    [SerializeField]
    private Text txt_total_money;
    [SerializeField]
    private Text txt_total_soldier;
    [SerializeField]
    private Text txt_total_tran;
    [SerializeField]
    private Text txt_total_gen;
    [SerializeField]
    private Text txt_month_income;
    [SerializeField]
    private Text txt_month_soldier;
    [SerializeField]
    private Text txt_bank_money;
    [SerializeField]
    private Transform group_info_friend;
    [SerializeField]
    private Button bt_select_teacher;
    [SerializeField]
    private Button bt_select_weapon;
    [SerializeField]
    private Button bt_select_trap;
    [SerializeField]
    private Button bt_view_gen;
    [SerializeField]
    private Button bt_view_city;
    [SerializeField]
    private Button bt_select_auto;
    [SerializeField]
    private Button bt_cancel;
    
    private MasterID m_master_id;
    private MasterData m_mdata;
    private bool m_isMe;

    public static BoxMasterView get() { return instance; }

    private void Awake()
    {
        // Kept as a static singleton; it starts hidden until Show is called.
        instance = gameObject.GetComponent<BoxMasterView>();
        gameObject.SetActive(false);
        bt_select_teacher.onClick.AddListener(OnBtSelectTeacher);
        bt_select_weapon.onClick.AddListener(OnBtSelectWeapon);
        bt_select_trap.onClick.AddListener(OnBtSelectTrap);
        bt_view_gen.onClick.AddListener(OnBtViewGen);
        bt_view_city.onClick.AddListener(OnBtViewCity);
        bt_select_auto.onClick.AddListener(OnBtSelectAuto);
        // Cancel only hides the popup; the stored master stays set for the next Show.
        bt_cancel.onClick.AddListener(Close);
    }

    public void Show(MasterID masterID, bool isMe = true)
    {
        // The id and record are stored before the death check, so for a dead master they are
        // replaced even though the popup does not open.
        m_master_id = masterID;
        m_mdata = GameData.get().GetMasterData(masterID);
        m_isMe = isMe;
        if (m_mdata.IsDie())
            return;
        
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);

        // Teacher, weapon, trap and auto choices change the master, so they are enabled only when
        // the caller passes isMe; viewing generals and cities stays open.
        bt_select_teacher.interactable = m_isMe;
        bt_select_weapon.interactable = m_isMe;
        bt_select_trap.interactable = m_isMe;
        bt_select_auto.interactable = m_isMe;

        Refresh();
    }

    private void Close()
    {
        this.gameObject.SetActive(false);
    }

    public void Refresh()
    {
        img_master.sprite = Resources.Load<Sprite>(GameData.GetMasterBigPhotoPath(m_mdata.id));
        GenData teacher = GameData.get().GetGenData(m_mdata.id_teacher);
        // A missing teacher hides the portrait and empties the health bar; with one, the bar fills
        // as health over maximum and turns red at half or less.
        if (teacher == null)
        {
            img_teacher.gameObject.SetActive(false);
            img_hp_teacher.fillAmount = 0;
        }
        else
        {
            img_teacher.gameObject.SetActive(true);
            img_teacher.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_mdata.id_teacher));
            img_hp_teacher.fillAmount = ((float)teacher.m_hp) / GenData.max_hp;
            img_hp_teacher.color = img_hp_teacher.fillAmount > 0.5f ? Color.white : Color.red;
        }
        txt_master_name.text = MyGameTool.get().StrShow(m_mdata.name);
        // A negative teacher id leaves the name blank; otherwise the name is read from gen_info at
        // that index.
        txt_teacher_name.text = MyGameTool.get().StrShow(m_mdata.id_teacher >= 0 ? GameData.get().gen_info[m_mdata.id_teacher].name : "");
        txt_master_money.text = m_mdata.m_money + "";
        txt_master_soldier.text = m_mdata.m_soldier + "";
        txt_master_tran.text = m_mdata.m_tran + "";
        txt_master_gen.text = m_mdata.NumHaveGen() + "";
        txt_master_city.text = m_mdata.NumHaveCity() + "";
        txt_master_fame.text = m_mdata.m_fame + "";
        // Interest is the bank balance times the percent rate over 100, for example 2000 at rate 5
        // gives 100.
        txt_master_interest.text = (m_mdata.bank_money * GameData.get().bank_rate / 100) + "";

        txt_total_money.text = m_mdata.NumTotalMoney() + "";
        txt_total_soldier.text = m_mdata.NumTotalSoldier() + "";
        txt_total_tran.text = m_mdata.AvgTotalTran() + "";
        txt_total_gen.text = m_mdata.NumTotalGen() + "";
        txt_month_income.text = m_mdata.GetTotalTax() + "";
        txt_month_soldier.text = m_mdata.GetTotalRecruit() + "";
        txt_bank_money.text = m_mdata.bank_money + "";
        
        // Child i of the friendship group stands for the master whose id is i, so the children
        // must follow the order of the MasterID values.
        for (int i = 0; i < group_info_friend.childCount; i++)
        {
            Transform child = group_info_friend.GetChild(i);
            MasterID friend_id = (MasterID)i;
            MasterData mdata_friend = GameData.get().GetMasterData(friend_id);
            Text txt_friend = child.GetComponent<Text>();
            // The entry is blank for the master being shown and for dead masters; other entries
            // show the friendship value toward that master.
            txt_friend.text = (m_mdata.id == friend_id || mdata_friend.IsDie()) ? "" : m_mdata.GetFriendship(friend_id) + "";
        }
    }

    private void OnBtSelectTeacher()
    {
        BoxSelectTeacher.get().Show(m_master_id);
    }

    private void OnBtSelectWeapon()
    {
        BoxSelectWeapon.get().Show(m_master_id);
    }

    private void OnBtSelectTrap()
    {
        BoxSelectTrap.get().Show(m_master_id);
    }

    private void OnBtViewGen()
    {
        BoxGenView.get().Show(m_master_id);
    }

    private void OnBtViewCity()
    {
        BoxCityView.get().Show(m_master_id);
    }

    /// <summary>
    /// Closing first, then turning idle play on, hands control of this master to the automatic
    /// play.
    /// </summary>
    private void OnBtSelectAuto()
    {
        Close();
        GameController.get().SetIsIdleplay(true);
    }
}
