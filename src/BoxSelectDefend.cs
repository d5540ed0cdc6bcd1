/*
 * Lets the player arrange a city's defending generals with click-to-pick and click-to-drop, not
 * true dragging. A click in the list area picks the nearest list item and starts PlayDragItem,
 * which keeps a floating name under the mouse while group_drag is active. A click in the defend
 * area finds the nearest slot and either places the held general there or takes out the slot's
 * occupant; any general who was in that slot becomes the new held one. Show must run first because
 * it sets m_city_id and m_cdata, which every later handler relies on.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxSelectDefend : MonoBehaviour
{
    /// <summary>
    /// Singleton reference assigned in Awake; get() returns null until that has run.
    /// </summary>
    static private BoxSelectDefend instance;

    public static BoxSelectDefend get(){ return BoxSelectDefend.instance; }

    [SerializeField] private Image img_city_name;

    [SerializeField] private Text txt_people;

    [SerializeField] private Text txt_money;

    [SerializeField] private Text txt_soldier;

    [SerializeField] private Text txt_level;

    [SerializeField] private Transform group_img_city;

    [SerializeField] private Transform group_defend_list;

    [SerializeField] private BoardGenList board_gen_list;

    [SerializeField] private Transform group_item;

    [SerializeField] private Button bt_exit;

    [SerializeField] private Button area_drag_list;
    [SerializeField] private Button area_drag_defend;
    [SerializeField] private GameObject group_drag;
    [SerializeField] private GameObject drag_name;

    /// <summary>
    /// Set by Show; Refresh and OnClickGenNameDefend re-fetch the city by this id, while OnBtCancel
    /// uses the m_cdata cached at Show.
    /// </summary>
    private short m_city_id;
    private CityData m_cdata;

    /// <summary>
    /// The general currently held; it is only meaningful while group_drag is active and otherwise
    /// keeps the last picked id.
    /// </summary>
    private short id_gen_drag;

    /// <summary>
    /// The panel starts hidden, so it appears only through Show; listeners are registered once
    /// here.
    /// </summary>
    void Awake()
    {
        instance = this.gameObject.GetComponent<BoxSelectDefend>();
        this.gameObject.SetActive(false);
        bt_exit.onClick.AddListener(OnBtCancel);
        group_drag.GetComponent<Button>().onClick.AddListener(OnClickGroupDrag);
        area_drag_list.onClick.AddListener(OnClickGenNameList);
        area_drag_defend.onClick.AddListener(OnClickGenNameDefend);
        group_drag.SetActive(false);
    }

    public void Show( short cityID )
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        m_city_id = cityID;
        m_cdata = GameData.get().GetCityData(m_city_id);

        // The list is rebuilt from the city's owner on every Show, so reopening for another city
        // shows that owner's generals.
        board_gen_list.Init(m_cdata.m_owner, GenData.Locate_Master, SortWayID.Tran, false);

        Refresh();
    }

    private void Close()
    {
        // The board is cleared on each close; the next Show calls Init again before Refresh.
        board_gen_list.RemoveItem();
        // Refreshed only if the city info panel is open, so it reflects the new defenders.
        if( BoxCityInfo.get().gameObject.activeSelf )
            BoxCityInfo.get().Refresh();
        GameController.get().Refresh_master_info();
        this.gameObject.SetActive(false);
    }

    private void OnBtOk()
    {
        this.Close();
    }

    private void OnBtCancel()
    {
        // Closing is refused while the city has generals but slot 0 holds -1; a message is shown
        // for one second instead.
        if( m_cdata.GetNumGen() > 0 && m_cdata.m_gen_list[0] == -1 )
        {
            BoxGameMsg.get().Show("請先指定城主", 1f);
            return;
        }
        this.Close();
    }

    /// <summary>
    /// is_init is passed straight to the board: Show uses true, pick and drop actions use false.
    /// </summary>
    private void Refresh(bool is_init=true)
    {
        CityData cdata = GameData.get().GetCityData(m_city_id);

        img_city_name.sprite = Resources.Load<Sprite>( GameData.GetCityNameImgPath(cdata.name) );

        txt_people.text = cdata.m_people.ToString();
        txt_money.text = cdata.m_money.ToString();
        txt_soldier.text = cdata.m_soldier.ToString();
        txt_level.text = MyGameTool.get().StrShow( cdata.GetNameLevel() );

        // Only the child whose index equals the city level stays active, e.g. level 2 shows the
        // third child.
        for( int i=0; i<group_img_city.childCount; i++ )
            group_img_city.GetChild(i).gameObject.SetActive( i == cdata.GetLevel() );

        // Expects m_gen_list to have at least as many entries as there are slot labels; an empty
        // slot yields null data and an empty label.
        for( int i=0; i<group_defend_list.childCount; i++ )
        {
            Transform tran = group_defend_list.GetChild(i);
            GenData gdata = GameData.get().GetGenData(cdata.m_gen_list[i]);
            tran.GetComponent<Text>().text = MyGameTool.get().StrShow(gdata?.name ?? "");
        }

        if( is_init )
            board_gen_list.Refresh(true);
        else
            board_gen_list.Refresh(false);
    }

    /// <summary>
    /// Cancels a pick: hiding group_drag ends PlayDragItem's loop, and StopAllCoroutines stops it
    /// at once.
    /// </summary>
    private void OnClickGroupDrag()
    {
        if( ! group_drag.activeSelf )
            return;
        group_drag.SetActive(false);
        this.StopAllCoroutines();

        Refresh(false);
    }
    
    private void OnClickGenNameList()
    {
        // A second click in the list area while holding a general cancels the hold instead of
        // picking another.
        if( group_drag.activeSelf )
        {
            OnClickGroupDrag();
            return;
        }
        short id_find = FindClickGenListID();
        // Returns when there are no items (id -1) or the nearest id has no data.
        if( GameData.get().GetGenData(id_find) == null )
            return;
        board_gen_list.SetLight( new short[] {id_find} );
        id_gen_drag = id_find;
        StartCoroutine( PlayDragItem() );
    }

    private void OnClickGenNameDefend()
    {
        // Stops any follow coroutine first so at most one PlayDragItem runs after a possible
        // restart below.
        this.StopAllCoroutines();

        int idx_find = FindClickGenDefendIdx();
        CityData cdata = GameData.get().GetCityData(m_city_id);
        GenData drag_gen = GameData.get().GetGenData(id_gen_drag);
        // Read before SetGenGoDef or SetGenOutDef changes the slot, so this is the slot's previous
        // occupant.
        GenData origin_gen_exchange = GameData.get().GetGenData(cdata.m_gen_list[idx_find]);

        // Holding a general places it in the slot; clicking without holding just takes the
        // occupant out.
        if( group_drag.activeSelf )
        {
            group_drag.SetActive(false);
            cdata.SetGenGoDef(id_gen_drag, idx_find);
        }else{
            cdata.SetGenOutDef(idx_find);
        }

        // The displaced general becomes the held one: holding A and clicking B's slot puts A there
        // and B then follows the mouse; with nothing held, clicking B's slot picks B up.
        if( origin_gen_exchange != null )
        {
            id_gen_drag = origin_gen_exchange.id;
            StartCoroutine( PlayDragItem() );
        }

        Refresh(false);
    }

    /// <summary>
    /// Moves drag_name to the mouse's world position each frame, then zeroes local z so it stays on
    /// the UI plane; the loop ends once group_drag is deactivated.
    /// </summary>
    private IEnumerator PlayDragItem()
    {
        GenData drag_gen = GameData.get().GetGenData(id_gen_drag);
        group_drag.SetActive(true);
        drag_name.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow( drag_gen.name );
        while( group_drag.activeSelf )
        {
            Vector3 pos = Camera.main.ScreenToWorldPoint( Input.mousePosition );
            drag_name.transform.position = pos;
            drag_name.transform.localPosition = new Vector3( drag_name.transform.localPosition.x, drag_name.transform.localPosition.y, 0 );
            yield return null;
        }
    }

    /// <summary>
    /// Returns the id of the group_item child nearest the mouse, however far away it is, or -1 when
    /// there are no children.
    /// </summary>
    private short FindClickGenListID()
    {
        Vector3 pos_search = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        float dis_close = float.MaxValue;
        short find = -1;
        foreach( Transform tran in group_item )
        {
            float dis = Vector3.Distance( pos_search, tran.position );
            if( dis < dis_close )
            {
                dis_close = dis;
                find = tran.GetComponent<ItemGenList>().GetId();
            }
        }
        return find;
    }

    /// <summary>
    /// Same nearest-child search over the defend slots, returning the child index rather than a
    /// general id.
    /// </summary>
    private int FindClickGenDefendIdx()
    {
        Vector3 pos_search = Camera.main.ScreenToWorldPoint( Input.mousePosition );
        float dis_close = float.MaxValue;
        int idx_find = -1;
        for( int i=0; i<group_defend_list.childCount; i++ )
        {
            Transform tran = group_defend_list.GetChild(i);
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
