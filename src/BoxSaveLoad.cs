/*
 * Runs a save/load slot panel. Awake hides the panel and wires each child button of group_item to
 * OnBtItem by its index. Show picks save or load mode and calls Refresh, which fills every slot
 * asynchronously from FileSaveLoad.GetFileInfo. A click acts only after that slot's is_file_ready
 * flag is set, and then it saves or loads through FileSaveLoad.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxSaveLoad : MonoBehaviour
{
    [SerializeField] GameObject img_save;
    [SerializeField] GameObject img_load;
    [SerializeField] Transform group_item;
    [SerializeField] Button bt_cancel;

    [SerializeField] GameObject board_load;

	private bool m_isload = true;

    /// <summary>
    /// Holds one flag per slot, in the same order as group_item's children. A flag stays false
    /// while its slot's info is being fetched, so clicks on that slot are ignored.
    /// </summary>
    List<bool> is_file_ready = new List<bool>();

    void Awake()
    {
        gameObject.SetActive(false);

        is_file_ready.Clear();
        for (int i = 0; i < group_item.childCount; i++)
        {
            Transform item = group_item.GetChild(i);
            // Copies the loop index so each listener keeps its own slot number, since the for-loop
            // variable is shared across iterations.
            int idx = i;
            item.GetComponent<Button>().onClick.AddListener(()=>{
                OnBtItem(idx);
            });
            is_file_ready.Add(false);
        }

        bt_cancel.onClick.AddListener(Close);
    }

    public void Show(bool is_load)
    {
        // Moves the panel last among its siblings so it draws above them.
        transform.SetAsLastSibling();
        gameObject.SetActive(true);
        board_load.SetActive(false);
        m_isload = is_load;
        img_save.SetActive( !m_isload);
        img_load.SetActive( m_isload);
        Refresh();
    }

    void Close()
    {
        gameObject.SetActive(false);
    }

    void Refresh()
    {
        for (int i = 0; i < group_item.childCount; i++)
        {
            RefreshOne(i);
        }
    }

    async void RefreshOne(int idx)
    {
        if( idx<0 || idx>=group_item.childCount)
        {
            return;
        }
        // Clears the flag before the await so clicks during the fetch are dropped. A slot counts
        // as empty when the returned info is an empty string.
        is_file_ready[idx] = false;
        Transform item = group_item.GetChild(idx);
        Transform board = item.Find("board");
        board.gameObject.SetActive(false);
        Text txt_chap = board.Find("txt_chap").GetComponent<Text>();
        Text txt_year = board.Find("txt_year").GetComponent<Text>();
        Text txt_month = board.Find("txt_month").GetComponent<Text>();
        Text txt_date = board.Find("txt_date").GetComponent<Text>();
        string info = await FileSaveLoad.get().GetFileInfo(idx);
        bool is_data = !info.Equals("");
        board.gameObject.SetActive(is_data);
        if( is_data)
        {
            // Splits non-empty info on '|' and reads the fields as chapter, year, month and date,
            // in that order.
            string[] fields = info.Split('|');
            txt_chap.text = MyGameTool.get().StrShow(fields[0]);
            txt_year.text = fields[1];
            txt_month.text = fields[2];
            txt_date.text = fields[3];
        }
        is_file_ready[idx] = true;
    }

    void OnBtItem(int idx)
    {
        if( !is_file_ready[idx])
        {
            return;
        }

        Transform item = group_item.GetChild(idx);
        Transform board = item.Find("board");
        Text txt_chap = board.Find("txt_chap").GetComponent<Text>();
        if ( m_isload )
        {
            // In load mode, a hidden board means the slot has no save data, so the click does
            // nothing.
            if(!board.gameObject.activeSelf)
            {
                return;
            }
            GoLoadFile(idx);
        }
        else
        {
            // Treats the last slot as the autosave slot and refuses to save to it, showing a
            // message instead.
            if( idx == group_item.childCount-1)
            {
                BoxGameMsg.get().Show("此為自動存檔，請選其他位置", 1f);
                return;
            }
            // For an occupied slot, asks for confirmation first; GoSaveFile then runs only from
            // the yes callback.
            if( board.gameObject.activeSelf)
            {
                BoxGameMsg.get().WaitAsk("檔案已存在，確定覆蓋？");
                BoxOnlyYesNo.get().Show(()=>{
                        GoSaveFile(idx);
                    }, null);
            }
            else
            {
                GoSaveFile(idx);
            }
        }
    }

    async void GoSaveFile(int idx)
    {
        board_load.SetActive(true);
        board_load.transform.Find("txt_waitload").GetComponent<Text>().text = MyGameTool.get().StrShow("讀取中");
        await FileSaveLoad.get().SaveFile(idx);
        // Re-reads the slot so its board shows the new save. The waiting board is hidden once the
        // save finishes.
        RefreshOne(idx);
        board_load.SetActive(false);
    }

    async void GoLoadFile(int idx)
    {
        // Starts the scene change only when LoadFile reports success; otherwise nothing is shown.
        if(await FileSaveLoad.get().LoadFile(idx))
        {
            board_load.SetActive(true);
            board_load.transform.Find("txt_waitload").GetComponent<Text>().text = MyGameTool.get().StrShow("讀取中");
            MyGameTool.get().GoLoadScene("Scenes/MainGame", null);
        }
    }

}
