/*
 * Builds a ground preview of map 4 on Start, clearing the old tiles and placing one prefab copy
 * per map cell, chosen by its tile id.
 */
using UnityEngine;

public class EditMap : MonoBehaviour
{
	// 參數
	[SerializeField]
	private Transform prefab_ground;
	[SerializeField]
	private Transform tran_ground;


	// Use this for initialization
	private void Awake()
	{
	}
	private void Start()
	{
		RefreshGround(4);
	}

	// 重新載入地圖
	private void RefreshGround(int id_map)
	{
		// hide old
		foreach (Transform tran in tran_ground)
			MonoBehaviour.Destroy(tran.gameObject);

		// show new
		MapDataStruct mdata = ReadMapData.get().getData(id_map);
		// Destroy is deferred to the end of the frame, so the removals do not disturb the loop
		// over tran_ground above.
		for (int i = 0; i < GameData.map_size; i++)
		{
			// Cells are row-major: with map_width 20, i = 43 gives row 2, col 3.
			int row = i / GameData.map_width;
			int col = i % GameData.map_width;
			int id = mdata.dataList[i];

			// Tile id 26 maps to prefab "0x1A"; an id with no prefab falls back to "0xother" but
			// keeps its hex name.
			string prefab_name = "0x" + id.ToString("X");
			Transform prefab = prefab_ground.Find(prefab_name);
			GameObject obj_ground;
			if (prefab == null)
			{
				prefab = prefab_ground.Find("0xother");
				obj_ground = GameObject.Instantiate(prefab.gameObject, tran_ground);
				obj_ground.name = prefab_name;
			}
			else
			{
				obj_ground = GameObject.Instantiate(prefab.gameObject, tran_ground);
			}
			obj_ground.transform.localPosition = MapController.GetPosFromXY(col, row);
		}
	}
}
