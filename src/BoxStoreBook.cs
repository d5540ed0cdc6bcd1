/*
 * Book shop where a general of the master studies a book to raise ground, tree and water values.
 * Show opens a general list and fills id_store_item with up to ten distinct random books. Picking
 * a general and pressing OK runs ShowBook, which loads the talk lines once and lists the books.
 * Clicking a book asks yes or no, and GoBuyBook charges the master, applies the book to the
 * general and closes after a delay. Decide drives the same steps in order for the AI, with
 * optional waits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxStoreBook : MonoBehaviour
{
	private static BoxStoreBook instance;
	public static BoxStoreBook get()
	{
		return instance;
	}

	/// <summary>
	/// Ten offered book ids, -1 where no book is left to offer; Decide's idx_book indexes into it.
	/// </summary>
	public short[] id_store_item = new short[10];
	/// <summary>
	/// Talk lines by category, read from the BOOKS text resource the first time ShowBook finds them
	/// empty.
	/// </summary>
	private List<string> m_talk_begin = new List<string>();
	private List<string> m_talk_buy = new List<string>();
	private List<string> m_talk_end = new List<string>();
	private List<string> m_talk_no_money = new List<string>();

	[SerializeField] GameObject group_board_gen;
	[SerializeField] Text txt_num;
	[SerializeField] BoardGenList board_gen_list;
	[SerializeField] Button bt_gen_ok;
	[SerializeField] Button bt_gen_exit;

	[SerializeField] GameObject group_board_book;
	[SerializeField] ItemTalk item_talk;
	[SerializeField] Transform group_store_list;
	[SerializeField] Button area_bt_store;
	[SerializeField] Image img_gen;
	[SerializeField] Text txt_gen_name;
	[SerializeField] Text txt_gen_hp;
	[SerializeField] Text txt_gen_iq;
	[SerializeField] Text txt_gen_war_ground;
	[SerializeField] Text txt_gen_war_tree;
	[SerializeField] Text txt_gen_war_water;
	[SerializeField] Button bt_book_exit;

	/// <summary>
	/// While active, clicks are blocked and the yes callback from DoBuyBook returns early; Decide
	/// and DelayClose turn it on.
	/// </summary>
	[SerializeField] GameObject board_noclick;
	private bool origin_has_cursor;
	private MasterID m_master_id;
	private MasterData m_mdata;
	private short id_gen_select;
	private GenData m_gdata;


	void Awake()
	{
		instance = gameObject.GetComponent<BoxStoreBook>();
		gameObject.SetActive(false);

		area_bt_store.onClick.AddListener(OnClickBtStore);
		bt_gen_exit.onClick.AddListener(OnBtCancel);
		bt_gen_ok.onClick.AddListener(ShowBook);
		bt_book_exit.onClick.AddListener(OnBtBookExit);
	}

	#region AI控制
	public void Decide(short id_gen, int idx_book)
	{
		board_noclick.SetActive(true);
		Cursor.visible = origin_has_cursor;
		StartCoroutine(PlayAIThink(id_gen, idx_book));
	}

	/// <summary>
	/// OnBtGenList must run before ShowBook, since ShowBook reads id_gen_select. If the yes box
	/// runs DoBuyBook's callback, that callback returns early because board_noclick is active, so
	/// the purchase comes from the direct GoBuyBook call.
	/// </summary>
	IEnumerator PlayAIThink(short id_gen, int idx_book)
	{
		if (GameData.option_showpc)
		{
			yield return new WaitForSeconds(AIController.m_time_wait);
		}

		// An invalid general id or book index closes the panel with no purchase.
		if (id_gen >= 0 && idx_book >= 0 && idx_book < id_store_item.Length)
		{
			OnBtGenList(id_gen);
			if (GameData.option_showpc)
			{
				yield return new WaitForSeconds(AIController.m_time_wait);
			}
			ShowBook();
			if (GameData.option_showpc)
			{
				yield return new WaitForSeconds(AIController.m_time_wait);
			}
			DoBuyBook(idx_book);
			BoxOnlyYesNo.get().Decide(true);
			if (GameData.option_showpc)
			{
				yield return new WaitForSeconds(AIController.m_time_wait);
			}
			BoxOnlyYesNo.get().Close();
			GoBuyBook(idx_book);

			// When the AI is not shown, the panel moves off screen and closes once the message is
			// dismissed; when shown, the DelayClose started by GoBuyBook closes it.
			if (!GameData.option_showpc)
			{
				GetComponent<RectTransform>().anchoredPosition =
					new Vector2(2560, 1920);

				BoxGameMsg.get().Show("@進入藏經閣閱覽兵書", m_mdata.name);
				while (BoxGameMsg.get().gameObject.activeSelf) yield return null;
				Close();
			}
		}
		else
		{
			Close();
		}
	}
	#endregion
	
	/// <summary>
	/// Stopping coroutines keeps a pending DelayClose or AI step from acting on the hidden panel.
	/// </summary>
	private void Close()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
		Cursor.visible = origin_has_cursor;
	}
	void OnBtCancel()
	{
		Close();
	}
	void OnBtBookExit()
	{
		// Says a farewell line, then closes after the message wait.
		item_talk.ShowBlue(GetRandString(m_talk_end), false);
		StartCoroutine(DelayClose());
	}
	IEnumerator DelayClose()
	{
		// Blocks input during the wait.
		board_noclick.SetActive(true);
		yield return new WaitForSeconds(GameData.GetMsgWaitTime());
		Close();
	}

	#region 書單
	//面板顯示
	public void Show(MasterID masterID)
	{
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		origin_has_cursor = Cursor.visible;
		Cursor.visible = true;
		board_noclick.SetActive(false);

		group_board_gen.SetActive(true);
		group_board_book.SetActive(false);
		m_master_id = masterID;
		m_mdata = GameData.get().GetMasterData(m_master_id);

		id_gen_select = -1;
		List<short> list_rand = new List<short>();
		foreach (KeyValuePair<short, BookData> pair in GameData.get().book_info)
			list_rand.Add(pair.Key);
		// Draws without replacement, so offers never repeat. Example: with 3 books, slots 0 to 2
		// get distinct ids and slots 3 to 9 get -1.
		for (int i = 0; i < id_store_item.Length; i++)
		{
			if (list_rand.Count == 0)
				id_store_item[i] = -1;
			else
			{
				int idx_rand = UnityEngine.Random.Range(0, list_rand.Count);
				id_store_item[i] = list_rand[idx_rand];
				list_rand.RemoveAt(idx_rand);
			}
		}
		
		board_gen_list.Init(m_master_id, GenData.Locate_Master, SortWayID.Exp);
		board_gen_list.SetClickFun(OnBtGenList);
		board_gen_list.Refresh();
		RefreshGen();
	}
	public void RefreshGen()
	{
		txt_num.text = board_gen_list.GetNumItem() + "";
		// Highlights only the selected general; none is selected until the player clicks, since
		// Show sets -1.
		board_gen_list.SetLight(new short[] { id_gen_select });
	}
	private void OnBtGenList(short id_gen)
	{
		id_gen_select = id_gen;
		RefreshGen();
	}
	#endregion

	#region 藏經閣
	public void ShowBook()
	{
		m_gdata = GameData.get().GetGenData(id_gen_select);
		// Without data for the selected general, the panel stays on the general list.
		if (m_gdata == null) return;
		group_board_gen.SetActive(false);
		group_board_book.SetActive(true);
		if (m_talk_begin.Count == 0) ReadTalkData();
		item_talk.ShowBlue(GetRandString(m_talk_begin), true);
		
		if (m_talk_begin.Count == 0) ReadTalkData();
		RefreshBook();
	}
	private void RefreshBook()
	{
		img_gen.gameObject.SetActive(true);
		img_gen.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_gdata.id));
		txt_gen_name.text = MyGameTool.get().StrShow(m_gdata.name);

		txt_gen_hp.text = m_gdata.m_hp + "";
		txt_gen_iq.text = m_gdata.m_iq + "";
		txt_gen_war_ground.text = m_gdata.war_ground + "";
		txt_gen_war_tree.text = m_gdata.war_tree + "";
		txt_gen_war_water.text = m_gdata.war_water + "";

		for (int i = 0; i < group_store_list.childCount; i++)
		{
			Transform tsf = group_store_list.GetChild(i);
			// Rows beyond the array or without book data are hidden, so -1 slots never show.
			BookData bdata = i < id_store_item.Length ?
				GameData.get().GetBookData(id_store_item[i]) : null;
			if (bdata != null)
			{
				tsf.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(bdata.name);
				tsf.Find("txt_money").GetComponent<Text>().text = bdata.m_price + "";
				tsf.gameObject.SetActive(true);
			}
			else
			{
				tsf.gameObject.SetActive(false);
			}
		}
	}

	void OnClickBtStore()
	{
		int idx_click = FindClickListIdx(group_store_list);
		if (idx_click < 0 || idx_click >= id_store_item.Length)
			return;
		DoBuyBook(idx_click);
	}
	void DoBuyBook(int idx_click)
	{
		BookData bdata = GameData.get().GetBookData(id_store_item[idx_click]);
		if (bdata == null) return;
		item_talk.Show("<color=#C01D17>" + bdata.name + "</color>\n" +
			"陸戰+<color=#C01D17>" + bdata.m_ground + "</color> " +
			"林戰+<color=#C01D17>" + bdata.m_tree + "</color> " +
			"水戰+<color=#C01D17>" + bdata.m_water + "</color> ", false);
		// Yes buys only when the master has at least the price; otherwise a no-money line appears
		// and the shop stays open. No just closes the talk box.
		BoxOnlyYesNo.get().Show(() => {
			if (board_noclick.activeSelf) return;
			if (m_mdata.m_money < bdata.m_price)
			{
				item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
				return;
			}
			GoBuyBook(idx_click);
		}, () => {
			item_talk.Close();
		});
	}
	/// <summary>
	/// Charges the price, adds the book's three values to the general, refreshes the master
	/// display, says a thank-you line, redraws, then closes after a delay, so each visit buys at
	/// most one book.
	/// </summary>
	void GoBuyBook(int idx_click)
	{
		item_talk.Close();
		BookData bdata = GameData.get().GetBookData(id_store_item[idx_click]);
		m_mdata.AddMoney(-bdata.m_price);
		m_gdata.AddLww(FieldLWWID.Ground, bdata.m_ground);
		m_gdata.AddLww(FieldLWWID.Tree, bdata.m_tree);
		m_gdata.AddLww(FieldLWWID.Water, bdata.m_water);
		GameController.get().Refresh_master_info();
		item_talk.Show("<color=#C01D17>" + m_gdata.name +
			"</color><color=#234C90>" + GetRandString(m_talk_buy) + "</color>", false);
		RefreshBook();
		StartCoroutine(DelayClose());
	}

	/// <summary>
	/// Index of the child nearest the mouse in world space, or -1 when the group has no children.
	/// </summary>
	int FindClickListIdx(Transform group_find)
	{
		Vector3 screenMousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float diff_min = float.MaxValue;
		int idx_now = -1;
		for (int i = 0; i < group_find.childCount; i++)
		{
			Transform tsf = group_find.GetChild(i);
			float diff = Vector3.Distance(screenMousePos, tsf.position);
			if (diff < diff_min)
			{
				diff_min = diff;
				idx_now = i;
			}
		}
		return idx_now;
	}
	/// <summary>
	/// Each line's first character picks the category and the trimmed rest is the text: a line
	/// "3abc" adds "abc" to the buy lines. Blank lines, lines starting with '/' and any other
	/// leading character are skipped.
	/// </summary>
	void ReadTalkData()
	{
		TextAsset asset = Resources.Load("GameData/Talk/BOOKS") as TextAsset;
		string[] strs = asset.text.Split('\n');

		m_talk_begin.Clear();
		m_talk_buy.Clear();
		m_talk_end.Clear();
		m_talk_no_money.Clear();
		for (int i = 0; i < strs.Length; i++)
		{
			if (strs[i].Trim().Equals("")) continue;
			if (strs[i][0].Equals('/')) continue;
			switch (strs[i][0])
			{
				case '0': m_talk_begin.Add(strs[i].Substring(1).Trim()); break;
				case '2': m_talk_end.Add(strs[i].Substring(1).Trim()); break;
				case '3': m_talk_buy.Add(strs[i].Substring(1).Trim()); break;
				case '4': m_talk_no_money.Add(strs[i].Substring(1).Trim()); break;
			}
		}
	}
	
	/// <summary>
	/// An empty category yields an empty string.
	/// </summary>
	private string GetRandString(List<string> str_list)
	{
		if (str_list.Count == 0) return "";
		return str_list[UnityEngine.Random.Range(0, str_list.Count)];
	}
	#endregion
}
