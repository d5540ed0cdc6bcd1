/*
 * Plays a short isometric battle scene for an attack on a city, then hands control back to the
 * map. Show looks up the attacking general and master, the defending city, its owner and its first
 * general. It loads the talk lines once, picks the music and starts PlayAnim. PlayAnim fades to
 * black, moves the main camera onto the board and builds two 5x5 soldier grids. It marches them
 * together, knocks out the units each side lost, walks the survivors apart, shows speech bubbles,
 * then restores the camera and map and hides itself. The animation phases share m_pos_att and
 * m_pos_def, so each phase starts where the previous one stopped.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

/// <summary>
/// Awake stores the component in a static field that get() returns, and the board stays inactive
/// until Show turns it on.
/// </summary>
public class BoxBoardAttCity : MonoBehaviour
{
    /// <summary>
    /// Speech pools filled by ReadTalkData. Only m_talk_begin being empty triggers a load, so a
    /// talk file with no begin lines is re-read on every Show.
    /// </summary>
    List<string> m_talk_begin = new List<string>();
    List<string> m_talk_lose = new List<string>();
    List<string> m_talk_win = new List<string>();
    List<string> m_talk_draw = new List<string>();
    
    private static BoxBoardAttCity instance;

	[SerializeField]
	private GameObject board_gomap;

	[SerializeField]
	private Animator prefab_anim_soldier;

	[SerializeField]
	private Transform group_item;
	[SerializeField]
	private Transform group_att;
	[SerializeField]
	private Transform group_def;

	[SerializeField]
	private Image img_gen_att;
	[SerializeField]
	private Image img_gen_def;
	[SerializeField]
	private Image img_black;

    /// <summary>
    /// Cached by each Show call. m_gdata_def is the first general found in the defending city;
    /// later code checks it for null and then hides the defender's portrait and speech.
    /// </summary>
    GenData m_gdata_att, m_gdata_def;
    MasterData m_mdata_att, m_mdata_def;
    CityData m_cdata_def;

	/// <summary>
	/// Group positions in grid units, before conversion by GetPosFromXY. The march, clash and
	/// retreat loops all write them.
	/// </summary>
	Vector2 m_pos_att;
	Vector2 m_pos_def;


    public static BoxBoardAttCity get()
    {
        // Null until Awake has run.
        return instance;
    }

    void Awake()
    {
        instance = this.GetComponent<BoxBoardAttCity>();
        // Show must activate the object before it calls StartCoroutine, because Unity cannot start
        // a coroutine on an inactive GameObject.
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only att_gen_id[0] is read for data. The cost_soldier_* values are handled as soldiers lost
    /// in this fight, and the num_soldier_* values as the soldiers each side brought.
    /// </summary>
    public void Show(short[] att_gen_id, short id_city_def, MasterID id_master_win, int num_soldier_att, int num_soldier_def, int cost_soldier_att, int cost_soldier_def)
    {
        this.gameObject.SetActive(true);
        img_gen_att.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(false);
        m_gdata_att = GameData.get().GetGenData(att_gen_id[0]);
        m_mdata_att = GameData.get().GetMasterData(m_gdata_att.work_id);
        m_cdata_def = GameData.get().GetCityData(id_city_def);
        m_mdata_def = GameData.get().GetMasterData(m_cdata_def.m_owner);
        // Keeps -1 when every slot in the city's general list is negative.
        short gen_id_def = -1;
        foreach (short gen_id in m_cdata_def.m_gen_list)
        {
            if (gen_id >= 0)
            {
                gen_id_def = gen_id;
                break;
            }
        }
        m_gdata_def = GameData.get().GetGenData(gen_id_def);


        if (m_talk_begin.Count == 0)
        {
            ReadTalkData();
        }                

        // Random.Range(int,int) excludes its maximum, so the track is ATTCITY or ATTCITY+7, each
        // with equal chance.
        GameData.PlayMusic((int)GameData.MUSIC.ATTCITY + 7 * UnityEngine.Random.Range(0, 2));
        StartCoroutine(PlayAnim(att_gen_id, id_city_def, id_master_win, num_soldier_att, num_soldier_def, cost_soldier_att, cost_soldier_def));
    }

    IEnumerator PlayAnim(short[] att_gen_id, short id_city_def, MasterID id_master_win, int num_soldier_att, int num_soldier_def, int cost_soldier_att, int cost_soldier_def)
    {
        // The overlay starts fully transparent and fades to opaque before the camera jumps, which
        // hides the switch.
        img_black.gameObject.SetActive(true);
        img_black.color = new Color(0, 0, 0, 0);

        yield return StartCoroutine(PlayScreenBlack(true));

        // The saved camera position is restored after the final fade to black. The new z of -50
        // keeps the camera in front of the board.
        Vector3 m_origin_camera_pos = Camera.main.transform.position;
        Camera.main.transform.position = new Vector3(group_item.parent.position.x, group_item.parent.position.y, -50);
        board_gomap.SetActive(false);


        img_gen_att.sprite = Resources.Load <Sprite>( GameData.GetGenPhotoPath(m_gdata_att.id) );
        img_gen_att.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(m_gdata_att.name);
        Image img_hp_att = img_gen_att.transform.Find("img_hp").GetComponent<Image>();
        Text txt_talk_att = img_gen_att.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
        txt_talk_att.transform.parent.gameObject.SetActive(false);
        img_gen_att.gameObject.SetActive(true);


        // With no defending general, the name is empty, the portrait stays hidden and the HP bar
        // below shows full.
        img_gen_def.sprite = m_gdata_def != null ? Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_gdata_def.id)) : Resources.Load<Sprite>("");
        img_gen_def.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(m_gdata_def != null ? m_gdata_def.name : "");
        Image img_hp_def = img_gen_def.transform.Find("img_hp").GetComponent<Image>();
        Text txt_talk_def = img_gen_def.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
        txt_talk_def.transform.parent.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(m_gdata_def != null);


        // The bar turns red at half HP or below; exactly half gives a fillAmount of 0.5, which is
        // not above 0.5, so it is red.
        img_hp_att.fillAmount = m_gdata_att.m_hp / (float)GenData.max_hp;
        img_hp_att.color = img_hp_att.fillAmount > 0.5f ? Color.white : Color.red;
        img_hp_def.fillAmount = m_gdata_def != null ? m_gdata_def.m_hp / (float)GenData.max_hp : 1f;
        img_hp_def.color = img_hp_def.fillAmount > 0.5f ? Color.white : Color.red;


		// Each side is drawn as 25 sprites, each standing for num_soldier_per_unit soldiers,
		// scaled to the larger army. Example: 1000 against 600 gives 40 per unit, and the defender
		// starts with (1000-600)/40 = 10 sprites already missing. Armies under 25 clamp to 1 per
		// unit.
		int num_soldier_max = Mathf.Max(num_soldier_att, num_soldier_def);
        int num_soldier_per_unit = num_soldier_max / 25;
        if (num_soldier_per_unit <= 0) num_soldier_per_unit = 1;
		int cost_total_att = 0;
		int cost_total_def = 0;
        // Equal armies take the else branch and compute 0, so neither side starts short.
        if (num_soldier_att > num_soldier_def)
        {
            cost_total_def = (num_soldier_att - num_soldier_def) / num_soldier_per_unit;
        }
        else
        {
            cost_total_att = (num_soldier_def - num_soldier_att) / num_soldier_per_unit;
        }


		// The groups start 4 grid rows from the centre on opposite sides.
		m_pos_att = new Vector2(0, 4);
		m_pos_def = new Vector2(0, -4);

        // Picks the soldier skin from the master id plus one. Ids outside 1..7 fall back to skin
        // 1.
        int id_soldier_att = (int)m_mdata_att.id + 1;
        int id_soldier_def = (int)m_mdata_def.id + 1;
        if (id_soldier_att < 1 || id_soldier_att > 7) id_soldier_att = 1;
        if (id_soldier_def < 1 || id_soldier_def > 7) id_soldier_def = 1;

		Animator[] item_soldier_att_list = new Animator[25];
		Animator[] item_soldier_def_list = new Animator[25];
		group_att.localPosition = GetPosFromXY(m_pos_att);
		// Attacker sprites fill the grid row by row from index 0. Speed 0 freezes the walk pose
		// until the march begins.
		for (int i = 0; i < 25; i ++)
		{
			Animator item_soldier = Instantiate(prefab_anim_soldier, group_att);        	
			int x = i % 5;
			int y = i / 5;
			item_soldier.transform.localPosition = GetPosFromXY(new Vector2(x, y));
			item_soldier.Play("go_up_" + id_soldier_att.ToString());
			item_soldier.speed = 0f;
			item_soldier_att_list[i] = item_soldier;
			// Sprites for soldiers already missing move to group_item and are hidden, so they no
			// longer follow the group. They stay in the array and are destroyed at the end.
			if (i < cost_total_att)
			{
				item_soldier.transform.SetParent(group_item);
				item_soldier.gameObject.SetActive(false);
			}
        }
		group_def.localPosition = GetPosFromXY(m_pos_def);
        // The defender grid is mirrored (4 minus the cell), so its lowest indices, which are
        // removed first, sit at the opposite corner from the attacker's.
        for (int i = 0; i < 25; i ++)
		{
			Animator item_soldier = Instantiate(prefab_anim_soldier, group_def);        	
			int x = 4 - (i % 5);
			int y = 4 - (i / 5);
			item_soldier.transform.localPosition = GetPosFromXY(new Vector2(x, y));
			item_soldier.Play("go_down_" + id_soldier_def.ToString());
			item_soldier.speed = 0f;
			item_soldier_def_list[i] = item_soldier;
			if (i < cost_total_def)
			{
				item_soldier.transform.SetParent(group_item);
				item_soldier.gameObject.SetActive(false);
			}
        }

		// Fades the overlay back out to reveal the set-up board.
		yield return StartCoroutine(PlayScreenBlack(false));


        // Get2String returns two different lines when it can. The defender speaks only if it has a
        // general.
        List<string> talk_str_begin = Get2String(m_talk_begin);
        yield return StartCoroutine(PlayTalk(txt_talk_att, talk_str_begin[0]));
        if (m_gdata_def != null)
        {
            yield return StartCoroutine(PlayTalk(txt_talk_def, talk_str_begin[1]));
        }

		// Only one round is played, so each side loses all its units at once after the clash.
		int total_round = 1;
		int[] cost_soldier_step_att = new int[total_round];
	    // Converts soldiers lost to sprites with ceiling division; for example, 50 lost at 40 per
	    // unit gives (50+39)/40 = 2.
	    int units_left = (cost_soldier_att + num_soldier_per_unit - 1) / num_soldier_per_unit;
	    //防止没结束，门上就已经站满了人。
	    if (cost_total_att + units_left >= 25 && num_soldier_att - cost_soldier_att > 0) units_left = 25 - cost_total_att - 1;
	    // Clamp the loss so at least one unit stays in the group while the side still has soldiers
	    // left, e.g. 10 units already gone and units_left of 20 becomes 25-10-1 = 14.
	    for (int i = 0; i < total_round; i ++)
	    {
	    	// With total_round at 1 this is the whole of units_left; with more rounds each round takes a
	    	// share of what remains and the last round takes the exact rest.
	    	int units_now = units_left / (total_round - i);
	        // Jitter every round but the last by 0.6 to 1.4; the last round is never jittered, so
	        // it absorbs the rounding and the sum still equals units_left.
	        if (i < total_round - 1) units_now = Mathf.RoundToInt(UnityEngine.Random.Range(0.6f, 1.4f) * units_now);
	    	units_left -= units_now;
	    	cost_soldier_step_att[i] = units_now;
	    }

		int[] cost_soldier_step_def = new int[total_round];
	    units_left = (cost_soldier_def + num_soldier_per_unit - 1) / num_soldier_per_unit;
	    // Applies the same clamp and split to the defender.
	    if (cost_total_def + units_left >= 25 && num_soldier_def - cost_soldier_def > 0) units_left = 25 - cost_total_def - 1;
	    for (int i = 0; i < total_round; i ++)
	    {
	    	int units_now = units_left / (total_round - i);
            if (i < total_round - 1) units_now = Mathf.RoundToInt(UnityEngine.Random.Range(0.6f, 1.4f) * units_now);
	        units_left -= units_now;
	    	cost_soldier_step_def[i] = units_now;
	    }

		// Starts every walk animation, hidden ones included, at the shared play speed.
		foreach (Animator anim in item_soldier_att_list)
		{
			anim.speed = m_play_speed_rate;
		}
		foreach (Animator anim in item_soldier_def_list)
		{
			anim.speed = m_play_speed_rate;
		}

        // The march sound plays on the first frame of the march and then at most every 3.8
        // seconds, across the march, clash and retreat.
        float time_play_sound = Time.time;
        for (int round = 0; round < total_round; round ++)
		{
			Vector2 pos_att_start = m_pos_att;
			Vector2 pos_def_start = m_pos_def;
			// The meeting point moves inward by 0.5 for each full row of 5 sprites either side has
			// lost. Example: 10 attacker sprites gone gives targets of y 1.2 and -1.2.
			Vector2 pos_att_target = GetPosAtt(cost_total_att, cost_total_def);
			Vector2 pos_def_target = GetPosDef(cost_total_att, cost_total_def);
			float time_start = Time.time;
			// The distance is divided by a speed of 1.25 grid units per second. Both sides start 4
			// from centre and stop at mirrored targets, so they travel equal distances and arrive
			// together.
			float time_total = Vector2.Distance(pos_att_start, pos_att_target) / 1.25f;
			time_play_sound = time_start;
			while (true)
			{
				float progress = (Time.time - time_start) / time_total;
				if (progress >= 1) break;
				m_pos_att = Vector2.Lerp(pos_att_start, pos_att_target, progress);
				m_pos_def = Vector2.Lerp(pos_def_start, pos_def_target, progress);
				group_att.localPosition = GetPosFromXY(m_pos_att);
				group_def.localPosition = GetPosFromXY(m_pos_def);

                if (Time.time >= time_play_sound)
                {
                    time_play_sound = Time.time + 3.8f;
                    GameData.PlaySound((int)GameData.SOUND.MARCH);
                }

				yield return null;
			}

			// The clash phase starts from the exact targets, because the march loop exits without
			// snapping to them.
			pos_att_start = GetPosAtt(cost_total_att, cost_total_def);
			pos_def_start = GetPosDef(cost_total_att, cost_total_def);
			// During the clash each group pushes 0.15 toward the other. The triangle wave runs 0
			// to 1 and back within the one-second loop; elapsed 0.25 and 0.75 both give 0.5.
			pos_att_target = pos_att_start + new Vector2(0, -0.15f);
			pos_def_target = pos_def_start + new Vector2(0, 0.15f);
			time_start = Time.time;
			time_total = 1;
			while (true)
			{
				float progress = (Time.time - time_start) / time_total;
                if (progress >= 1) break;
				float elapsed = Time.time - time_start;
				float wave = elapsed - Mathf.Floor(elapsed);
				wave = (wave < 0.5f ? wave * 2f : (1f - wave) * 2f);
				m_pos_att = Vector2.Lerp(pos_att_start, pos_att_target, wave);
				m_pos_def = Vector2.Lerp(pos_def_start, pos_def_target, wave);
				group_att.localPosition = GetPosFromXY(m_pos_att);
				group_def.localPosition = GetPosFromXY(m_pos_def);

                if (Time.time >= time_play_sound)
                {
                    time_play_sound = Time.time + 3.8f;
                    GameData.PlaySound((int)GameData.SOUND.MARCH);
                }

				yield return null;
			}

			// This round's losses take the next sprites in index order after those already gone,
			// and the Length check stops at 25.
			int att_add = cost_soldier_step_att[round];
			int def_add = cost_soldier_step_def[round];

			for (int i = 0; i < att_add; i ++)
			{
				if (cost_total_att + i >= item_soldier_att_list.Length) break;
				Animator item_soldier = item_soldier_att_list[cost_total_att + i];
				// Reparenting to group_item keeps each fallen sprite from following the retreat.
				// PlaySoldierFly is not awaited, so all falls run in parallel.
				item_soldier.transform.SetParent(group_item);
				item_soldier.Play("back_down_" + id_soldier_att.ToString());
				StartCoroutine(PlaySoldierFly(item_soldier, true));
			}
			for (int i = 0; i < def_add; i ++)
			{
				if (cost_total_def + i >= item_soldier_def_list.Length) break;
				Animator item_soldier = item_soldier_def_list[cost_total_def + i];
				item_soldier.transform.SetParent(group_item);
				item_soldier.Play("back_up_" + id_soldier_def.ToString());
				StartCoroutine(PlaySoldierFly(item_soldier, false));
			}

			// Raising the totals makes any later round take the following sprites.
			cost_total_att += att_add;
			cost_total_def += def_add;		
		}

		// Gives the half-second hops time to land. The two-second fades may still be running
		// during the retreat.
		yield return new WaitForSeconds(0.5f);

		// A sprite still parented to its group survived and is turned around to walk back.
		foreach (Animator item_soldier in item_soldier_att_list)
		{
		    if (item_soldier.transform.parent != group_att) continue;
			item_soldier.Play("go_down_" + id_soldier_att.ToString());
		}
		foreach (Animator item_soldier in item_soldier_def_list)
		{
		    if (item_soldier.transform.parent != group_def) continue;
		    item_soldier.Play("go_up_" + id_soldier_def.ToString());
		}

		// Both groups retreat from wherever the clash left them to 2 rows from centre, at the same
		// speed as the march.
		Vector2 pos_att_goback_start = m_pos_att;
		Vector2 pos_def_goback_start = m_pos_def;
		Vector2 pos_att_goback_target = new Vector2(0, 2);
		Vector2 pos_def_goback_target = new Vector2(0, -2);
		float time_goback_start = Time.time;
		float time_goback_total = Vector2.Distance(pos_att_goback_start, pos_att_goback_target) / 1.25f;
		while (true)
		{
			float progress = (Time.time - time_goback_start) / time_goback_total;
			if (progress >= 1) break;
			m_pos_att = Vector2.Lerp(pos_att_goback_start, pos_att_goback_target, progress);
			m_pos_def = Vector2.Lerp(pos_def_goback_start, pos_def_goback_target, progress);
			group_att.localPosition = GetPosFromXY(m_pos_att);
			group_def.localPosition = GetPosFromXY(m_pos_def);

            if (Time.time >= time_play_sound)
            {
                time_play_sound = Time.time + 3.8f;
                GameData.PlaySound((int)GameData.SOUND.MARCH);
            }
            yield return null;
        }


		// Freezes every sprite's animation again once the retreat ends.
		foreach (Animator anim in item_soldier_att_list)
		{
			anim.speed = 0;
		}
		foreach (Animator anim in item_soldier_def_list)
		{
			anim.speed = 0;
		}


        // The loser speaks before the winner. A winner id that matches neither master gives a draw
        // pair instead. A city without a general leaves the attacker speaking alone.
        if (id_master_win == m_mdata_att.id)
        {
            if (m_gdata_def != null)
            {
                yield return StartCoroutine(PlayTalk(txt_talk_def, GetRandString(m_talk_lose)));                
            }
            yield return StartCoroutine(PlayTalk(txt_talk_att, GetRandString(m_talk_win)));
        }
        else if (id_master_win == m_mdata_def.id)
        {
            yield return StartCoroutine(PlayTalk(txt_talk_att, GetRandString(m_talk_lose)));
            if (m_gdata_def != null)
            {
                yield return StartCoroutine(PlayTalk(txt_talk_def, GetRandString(m_talk_win)));
            }
        }
        else
        {
            List<string> talk_str_draw = Get2String(m_talk_draw);
            yield return StartCoroutine(PlayTalk(txt_talk_att, talk_str_draw[0]));
            if (m_gdata_def != null)
            {
                yield return StartCoroutine(PlayTalk(txt_talk_def, talk_str_draw[1]));
            }
        }


        // All 50 soldier objects, hidden ones included, are destroyed while the screen is black.
        // The null check skips any object Unity already reports as destroyed.
        yield return StartCoroutine(PlayScreenBlack(true));
        Camera.main.transform.position = m_origin_camera_pos;
        board_gomap.SetActive(true);
        img_gen_att.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(false);
        foreach (Animator anim in item_soldier_att_list)
		{
		    if (anim == null) continue;
			Destroy(anim.gameObject);
		}
		foreach (Animator anim in item_soldier_def_list)
		{
		    if (anim == null) continue;
			Destroy(anim.gameObject);
		}

        GameController.get().PlayMapWalkMusic();


        // The map fades back in before the board deactivates, which also stops any coroutines
        // still running on it.
        yield return StartCoroutine(PlayScreenBlack(false));
        this.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the bubble for 2 seconds, then hides it. Callers yield on it, so speeches never
    /// overlap.
    /// </summary>
    IEnumerator PlayTalk(Text talk_obj, string msg)
    {
        talk_obj.transform.parent.gameObject.SetActive(true);
        talk_obj.text = MyGameTool.get().StrShow(msg);
        yield return new WaitForSeconds(2f);
        talk_obj.transform.parent.gameObject.SetActive(false);
    }    

    /// <summary>
    /// Moves a fallen sprite 5 grid rows over 0.5 seconds and adds a hop of 1 - (0.5-rate)²/0.25.
    /// The hop is 0 at both ends and peaks at 1 halfway. The z offset of -0.1 draws the sprite in
    /// front while it flies. The sprite then fades out over 2 seconds through its SpriteRenderer
    /// and is deactivated.
    /// </summary>
    IEnumerator PlaySoldierFly(Animator obj_anim, bool is_fly_down)
    {
        float time_start = Time.time;
        float time_total = 0.5f;
        Vector3 pos_start = obj_anim.transform.localPosition;
        Vector3 pos_target = pos_start + GetPosFromXY(new Vector2(0f, is_fly_down ? 5f : -5f));
        while (true)
        {
            float rate = (Time.time - time_start) / time_total;
            if (rate >= 1) break;
            Vector3 pos = Vector3.Lerp(pos_start, pos_target, rate);
            float hop_height = 1f - (0.5f - rate)*(0.5f - rate)/0.25f;
            obj_anim.transform.localPosition = new Vector3(pos.x, pos.y + hop_height, pos.z - 0.1f);
            yield return null;
        }
        obj_anim.transform.localPosition = pos_target;
        time_start = Time.time;
        time_total = 2.0f;
        while (true)
        {
            float rate = (Time.time - time_start) / time_total;
            if (rate >= 1) break;
            obj_anim.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1 - rate);
            yield return null;
        }
        obj_anim.gameObject.SetActive(false);
    }

	/// <summary>
	/// Fades the overlay's alpha linearly over 0.25 seconds, then sets the exact end value, since
	/// the loop can exit just short of it.
	/// </summary>
	IEnumerator PlayScreenBlack(bool is_black)
	{
		float time_start = Time.time;
		float time_total = 0.25f;
		while (true)
		{
			float rate = (Time.time - time_start) / time_total;
            if (rate >= 1) break;
			img_black.color = new Color(0, 0, 0, is_black ? rate : 1 - rate);
            yield return null;
		}
		img_black.color = new Color(0, 0, 0, is_black ? 1 : 0);		
	}

	/// <summary>
	/// Integer division counts only full rows of 5, so 9 units lost moves the group by one row.
	/// </summary>
	Vector2 GetPosAtt(int cost_total_att, int cost_total_def)
	{
		return new Vector2(0, 2.2f) + new Vector2(0, -0.5f * (cost_total_att/5) - 0.5f * (cost_total_def/5));
	}

	Vector2 GetPosDef(int cost_total_att, int cost_total_def)
	{
		return new Vector2(0, -2.2f) + new Vector2(0, 0.5f * (cost_total_def/5) + 0.5f * (cost_total_att/5));
	}

	/// <summary>
	/// Playback speed shared by every soldier animator while the groups move.
	/// </summary>
	float m_play_speed_rate = 1.5f;

	/// <summary>
	/// Maps grid cells to isometric world space: x moves right-down, y moves left-down after the
	/// flip. Example: (1,0) gives (0.64, -0.36, 0.009) and (0,1) gives (-0.64, -0.36, 0.009). As
	/// x+y grows the cell sits lower on screen and gets a smaller z, nearer the camera placed at z
	/// -50.
	/// </summary>
	static Vector3 GetPosFromXY(Vector2 xy)
	{
		const float xdist = 0.64f;
		const float ydist = 0.36f;
		xy = new Vector2(xy.x, -xy.y);
		float x = (xy.x + xy.y) * xdist;
		float y = (- xy.x + xy.y) * ydist;
		float z = (xy.y - xy.x + 10f) / 1000f;
		return new Vector3(x, y, z);
	}


    /// <summary>
    /// Each line's first character picks a pool: 0 begin, 1 lose, 2 win, 3 draw. The rest of the
    /// line, trimmed, is the text. Lines with any other first character are skipped, including
    /// lines that start with whitespace.
    /// </summary>
    void ReadTalkData()
    {
        TextAsset talk_asset = Resources.Load("GameData/Talk/ATTCITY") as TextAsset;
        string[] lines = talk_asset.text.Split('\n');
        m_talk_begin.Clear();
        m_talk_lose.Clear();
        m_talk_win.Clear();
        m_talk_draw.Clear();

        foreach (string line in lines)
        {
            if (line.Trim().Equals("")) continue;
            // Lines starting with '/' are comments.
            if (line[0].Equals('/')) continue;

            switch (line[0])
            {
                case '0':
                    m_talk_begin.Add(line.Substring(1).Trim());
                    break;

                case '1':
                    m_talk_lose.Add(line.Substring(1).Trim());
                    break;

                case '2':
                    m_talk_win.Add(line.Substring(1).Trim());
                    break;

                case '3':
                    m_talk_draw.Add(line.Substring(1).Trim());
                    break;
            }
        }
    }

    /// <summary>
    /// An empty pool gives an empty speech rather than an index error.
    /// </summary>
    string GetRandString(List<string> str_list)
    {
        if (str_list.Count == 0) return "";

        return str_list[UnityEngine.Random.Range(0, str_list.Count)];
    }

    /// <summary>
    /// Always returns two entries: two blanks for an empty pool, the same line twice for a single
    /// entry, otherwise two different lines.
    /// </summary>
    List<string> Get2String(List<string> str_list)
    {
        if (str_list.Count == 0)
        {
            List<string> res_empty = new List<string>();
            res_empty.Add("");
            res_empty.Add("");
            return res_empty;
        }

        if (str_list.Count == 1)
        {
            List<string> res_same = new List<string>();
            res_same.Add(str_list[0]);
            res_same.Add(str_list[0]);
            return res_same;
        }

        int idx_1 = UnityEngine.Random.Range(0, str_list.Count);
        // Pick from one fewer and shift past idx_1, so idx_2 is uniform over the other indices and
        // never equals idx_1.
        int idx_2 = UnityEngine.Random.Range(0, str_list.Count - 1);
        if (idx_2 >= idx_1) idx_2 += 1;

        List<string> res = new List<string>();
        res.Add(str_list[idx_1]);
        res.Add(str_list[idx_2]);

        return res;
    }

}
