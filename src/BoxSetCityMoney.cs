/*
 * Splits the combined money of a city and its owning master with a slider. Show records both
 * amounts and their total. OnSliderChange turns the slider fraction into the city's share and
 * clamps it to the total, to the city cap, and so that the master's share stays within its own
 * cap. Close applies only the difference through MoveMoneyFromMaster, then refreshes the city and
 * master displays.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class BoxSetCityMoney : MonoBehaviour
{
	private static BoxSetCityMoney instance;

	private CityData m_cdata;
	private MasterData m_mdata;
	private short m_id_city;

	/// <summary>
	/// Recorded in Show; num_final_city_money is the only one the slider changes.
	/// </summary>
	int num_origin_city_money;
	int num_origin_master_money;
	int num_total_money;
	int num_final_city_money;
	
	[SerializeField] Text txt_master_money;
	[SerializeField] Text txt_city_money;
	[SerializeField] Slider slider_money;
	[SerializeField] Button bt_exit;

	public static BoxSetCityMoney get()
	{
		return instance;
	}
	void Awake()
	{
		instance = gameObject.GetComponent<BoxSetCityMoney>();
		gameObject.SetActive(false);
		
		slider_money.onValueChanged.AddListener(OnSliderChange);
		bt_exit.onClick.AddListener(Close);
	}
	public void Show(short cityid)
	{
		m_id_city = cityid;
		m_cdata = GameData.get().city_info[m_id_city];
		m_mdata = GameData.get().GetMasterData(m_cdata.m_owner);

		num_origin_city_money = m_cdata.m_money;
		num_origin_master_money = m_mdata.m_money;
		num_total_money = m_mdata.m_money + m_cdata.m_money;
		num_final_city_money = num_origin_city_money;

		transform.SetAsLastSibling();
		gameObject.SetActive(true);
		// Starts at the city's current share; a total of 0 puts the slider at 0 instead of
		// dividing by zero.
		slider_money.value = num_total_money > 0 ?
			(float)m_cdata.m_money / (float)num_total_money : 0;
		Refresh();
	}

	void Close()
	{
		// Passes only the change: a city moving from 300 to 500 takes 200 from the master, and a
		// negative value sends money back.
		m_cdata.MoveMoneyFromMaster(num_final_city_money - num_origin_city_money, false);
		BoxCityInfo.get().Refresh();
		GameController.get().Refresh_master_info();
		gameObject.SetActive(false);
	}
	public void Refresh()
	{
		txt_master_money.text = (num_total_money - num_final_city_money) + "";
		txt_city_money.text = num_final_city_money + "";
	}
	void OnSliderChange(float val)
	{
		// Example: total 1000 and slider 0.25 give a city share of 250.
		num_final_city_money = Mathf.RoundToInt(num_total_money * val);
		if (num_final_city_money < 0) num_final_city_money = 0;
		else if (num_final_city_money > num_total_money)
			num_final_city_money = num_total_money;

		if (num_final_city_money > CityData.MAX_CITY_MONEY)
			num_final_city_money = CityData.MAX_CITY_MONEY;
		// If the master would end above MAX_MONEY, the city share is raised until the master sits
		// exactly at that cap; this check runs last, so its result stands over the city cap.
		if (num_origin_master_money + (num_origin_city_money - num_final_city_money) > MasterData.MAX_MONEY)
			num_final_city_money = num_origin_master_money + num_origin_city_money - MasterData.MAX_MONEY;
		Refresh();
	}
}
