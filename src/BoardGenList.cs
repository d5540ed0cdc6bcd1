using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 武將列表: 由 prefab_item 複製出每一列, 放在 group_item 之下
//
public class BoardGenList : MonoBehaviour
{
	[SerializeField] private ItemGenList prefab_item;
	[SerializeField] private Transform group_item;

	private MasterID m_master_id;
	private int m_city;
	private SortWayID m_sort;
	private bool m_is_reverse;
	private Action<short> m_fun_click;
	private short[] m_light = new short[0];
	private List<ItemGenList> m_items = new List<ItemGenList>();

	/// <summary>
	/// What Refresh lists: for city -1 the ruler's generals at his side; -2 the dead; 9999 all the
	/// ruler's generals (MasterID.All: every general); else those posted in that city. is_reverse turns round
	/// the order. The rows it had are cleared.
	/// </summary>
	public void Init(MasterID master, int city, SortWayID sort, bool is_reverse = false)
	{
		m_master_id = master;
		m_city = city;
		m_sort = sort;
		m_is_reverse = is_reverse;
		RemoveItem();
	}

	/// <summary>
	/// Lists the generals anew from the data, whatever is_init says, and keeps the light.
	/// </summary>
	public void Refresh(bool is_init = true)
	{
		RemoveItem();
		List<GenData> list = new List<GenData>();
		foreach (var pair in GameData.get().gen_info)
		{
			if (IsListed(pair.Value)) list.Add(pair.Value);
		}
		list.Sort(Compare);
		float height = prefab_item.GetComponent<RectTransform>().rect.height;
		foreach (GenData gdata in list)
		{
			ItemGenList item = Instantiate(prefab_item, group_item);
			item.transform.localPosition = new Vector3(0, -m_items.Count * height, 0);
			item.Init(gdata);
			short id = gdata.id;
			item.GetComponent<Button>().onClick.AddListener(() => { if (m_fun_click != null) m_fun_click(id); });
			m_items.Add(item);
		}
		SetLight(m_light);
	}

	private bool IsListed(GenData gdata)
	{
		switch (m_city)
		{
			case GenData.Locate_Master: return gdata.work_id == m_master_id && gdata.locate == GenData.Locate_Master;
			case GenData.Locate_DIE: return gdata.locate == GenData.Locate_DIE;
			case 9999: return m_master_id == MasterID.All || gdata.work_id == m_master_id;
			default: return gdata.locate == m_city;
		}
	}

	// 由大到小, is_reverse 反過來; 同值依 id
	private int Compare(GenData a, GenData b)
	{
		int r = m_sort == SortWayID.Name ? string.CompareOrdinal(b.name, a.name) : GetSortValue(b).CompareTo(GetSortValue(a));
		if (m_is_reverse) r = -r;
		return r != 0 ? r : a.id.CompareTo(b.id);
	}

	private int GetSortValue(GenData gdata)
	{
		switch (m_sort)
		{
			case SortWayID.Str: return gdata.GetAPWithWeapon();
			case SortWayID.Iq: return gdata.m_iq;
			case SortWayID.Tran: return gdata.m_tran;
			case SortWayID.WarGround: return gdata.war_ground;
			case SortWayID.WarTree: return gdata.war_tree;
			case SortWayID.WarWater: return gdata.war_water;
			case SortWayID.Hp: return gdata.m_hp;
			case SortWayID.Lv: return gdata.GetLv();
			case SortWayID.Exp: return gdata.m_exp;
			case SortWayID.Locate: return gdata.locate;
			case SortWayID.Weapon: return gdata.m_weapon;
			case SortWayID.Master: return (int)gdata.work_id;
			default: return gdata.id;
		}
	}

	/// <summary>
	/// A click on a row calls fun with the general's id; it stays set across Init.
	/// </summary>
	public void SetClickFun(Action<short> fun)
	{
		m_fun_click = fun;
	}

	/// <summary>
	/// Selects the rows whose general is listed; kept for the rows made later.
	/// </summary>
	public void SetLight(short[] ids)
	{
		m_light = ids;
		foreach (ItemGenList item in m_items)
		{
			item.SetIsSelect(item.GetId() >= 0 && Array.IndexOf(ids, item.GetId()) >= 0);
		}
	}

	public int GetNumItem()
	{
		return m_items.Count;
	}

	public void RemoveItem()
	{
		foreach (ItemGenList item in m_items)
		{
			item.transform.SetParent(null);
			Destroy(item.gameObject);
		}
		m_items.Clear();
	}
}
