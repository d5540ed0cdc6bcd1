/*
 * Shows a city on the map. Init stores the data and facing, and Refresh then picks the body and
 * flag animator states by name. Init must run before Refresh.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapCity : MonoBehaviour
{
	public CityData m_data;

	private bool isFaceRight;
	private Animator m_anim;
	private Animator m_flag_anim;

	//=========================================
	private void Awake()
	{
		m_anim = GetComponent<Animator>();
		m_flag_anim = transform.Find("flag").GetComponent<Animator>();
	}

	public void Init( CityData _data , bool _is_face_right )
	{
		m_data = _data;
		isFaceRight = _is_face_right;
	}// end func

	public void Refresh()
	{
		// 算等級
		string lv = "lv_" + m_data.GetLevel() + "_" + (isFaceRight?"right":"left");
		m_anim.Play( lv );

		// master flag
		if( m_data.m_owner != MasterID.Null )
		{
			// The flag state name uses the owner's enum value. For example, value 3 plays
			// "flag_3".
			m_flag_anim.Play( "flag_" + (int)m_data.m_owner );
		}else
		{
			m_flag_anim.Play( "flag_null" );
		}
	}// end func
}// end class
