/*
 * Manages which of a master's owned traps are in use: m_trap_use_idx holds indices into the
 * owned-trap list, with -1 marking an empty use slot. Clicking the owned list picks the nearest
 * entry, shows its name and attack, and toggles it: it is removed if already in a slot, otherwise
 * put in the first empty slot, and nothing changes when all slots are full. Clicking the use list
 * clears the nearest slot. Edits are written straight into MasterData, and closing refreshes
 * BoxSelectAttCityGen if it is open.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxSelectTrap : MonoBehaviour
{
    static private BoxSelectTrap instance;
    public static BoxSelectTrap get(){ return BoxSelectTrap.instance; }

    [SerializeField] private GameObject group_board;
    [SerializeField] private Transform group_trap_list;
    [SerializeField] private Transform group_trap_use;
    [SerializeField] private Button area_drag_list;
    [SerializeField] private Button area_drag_target;
    [SerializeField] private Text txt_name;
    [SerializeField] private Text txt_info;
    [SerializeField] private Button bt_exit;

    private MasterID m_master_id;
    private MasterData m_mdata;
    private int idx_drag;


    void Awake()
    {
        instance = this.gameObject.GetComponent<BoxSelectTrap>();
        this.gameObject.SetActive(false);
        area_drag_list.onClick.AddListener(OnClickTrapNameList);
        area_drag_target.onClick.AddListener(OnClickTrapUseList);
        bt_exit.onClick.AddListener(OnBtCancel);
    }

    public void Show(MasterID master_id)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // Slides group_board up from y -768 to -321.
        StartCoroutine( GameController.PlayShowEffect(group_board, new Vector2(0, -768), new Vector2(0, -321) ) );

        m_master_id = master_id;
        m_mdata = GameData.get().GetMasterData(m_master_id);

        txt_name.text = "";
        txt_info.text = "";
        
        Refresh();
    }

    private void Close()
    {
        if( BoxSelectAttCityGen.get().gameObject.activeSelf )
            BoxSelectAttCityGen.get().Refresh();

        this.gameObject.SetActive(false);
    }

    private void OnBtCancel()
    {
        StartCoroutine( PlayEffectClose() );
    }

    private IEnumerator PlayEffectClose()
    {
        yield return StartCoroutine( GameController.PlayShowEffect(group_board, new Vector2(0, -321), new Vector2(0, -768) ) );
        Close();
    }

    private void Refresh()
    {
        // Bounded by both the child count and the array length; entries without a trap are hidden.
        for( int i=0; i < group_trap_list.childCount && i < m_mdata.m_id_trap.Length; i++ )
        {
            Transform tran = group_trap_list.GetChild(i);
            TrapData tdata = m_mdata.GetTrapData(i);
            tran.gameObject.SetActive( tdata!=null );
            tran.Find("txt_trap").GetComponent<Text>().text = MyGameTool.get().StrShow(tdata?.name ?? "");
        }
        // Use slots stay visible; an empty slot shows an empty label.
        for( int i=0; i < group_trap_use.childCount && i < m_mdata.m_trap_use_idx.Length; i++ )
        {
            Transform tran = group_trap_use.GetChild(i);
            TrapData tdata = m_mdata.GetUseTrapData(i);
            tran.Find("txt_trap").GetComponent<Text>().text = MyGameTool.get().StrShow(tdata?.name ?? "");
        }
    }

    private void OnClickTrapNameList()
    {
        int idx_find = FindClickListIdx(group_trap_list);
        TrapData tdata = m_mdata.GetTrapData(idx_find);
        // The search also counts hidden children, so a click nearest a hidden entry returns here.
        if( tdata == null )
            return;
        txt_name.text = MyGameTool.get().StrShow( tdata.name );
        // The info line is a fixed label followed by the attack value.
        txt_info.text = MyGameTool.get().StrShow("攻擊力 " + tdata.m_attack.ToString());

        int trap_use_empty = -1;
        int slot_used = -1;
        // One pass finds both the first empty slot and any slot already holding idx_find.
        for( int i=0; i<m_mdata.m_trap_use_idx.Length; i++ )
        {
            if( m_mdata.m_trap_use_idx[i] < 0 && trap_use_empty < 0 )
                trap_use_empty = i;
            if( m_mdata.m_trap_use_idx[i] == idx_find )
                slot_used = i;
        }

        // E.g. use slots [2,-1,-1]: clicking trap 0 gives [2,0,-1]; clicking trap 2 then gives
        // [-1,0,-1].
        if( slot_used >= 0 )
            m_mdata.m_trap_use_idx[slot_used] = -1;
        else if( trap_use_empty >= 0 )
            m_mdata.m_trap_use_idx[trap_use_empty] = idx_find;
        Refresh();
    }

    private void OnClickTrapUseList()
    {
        int idx_find = FindClickListIdx(group_trap_use);
        // Clicking an empty use slot does nothing.
        if( m_mdata.GetUseTrapData(idx_find) == null )
            return;
        m_mdata.m_trap_use_idx[idx_find] = -1;
        Refresh();
    }

    private int FindClickListIdx(Transform group_find)
    {
        // Returns the nearest child's index, including inactive children, or -1 when the group is
        // empty.
        Vector3 pos_search = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        float dis_close = float.MaxValue;
        int idx_find = -1;
        for( int i=0; i<group_find.childCount; i++ )
        {
            Transform tran = group_find.GetChild(i);
            float dis = Vector3.Distance( pos_search, tran.position );
            if( dis < dis_close )
            {
                dis_close = dis;
                idx_find = i;
            }
        }
        return idx_find;
    }
}
