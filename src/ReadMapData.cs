/*
 * Loads a chapter's map from its resource on first request and keeps it in a dictionary, so later
 * calls for that chapter get the same tiles back from one shared instance.
 */
using System.Collections.Generic;
using UnityEngine;

// 讀取地圖檔 (GameData/chapNmap)
public class ReadMapData
{
	private static ReadMapData shared;

	private Dictionary<int, MapDataStruct> dataList = new Dictionary<int, MapDataStruct>();

	public static ReadMapData get()
	{
		if (shared == null)
		{
			shared = new ReadMapData();
		}
		return shared;
	}

	/// <summary>
	/// The 9216 tiles of a chapter's map, two bytes each, low byte first.
	/// </summary>
	public MapDataStruct getData(int id_map)
	{
		if (!dataList.ContainsKey(id_map))
		{
			// For example, id_map 3 loads "GameData/chap3map".
			byte[] bytes = (Resources.Load("GameData/chap" + id_map + "map") as TextAsset).bytes;
			MapDataStruct mdata = new MapDataStruct();
			// A file shorter than the map leaves the remaining tiles at 0.
			for (int i = 0; i < mdata.dataList.Length && i * 2 + 1 < bytes.Length; i++)
			{
				// For example, bytes 0x34 then 0x12 give tile 0x1234.
				mdata.dataList[i] = (ushort)((bytes[i * 2 + 1] << 8) + bytes[i * 2]);
			}
			dataList[id_map] = mdata;
		}
		return dataList[id_map];
	}
}
