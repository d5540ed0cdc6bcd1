/*
 * Lets a player choose a master other than their own, or records an automated choice through
 * Decide. Button i in group_bt maps to the MasterID cast from i, so child order must match the
 * enum values. Show resets id_master to MasterID.Null and enables only buttons for masters that
 * exist, are alive and are not the caller. The choice is read from public id_master after closing
 * and is Null on cancel.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class BoxSelectMaster : MonoBehaviour
{
    static private BoxSelectMaster instance;

    public static BoxSelectMaster get(){ return BoxSelectMaster.instance; }

    [SerializeField] private Transform group_bt;
    [SerializeField] private MyButton bt_cancel;
    [SerializeField] private GameObject board_noclick;

    private bool origin_has_cursor = false;

    public MasterID id_master;

    void Awake()
    {
        instance = this.gameObject.GetComponent<BoxSelectMaster>();
        this.gameObject.SetActive(false);

        int idx = 0;
        foreach( Transform tran in group_bt )
        {
            // A per-iteration copy is captured; capturing idx itself would give every lambda its
            // final value, the button count.
            int idx_shadow = idx;
            tran.GetComponent<Button>().onClick.AddListener(() => {
                this.OnBtMaster(idx_shadow);
            });
            idx++;
        }

        bt_cancel.onClick.AddListener(OnBtCancel);
    }

    public void Show(MasterID id_master_me)
    {
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        origin_has_cursor = Cursor.visible;
        Cursor.visible = true;
        board_noclick.SetActive(false);

        id_master = MasterID.Null;

        int idx = 0;
        foreach( Transform tran in group_bt )
        {
            Button bt = tran.GetComponent<Button>();
            MasterData mdata = GameData.get().GetMasterData( (MasterID) idx );
            // A button is disabled when its master has no data, is the caller's own master or is
            // dead.
            bt.interactable = mdata != null && mdata.id != id_master_me && !mdata.IsDie();
            idx++;
        }
    }

    /// <summary>
    /// Marks the decided button with its pressed image and closes after AIController.m_time_wait;
    /// if no child index matches the id, no button is marked.
    /// </summary>
    public void Decide(MasterID _act_id)
    {
        this.id_master = _act_id;
        board_noclick.SetActive(true);
        Cursor.visible = origin_has_cursor;
        int idx = 0;
        foreach( Transform tran in group_bt )
        {
            MyButton bt = tran.GetComponent<MyButton>();
            if( (int) this.id_master == idx )
            {
                bt.ShowDownImg();
                break;
            }
            idx++;
        }
        StartCoroutine( DelayClose() );
    }

    private IEnumerator DelayClose()
    {
        yield return new WaitForSeconds(AIController.m_time_wait);
        Close();
    }

    private void Close()
    {
        // Closing this panel also closes the game message box.
        BoxGameMsg.get().Close();
        this.gameObject.SetActive(false);
        Cursor.visible = origin_has_cursor;
    }

    private void OnBtCancel()
    {
        this.id_master = MasterID.Null;
        this.Close();
    }

    private void OnBtMaster(int idx)
    {
        this.id_master = (MasterID) idx;
        this.Close();
    }
}
