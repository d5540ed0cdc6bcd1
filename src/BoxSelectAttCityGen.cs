/*
 * Lets a master choose up to five generals and a number of soldiers for an attack on a city. Show
 * caches the master's data, resets the choice and fills a general list sorted by field type. The
 * choice can then be made with list clicks, the slider and the OK or exit button, or set directly
 * through Decide, which closes the panel after AIController.m_time_wait. The result stays in the
 * public fields id_select_gen_list and num_fight_soldier, where -1 marks an empty slot.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BoxSelectAttCityGen : MonoBehaviour
{
    static BoxSelectAttCityGen instance;

    /// <summary>
    /// Five slots for the chosen general ids, with -1 marking an empty slot.
    /// </summary>
    public short[] id_select_gen_list = new short[5];

    [SerializeField]
    Transform group_select_gen;

    // trap
    [SerializeField]
    Button bt_select_trap;
    [SerializeField]
    Transform group_select_trap;

    // soldier
    [SerializeField]
    Text txt_soldier_idle;
    [SerializeField]
    Text txt_soldier_fight;
    [SerializeField]
    Slider slider_soldier;

    [SerializeField]
    BoardGenList board_gen_list;

    [SerializeField]
    Button bt_ok;
    [SerializeField]
    Button bt_exit;

    [SerializeField]
    GameObject board_noclick;

    // 暫存
    bool origin_has_cursor;
    MasterID m_master_id;
    MasterData m_mdata;
    FieldLWWID m_lww;
    /// <summary>
    /// Snapshot of the master's soldier count taken in Show; the slider value is a fraction of it.
    /// </summary>
    int num_total_soldier = 0;
    public int num_fight_soldier = 0;

    public static BoxSelectAttCityGen get()
    {
        return instance;
    }

    void Awake()
    {
        instance = gameObject.GetComponent<BoxSelectAttCityGen>();
        gameObject.SetActive(false);

        bt_select_trap.onClick.AddListener(OnBtSelectTrap);
        slider_soldier.onValueChanged.AddListener(OnSliderChange);
        bt_ok.onClick.AddListener(OnBtOk);
        bt_exit.onClick.AddListener(OnBtExit);
    }

    public void Show(MasterID masterID, FieldLWWID lww)
    {
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        // Saves the cursor state so that Decide and Close can restore it.
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        // 資料暫存
        m_master_id = masterID;
        m_mdata = GameData.get().GetMasterData(m_master_id);
        m_lww = lww;
        num_total_soldier = m_mdata.m_soldier;

        // 重置選項
        ResetSetData();

        // 設置 所屬類型為-1
        SortWayID sort_way = SortWayID.Str;
        // The field type picks the sort order for the general list. Any other type keeps Str (0).
        switch (lww)
        {
            case FieldLWWID.Water: sort_way = SortWayID.WarWater; break;
            case FieldLWWID.Tree: sort_way = SortWayID.WarTree; break;
            case FieldLWWID.Ground: sort_way = SortWayID.WarGround; break;
        }
        board_gen_list.Init(m_master_id, GenData.Locate_Master, sort_way, false);
        board_gen_list.SetClickFun(OnBtGenList);
        board_gen_list.Refresh(true);

        // 更新畫面
        Refresh();
    }

    public void Decide(short[] _id_gen_list, int _num_soldier)
    {
        // 檔案複製
        for (int i = 0; i < id_select_gen_list.Length; i++)
        {
            // Ids beyond the five slots are dropped, and slots with no id are padded with -1.
            if (i < _id_gen_list.Length)
            {
                id_select_gen_list[i] = _id_gen_list[i];
            }
            else
            {
                id_select_gen_list[i] = -1;
            }
        }
        // This value bypasses the slider, so it is not clamped to the total.
        num_fight_soldier = _num_soldier;

        // Activates the no-click board so the player cannot change the choice during the delay
        // before closing.
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;

        Refresh();
        StartCoroutine(DelayClose());
    }

    IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }

    void Close()
    {
        board_gen_list.RemoveItem();
        gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    void ResetSetData()
    {
        for (int i = 0; i < id_select_gen_list.Length; i++)
        {
            id_select_gen_list[i] = -1;
        }
        // At Show this equals num_total_soldier, so the slider starts at 1 with every soldier
        // committed.
        num_fight_soldier = m_mdata.m_soldier;
        slider_soldier.value = (float)num_fight_soldier / (float)num_total_soldier;
    }

    void OnBtOk()
    {
        // 選中的 往前推
        int num_empty = 0;
        // Shifts the chosen ids forward to close the gaps. For example, [-1, 7, -1, 9, -1] becomes
        // [7, 9, -1, -1, -1].
        for (int i = 0; i < id_select_gen_list.Length; i++)
        {
            if (id_select_gen_list[i] == -1)
            {
                num_empty++;
            }
            else if (num_empty > 0)
            {
                id_select_gen_list[i - num_empty] = id_select_gen_list[i];
                id_select_gen_list[i] = -1;
            }
        }

        for (int i = 0; i < id_select_gen_list.Length; i++)
        {
            GenData gdata = GameData.get().GetGenData(id_select_gen_list[i]);
        }

        Close();
    }

    void OnBtExit()
    {
        ResetSetData();
        // Exiting leaves every slot at -1 and zero soldiers.
        num_fight_soldier = 0;
        Close();
    }

    public void Refresh()
    {
        // 將 武將顯示
        for (int i = 0; i < id_select_gen_list.Length && i < group_select_gen.childCount; i++)
        {
            Transform slot = group_select_gen.GetChild(i);
            // A general lookup that returns null leaves the slot label empty.
            GenData gen = GameData.get().GetGenData(id_select_gen_list[i]);

            slot.GetComponent<Text>().text = MyGameTool.get().StrShow(gen != null ? gen.name : "");
        }

        // 陷阱顯示
        for (int i = 0; i < m_mdata.m_trap_use_idx.Length && i < group_select_trap.childCount; i++)
        {
            Transform slot = group_select_trap.GetChild(i);
            TrapData trapd = m_mdata.GetUseTrapData(i);

            slot.GetComponent<Text>().text = MyGameTool.get().StrShow(trapd != null ? trapd.name : "");
        }

        // 調整士兵數量
        txt_soldier_fight.text = num_fight_soldier + "";
        txt_soldier_idle.text = (num_total_soldier - num_fight_soldier) + "";

        // 將選項 打光
        board_gen_list.SetLight(id_select_gen_list);
    }

    void OnBtSelectTrap()
    {
        BoxSelectTrap.get().Show(m_master_id);
    }

    void OnSliderChange(float val)
    {
        // For example, a total of 250 and a slider value of 0.5 gives 125. The clamp keeps the
        // count between 0 and the total.
        num_fight_soldier = Mathf.RoundToInt(num_total_soldier * val);
        if(num_fight_soldier < 0)
        {
            num_fight_soldier = 0;
        }
        else if(num_fight_soldier > num_total_soldier)
        {
            num_fight_soldier = num_total_soldier;
        }

        Refresh();
    }

    void OnBtGenList(short gen_id)
    {
        // Clicking a chosen general frees its slot. Clicking any other general fills the first
        // empty slot, and the click does nothing when all five slots are full.
        if (isGenInSelect(gen_id))
        {
            // 武將 取消 選擇
            for (int i = 0; i < id_select_gen_list.Length; i++)
            {
                if (id_select_gen_list[i] == gen_id)
                {
                    id_select_gen_list[i] = -1;
                    break;
                }
            }
        }
        else
        {
            // 選擇武將 空位先來
            for (int i = 0; i < id_select_gen_list.Length; i++)
            {
                if (id_select_gen_list[i] == -1)
                {
                    id_select_gen_list[i] = gen_id;
                    break;
                }
            }
        }
        Refresh();
    }

    bool isGenInSelect(short gen_id)
    {
        foreach (short gid in id_select_gen_list)
        {
            if (gid == gen_id)
            {
                return true;
            }
        }
        return false;
    }
}
