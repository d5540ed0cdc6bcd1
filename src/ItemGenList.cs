/*
 * Shows one general as a row of stat texts. Init binds a GenData and draws it unselected, and
 * Refresh resolves the master, location and weapon through GameData. Several text fields are
 * optional, so one component can serve row layouts that omit some columns. SetIsSelect recolors
 * the row, and GetId and GetData return the bound general.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemGenList : MonoBehaviour
{
	[SerializeField] private Text txt_name;
	[SerializeField] private Text txt_exp;
	[SerializeField] private Text txt_master;
	[SerializeField] private Text txt_locate;
	[SerializeField] private Text txt_hp;
	[SerializeField] private Text txt_str;
	[SerializeField] private Text txt_iq;
	[SerializeField] private Text txt_tran;
	[SerializeField] private Text txt_war_ground;
	[SerializeField] private Text txt_war_tree;
	[SerializeField] private Text txt_war_water;
	[SerializeField] private Text txt_weapon;
	[SerializeField] private Text txt_lv;

	[SerializeField] private Text txt_title_tran;

	[SerializeField] private Color col_normal = new Color(0.95f,0.94f,0.78f);
	[SerializeField] private Color col_select = new Color(0.98f, 0.63f, 0.16f);

	//----------------------------------------------
	private GenData	m_gdata;
	//----------------------------------------------
	public void Init(GenData gdata)
	{
		// A null general leaves the row untouched and unbound.
		if( gdata == null ) return;
		gameObject.SetActive(true);

		m_gdata = gdata;
		Refresh();
		SetIsSelect(false);
	}// end func

	public void Refresh()
	{
		MasterData master = GameData.get().GetMasterData( m_gdata.work_id );
		CityData locate = GameData.get().GetCityData( m_gdata.locate );
		// A missing master shows as an empty name.
		string name_master = (master != null ? master.name:"");
		txt_name.text = MyGameTool.get().StrShow(m_gdata.name);
		// Exp, master, location, weapon, level and title are null-checked, so layouts may leave
		// them unassigned. Name, hp, str, iq, tran and the three war fields must always be set.
		if( txt_exp != null ) txt_exp.text = m_gdata.m_exp + "";
		if( txt_master != null ) txt_master.text = MyGameTool.get().StrShow(name_master);
		// When the location doesn't resolve to a city, the master's name is shown in its place.
		if( txt_locate != null ) txt_locate.text = MyGameTool.get().StrShow(locate != null ? locate.name:name_master);
		txt_hp.text = m_gdata.m_hp + "";
		// The str column shows attack including the weapon, not a raw stat.
		txt_str.text = m_gdata.GetAPWithWeapon() + "";
		txt_iq.text = m_gdata.m_iq + "";
		txt_tran.text = m_gdata.m_tran + "";
		txt_war_ground.text = m_gdata.war_ground + "";
		txt_war_tree.text = m_gdata.war_tree + "";
		txt_war_water.text = m_gdata.war_water + "";
		if( txt_weapon != null )
		{
			WeaponData wdata = GameData.get().GetWeaponData( m_gdata.m_weapon );
			txt_weapon.text = MyGameTool.get().StrShow((wdata != null?wdata.name:""));
		}
		if( txt_lv != null ) txt_lv.text = m_gdata.GetLv() + "";

		if( txt_title_tran != null ) txt_title_tran.text = m_gdata.m_tran + "";
	}// end func


	public void SetIsSelect(bool b)
	{
		// Only direct Text children change color.
		foreach( Transform child in transform )
		{
			Text txt = child.GetComponent<Text>();
			if( txt == null ) continue;
			txt.color = (b?col_select:col_normal);
		}// end foreach
	}// end func

	public short GetId()
	{
		return m_gdata.id;
	}// end func

	public GenData GetData()
	{
		return m_gdata;
	}// end func
}// end class
