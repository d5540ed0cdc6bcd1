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

	// 地塊編碼: 0x00 平地, 0x01 道路, 0x02 河流, 0x03 橋 (道路+河流), 0x10 + StoreID 商店
	public static bool Get_Is_Road(ushort ground)
	{
		return ground < 0x10 && (ground & 0x01) != 0;
	}

	public static bool Get_Is_River(ushort ground)
	{
		return ground < 0x10 && (ground & 0x02) != 0;
	}

	public static StoreID Get_Store_ID(ushort ground)
	{
		if (ground < 0x10 || ground > 0x10 + (int)StoreID.King)
		{
			return StoreID.Null;
		}
		return (StoreID)(ground - 0x10);
	}

	/// <summary>
	/// A tile's place in the world: isometric tiles of 0.64 by 0.32.
	/// </summary>
	public static Vector3 GetPosFromXY(int col, int row)
	{
		return new Vector3((col - row) * 0.32f, -(col + row) * 0.16f, 0);
	}

	/// <summary>
	/// The ruler's column and row.
	/// </summary>
	public Vector2 GetMasterMapPos(MasterID id)
	{
		MasterData mdata = GameData.get().GetMasterData(id);
		return new Vector2(mdata.map_pos % GameData.map_width, mdata.map_pos / GameData.map_width);
	}

	/// <summary>
	/// The directions that the map's arrows (this object's MapArrow children, in arrow_info's order)
	/// show now: the list that the save file holds.
	/// </summary>
	public List<MapDir> GetAllArrowData()
	{
		List<MapDir> list = new List<MapDir>();
		foreach (MapArrow arrow in GetComponentsInChildren<MapArrow>())
		{
			list.Add(arrow.GetDir());
		}
		return list;
	}
}
