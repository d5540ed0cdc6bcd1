/*
 * Lets the player rearrange a master's weapon slots and swap weapons between those slots and
 * generals by clicking. Show loads the master's data, fills the general list and calls Refresh,
 * which writes each slot's weapon name into the matching row. Clicking a filled slot starts
 * PlayDragItem, a coroutine that keeps a floating name label under the mouse while group_drag is
 * active. A later click on a slot, a general or the drag layer ends or completes the drag. Clicks
 * are resolved by whichever child lies nearest the mouse, and idx_drag, the slot being dragged, is
 * shared by all these handlers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxSelectWeapon : MonoBehaviour
{
	/// <summary>
	/// Set in Awake so other code can reach the panel through get().
	/// </summary>
	private static BoxSelectWeapon instance;

	private MasterID m_master_id;
	private MasterData m_mdata;

	[SerializeField] GameObject group_board;
	[SerializeField] Transform group_weapon_list;
	[SerializeField] BoardGenList board_gen_list;
	[SerializeField] Transform group_item;
	[SerializeField] Text txt_weapon;
	[SerializeField] Text txt_info_weapon;
	[SerializeField] Button bt_exit;

	[SerializeField] Button area_drag_list;
	[SerializeField] Button area_drag_target;
	[SerializeField] GameObject group_drag;
	[SerializeField] GameObject drag_name;
	/// <summary>
	/// Index into m_mdata.m_id_weapon of the slot being dragged; it only has meaning while
	/// group_drag is active.
	/// </summary>
	int idx_drag;

	public static BoxSelectWeapon get()
	{
		return instance;
	}
	void Awake()
	{
		instance = gameObject.GetComponent<BoxSelectWeapon>();
		gameObject.SetActive(false);

		bt_exit.onClick.AddListener(OnBtCancel);
		group_drag.GetComponent<Button>().onClick.AddListener(OnClickGroupDrag);
		area_drag_list.onClick.AddListener(OnClickWeaponNameList);
		area_drag_target.onClick.AddListener(OnClickGenNameTarget);
		// The drag layer starts hidden; its active state is the flag every handler reads to know
		// whether a drag is in progress.
		group_drag.SetActive(false);
	}
	public void Show(MasterID master_id)
	{
		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		// Slides group_board in from 768 units above its resting place.
		StartCoroutine(GameController.PlayShowEffect(
			group_board, new Vector2(0, 768), Vector2.zero
		));

		m_master_id = master_id;
		m_mdata = GameData.get().GetMasterData(m_master_id);
		board_gen_list.Init(m_master_id, 9999, SortWayID.Str);
		Refresh();
	}
	void Close()
	{
		// The general list is cleared before hiding, so the next Show starts from a fresh Init.
		board_gen_list.RemoveItem();
		gameObject.SetActive(false);
	}
	void OnBtCancel()
	{
		StartCoroutine(PlayEffectClose());
	}
	/// <summary>
	/// Runs the slide in reverse and waits for it to finish before closing.
	/// </summary>
	IEnumerator PlayEffectClose()
	{
		yield return StartCoroutine(GameController.PlayShowEffect(
			group_board, Vector2.zero, new Vector2(0, 768)
		));
		Close();
	}
	void Refresh(bool is_init = true)
	{
		// Bounded by both the row count and the slot count, so neither index can run past its end.
		for (int i = 0; i < group_weapon_list.childCount && i < m_mdata.m_id_weapon.Length; i++)
		{
			Transform tsf = group_weapon_list.GetChild(i);
			// A slot id with no weapon data shows as an empty name.
			WeaponData wdata = GameData.get().GetWeaponData(m_mdata.m_id_weapon[i]);
			tsf.GetComponent<Text>().text = MyGameTool.get().StrShow(wdata == null ? "" : wdata.name ?? "");
		}
		// The chained assignment clears both info labels; PlayDragItem fills them again.
		txt_weapon.text =
		txt_info_weapon.text = "";

		if (is_init)
			board_gen_list.Refresh(true);
		else
			board_gen_list.Refresh(false);
	}

	/// <summary>
	/// Hiding the drag layer also ends PlayDragItem's loop; the redraw restores the dragged slot's
	/// name, which PlayDragItem had blanked.
	/// </summary>
	void OnClickGroupDrag()
	{
		if (!group_drag.activeSelf) return;
		group_drag.SetActive(false);
		StopAllCoroutines();
		Refresh(false);
	}
	void OnClickWeaponNameList()
	{
		int now_idx = FindClickListIdx();
		// Rows past the last weapon slot, which Refresh leaves unused, take no click.
		if (now_idx >= m_mdata.m_id_weapon.Length) return;
		// Captured before OnClickGroupDrag clears the drag layer, so the empty-slot branch below
		// still knows a weapon was being carried.
		bool is_drag = group_drag.activeSelf;
		if (group_drag.activeSelf)
		{
			OnClickGroupDrag();
			// Clicking the source slot again only cancels the drag.
			if (idx_drag == now_idx) return;
		}

		// Dropping on an empty slot moves the dragged weapon there (with nothing dragged it changes
		// nothing); an occupied slot starts a new drag from that slot.
		if (GameData.get().GetWeaponData(m_mdata.m_id_weapon[now_idx]) == null)
		{
			if (!is_drag) return;
			// Example: dragging from slot 0 onto empty slot 3 copies slot 0's id into slot 3, then
			// DelWeaponIdx is called on slot 0.
			m_mdata.m_id_weapon[now_idx] = m_mdata.m_id_weapon[idx_drag];
			m_mdata.DelWeaponIdx(idx_drag);
			Refresh(false);
			return;
		}

		idx_drag = now_idx;
		StartCoroutine(PlayDragItem());
	}
	/// <summary>
	/// Swaps weapons with the general nearest the mouse. If dragging, the general gets the dragged
	/// weapon and that slot is set to -1; otherwise the first slot with a negative id takes the
	/// general's weapon and the general is left with -1. If the general had a weapon before and a
	/// slot was freed or found, that weapon goes into the slot and a new drag starts from it.
	/// Example: dragging slot 2 holding 5 onto a general holding 7 leaves the general with 5, and
	/// slot 2 holds 7 and is being dragged.
	/// </summary>
	void OnClickGenNameTarget()
	{
		// Ends any running PlayDragItem before the data changes.
		StopAllCoroutines();
		short gen_id = FindClickGenID();
		GenData gdata = GameData.get().GetGenData(gen_id);

		short id_weapon_origin = gdata.m_weapon;
		int empty_idx = -1;
		for (int i = 0; i < m_mdata.m_id_weapon.Length; i++)
		{
			if (m_mdata.m_id_weapon[i] < 0)
			{
				empty_idx = i;
				break;
			}
		}

		if (group_drag.activeSelf)
		{
			group_drag.SetActive(false);
			gdata.m_weapon = m_mdata.m_id_weapon[idx_drag];
			m_mdata.m_id_weapon[idx_drag] = -1;
			empty_idx = idx_drag;
		}
		else if (empty_idx >= 0)
		{
			m_mdata.m_id_weapon[empty_idx] = gdata.m_weapon;
			gdata.m_weapon = -1;
		}

		// In the drag case the slot is still -1 here; the old weapon is written afterwards and
		// PlayDragItem blanks its row, so it appears only on the floating label.
		Refresh(false);
		if (id_weapon_origin >= 0 && empty_idx >= 0)
		{
			idx_drag = empty_idx;
			m_mdata.m_id_weapon[idx_drag] = id_weapon_origin;
			StartCoroutine(PlayDragItem());
		}
	}
	
	/// <summary>
	/// Callers start this only after the slot at idx_drag holds a weapon with data. Each frame the
	/// label is moved to the mouse's world position with its local z forced to 0; the loop ends
	/// once group_drag is deactivated.
	/// </summary>
	IEnumerator PlayDragItem()
	{
		group_drag.SetActive(true);
		WeaponData wdata = GameData.get().GetWeaponData(m_mdata.m_id_weapon[idx_drag]);
		drag_name.transform.Find("txt_name").GetComponent<Text>().text =
			MyGameTool.get().StrShow(wdata.name);
		txt_weapon.text = MyGameTool.get().StrShow(wdata.name);
		txt_info_weapon.text = MyGameTool.get().StrShow("武力 + " + wdata.m_add);

		group_weapon_list.GetChild(idx_drag).GetComponent<Text>().text = "";
		while (group_drag.activeSelf)
		{
			Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			drag_name.transform.position = pos_mouse;
			drag_name.transform.localPosition = new Vector3(
				drag_name.transform.localPosition.x,
				drag_name.transform.localPosition.y, 0
			);
			yield return null;
		}
	}

	/// <summary>
	/// Returns the index of the row nearest the mouse in world space, or -1 if the list has no
	/// children; on a tie the lower index wins because only a strictly smaller distance replaces
	/// it.
	/// </summary>
	int FindClickListIdx()
	{
		Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float diff_close = float.MaxValue;
		int idx_now = -1;
		for (int i = 0; i < group_weapon_list.childCount; i++)
		{
			Transform tsf = group_weapon_list.GetChild(i);
			float diff = Vector3.Distance(pos_mouse, tsf.position);
			if (diff < diff_close)
			{
				diff_close = diff;
				idx_now = i;
			}
		}
		return idx_now;
	}
	/// <summary>
	/// Same nearest-child search over the general items, returning the id reported by ItemGenList,
	/// or -1 when there are no items.
	/// </summary>
	short FindClickGenID()
	{
		Vector3 pos_mouse = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		float diff_close = float.MaxValue;
		short id_find = -1;
		for (int i = 0; i < group_item.childCount; i++)
		{
			Transform tsf = group_item.GetChild(i);
			float diff = Vector3.Distance(pos_mouse, tsf.position);
			if (diff < diff_close)
			{
				diff_close = diff;
				id_find = tsf.GetComponent<ItemGenList>().GetId();
			}
		}
		return id_find;
	}
}
