/*
 * Splits the combined soldiers of a city and its owning master with a slider. Show records both
 * counts and their total, and OnSliderChange turns the slider fraction into the city's count. That
 * count is clamped to the total, to the city's soldier cap, and so that the master's remainder
 * stays within MasterData.MAX_SOLDIER. Close moves only the difference with MoveSoldierFromMaster
 * and refreshes the city and master displays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxSetCitySoldier : MonoBehaviour
{
	private static BoxSetCitySoldier instance;

	private CityData m_cdata;
	private MasterData m_mdata;
	private short m_id_city;

	/// <summary>
	/// Recorded in Show; num_final_city_soldier is the only one the slider changes.
	/// </summary>
	int num_origin_city_soldier;
	int num_origin_master_soldier;
	int num_total_soldier;
	int num_final_city_soldier;
	
	[SerializeField] Text txt_master_soldier;
	[SerializeField] Text txt_city_soldier;
	[SerializeField] Slider slider_soldier;
	[SerializeField] Button bt_exit;

	public static BoxSetCitySoldier get()
	{
		return instance;
	}
	void Awake()
	{
		instance = gameObject.GetComponent<BoxSetCitySoldier>();
		gameObject.SetActive(false);

		slider_soldier.onValueChanged.AddListener(OnSliderChange);
		bt_exit.onClick.AddListener(Close);
	}
	public void Show(short cityid)
	{
		m_id_city = cityid;
		m_cdata = GameData.get().city_info[m_id_city];
		m_mdata = GameData.get().GetMasterData(m_cdata.m_owner);

		num_origin_city_soldier = m_cdata.m_soldier;
		num_origin_master_soldier = m_mdata.m_soldier;
		num_total_soldier = num_origin_city_soldier + num_origin_master_soldier;
		num_final_city_soldier = num_origin_city_soldier;

		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		// Starts at the city's current share; a total of 0 puts the slider at 0 instead of
		// dividing by zero.
		slider_soldier.value = num_total_soldier > 0 ?
			(float)num_final_city_soldier / (float)num_total_soldier : 0;
		Refresh();
	}

	void Close()
	{
		// Only the change is moved: going from 40 to 100 in the city takes 60 from the master, and
		// a negative value returns soldiers.
		m_cdata.MoveSoldierFromMaster(num_final_city_soldier - num_origin_city_soldier);
		BoxCityInfo.get().Refresh();
		GameController.get().Refresh_master_info();
		gameObject.SetActive(false);
	}
	public void Refresh()
	{
		// The master's count shown is whatever the city does not take.
		txt_master_soldier.text = (num_total_soldier - num_final_city_soldier) + "";
		txt_city_soldier.text = num_final_city_soldier + "";
	}

	void OnSliderChange(float val)
	{
		// Example: total 200 and slider 0.5 give 100 for the city.
		num_final_city_soldier = Mathf.RoundToInt(num_total_soldier * val);
		if (num_final_city_soldier < 0) num_final_city_soldier = 0;
		else if (num_final_city_soldier > num_total_soldier)
			num_final_city_soldier = num_total_soldier;

		if (num_final_city_soldier > CityData.MAX_CITY_SOLDIER)
			num_final_city_soldier = CityData.MAX_CITY_SOLDIER;
		// Runs last, so when the master would exceed its cap the city count is raised to hold the
		// master exactly at MAX_SOLDIER, even past the city cap.
		if (num_origin_master_soldier + (num_origin_city_soldier - num_final_city_soldier) > MasterData.MAX_SOLDIER)
			num_final_city_soldier = num_origin_master_soldier + num_origin_city_soldier - MasterData.MAX_SOLDIER;
		Refresh();
	}
}
