/*
 * Draws a minimap of the board from GameData. DrawBackground places road, river, store and king
 * icons for tiles within 30 cells of the map centre. It also places one icon per city and per
 * master and keeps them in dictionaries keyed by id. RefreshGroundItem and ShowMoveMaster later
 * recolour and move only those stored icons, so DrawBackground must run first. A button tilts or
 * flattens the icon group.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoardSmallMap : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to this component, so get() returns null before that and the last one awoken
    /// after.
    /// </summary>
    static private BoardSmallMap instance = null;
    static public BoardSmallMap get(){
        return instance;
    }

    #region 介面連結
    [SerializeField] MapController mapController;
    [SerializeField] Transform prefab_item;
    [SerializeField] Transform group_item;
    [SerializeField] Button bt_changeShow;
    [SerializeField] Color color_city_empty;
    [SerializeField] Color[] color_city_master;
    [SerializeField] Color[] color_master;
    #endregion // 介面連結

    #region 參數設定
    /// <summary>
    /// Filled by DrawBackground; only cities present here are recoloured.
    /// </summary>
    Dictionary<short, Image> city_list = new Dictionary<short, Image>();
    Dictionary<MasterID, Image> master_list = new Dictionary<MasterID, Image>();

    const float ground_width = 64f/100f;
    const float ground_height = 32f/100f;
    #endregion // 參數設定

    #region 事件設定
    void Awake()
    {
        // Awake also registers the button handler, so bt_changeShow must be assigned in the
        // inspector.
        instance = gameObject.GetComponent<BoardSmallMap>();

        bt_changeShow.onClick.AddListener(OnBtChangeShow);
    }
    #endregion // 事件設定

    #region 地塊初始
    public void DrawBackground()
    {
        // 清空現有
        foreach (Transform tf in group_item)
            Destroy(tf.gameObject);


        // Centred coordinates from -30 to 29 are kept, so on each axis only the 60 cells around
        // index 48 are drawn.
        int radius = 30;
        for (int ground_id = 0; ground_id < GameData.map_size; ground_id++)
        {
            // The tile index is split into column and row, shifted so that cell 48 sits at 0, and
            // y is flipped. Column 50, row 40 gives (2, 8), which becomes the anchored position
            // (8, 32) at 4 units per cell.
            int map_pos_x = ground_id % GameData.map_width - 48;
            int map_pos_y = -(ground_id / GameData.map_width - 48);

            // 超出顯示範圍
            if( map_pos_x < -radius || map_pos_x >= radius ||
                map_pos_y < -radius || map_pos_y >= radius ){
                continue;
            }

            ushort ground = GameData.get().map_data[ground_id];
            Image prefab_instance = null;
            if (MapController.Get_Is_Road(ground))
            {
                prefab_instance = prefab_item.Find("road").GetComponent<Image>();
            }
            // This check comes after the road check, so a tile marked as both shows as river.
            if (MapController.Get_Is_River(ground))
            {
                prefab_instance = prefab_item.Find("river").GetComponent<Image>();
            }
            {
                // A store or king match replaces any road or river icon. Store IDs not listed
                // leave the earlier choice unchanged.
                StoreID store_id = MapController.Get_Store_ID(ground);
                switch(store_id){
                 case StoreID.Weapon:
                 case StoreID.GetGen:
                 case StoreID.Heal:
                 case StoreID.Bank:
                 case StoreID.Mount:
                 case StoreID.Casino:
                 case StoreID.Method:
                 case StoreID.Horse:
                 case StoreID.Soldier:
                 case StoreID.Book:
                 case StoreID.Gym:
                 case StoreID.Trap:
                    prefab_instance = prefab_item.Find("store").GetComponent<Image>();
                    break;
                 case StoreID.King:
                    prefab_instance = prefab_item.Find("king").GetComponent<Image>();
                    break;   
                }
            }
            
            // 設置圖示位置
            if (prefab_instance != null)
            {
                Image icon = UnityEngine.Object.Instantiate<Image>(prefab_instance, group_item);
                RectTransform ground_rt = icon.GetComponent<RectTransform>();
                ground_rt.anchoredPosition = new Vector2(map_pos_x * 4, map_pos_y * 4);
            }
        }

        // 城市
        city_list.Clear();
        foreach (var pair in GameData.get().city_info)
        {
            CityData city_data = pair.Value;
            
            int map_pos_x = city_data.map_pos % GameData.map_width - 48;
            int map_pos_y = -(city_data.map_pos / GameData.map_width - 48);


            // Cities and masters skip the radius test, so they are placed even outside the drawn
            // window.
            Image prefab_instance = prefab_item.Find("city").GetComponent<Image>();

            Image image = UnityEngine.Object.Instantiate<Image>(prefab_instance, group_item);
            RectTransform ground_rt = image.GetComponent<RectTransform>();
            ground_rt.anchoredPosition = new Vector2(map_pos_x * 4, map_pos_y * 4);
            
            city_list[city_data.id] = image;
        }

        // 玩家
        foreach (var pair in GameData.get().master_info)
        {
            MasterData masterData = pair.Value;

            int map_pos_x = masterData.map_pos % GameData.map_width - 48;
            int map_pos_y = -(masterData.map_pos / GameData.map_width - 48);

            Image prefab_instance = prefab_item.Find("master").GetComponent<Image>();
            
            Image image = UnityEngine.Object.Instantiate<Image>(prefab_instance, group_item);
            RectTransform ground_rt = image.GetComponent<RectTransform>();
            ground_rt.anchoredPosition = new Vector2(map_pos_x * 4, map_pos_y * 4);

            // This dictionary is not cleared, so a redraw overwrites entries by id.
            master_list[masterData.id] = image;
        }

        RefreshGroundItem();
    }

    public void RefreshGroundItem()
    {
        // 城市
        foreach (var pair in GameData.get().city_info)
        {
            CityData city_data = pair.Value;
            if(city_list.ContainsKey(city_data.id)){
                 // An owner of MasterID.Null gets the empty colour. Any other owner's enum value
                 // indexes color_city_master.
                 city_list[city_data.id].color = ( city_data.m_owner == MasterID.Null ? color_city_empty : color_city_master[(int)city_data.m_owner]);
            }   
        }       
    }
    #endregion // 地塊初始

    #region 刷新玩家位置
    /// <summary>
    /// For each tracked master, the icon is hidden when the master is dead, and the given master is
    /// drawn white. Moving it to the last sibling renders it above the other icons.
    /// </summary>
    public void ShowMoveMaster(MasterID master_id){
        // 玩家
        foreach (var pair in GameData.get().master_info)
        {
            MasterData masterData = pair.Value;
            if(master_list.ContainsKey(masterData.id) == false)
                continue;

            Image target = master_list[masterData.id];

            target.gameObject.SetActive(!masterData.IsDie());

            if(master_id == masterData.id){
                target.color = Color.white;
                target.transform.SetAsLastSibling();
            }else{
                target.color = color_master[(int)masterData.id];
            }

            // The position comes from mapController as floats and is converted with the same
            // centring and scale of 4 as the tile icons.
            Vector2 map_pos = mapController.GetMasterMapPos(masterData.id);

            float pos_x = map_pos.x - 48f;
            float pos_y = - (map_pos.y - 48f);

            target.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos_x * 4f, pos_y * 4f);
        }

    }
    #endregion // 刷新玩家位置

    private void OnBtChangeShow(){
        RectTransform group_rt = group_item.GetComponent<RectTransform>();
        // Only the x angle is tested: a tilted group is reset to flat, and a flat one is rotated
        // 45 degrees on x and -45 on z.
        if (group_rt.localEulerAngles.x != 0)
            group_rt.localEulerAngles = Vector3.zero;
        else
            group_rt.localEulerAngles = new Vector3(45f, 0, -45f);
    }
}
