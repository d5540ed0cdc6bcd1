/*
 * Assigns a master's teacher from that master's generals, with a slide-in and slide-out of
 * group_board. Show starts from the current teacher and builds the list sorted by IQ. Each list
 * click calls SetTeacher at once, so there is no confirm step: exit keeps the latest choice, and
 * the cancel-teacher button sets -1. Both exits refresh BoxMasterView and close only after the
 * slide-out finishes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxSelectTeacher : MonoBehaviour
{
    static private BoxSelectTeacher instance;

    public static BoxSelectTeacher get(){ return BoxSelectTeacher.instance; }

    [SerializeField] private GameObject group_board;

    [SerializeField] private Image img_teacher;
    [SerializeField] private Image img_hp_teacher;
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
    [SerializeField] private Button bt_cancel_teacher;
    [SerializeField] private Button bt_exit;

    private MasterID m_master_id;
    private MasterData m_mdata;
    public short id_select_gen = -1;
    

    void Awake()
    {
        instance = this.gameObject.GetComponent<BoxSelectTeacher>();
        this.gameObject.SetActive(false);
        bt_cancel_teacher.onClick.AddListener(OnBtCancelTeacher);
        bt_exit.onClick.AddListener( OnBtExit );
    }

    public void Show(MasterID masterID)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // Slides group_board from y 768 down to 0.
        StartCoroutine( GameController.PlayShowEffect(group_board, new Vector2(0, 768), new Vector2(0, 0) ) );

        m_master_id = masterID;
        m_mdata = GameData.get().GetMasterData(m_master_id);
        // Preselects the current teacher so its stats and highlight appear at once.
        id_select_gen = m_mdata.id_teacher;

        board_gen_list.Init(m_master_id, GenData.Locate_Master, SortWayID.Iq, false);
        board_gen_list.SetClickFun(OnBtGenList);
        board_gen_list.Refresh(true);
        Refresh();
    }

    private void Close()
    {
        board_gen_list.RemoveItem();
        this.gameObject.SetActive(false);
    }

    private void OnBtCancelTeacher()
    {
        // -1 clears the teacher for this master.
        id_select_gen = -1;
        m_mdata.SetTeacher(id_select_gen);
        BoxMasterView.get().Refresh();
        StartCoroutine( PlayEffectClose() );
    }

    private void OnBtExit()
    {
        BoxMasterView.get().Refresh();
        StartCoroutine( PlayEffectClose() );
    }

    private IEnumerator PlayEffectClose()
    {
        // Waits on the nested slide so Close, which deactivates the object, runs only after it
        // ends; deactivating sooner would stop the coroutine midway.
        yield return StartCoroutine( GameController.PlayShowEffect(group_board, new Vector2(0, 0), new Vector2(0, 768) ) );
        Close();
    }

    private void Refresh()
    {
        txt_master_name.text = MyGameTool.get().StrShow( m_mdata.name );
        GenData gdata = GameData.get().GetGenData(id_select_gen);
        board_gen_list.SetLight( new short[] {id_select_gen} );

        if( gdata == null )
        {
            img_teacher.gameObject.SetActive( false );
            img_hp_teacher.fillAmount = 0.0f;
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

        img_teacher.gameObject.SetActive( true );
        img_teacher.sprite = Resources.Load<Sprite>( GameData.GetGenPhotoPath(gdata.id) );
        img_hp_teacher.fillAmount = ( gdata.m_hp / (float)GenData.max_hp );
        // The bar turns red at half or less, e.g. a fill of exactly 0.5 is red.
        img_hp_teacher.color = ( img_hp_teacher.fillAmount > 0.5f ) ? Color.white : Color.red;
        txt_gen_name.text = MyGameTool.get().StrShow( gdata.name );
        txt_hp.text = gdata.m_hp.ToString();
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

    private void OnBtGenList(short gen_id)
    {
        // Applied to the master immediately, not on exit.
        this.id_select_gen = gen_id;
        m_mdata.SetTeacher(id_select_gen);
        Refresh();
    }
}
