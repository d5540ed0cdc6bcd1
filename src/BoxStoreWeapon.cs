using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxStoreWeapon : MonoBehaviour
{
	// static
	private static BoxStoreWeapon instance;
	/// <summary>
	/// Returns the instance stored in Awake; it is null until that Awake has run.
	/// </summary>
	public static BoxStoreWeapon get()
	{
		return instance;
	}


	// Use this for initialization
	private void Awake()
	{
		// The box starts hidden and only Show activates it, so the button listeners are wired once
		// here rather than on each Show.
		instance = gameObject.GetComponent<BoxStoreWeapon>();
		gameObject.SetActive(false);

		area_bt_store.onClick.AddListener(OnClickBtStore);
		area_bt_master.onClick.AddListener(OnClickBtMaster);
		bt_exit.onClick.AddListener(OnBtCancel);
	}

	// member data
	[SerializeField]
	private ItemTalk item_talk;
	[SerializeField]
	private Transform group_store_list;
	[SerializeField]
	private Transform group_master_list;
	[SerializeField]
	private Button area_bt_store;
	[SerializeField]
	private Button area_bt_master;
	[SerializeField]
	private Button bt_exit;
	[SerializeField]
	private GameObject board_noclick;
	/// <summary>
	/// Weapon ids offered in each store row; -1 marks an empty or bought slot. Its length of ten
	/// caps both the roll in Show and valid store clicks.
	/// </summary>
	public short[] id_store_item = new short[10];
	/// <summary>
	/// Cursor visibility as it was when Show ran; Decide and Close put it back.
	/// </summary>
	private	bool origin_has_cursor = false;
	private	MasterID m_master_id = MasterID.Null; // 進門的人
	private MasterData m_mdata;
	// Talk
	private List<string>	m_talk_begin = new List<string>();
	private List<string>	m_talk_buy = new List<string>();
	private List<string>	m_talk_sell = new List<string>();
	private List<string>	m_talk_end = new List<string>();
	private List<string>	m_talk_no_money = new List<string>();
	private List<string>	m_talk_no_space = new List<string>();
	/// <summary>
	/// Trades made since the last Show; CheckIsSuperShop reads them.
	/// </summary>
	private int count_buy;
	private int count_sell;


	// public
	public void Show(MasterID master_id)
	{
		// Re-centres the panel, since the AI path moves it off to (2560, 1920) before closing, and
		// draws it above its sibling UI.
		GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		transform.SetAsLastSibling();
		gameObject.SetActive(true);

		origin_has_cursor = Cursor.visible;
		Cursor.visible = true;

		// init
		board_noclick.SetActive(false);

		// talk
		if (m_talk_begin.Count == 0)
			ReadTalkData();

		m_master_id = master_id;
		m_mdata = GameData.get().GetMasterData(m_master_id);
		item_talk.ShowBlue(GetRandString(m_talk_begin), true);

		// random
		Dictionary<short, int> num_in_use = WeaponData.Num_using_list();

		// Rolls ten slots from weapon ids 0 to 27, counting each pick against the weapon's total
		// stock so no id is offered past m_num. A full id re-rolls by stepping i back; once the
		// stock left is used up, the remaining slots stay empty (-1).
		int num_left = 0;
		for (short id = WeaponData.ID_Store_Min; id <= WeaponData.ID_Store_Max; id++)
			num_left += Mathf.Max(0, GameData.get().GetWeaponData(id).m_num - num_in_use[id]);
		for (int i = 0; i < id_store_item.Length; i++)
		{
			if (num_left == 0)
			{
				id_store_item[i] = -1;
				continue;
			}
			// Integer Random.Range excludes its upper bound, hence the + 1 so that ID_Store_Max
			// can be rolled.
			short id = (short)UnityEngine.Random.Range(WeaponData.ID_Store_Min, WeaponData.ID_Store_Max + 1);
			WeaponData wdata = GameData.get().GetWeaponData(id);
			// num_in_use must hold every id in 0..27, or the indexer throws.
			if (num_in_use[id] < wdata.m_num)
			{
				num_in_use[id] += 1;
				num_left--;
				id_store_item[i] = id;
			}
			else
			{
				i--;
			}
		}
		// The trade counters restart with each visit, so the bonus in CheckIsSuperShop needs all
		// of its trades in one visit.
		count_buy = 0;
		count_sell = 0;
		Refresh();
	}

	/// <summary>
	/// AI entry point. board_noclick goes active first, so if a yes-callback from BoxOnlyYesNo
	/// runs, its guard returns and each trade is applied only by the direct Do* call in
	/// PlayAIThink.
	/// </summary>
	public void Decide(List<int> idx_sell, List<int> idx_buy)
	{
		// init
		board_noclick.SetActive(true);
		Cursor.visible = origin_has_cursor;

		StartCoroutine(PlayAIThink(idx_sell, idx_buy));
	}
	private IEnumerator PlayAIThink(List<int> idx_sell, List<int> idx_buy)
	{
		if (GameData.option_showpc)
			yield return new WaitForSeconds(AIController.m_time_wait);

		// Sales run before purchases, so the money and weapon space they free are there when the
		// buys are applied. Each step shows the same prompt a player sees, and pauses come only
		// when option_showpc is on.
		foreach (int idx in idx_sell)
		{
			GoMasterSell(idx);
			BoxOnlyYesNo.get().Decide(true);

			if (GameData.option_showpc)
				yield return new WaitForSeconds(AIController.m_time_wait);

			DoMasterSell(idx);
			BoxOnlyYesNo.get().Close();

			if (GameData.option_showpc)
				yield return new WaitForSeconds(AIController.m_time_wait);
		}

		foreach (int idx in idx_buy)
		{
			GoStoreBuy(idx);
			BoxOnlyYesNo.get().Decide(true);

			if (GameData.option_showpc)
				yield return new WaitForSeconds(AIController.m_time_wait);

			DoStoreBuy(idx);
			BoxOnlyYesNo.get().Close();

			if (GameData.option_showpc)
				yield return new WaitForSeconds(AIController.m_time_wait);
		}

		// end
		OnBtCancel();

		// With option_showpc off, the box is pushed off-screen while BoxGameMsg shows and is then
		// closed directly; that Close also stops the DelayClose that OnBtCancel started.
		if (GameData.option_showpc == false)
		{
			// 若沒有進行買賣，不會有商業成功的提示！
			if (idx_buy.Count > 0 || idx_sell.Count > 0)
			{
				transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(2560, 1920);
				BoxGameMsg.get().Show("@進武器店買賣武器", m_mdata.name, 1f);
				while (BoxGameMsg.get().gameObject.activeSelf == true)
					yield return null;
			}
			Close();
		}
	}
	/// <summary>
	/// StopAllCoroutines ends any pending DelayClose or PlayAIThink on this component.
	/// </summary>
	private void Close()
	{
		StopAllCoroutines();
		gameObject.SetActive(false);
		Cursor.visible = origin_has_cursor;
	}
	private void OnBtCancel()
	{
		item_talk.ShowBlue(GetRandString(m_talk_end), false);
		StartCoroutine(DelayClose());
	}
	private IEnumerator DelayClose()
	{
		// Locks trading during the farewell wait so that a confirm cannot slip in before Close.
		board_noclick.SetActive(true);
		yield return new WaitForSeconds(GameData.GetMsgWaitTime());
		Close();
	}

	// 重新整理左右 list
	private void Refresh()
	{
		// store
		for (int i = 0; i < group_store_list.childCount; i++)
		{
			Transform tran = group_store_list.GetChild(i);
			// Rows past the ten slots are hidden without a lookup; any id whose lookup gives null
			// hides its row too.
			WeaponData wdata = i < id_store_item.Length ? GameData.get().GetWeaponData(id_store_item[i]) : null;
			if (wdata != null)
			{
				tran.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(wdata.name);
				tran.Find("txt_money").GetComponent<Text>().text = wdata.m_price.ToString();
				tran.gameObject.SetActive(true);
			}
			else
			{
				tran.Find("txt_name").GetComponent<Text>().text = "";
				tran.Find("txt_money").GetComponent<Text>().text = "";
				tran.gameObject.SetActive(false);
			}
		}

		// master
		for (int i = 0; i < group_master_list.childCount; i++)
		{
			Transform tran = group_master_list.GetChild(i);
			// Master rows map to the master's weapon index i and are priced with GetSellMoney
			// rather than m_price.
			WeaponData wdata = m_mdata.GetWeaponData(i);
			if (wdata != null)
			{
				tran.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(wdata.name);
				tran.Find("txt_money").GetComponent<Text>().text = wdata.GetSellMoney().ToString();
				tran.gameObject.SetActive(true);
			}
			else
			{
				tran.Find("txt_name").GetComponent<Text>().text = "";
				tran.Find("txt_money").GetComponent<Text>().text = "";
				tran.gameObject.SetActive(false);
			}
		}
	}

	private void OnClickBtStore()
	{
		int idx_click = FindClickListIdx(group_store_list);
		// A click nearest a row outside the ten store slots is ignored.
		if (idx_click < 0 || idx_click >= id_store_item.Length)
			return;
		GoStoreBuy(idx_click);
	}
	private void GoStoreBuy(int idx_click)
	{
		// gameplay
		WeaponData wdata = GameData.get().GetWeaponData(id_store_item[idx_click]);
		if (wdata == null)
			return;

		// talk
		item_talk.Show(
			"<color=#C01D17>" + wdata.name + "</color> 武力 + <color=#C01D17>" + wdata.m_add +
			"</color>\n" + "<color=#234C90>" + GetRandString(m_talk_buy) + "</color>" + "\n" + "主公是否決定購買？", false);

		// The yes-callback re-checks at click time: the lock first, then money, then space. A
		// failed check only shows a talk line and makes no trade.
		BoxOnlyYesNo.get().Show(()=>
			{
				// 只能買賣一次！
				if (board_noclick.activeSelf)
					return;

				if (m_mdata.m_money < wdata.m_price)
				{
					item_talk.ShowBlue(GetRandString(m_talk_no_money), true);
					return;
				}

				if (!m_mdata.GetWeaponIsHaveSpace())
				{
					item_talk.ShowBlue(GetRandString(m_talk_no_space), true);
					return;
				}

				// 買賣
				DoStoreBuy(idx_click);
			}
			, ()=>
			{
				item_talk.Close();
			});
	}
	private void DoStoreBuy(int idx_click)
	{
		// talk
		item_talk.Close();

		WeaponData wdata = GameData.get().GetWeaponData(id_store_item[idx_click]);
		// The slot is emptied before payment, so the next Refresh hides its row.
		id_store_item[idx_click] = -1;

		m_mdata.AddMoney(-wdata.m_price);
		m_mdata.AddWeaponID(wdata.id);

		this.count_buy += 1;
		CheckIsSuperShop();

		Refresh();
		GameController.get().Refresh_master_info();
	}
	private void OnClickBtMaster()
	{
		int idx_click = FindClickListIdx(group_master_list);
		if (idx_click < 0 || idx_click >= id_store_item.Length)
			return;
		GoMasterSell(idx_click);
	}
	private void GoMasterSell(int idx_click)
	{
		// Selling works by the master's weapon index, not by weapon id.
		WeaponData wdata = m_mdata.GetWeaponData(idx_click);
		if (wdata == null)
			return;

		// talk
		item_talk.Show(
			"<color=#C01D17>" + wdata.name + "</color> 武力 + <color=#C01D17>" + wdata.m_add +
			"</color>\n" + "<color=#234C90>" + GetRandString(m_talk_sell) + "</color>" + "\n" + "主公是否決定要賣？", false);
		BoxOnlyYesNo.get().Show(()=>
			{
				// 只能買賣一次！
				if (board_noclick.activeSelf)
					return;

				// 買賣
				DoMasterSell(idx_click);
			}
			, ()=>
			{
				item_talk.Close();
			});
	}
	private void DoMasterSell(int idx_click)
	{
		// talk
		item_talk.Close();

		WeaponData wdata = m_mdata.GetWeaponData(idx_click);
		// wdata is read before DelWeaponIdx, so the sale price comes from the weapon being
		// removed.
		m_mdata.DelWeaponIdx(idx_click);
		m_mdata.AddMoney(wdata.GetSellMoney());

		this.count_sell += 1;
		CheckIsSuperShop();

		Refresh();
		GameController.get().Refresh_master_info();
	}
	private void CheckIsSuperShop()
	{
		// Example: buying all ten slots (count_buy 10), selling ten weapons and ending with none
		// restocks every slot with ID_Cheat. Because of the exact == 10, an eleventh buy (count
		// 11) does not refill them again.
		if (count_buy == 10 && count_sell >= 10 && m_mdata.GetNumWeapon() == 0)
		{
			for (int i = 0; i < id_store_item.Length; i++)
				id_store_item[i] = WeaponData.ID_Cheat;
		}
	}

	// utility
	private int FindClickListIdx(Transform group_find)
	{
		// The row whose position is nearest the mouse in world space wins; -1 comes back only when
		// the group has no children.
		Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		float min_dist = float.MaxValue;
		int idx = -1;
		for (int i = 0; i < group_find.childCount; i++)
		{
			Transform tran = group_find.GetChild(i);
			float dist = Vector3.Distance(pos_mouse, tran.position);
			if (dist < min_dist)
			{
				min_dist = dist;
				idx = i;
			}
		}

		return idx;
	}
	private void ReadTalkData()
	{
		// Each non-blank line starts with a type digit: 0 greeting, 1 buy, 2 sell, 3 farewell, 4
		// no money, 5 no space. Lines starting with '/' or any other character are skipped. For
		// example, "1Good blade" adds "Good blade" to m_talk_buy, and Trim also drops a '\r' left
		// by splitting on '\n'.
		TextAsset talk_file = Resources.Load("GameData/Talk/WEAPON") as TextAsset; // with path
        string[] lines = talk_file.text.Split('\n');

		// clear
		m_talk_begin.Clear();
		m_talk_buy.Clear();
		m_talk_sell.Clear();
		m_talk_end.Clear();
		m_talk_no_money.Clear();
		m_talk_no_space.Clear();

		foreach (string str in lines)
		{
			if (str.Trim().Equals(""))
				continue;

			char flag_type = str[0];
			if (flag_type.Equals('/'))
				continue;

			if (flag_type == '0')
				m_talk_begin.Add(str.Substring(1).Trim());
			else if (flag_type == '1')
				m_talk_buy.Add(str.Substring(1).Trim());
			else if (flag_type == '2')
				m_talk_sell.Add(str.Substring(1).Trim());
			else if (flag_type == '3')
				m_talk_end.Add(str.Substring(1).Trim());
			else if (flag_type == '4')
				m_talk_no_money.Add(str.Substring(1).Trim());
			else if (flag_type == '5')
				m_talk_no_space.Add(str.Substring(1).Trim());
		}
	}
	private string GetRandString(List<string> str_list)
	{
		// An empty list yields an empty line instead of an index error; the upper bound of the
		// integer Range is exclusive.
		if (str_list.Count == 0)
			return "";
		return str_list[ UnityEngine.Random.Range(0, str_list.Count) ];
	}
}
