/*
 * Runs the title screen and the setup that starts a new game. Awake wires every button, and each
 * row under group_master gets a human/computer toggle pair bound to its child index. A new-game
 * button passes its chapter number to GameData.InitGame and fills one row per entry of
 * master_info. OK checks that at least one row is human, then RunStartGame shuffles the turn
 * order, plays a one-second roll, writes order_info, auto_info and idx_order, and loads the
 * chapter's story scene. Clearing bt_select_ok.interactable acts as a lock that freezes the
 * toggles and the exit button from then on.
 */
using UnityEngine;
using UnityEngine.UI;
// 遊戲主頁面
//
public class HomeController : MonoBehaviour
{
	#region SerializeField
	[SerializeField] private BoxSaveLoad group_box_saveload;	// 存檔
	[SerializeField] private GameObject group_menu;				// 按鈕
	[SerializeField] private GameObject group_select_master;	// 選人物

	[SerializeField] private Button bt_load;
	[SerializeField] private Button bt_newgame_1;
	[SerializeField] private Button bt_newgame_2;
	[SerializeField] private Button bt_newgame_3;
	[SerializeField] private Button bt_newgame_4;
	[SerializeField] private Button bt_credit;
	[SerializeField] private Button bt_close_credit;
	[SerializeField] private Button bt_game_exit;

	[SerializeField] private Transform group_master;
	[SerializeField] private GameObject group_no_man;
	[SerializeField] private Button bt_select_ok;
	[SerializeField] private Button bt_select_exit;
	[SerializeField] private Text txt_ver;
	#endregion

	//==========================================================
	private void Awake()
	{
		group_menu.SetActive(true);
		group_select_master.SetActive(false);

		// init button
		bt_load.onClick.AddListener(OnBtLoad);
		bt_newgame_1.onClick.AddListener(()=>{OnBtNewGame(1);} );
		bt_newgame_2.onClick.AddListener(()=>{OnBtNewGame(2);} );
		bt_newgame_3.onClick.AddListener(()=>{OnBtNewGame(3);} );
		bt_newgame_4.onClick.AddListener(()=>{OnBtNewGame(4);} );
		bt_credit.onClick.AddListener(OnBtCredit);
		bt_close_credit.onClick.AddListener(OnBtCloseCredit);
		bt_game_exit.onClick.AddListener(OnBtGameExit);

		bt_close_credit.gameObject.SetActive(false);

		// Enabling the box once lets Unity run its Awake before Show is ever called, and switching
		// it straight back off keeps it hidden on the menu.
		group_box_saveload.gameObject.SetActive(true);	// cache event
		group_box_saveload.gameObject.SetActive(false);

		// A row's index is its child position under group_master, and later code relies on that
		// index. It must match the enumeration order of master_info.
		int row_idx = 0;
		foreach ( Transform tr in group_master )
		{
			Transform tr_group_bt_auto = tr.Find("group_bt_auto");
			Button bt_man = tr_group_bt_auto.Find("bt_man").GetComponent<Button>();
			Button bt_pc = tr_group_bt_auto.Find("bt_pc").GetComponent<Button>();

			// Copy the counter so each lambda captures its own row index instead of the final
			// value of row_idx.
			int idx = row_idx;
			bt_man.onClick.AddListener(()=>{OnBtAuto(idx, false);} );
			bt_pc.onClick.AddListener(()=>{OnBtAuto(idx, true);} );
			++row_idx;
		}// end foreach
		bt_select_ok.onClick.AddListener(OnBtSelectOk);
		bt_select_exit.onClick.AddListener(OnBtSelectExit);
	}// end func

	private void Start()
	{
		GameData.PlayMusic(us_music.Home);
		// The save file is prepared here, before the load button can open the save box.
		FileSaveLoad.get().InitSaveFile();
		Cursor.visible = true;
		txt_ver.text = Application.version;
	}

	//==========================================================

	private void OnBtLoad()
	{
		group_box_saveload.Show(true);
	}

	/// <summary>
	/// The row layout needs group_master to have at least as many children as master_info has
	/// entries, or GetChild throws.
	/// </summary>
	private void OnBtNewGame(int chap)
	{
		group_menu.SetActive(false);
		group_select_master.SetActive(true);
		group_no_man.SetActive(false);
		GameData.get().InitGame( chap );

		int row_idx = 0;
		foreach(var pair in GameData.get().master_info)
		{
			Transform tr = group_master.GetChild( row_idx );
			Text txt_order = tr.Find("txt_order").GetComponent<Text>();
			Transform tr_group_info = tr.Find("group_info");
			Text txt_money = tr_group_info.Find("txt_money").GetComponent<Text>();
			Text txt_soldier = tr_group_info.Find("txt_soldier").GetComponent<Text>();
			Text txt_city = tr_group_info.Find("txt_city").GetComponent<Text>();
			Text txt_gen = tr_group_info.Find("txt_gen").GetComponent<Text>();

			MasterData master_data = pair.Value;
			// This clears any order number left from an earlier roll.
			txt_order.text = "";
			txt_money.text = master_data.m_money + "";
			txt_soldier.text = master_data.m_soldier + "";
			txt_city.text = master_data.NumHaveCity() + "";
			txt_gen.text = master_data.NumTotalGen() + "";
			++row_idx;
		}// end foreach
	}// end func

	private void OnBtCredit()
	{
		// Showing the close-credit button is all that opening the credits does here, and hiding it
		// closes them.
		bt_close_credit.gameObject.SetActive(true);
	}

	private void OnBtCloseCredit()
	{
		bt_close_credit.gameObject.SetActive(false);
	}

	private void OnBtGameExit()
	{
		Application.Quit();
	}

	//==========================================================
	private void OnBtAuto( int idx , bool isAuto)
	{
		// Once OK has started the game, the choices stay as they were.
		if( !bt_select_ok.interactable ) return;
		// The choice is shown by the disabled button. Picking computer (isAuto true) disables
		// bt_pc and enables bt_man, and picking human does the reverse.
		Transform tr_group_bt_auto = group_master.GetChild( idx ).Find("group_bt_auto");
		Button bt_man = tr_group_bt_auto.Find("bt_man").GetComponent<Button>();
		Button bt_pc = tr_group_bt_auto.Find("bt_pc").GetComponent<Button>();
		bt_man.interactable = isAuto;
		bt_pc.interactable = !isAuto;
	}

	private void OnBtSelectOk()
	{
		bool is_any_man = false;
		int row_idx = 0;
		foreach(var pair in GameData.get().master_info)
		{
			// A disabled man button means this row is human-controlled. One such row is enough, so
			// the loop stops at the first one.
			if( !group_master.GetChild(row_idx).Find("group_bt_auto").Find("bt_man").GetComponent<Button>().interactable )
			{// 有man
				is_any_man = true;
				break;
			}
			++row_idx;
		}// end foreach

		if( is_any_man == false )
		{
			// The board stays up for two seconds while the player is still on the select screen.
			group_no_man.SetActive(true);
			group_no_man.transform.Find("board").Find("Text").GetComponent<Text>().text = MyGameTool.get().StrShow("未選擇玩家。");
			StartCoroutine(WaitCloseNoManBoard());
			return;
		}

		//------------------------------
		// Pressed once: a second press during the drum roll would draw the order again.
		bt_select_ok.interactable = false;
		StartCoroutine(RunStartGame());
	}// end func

	private System.Collections.IEnumerator RunStartGame()
	{
		// 隨機
		int[] order_list = new int[GameData.get().master_info.Count];
		// The order starts as 0..n-1. Swaps only exchange entries, so the result is still a
		// permutation with each slot used once.
		for( int i = 0 ; i < order_list.Length ; ++i )
		{
			order_list[i] = i;
		}

		// Each pair i<j is swapped on a coin flip. With four masters that makes 3+2+1 = 6 flips.
		for( int i = 0 ; i < order_list.Length-1 ; ++i )
		{
			for( int j = i+1 ; j < order_list.Length ; ++j )
			{
				if( Random.value < 0.5f )
				{
					int tmp = order_list[i];
					order_list[i] = order_list[j];
					order_list[j] = tmp;
				}
			}
		}//end for

		float time_start = Time.time;
		float time_total = 1.0f;			// second
		GameData.PlaySound( us_sound.Drum );
		// For about one second, every child row (not only those in master_info) shows a random
		// 1..4 each frame. Range's int upper bound is exclusive.
		while ( time_start + time_total > Time.time )
		{
			foreach( Transform tr in group_master )
			{
				tr.Find("txt_order").GetComponent<Text>().text = Random.Range(1,5) + "";
			}
			yield return null;
		}// end while

		// 選
		int row_idx = 0;
		foreach(var pair in GameData.get().master_info)
		{
			Transform tr = group_master.GetChild( row_idx );
			Text txt_order = tr.Find("txt_order").GetComponent<Text>();
			Transform tr_group_bt_auto = tr.Find("group_bt_auto");
			Button bt_man = tr_group_bt_auto.Find("bt_man").GetComponent<Button>();
			Button bt_pc = tr_group_bt_auto.Find("bt_pc").GetComponent<Button>();

			MasterData master_data = pair.Value;
			// Order is stored 0-based and shown 1-based. If order_list[row] is 2, the row shows
			// "3" and order_info gets 2.
			txt_order.text = (order_list[row_idx]+1) + "";
			GameData.get().order_info[master_data.id] = order_list[row_idx];
			// An interactable man button means computer was chosen, so true here marks the master
			// as computer-controlled.
			GameData.get().auto_info[master_data.id] = bt_man.interactable;
			++row_idx;
		}// end foreach

		GameData.get().idx_order = 0;

		// start game
		yield return new WaitForSeconds( 1.0f );
		// The scene path comes from the chapter id. For example, if m_id_chap is 2, this loads
		// "Scenes/Story_Chap_2".
		MyGameTool.get().GoLoadScene( "Scenes/Story_Chap_" + GameData.get().m_id_chap );
	}// end func

	private System.Collections.IEnumerator WaitCloseNoManBoard()
	{
		yield return new WaitForSeconds( 2.0f );
		group_no_man.SetActive(false);
	}// end func

	private void OnBtSelectExit()
	{
		// After OK the start sequence is already running, so the player can no longer go back to
		// the menu.
		if( !bt_select_ok.interactable ) return;
		group_menu.SetActive(true);
		group_select_master.SetActive(false);
	}// end func
}// end class
