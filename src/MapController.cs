using System.Collections.Generic;
using UnityEngine;

// 大地圖
public class MapController : MonoBehaviour
{
	private static MapController instance;

	public static MapController get()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// The arrows' directions on the map, the list that the save file holds.
	/// </summary>
	public List<MapDir> GetAllArrowData()
	{
		return GameData.get().arrow_info;
	}
}
