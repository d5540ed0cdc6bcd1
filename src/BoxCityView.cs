/*
 * Lists cities on a sliding board, filtered by owner through a row of master buttons plus a
 * view-all button. Show and every filter button re-initialise BoardCityList sorted by name.
 * Refresh then disables the current filter's button and prints the item count. Clicking a city
 * highlights it and opens BoxCityInfo without build rights. Cancel slides the board out before
 * Close clears the list.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 先挑出 有哪些 master , 再羅列 玩家的
public class BoxCityView : MonoBehaviour
{
    static BoxCityView instance;

    [SerializeField] GameObject group_board;
    [SerializeField] Button bt_view_all;
    [SerializeField] Transform group_bt_master;
    [SerializeField] Text txt_total;
    [SerializeField] BoardCityList board_city_list;
    [SerializeField] Transform group_item;
    [SerializeField] Button bt_cancel;

    MasterID now_select_id;

    // ================
    public static BoxCityView get()
    { return instance; }
    private void Awake()
    {
        instance = this.gameObject.GetComponent<BoxCityView>();
        this.gameObject.SetActive(false);
        // ==============
        bt_view_all.onClick.AddListener(() => { OnBtViewListObj(MasterID.All); });
        // Child i maps to MasterID i, so the button order must match the enum. master_id is copied
        // on each pass so each lambda keeps its own value.
        for(int i=0; i< group_bt_master.childCount; i++)
        {
            Transform child =  group_bt_master.GetChild(i);
            MasterID master_id = (MasterID)i;
            child.GetComponent<Button>().onClick.AddListener(() => { OnBtViewListObj(master_id); });
                
        }
        bt_cancel.onClick.AddListener(OnBtCancel);
    }



    public void Show(MasterID masterID)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        StartCoroutine(GameController.PlayShowEffect(group_board, new Vector2(0, 768f), Vector2.zero));
        // --------
        now_select_id = masterID;
        board_city_list.Init(now_select_id, SortWayCity.Name, true);
        board_city_list.SetClickFun(OnBtCityList);
        Refresh();
    }
    void Close()
    {
        board_city_list.RemoveItem();
        this.gameObject.SetActive(false);
    }

    void OnBtCancel()
    {
        StartCoroutine(PlayEffectClose());
    }
    IEnumerator PlayEffectClose()
    {
        // Waits for the slide-out to finish before deactivating, because deactivating the object
        // first would stop this coroutine.
        yield return StartCoroutine(
            GameController.PlayShowEffect(group_board, Vector2.zero, new Vector2(0, 768f)));
        //
        Close();
    }

    void Refresh()
    {
        for(int i=0; i < group_bt_master.childCount; i++)
        {
            Button bt_now = group_bt_master.GetChild(i).GetComponent<Button>();
            // Disables only the button whose index equals the current filter.
            bt_now.interactable = i != (int)now_select_id;
        }
        bt_view_all.interactable = now_select_id != MasterID.All;
        //
        board_city_list.Refresh(true);
        txt_total.text = "" + board_city_list.GetNumItem();
    }

    void OnBtCityList(short id_city)
    {
        board_city_list.SetLight(new short[] { id_city });
        // Show is called without the build flag, so the info panel is read-only from here.
        BoxCityInfo.get().Show(id_city);
    }
    void OnBtViewListObj(MasterID master_id)
    {
        now_select_id = master_id;
        board_city_list.Init(now_select_id, SortWayCity.Name, true);
        Refresh();
    }
    
    
}
