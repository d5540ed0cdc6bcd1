/*
 * Shows one city as a row of texts in a list. Init binds a CityData and draws it unselected,
 * Refresh rereads owner, leader and counts from GameData, and SetIsSelect recolors the row. GetId
 * and GetData expose the bound city.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemCityList : MonoBehaviour
{
	[SerializeField] private Text txt_name;
	[SerializeField] private Text txt_leader;
	[SerializeField] private Text txt_master;
	[SerializeField] private Text txt_level;
	[SerializeField] private Text txt_gen;
	[SerializeField] private Text txt_soldier;
	[SerializeField] private Text txt_money;
	[SerializeField] private Text txt_people;
	[SerializeField] private Text txt_passcost;

	[SerializeField] private Color col_normal = new Color(0.95f,0.94f,0.78f);
	[SerializeField] private Color col_select = new Color(0.98f, 0.63f, 0.16f);

	//----------------------------------------------
	private CityData	m_cdata;
	//----------------------------------------------
	public void Init(CityData cdata)
	{
		// With null input the row is left as it was, and m_cdata is not set. Refresh called after
		// that would fail.
		if( cdata == null ) return;
		gameObject.SetActive(true);

		m_cdata = cdata;
		Refresh();
		SetIsSelect(false);
	}// end func

	public void Refresh()
	{
		MasterData master_data = GameData.get().GetMasterData( m_cdata.m_owner );
		string master_name = "";
		if(master_data != null) master_name = master_data.name;

		txt_name.text = MyGameTool.get().StrShow(m_cdata.name);
		// The leader is whatever occupies slot 0 of m_gen_list. A null lookup leaves the leader
		// blank.
		GenData gdata = GameData.get().GetGenData( m_cdata.m_gen_list[0] );
		txt_leader.text = MyGameTool.get().StrShow(gdata != null?gdata.name:"");
		txt_master.text = MyGameTool.get().StrShow(master_data != null?master_data.name:"");
		txt_level.text = MyGameTool.get().StrShow(m_cdata.GetNameLevel());
		int num_gen = 0;
		// Negative slots count as empty. For example, [5,-1,7,-1] gives 2.
		for( int i = 0 ; i < m_cdata.m_gen_list.Length ; ++i )
		{
			if( m_cdata.m_gen_list[i] >= 0 )
				++num_gen;
		}
		txt_gen.text = num_gen + "";
		txt_soldier.text = m_cdata.m_soldier + "";
		txt_money.text = m_cdata.m_money + "";
		txt_people.text = m_cdata.m_people + "";
		txt_passcost.text = m_cdata.GetPassCost() + "";
	}// end func

	public void SetIsSelect(bool b)
	{
		// Only direct children that carry a Text are recolored, so nested texts keep their color.
		foreach( Transform child in transform )
		{
			Text txt = child.GetComponent<Text>();
			if( txt == null ) continue;
			txt.color = (b?col_select:col_normal);
		}// end foreach
	}// end func

	public short GetId()
	{
		return m_cdata.id;
	}// end func

	public CityData GetData()
	{
		return m_cdata;
	}// end func
}// end class
