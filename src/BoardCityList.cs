using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 城市列表: 由 prefab_item 複製出每一列, 放在 group_item 之下
//
public class BoardCityList : MonoBehaviour
{
	[SerializeField] private ItemCityList prefab_item;
	[SerializeField] private Transform group_item;

	private MasterID m_master_id;
	private SortWayCity m_sort;
	private bool m_is_reverse;
	private Action<short> m_fun_click;
	private short[] m_light = new short[0];
	private List<ItemCityList> m_items = new List<ItemCityList>();

	/// <summary>
	/// What Refresh lists: the ruler's cities (MasterID.All: every city); is_reverse turns the order round.
	/// The rows it had are cleared.
	/// </summary>
	public void Init(MasterID master, SortWayCity sort, bool is_reverse = false)
	{
		m_master_id = master;
		m_sort = sort;
		m_is_reverse = is_reverse;
		RemoveItem();
	}

	/// <summary>
	/// Lists the cities anew from the data, whatever is_init says, and keeps the light.
	/// </summary>
	public void Refresh(bool is_init = true)
	{
		RemoveItem();
		List<CityData> list = new List<CityData>();
		foreach (var pair in GameData.get().city_info)
		{
			if (m_master_id == MasterID.All || pair.Value.m_owner == m_master_id) list.Add(pair.Value);
		}
		list.Sort(Compare);
		float height = prefab_item.GetComponent<RectTransform>().rect.height;
		foreach (CityData cdata in list)
		{
			ItemCityList item = Instantiate(prefab_item, group_item);
			item.transform.localPosition = new Vector3(0, -m_items.Count * height, 0);
			item.Init(cdata);
			short id = cdata.id;
			item.GetComponent<Button>().onClick.AddListener(() => { if (m_fun_click != null) m_fun_click(id); });
			m_items.Add(item);
		}
		SetLight(m_light);
	}

	// 由大到小, is_reverse 反過來; 同值依 id
	private int Compare(CityData a, CityData b)
	{
		int r;
		if (m_sort == SortWayCity.Name) r = string.CompareOrdinal(b.name, a.name);
		else if (m_sort == SortWayCity.Leader) r = string.CompareOrdinal(b.GetLeaderGenName(), a.GetLeaderGenName());
		else r = GetSortValue(b).CompareTo(GetSortValue(a));
		if (m_is_reverse) r = -r;
		return r != 0 ? r : a.id.CompareTo(b.id);
	}

	private int GetSortValue(CityData cdata)
	{
		switch (m_sort)
		{
			case SortWayCity.Master: return (int)cdata.m_owner;
			case SortWayCity.Level: return cdata.GetLevel();
			case SortWayCity.NumGen: return cdata.GetNumGen();
			case SortWayCity.Soldier: return cdata.m_soldier;
			case SortWayCity.Money: return cdata.m_money;
			case SortWayCity.People: return cdata.m_people;
			default: return cdata.GetPassCost();
		}
	}

	/// <summary>
	/// A click on a row calls fun with the city's id; it stays set across Init.
	/// </summary>
	public void SetClickFun(Action<short> fun)
	{
		m_fun_click = fun;
	}

	public void SetLight(short[] ids)
	{
		m_light = ids;
		foreach (ItemCityList item in m_items)
		{
			item.SetIsSelect(Array.IndexOf(ids, item.GetId()) >= 0);
		}
	}

	public int GetNumItem()
	{
		return m_items.Count;
	}

	public void RemoveItem()
	{
		foreach (ItemCityList item in m_items)
		{
			item.transform.SetParent(null);
			Destroy(item.gameObject);
		}
		m_items.Clear();
	}
}
