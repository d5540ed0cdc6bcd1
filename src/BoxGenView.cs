/*
 * Shows a scrollable list of Gens for one master or for all masters, with a total count and master
 * buttons to switch the list. Awake stores the single instance, hides the window and wires the
 * buttons. Show slides the board in, rebuilds the list through BoardGenList.Init and then Refresh,
 * and hands BoxGenInfo the page up and page down callbacks. Those callbacks use FindNextGenID to
 * step through the list in its on-screen order, highlighting each Gen and showing it. Closing
 * plays the slide in reverse and only then clears the list and hides the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

///Genボックスの一覧を表示するスクリプト
public class BoxGenView : MonoBehaviour 
{

    /// <summary>
    /// Assigned in Awake, so get returns null until this component has woken.
    /// </summary>
    private static BoxGenView instance;                             //インスタンスのポインター
    [SerializeField] private GameObject group_board;                //テキストやイメージ、ボタンなどの
    [SerializeField] private Button bt_view_all;                    //全てのボタン
    [SerializeField] private Text txt_total;                        //Genボックスの総数を表示する文字
    [SerializeField] private Transform group_bt_master;             //君主ごとに一覧を切り替えるボタン
    [SerializeField] private BoardGenList board_gen_list;           //Genのリスト
    [SerializeField] private Transform group_item;                  //スクロールビューにGenのリストを表示させるコンテント
    [SerializeField] private Button bt_cancel;                      //このウィンドウを閉じるボタン
    /// <summary>
    /// Refresh compares this against each master button's index to decide which button to disable.
    /// </summary>
    private MasterID now_select_id;                                 //現在のIDを保持する変数

    //このオブジェクトのインスタンスを取得する関数
    public static BoxGenView get()
    {
        return instance;
    }

    //このスクリプトが起動した時に呼ばれる
    void Awake()
    {
        //インスタンスを獲得、非表示設定
        instance = this.gameObject.GetComponent<BoxGenView>();
        // Starts hidden; only Show activates it.
        this.gameObject.SetActive(false);

        //ここからボタンを押したときに起動する処理の登録----------
        this.bt_view_all.onClick.AddListener(delegate
        {
            OnBtViewListObj(MasterID.All);
        });

        for (int i = 0; i < this.group_bt_master.childCount; i++)
        {
            Transform child = this.group_bt_master.GetChild(i);
            // Child order maps to MasterID by index, so child 0 opens (MasterID)0, and so on;
            // reordering the children changes which master each button shows. The per-iteration
            // local is what each delegate captures, so every button keeps its own id instead of
            // the final loop value.
            MasterID master_id = (MasterID)i;
            child.GetComponent<Button>().onClick.AddListener(delegate
            {
                OnBtViewListObj(master_id);
            });
        }

        this.bt_cancel.onClick.AddListener(OnBtCancel);
        //-------------------------
    }

    //表示の登録
    public void Show(MasterID masterID)
    {
        //このオブジェクトを最前面に設定
        this.transform.SetAsLastSibling();
        this.gameObject.SetActive(true);
        // Slides the board from 768 units above down to its resting position; PlayEffectClose runs
        // the same move in reverse.
        this.StartCoroutine(GameController.PlayShowEffect(this.group_board, new Vector2(0, 768), Vector2.zero));

        //現在のIDをセット
        this.now_select_id = masterID;

        //リストを初期化
        this.board_gen_list.Init(this.now_select_id, 9999, SortWayID.Exp, false);

        //ボタンを押したときの処理を登録
        this.board_gen_list.SetClickFun(this.OnBtGenList);

        // Lets the up and down arrows of BoxGenInfo step through this list.
        BoxGenInfo.get().SetFun(this.OnGoPageUp, this.OnGoPageDown);

        //リストを更新して表示させる
        this.Refresh();
    }

    //閉じる
    private void Close()
    {
        this.board_gen_list.RemoveItem();
        this.gameObject.SetActive(false);
    }

    //閉じるボタンを押した時の処理
    private void OnBtCancel()
    {
        this.StartCoroutine(this.PlayEffectClose());
    }

    //閉じるときの演出
    private IEnumerator PlayEffectClose()
    {
        // Waits for the slide-out to finish before Close deactivates the object, since
        // deactivating it first would stop the running coroutine.
        yield return this.StartCoroutine(GameController.PlayShowEffect(this.group_board, Vector2.zero, new Vector2(0, 768)));
        this.Close();
    }

    //君主ボタンの状態と武将リストを更新する関数
    private void Refresh()
    {
        for (int i = 0; i < this.group_bt_master.childCount; i++)
        {
            // Only the button for the master now shown is disabled, so it cannot be selected
            // again.
            this.group_bt_master.GetChild(i).GetComponent<Button>().interactable = i != (int)this.now_select_id;
        }

        this.bt_view_all.interactable = this.now_select_id != MasterID.All;

        //リストを更新する
        this.board_gen_list.Refresh(true);

        // Read after Refresh(true) so the count matches the rebuilt list.
        this.txt_total.text = this.board_gen_list.GetNumItem().ToString();
    }

    //Genのリストのボタンを押した時の処理
    private void OnBtGenList(short id_gen)
    {
        //リストでボタンを押したところを光らせる
        this.board_gen_list.SetLight(new short[] { id_gen });

        //真ん中に、どのGENかの表示情報を入れる
        BoxGenInfo.get().Show(id_gen);
    }

    //GenInfo画面の上のボタンを押したときの処理。1つ上のGENを表示させる
    private void OnGoPageUp(short id_gen)
    {
        short id_up_gen, id_down_gen;
        // Both neighbours are found, but only the upper one is used here.
        this.FindNextGenID(id_gen, out id_up_gen, out id_down_gen);

        //リストでボタンを押したところを光らせる
        this.board_gen_list.SetLight(new short[] { id_up_gen });

        //置き換える
        BoxGenInfo.get().Show(id_up_gen);
    }

    //GenInfo画面の下のボタンを押したときの処理。1つ下のGENを表示させる
    private void OnGoPageDown(short id_gen)
    {
        short id_up_gen, id_down_gen;
        this.FindNextGenID(id_gen, out id_up_gen, out id_down_gen);

        //リストでボタンを押したところを光らせる
        this.board_gen_list.SetLight(new short[] { id_down_gen });

        //置き換える
        BoxGenInfo.get().Show(id_down_gen);
    }

    //指定したGenボックスの上下にあるGenボックスのIDを検索
    private void FindNextGenID(short id_gen, out short id_up_gen, out short id_down_gen)
    {
        //初期化
        id_up_gen = id_gen;
        // Both start as id_gen, so at the first or last item, or when id_gen is not in the list,
        // the step stays on the same Gen.
        id_down_gen = id_gen;

        // Scans the items in display order. Example: if the list shows 5, 8, 3, then id 8 gives up
        // 5 and down 3, and id 5 gives up 5 and down 8.
        for (int i = 0; i < this.group_item.childCount; i++)
        {
            //現在表示しているIDのものを見つける
            if (this.group_item.GetChild(i).GetComponent<ItemGenList>().GetId() == id_gen)
            {
                //一個前があれば
                if (i - 1 >= 0)
                {
                    ItemGenList prev_item = this.group_item.GetChild(i - 1).GetComponent<ItemGenList>();
                    id_up_gen = prev_item.GetId();
                }

                //一個後ろがあれば
                if (i + 1 < this.group_item.childCount)
                {
                    ItemGenList next_item = this.group_item.GetChild(i + 1).GetComponent<ItemGenList>();
                    id_down_gen = next_item.GetId();
                }

                // Stops at the first item with a matching id.
                break;
            }
        }
    }

    //君主ボタンで一覧を切り替えるたびに呼ばれる
    private void OnBtViewListObj(MasterID master_id)
    {
        //現在のIDを代入
        this.now_select_id = master_id;

        //Init関数でリストを作り直す
        this.board_gen_list.Init(this.now_select_id, 9999, SortWayID.Exp, false);

        //リストを更新する
        this.Refresh();
    }
}
