/*
 * Shows one popup panel in one of two modes: a city's details (name image, master, leader,
 * soldiers and pass cost) or only a store's name image. Awake registers the instance and hides it,
 * so callers use get() and then Show, ShowStore or Close.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoxCityMsg : MonoBehaviour
{
    private static BoxCityMsg instance = null;

    [SerializeField]
    private GameObject              group_board_city;

    [SerializeField]
    private Image                   img_city_name;

    [SerializeField]
    private Text                    txt_master_name;
    
    [SerializeField]
    private Text                    txt_leader_name;

    [SerializeField]
    private Text                    txt_soldier;

    [SerializeField]
    private Text                    txt_pass_pay;

    [SerializeField]
    private Image                   img_store_name;

    public static BoxCityMsg get()
    {
        return instance;
    }

    private void Awake()
    {
        // Until this object wakes, get() returns null; a later instance replaces the stored one.
        instance = gameObject.GetComponent<BoxCityMsg>();
        gameObject.SetActive(false);
    }


    public void Show(short id)
    {
        CityData data = GameData.get().GetCityData(id);
        // For an unknown id the panel keeps whatever it showed before.
        if (data == null) return;

        // Moving to the last sibling draws the panel above the other UI under the same parent.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        
        group_board_city.SetActive(true);
        // Each mode turns the other mode's content off, so switching never leaves both visible.
        img_store_name.gameObject.SetActive(false);

        img_city_name.sprite            = Resources.Load<Sprite>(GameData.GetCityNameImgPath(data.name));
        txt_master_name.text            = MyGameTool.get().StrShow(data.GetMasterName());
        txt_leader_name.text            = MyGameTool.get().StrShow(data.GetLeaderGenName());
        txt_soldier.text                = data.m_soldier.ToString();
        txt_pass_pay.text               = data.GetPassCost().ToString();
    }

    public void ShowStore(StoreID id_store)
    {
        if( id_store == StoreID.Null ) return;

        transform.SetAsLastSibling();
        gameObject.SetActive(true);

        group_board_city.SetActive(false);
        img_store_name.gameObject.SetActive(true);

        img_store_name.sprite = Resources.Load<Sprite>(GameData.GetStoreImgPath(id_store));
    }

    public void Close()
    {
        this.gameObject.SetActive(false);
    }
}
