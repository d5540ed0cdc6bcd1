/*
 * Displays a road arrow using eight child objects named "0" to "7". The MapDir value times two
 * picks the visible frame. SetDir either snaps to the new frame or steps through the frames in
 * between every 0.1 s.
 */
using UnityEngine;
using System.Collections;

// 道路移動用方向箭頭
//
public class MapArrow : MonoBehaviour
{
	public int	map_pos;
	public MapDir	m_dir;
	public int		    point_pos;

	private GameObject[]	obj_dir = new GameObject[8];
	
	//====================================================
	private void Awake()
	{
		for( int i = 0 ; i < 8 ; ++i )
		{
			obj_dir[i] = transform.Find("" + i).gameObject;
		}

		for( int i = 0 ; i < 8 ; ++i )
		{
			// Only MapDir values 0 to 3 map to existing frames, because value*2 must stay within
			// 0..7.
			obj_dir[i].SetActive( i == (int)m_dir*2 );
		}
	}// end func
	//====================================================
	public void SetDir(MapDir dir, bool is_fast = false)
	{
		if( is_fast )
		{// 瞬間改變，不需要等聲音
			SetImageDir( (int)dir * 2 );
		}else
		{// 用動畫
			if( dir != m_dir )
				GameData.PlaySound(9);
			StartCoroutine( Anim_play( m_dir , dir ) );
		}
		// m_dir changes at once, so GetDir returns the target even while the animation is still
		// playing.
		m_dir = dir;
	}// end func

	private IEnumerator Anim_play( MapDir dir_origin, MapDir dir_target )
	{
		int id_from = (int)dir_origin * 2;
		int id_to = (int)dir_target * 2;
		// The index steps downward and wraps around. For example, going from frame 2 to frame 6
		// shows 2, 1, 0, 7, and then 6 after the loop.
		for( int i = id_from ; i != id_to ; i = (i-1+8) % 8 )
		{
			SetImageDir( i );
			yield return new WaitForSeconds( 0.1f );
		}
		SetImageDir( id_to );
	}// end func

	private void SetImageDir( int idx_dir)
	{
		for( int i = 0 ; i < 8 ; ++i )
		{
			obj_dir[i].SetActive( i == idx_dir );
		}
	}

	//------------------------
	public MapDir GetDir()
	{
		return m_dir;
	}// end func
}// end class
