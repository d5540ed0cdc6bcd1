/*
 * Modal picker for one general from a master's list, driven either by the player's clicks or by
 * Decide. Show records the master and optional city, resets id_select_gen to -1, builds the list
 * with OnBtGenList as its click callback and forces the cursor visible. id_select_gen is public
 * and holds the choice once the panel closes, and exiting resets it to -1. Refresh shows the
 * selected general's stats, or blanks every field when nothing is selected.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxSelectGen : MonoBehaviour
{
    static private BoxSelectGen instance;

    public static BoxSelectGen get(){ return BoxSelectGen.instance; }

    [SerializeField] private Image img_gen;
    [SerializeField] private Image img_hp_gen;
    [SerializeField] private Text txt_gen_name;
    [SerializeField] private Text txt_hp;
    [SerializeField] private Text txt_str;
    [SerializeField] private Text txt_iq;
    [SerializeField] private Text txt_tran;
    [SerializeField] private Text txt_lv;
    [SerializeField] private Text txt_war_ground;
    [SerializeField] private Text txt_war_tree;
    [SerializeField] private Text txt_war_water;
    [SerializeField] private Text txt_master_name;
    [SerializeField] private Text txt_weapon;
    [SerializeField] private Text txt_exp;
    [SerializeField] private Text txt_next_exp;

    [SerializeField] private BoardGenList board_gen_list;
    [SerializeField] private Button bt_ok;
    [SerializeField] private Button bt_exit;
    /// <summary>
    /// Hidden by Show and shown by Decide while the delayed close is pending.
    /// </summary>
    [SerializeField] private GameObject board_noclick;

    /// <summary>
    /// Cursor visibility saved by Show; Decide and Close put it back.
    /// </summary>
    private bool origin_has_cursor = false;

    private MasterID m_master_id;
    private MasterData m_mdata;
    private short m_city_id;
    /// <summary>
    /// -1 means no selection; Refresh blanks the fields when GetGenData returns null for it.
    /// </summary>
    public short id_select_gen = -1;
    

    void Awake()
    {
        instance = this.gameObject.GetComponent<BoxSelectGen>();
        this.gameObject.SetActive(false);
        bt_ok.onClick.AddListener(OnBtOk);
        bt_exit.onClick.AddListener(OnBtExit);
    }

    public void Show(MasterID masterID, short cityID=-1)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);

        // Saved before the cursor is forced visible, so the earlier state can be restored.
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        m_master_id = masterID;
        m_mdata = GameData.get().GetMasterData(m_master_id);
        m_city_id = cityID;
        id_select_gen = -1;

        // cityID defaults to -1 when omitted and is passed to Init as given.
        board_gen_list.Init(m_master_id, m_city_id, SortWayID.Str, false);
        board_gen_list.Refresh(true);
        board_gen_list.SetClickFun(OnBtGenList);
        Refresh();
    }

    /// <summary>
    /// Selects id_decide as if it had been clicked; the panel stays up showing the choice for
    /// AIController.m_time_wait seconds before Close.
    /// </summary>
    public void Decide(short id_decide)
    {
        board_noclick.SetActive(true);
        // Restored at once; Close later sets the same saved value again.
        Cursor.visible = origin_has_cursor;
        this.OnBtGenList(id_decide);
        StartCoroutine( this.DelayClose() );
    }

    private IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }

    private void Close()
    {
        board_gen_list.RemoveItem();
        this.gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    private void OnBtOk()
    {
        this.Close();
    }

    private void OnBtExit()
    {
        // Exit clears the selection, so -1 after closing means no general was chosen.
        id_select_gen = -1;
        this.Close();
    }

    private void Refresh()
    {
        txt_master_name.text = MyGameTool.get().StrShow( m_mdata.name );
        // Highlights the selection; with nothing chosen the array holds just -1.
        board_gen_list.SetLight( new short[] {id_select_gen} );
        GenData gdata = GameData.get().GetGenData(id_select_gen);
        if( gdata == null )
        {
            img_gen.gameObject.SetActive( false );
            img_hp_gen.fillAmount = 0.0f;
            txt_gen_name.text = "";
            txt_hp.text = ""; 
            txt_str.text = "";
            txt_iq.text = "";
            txt_tran.text = "";
            txt_lv.text = "";
            txt_war_ground.text = "";
            txt_war_tree.text = "";
            txt_war_water.text = "";
            txt_weapon.text = "";
            txt_exp.text = "";
            txt_next_exp.text = "";
            return;
        }

        img_gen.gameObject.SetActive( true );
        img_gen.sprite = Resources.Load<Sprite>( GameData.GetGenPhotoPath(gdata.id) );
        // Fraction of the maximum, e.g. m_hp 50 with max_hp 100 gives 0.5; the float cast prevents
        // integer division from truncating it to 0.
        img_hp_gen.fillAmount = ( gdata.m_hp / (float)GenData.max_hp );
        txt_gen_name.text = MyGameTool.get().StrShow( gdata.name );
        txt_hp.text = gdata.m_hp.ToString();
        // Shows attack including the weapon rather than a raw strength stat.
        txt_str.text = gdata.GetAPWithWeapon().ToString();
        txt_iq.text = gdata.m_iq.ToString();
        txt_tran.text = gdata.m_tran.ToString();
        txt_lv.text = gdata.GetLv().ToString();
        txt_war_ground.text = gdata.war_ground.ToString();
        txt_war_tree.text = gdata.war_tree.ToString();
        txt_war_water.text = gdata.war_water.ToString();
        txt_weapon.text = MyGameTool.get().StrShow( gdata.GetWeaponName() );
        txt_exp.text = gdata.m_exp.ToString();
        txt_next_exp.text = gdata.GetNextLvupExp();
    }

    /// <summary>
    /// List callback: each click replaces the selection and redraws the stats.
    /// </summary>
    private void OnBtGenList(short gen_id)
    {
        this.id_select_gen = gen_id;
        Refresh();
    }
}
