using System.Collections;
using UnityEngine;
using UnityEngine.UI;

// 主遊戲場景
//
public class GameController : MonoBehaviour
{
	private static GameController instance;

	[SerializeField] private Text txt_master_name;
	[SerializeField] private Text txt_master_money;
	[SerializeField] private Text txt_master_soldier;

	/// <summary>
	/// On: the computer plays the human's side from then on.
	/// </summary>
	public bool is_idleplay;

	public static GameController get()
	{
		return instance;
	}

	private void Awake()
	{
		instance = this;
	}

	/// <summary>
	/// Hands on the title's choice (or the loaded file's): each ruler's turn and human/computer flag,
	/// and the rulers in turn order; then draws the small map, plays the map music and shows the
	/// current ruler.
	/// </summary>
	private void Start()
	{
		GameData gdata = GameData.get();
		gdata.master_order = new MasterID[gdata.master_info.Count];
		foreach (var pair in gdata.master_info)
		{
			MasterData mdata = pair.Value;
			mdata.m_order = gdata.order_info[mdata.id];
			mdata.is_auto = gdata.auto_info[mdata.id];
			gdata.master_order[mdata.m_order] = mdata.id;
		}
		BoardSmallMap.get().DrawBackground();
		PlayMapWalkMusic();
		Refresh_master_info();
	}

	/// <summary>
	/// Shows the ruler whose turn it is, on the small map too, and recolours the small map's cities.
	/// </summary>
	public void Refresh_master_info()
	{
		MasterData mdata = GameData.get().GetMasterData(GameData.get().master_order[GameData.get().idx_order]);
		txt_master_name.text = MyGameTool.get().StrShow(mdata.name);
		txt_master_money.text = mdata.m_money + "";
		txt_master_soldier.text = mdata.m_soldier + "";
		BoardSmallMap.get().RefreshGroundItem();
		BoardSmallMap.get().ShowMoveMaster(mdata.id);
	}

	/// <summary>
	/// Slides the board from one place to the other in 0.3 s and ends exactly on the second.
	/// </summary>
	public static IEnumerator PlayShowEffect(GameObject board, Vector2 from, Vector2 to)
	{
		RectTransform rt = board.GetComponent<RectTransform>();
		float time_start = Time.time;
		float time_total = 0.3f;
		while (Time.time < time_start + time_total)
		{
			rt.anchoredPosition = Vector2.Lerp(from, to, (Time.time - time_start) / time_total);
			yield return null;
		}
		rt.anchoredPosition = to;
	}

	public void PlayMapWalkMusic()
	{
		GameData.PlayMusic(us_music.Map);
	}

	public void SetIsIdleplay(bool is_idle)
	{
		is_idleplay = is_idle;
	}

	/// <summary>
	/// Centres the main camera on the ruler's place on the map.
	/// </summary>
	public void SetCameraOnMaster(MasterID id)
	{
		Vector2 pos = MapController.get().GetMasterMapPos(id);
		Vector3 world = MapController.GetPosFromXY((int)pos.x, (int)pos.y);
		Transform cam = Camera.main.transform;
		cam.position = new Vector3(world.x, world.y, cam.position.z);
	}
}
