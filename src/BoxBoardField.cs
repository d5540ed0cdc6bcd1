/*
 * Plays a battle cutscene between an attacking side and a defending side on one of three
 * backgrounds, using outcomes and losses passed in by the caller. Show loads both sides' GenData,
 * reads the talk lines if none are loaded, picks the music and starts PlayAnim. PlayAnim runs the
 * whole sequence as one coroutine: fade to black, build two 5x5 squads of soldier Animators, fade
 * in, opening lines, three rounds of advance, clash and losses, a retreat, closing lines chosen by
 * the winner, then cleanup and a fade back. All positions live in a grid space that GetPosFromXY
 * turns into local positions. Smaller coroutines handle the fades, the speech bubbles and each
 * fallen soldier's arc.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxBoardField : MonoBehaviour
{
    /// <summary>
    /// Set in Awake and returned by get(), so get() returns null until this component's Awake has
    /// run.
    /// </summary>
    private static BoxBoardField instance;

    public static BoxBoardField get()
    {
        return instance;
    }



    [SerializeField]
    private GameObject board_gomap;

    [SerializeField]
    private Animator prefab_anim_soldier;
    [SerializeField]
    private Transform group_bk;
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
    /// Defender data is null when GameData has no entry for the defender id, and PlayAnim then
    /// shows the mount photo, a fixed name, a full HP bar and a soldier type taken from the id.
    /// </summary>
    private GenData m_gdata_att;
    private GenData m_gdata_def;

    /// <summary>
    /// Grid positions of the two squad groups. They are converted by GetPosFromXY each frame they
    /// change, and both start and end values of every move are read back from them.
    /// </summary>
    private Vector2 m_pos_att;
    private Vector2 m_pos_def;


    /// <summary>
    /// Animator speed for every soldier while the squads move; speed 0 is used to hold a frame.
    /// </summary>
    private float m_play_speed_rate = 1.5f;

    /// <summary>
    /// Filled by ReadTalkData from lines whose first character is 0, 1, 2 or 3 respectively.
    /// </summary>
    private List<string> m_talk_begin = new List<string>();
    private List<string> m_talk_lose = new List<string>();
    private List<string> m_talk_win = new List<string>();
    private List<string> m_talk_draw = new List<string>();


    private void Awake()
    {
        // The object hides itself right after registering, so it stays hidden until Show activates
        // it.
        instance = this.gameObject.GetComponent<BoxBoardField>();
        this.gameObject.SetActive(false);
    }

    public void Show(short id_gen_att, short id_gen_def, short id_gen_win, FieldLWWID lww, int cost_soldier_att, int cost_soldier_def)
    {
        // Activation must come first, because StartCoroutine below fails on an inactive object.
        this.gameObject.SetActive(true);
        img_gen_att.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(false);

        m_gdata_att = GameData.get().GetGenData(id_gen_att);
        m_gdata_def = GameData.get().GetGenData(id_gen_def);
        // Talk lines are read only while there are no opening lines, so a file with no '0' lines
        // is read again on every Show.
        if (m_talk_begin.Count == 0)
        {
            this.ReadTalkData();
        }

        // Random.Range with ints excludes the upper bound, so the track is 7 + 0 * 7 = 7 or 7 + 1
        // * 7 = 14.
        GameData.PlayMusic(7 + UnityEngine.Random.Range(0, 2) * 7);

        StartCoroutine(this.PlayAnim(id_gen_att, id_gen_def, id_gen_win, lww, cost_soldier_att, cost_soldier_def));
    }

    private IEnumerator PlayAnim(short id_gen_att, short id_gen_def, short id_gen_win, FieldLWWID lww, int cost_soldier_att, int cost_soldier_def)
    {
        // Alpha is reset to 0 so the fade to black starts from clear, whatever state a previous
        // run left.
        img_black.gameObject.SetActive(true);
        img_black.color = new Color(0f, 0f, 0f, 0f);
        yield return StartCoroutine(this.PlayScreenBlack(true));

        Vector3 m_origin_camera_pos = Camera.main.transform.position;
        // The camera jump and the map hiding happen while the screen is fully black; the old
        // camera position is restored at the end.
        Camera.main.transform.position = new Vector3(group_item.parent.position.x, group_item.parent.position.y, -50);

        board_gomap.SetActive(false);
        group_bk.Find("img_ground").gameObject.SetActive(lww == FieldLWWID.Ground);
        group_bk.Find("img_tree").gameObject.SetActive(lww == FieldLWWID.Tree);
        group_bk.Find("img_water").gameObject.SetActive(lww == FieldLWWID.Water);
        img_gen_att.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_gdata_att.id));
        img_gen_att.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(m_gdata_att.name);
        Image img_hp_att = img_gen_att.transform.Find("img_hp").GetComponent<Image>();
        Text talk_att = img_gen_att.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
        talk_att.transform.parent.gameObject.SetActive(false);
        img_gen_att.gameObject.SetActive(true);

        int id_soldier_bandit = 0;
        if (m_gdata_def == null)
        {
            // Gives a soldier type from 5 to 7 for a missing defender, for example id 10 gives 10
            // % 3 + 5 = 6.
            id_soldier_bandit = id_gen_def % 3 + 5;
        }

        img_gen_def.sprite = m_gdata_def != null ? Resources.Load<Sprite>(GameData.GetGenPhotoPath(m_gdata_def.id)) : Resources.Load<Sprite>(GameData.GetMountPhotoPath());
        img_gen_def.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(m_gdata_def != null ? m_gdata_def.name : "山賊");
        Image img_hp_def = img_gen_def.transform.Find("img_hp").GetComponent<Image>();
        Text talk_def = img_gen_def.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
        talk_def.transform.parent.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(true);

        img_hp_att.fillAmount = m_gdata_att.m_hp / (float)GenData.max_hp;
        // The bar turns red once it is at or below half, for example 40 of a max_hp of 100 fills
        // 0.4 and is red.
        img_hp_att.color = img_hp_att.fillAmount > 0.5f ? Color.white : Color.red;
        img_hp_def.fillAmount = m_gdata_def != null ? (m_gdata_def.m_hp / (float)GenData.max_hp) : 1f;
        img_hp_def.color = img_hp_def.fillAmount > 0.5f ? Color.white : Color.red;

        int soldier_unit_max = 25;
        int cost_soldier_one_unit = 500;
        // Each unit stands for 500 / 25 = 20 soldiers, so a loss of 300 soldiers becomes 15 units
        // removed.
        int num_soldier_per_unit = cost_soldier_one_unit / soldier_unit_max;

        int cost_total_att = 0;
        int cost_total_def = 0;
        m_pos_att = new Vector2(0, 4);
        m_pos_def = new Vector2(0, -4);

        // The soldier type is work_id + 1 and selects the animation states by suffix, such as
        // "go_up_3"; any type outside 1 to 7 falls back to 1.
        int id_soldier_att = (int)m_gdata_att.work_id + 1;
        int id_soldier_def = m_gdata_def != null ? (int)m_gdata_def.work_id + 1 : id_soldier_bandit;
        if(id_soldier_att < 1 || id_soldier_att > 7)
        {
            id_soldier_att = 1;
        }
        if (id_soldier_def < 1 || id_soldier_def > 7)
        {
            id_soldier_def = 1;
        }

        // Both arrays are indexed by unit number, and losses are taken from index 0 upward, which
        // is the front row of each squad.
        Animator[] item_soldier_att_list = new Animator[soldier_unit_max];
        Animator[] item_soldier_def_list = new Animator[soldier_unit_max];

        group_att.localPosition = GetPosFromXY(m_pos_att);
        for (int i = 0; i < soldier_unit_max; i++)
        {
            Animator item = Instantiate(prefab_anim_soldier, group_att);

            // Unit i sits at column i % 5, row i / 5 inside the attacking group, for example unit
            // 7 at (2, 1).
            int local_x = i % 5;
            int local_y = i / 5;

            item.transform.localPosition = GetPosFromXY(new Vector2(local_x, local_y));
            item.Play("go_up_" + id_soldier_att.ToString());
            // Speed 0 holds the soldiers on the first frame of their walk until the march begins.
            item.speed = 0;
            item_soldier_att_list[i] = item;

            if (i < cost_total_att)
            {
                item.transform.SetParent(group_item);
                item.gameObject.SetActive(false);
            }
        }

        group_def.localPosition = GetPosFromXY(m_pos_def);
        for (int i = 0; i < soldier_unit_max; i++)
        {
            Animator item = Instantiate(prefab_anim_soldier, group_def);

            // The defending grid is mirrored, so unit 0 sits at (4, 4), the row nearest the
            // attackers, and unit 24 at (0, 0).
            int local_x = 4 - i % 5;
            int local_y = 4 - i / 5;

            item.transform.localPosition = GetPosFromXY(new Vector2(local_x, local_y));
            item.Play("go_down_" + id_soldier_def.ToString());
            item.speed = 0;
            item_soldier_def_list[i] = item;

            if (i < cost_total_def)
            {
                item.transform.SetParent(group_item);
                item.gameObject.SetActive(false);
            }
        }

        yield return StartCoroutine(this.PlayScreenBlack(false));
        // Get2String always returns two entries, so indices 0 and 1 are safe even when no opening
        // lines were loaded.
        List<string> talk_str_begin = Get2String(m_talk_begin);
        yield return StartCoroutine(this.PlayTalk(talk_att, talk_str_begin[0]));
        yield return StartCoroutine(this.PlayTalk(talk_def, talk_str_begin[1]));



        int total_round = 3;
        //兵數變化數字
        int[] cost_soldier_step_att = new int[total_round];
        // Splits the lost units over the three rounds. Each round takes the remaining units
        // divided by the rounds left, scaled by 0.6 to 1.4 except in the last round, which takes
        // all that remain, so the three steps always add up to the total. For example 15 units: 5
        // scaled to 6, leaving 9; 9 / 2 = 4 scaled to 3, leaving 6; then 6.
        int left_num = cost_soldier_att / num_soldier_per_unit;
        for (int i = 0; i < total_round; i++)
        {
            int get_now = left_num / (total_round - i);
            if (i < total_round - 1)
            {
                get_now = Mathf.RoundToInt(Random.Range(0.6f, 1.4f) * get_now);
            }
            left_num -= get_now;
            cost_soldier_step_att[i] = get_now;
        }
        int[] cost_soldier_step_def = new int[total_round];
        left_num = cost_soldier_def / num_soldier_per_unit;
        for (int i = 0; i < total_round; i++)
        {
            int get_now = left_num / (total_round - i);
            if (i < total_round - 1)
            {
                get_now = Mathf.RoundToInt(Random.Range(0.6f, 1.4f) * get_now);
            }
            left_num -= get_now;
            cost_soldier_step_def[i] = get_now;
        }

        foreach(var item_anim in item_soldier_att_list)
        {
            item_anim.speed = m_play_speed_rate;
        }
        foreach (var item_anim in item_soldier_def_list)
        {
            item_anim.speed = m_play_speed_rate;
        }


        //兩邊移動
        float time_play_sound = Time.time;
        // Each round first moves the squads to the spacing set by losses so far, then plays the
        // clash bob, then removes that round's units.
        for (int round = 0; round < total_round; round++)
        {
            Vector2 pos_att_start = m_pos_att;
            Vector2 pos_def_start = m_pos_def;
            // These targets use the loss totals before this round's losses, so the squads close
            // the gap left by earlier rounds. Round 0 goes from (0, 4) to (0, 2.2), 1.8 units at
            // 1.25 units per second, about 1.44 s.
            Vector2 pos_att_target = GetPosAtt(cost_total_att, cost_total_def);
            Vector2 pos_def_target = GetPosDef(cost_total_att, cost_total_def);
            float time_start = Time.time;
            float time_total = Vector2.Distance(pos_att_start, pos_att_target) / 1.25f;
            // Resetting the sound timer to the round start plays the march sound on the first
            // frame of each advance, then at most once every 3.8 s.
            time_play_sound = time_start;
            while (true)
            {
                float progress = ((Time.time - time_start) / time_total);
                if (progress >= 1)
                {
                    break;
                }

                m_pos_att = Vector3.Lerp(pos_att_start, pos_att_target, progress);
                m_pos_def = Vector3.Lerp(pos_def_start, pos_def_target, progress);

                group_att.transform.localPosition = GetPosFromXY(m_pos_att);
                group_def.transform.localPosition = GetPosFromXY(m_pos_def);

                if(Time.time >= time_play_sound)
                {
                    time_play_sound = Time.time + 3.8f;
                    GameData.PlaySound((int)GameData.SOUND.MARCH);
                }


                yield return null;
            }
            // The bob starts from the exact targets rather than the last lerped position, because
            // the loop above stops before progress reaches 1.
            pos_att_start = GetPosAtt(cost_total_att, cost_total_def);
            pos_def_start = GetPosDef(cost_total_att, cost_total_def);
            // The clash is shown as a 1 s bob of 0.15 units. The triangle wave goes 0→1→0
            // over one second, so exactly one bounce plays.
            pos_att_target = pos_att_start + new Vector2(0, 0.15f);
            pos_def_target = pos_def_start + new Vector2(0, 0.15f);
            time_start = Time.time;
            time_total = 1f;
            while (true)
            {
                float progress = time_total > 0 ? ((Time.time - time_start) / time_total) : 1;
                if (progress >= 1)
                {
                    break;
                }
                float elapsed = Time.time - time_start;
                float phase = elapsed - Mathf.Floor(elapsed);
                float wave = phase < 0.5f ? phase * 2 : (1 - phase) * 2;
                 m_pos_att = Vector3.Lerp(pos_att_start, pos_att_target, wave);
                 m_pos_def = Vector3.Lerp(pos_def_start, pos_def_target, wave);

                group_att.transform.localPosition = GetPosFromXY(m_pos_att);
                group_def.transform.localPosition = GetPosFromXY(m_pos_def);

                if (Time.time >= time_play_sound)
                {
                    time_play_sound = Time.time + 3.8f;
                    GameData.PlaySound((int)GameData.SOUND.MARCH);
                }

                yield return null;
            }

            //動畫
            int cost_att_now = cost_soldier_step_att[round];
            int cost_def_now = cost_soldier_step_def[round];
            // Units past the 25 shown are skipped, so losses above 500 soldiers add no more
            // falling units.
            for (int i = 0; i < cost_att_now; i++)
            {
                if (cost_total_att + i >= item_soldier_att_list.Length)
                {
                    break;
                }
                Animator item_anim = item_soldier_att_list[cost_total_att + i];
                // Moving a fallen unit to group_item stops it following later squad moves, and the
                // retreat uses the parent check to tell survivors from fallen units.
                item_anim.transform.SetParent(group_item);
                // Attackers fall with a backward animation and fly toward positive grid y, away
                // from the defenders; defenders do the mirror.
                item_anim.Play("back_down_" + id_soldier_att.ToString());
                StartCoroutine(this.PlaySoldierFly(item_anim, true));
            }
            for (int i = 0; i < cost_def_now; i++)
            {
                if (cost_total_def + i >= item_soldier_def_list.Length)
                {
                    break;
                }
                Animator item_anim = item_soldier_def_list[cost_total_def + i];
                item_anim.transform.SetParent(group_item);
                item_anim.Play("back_up_" + id_soldier_def.ToString());
                StartCoroutine(this.PlaySoldierFly(item_anim, false));
            }

            cost_total_att += cost_att_now;
            cost_total_def += cost_def_now;
        }
        yield return new WaitForSeconds(0.5f);

        //撤退
        foreach (var item_anim in item_soldier_att_list)
        {
            if(item_anim.transform.parent == group_att)
            {
                item_anim.Play("go_down_" + id_soldier_att.ToString());
            }
        }
        foreach (var item_anim in item_soldier_def_list)
        {
            if (item_anim.transform.parent == group_def)
            {
                item_anim.Play("go_up_" + id_soldier_def.ToString());
            }
        }

        Vector2 pos_att_goback_start = m_pos_att;
        Vector2 pos_def_goback_start = m_pos_def;
        // Both squads end 4 grid units apart, closer than their (0, 4) and (0, -4) starting
        // points.
        Vector2 pos_att_goback_target = new Vector2(0, 2);
        Vector2 pos_def_goback_target = new Vector2(0, -2);
        float time_goback_start = Time.time;
        float time_goback_total = Vector2.Distance(pos_att_goback_start, pos_att_goback_target) / 1.25f;
        while (true)
        {
            float progress = ((Time.time - time_goback_start) / time_goback_total);
            if (progress >= 1)
            {
                break;
            }

            m_pos_att = Vector3.Lerp(pos_att_goback_start, pos_att_goback_target, progress);
            m_pos_def = Vector3.Lerp(pos_def_goback_start, pos_def_goback_target, progress);

            group_att.transform.localPosition = GetPosFromXY(m_pos_att);
            group_def.transform.localPosition = GetPosFromXY(m_pos_def);

            if (Time.time >= time_play_sound)
            {
                time_play_sound = Time.time + 3.8f;
                GameData.PlaySound((int)GameData.SOUND.MARCH);
            }

            yield return null;
        }

        // Speed 0 freezes every soldier, fallen or not, on its current frame during the closing
        // lines.
        foreach (var item_anim in item_soldier_att_list)
        {
            item_anim.speed = 0;
        }
        foreach (var item_anim in item_soldier_def_list)
        {
            item_anim.speed = 0;
        }

        // The loser speaks first and the winner answers; if the winner id matches neither side,
        // both speak a pair of draw lines.
        if(id_gen_win == id_gen_att)
        {
            // When the winning id is 6, there is a 20 percent chance the loser says a fixed line
            // in place of a random lose line.
            if(id_gen_win == 6 && Random.value < 0.2f)
            {
                yield return StartCoroutine(this.PlayTalk(talk_def, "亮，你好厲害！"));
            }
            else
            {
                yield return StartCoroutine(this.PlayTalk(talk_def, GetRandString(m_talk_lose)));
            }
            yield return StartCoroutine(this.PlayTalk(talk_att, GetRandString(m_talk_win)));
        }
        else if (id_gen_win == id_gen_def)
        {
            if (id_gen_win == 6 && Random.value < 0.2f)
            {
                yield return StartCoroutine(this.PlayTalk(talk_att, "亮，你好厲害！"));
            }
            else
            {
                yield return StartCoroutine(this.PlayTalk(talk_att, GetRandString(m_talk_lose)));
            }
            yield return StartCoroutine(this.PlayTalk(talk_def, GetRandString(m_talk_win)));
        }
        else
        {
            List<string> talk_str_draw = Get2String(m_talk_draw);
            yield return StartCoroutine(this.PlayTalk(talk_att, talk_str_draw[0]));
            yield return StartCoroutine(this.PlayTalk(talk_def, talk_str_draw[1]));
        }



        yield return StartCoroutine(this.PlayScreenBlack(true));

        // Cleanup runs while the screen is black again, so the camera jump and the soldier removal
        // are not seen.
        Camera.main.transform.position = m_origin_camera_pos;
        board_gomap.SetActive(true);
        img_gen_att.gameObject.SetActive(false);
        img_gen_def.gameObject.SetActive(false);
        foreach (var item_anim in item_soldier_att_list)
        {
            if(item_anim != null)
            {
                Destroy(item_anim.gameObject);
            }
        }
        foreach (var item_anim in item_soldier_def_list)
        {
            if (item_anim != null)
            {
                Destroy(item_anim.gameObject);
            }
        }

        GameController.get().PlayMapWalkMusic();

        yield return StartCoroutine(this.PlayScreenBlack(false));
        // Deactivating the object ends any coroutine still running on this component.
        this.gameObject.SetActive(false);
    }

    private IEnumerator PlayTalk(Text talk_obj, string msg)
    {
        // The bubble is the parent object of the text, so it is shown for 2 s and hidden again.
        talk_obj.transform.parent.gameObject.SetActive(true);
        talk_obj.text = MyGameTool.get().StrShow(msg);
        yield return new WaitForSeconds(2f);
        talk_obj.transform.parent.gameObject.SetActive(false);
    }

    private IEnumerator PlaySoldierFly(Animator obj_anim, bool is_fly_down)
    {
        float time_start = Time.time;
        float time_total = 0.5f;
        Vector3 pos_start = obj_anim.transform.localPosition;
        // An attacker moves +6 grid rows and a defender -6, converted to a local offset, so each
        // unit flies straight away from the other squad.
        Vector3 pos_target = pos_start + GetPosFromXY(new Vector2(0, is_fly_down ? 6 : -6));
        while (true)
        {
            float progress = ((Time.time - time_start) / time_total);
            if (progress >= 1)
            {
                break;
            }

            Vector3 pos_xy = Vector3.Lerp(pos_start, pos_target, progress);
            // The height is a parabola in progress that is 0 at both ends and peaks at 1 when progress =
            // 0.5. Subtracting 0.1 from z draws the flying sprite in front of the squads.
            float height_add = 1f - ((0.5f - progress) * (0.5f - progress) / 0.25f);
            obj_anim.transform.localPosition = new Vector3(pos_xy.x, pos_xy.y + height_add, pos_xy.z - 0.1f);

            yield return null;
        }

        // Snapping to the target keeps the unit from resting slightly short of it with the height
        // offset and z shift left on.
        obj_anim.transform.localPosition = pos_target;
        time_start = Time.time;
        time_total = 2f;
        while (true)
        {
            float progress = ((Time.time - time_start) / time_total);
            if (progress >= 1)
            {
                break;
            }

            // Fades the sprite alpha from 1 to 0 over 2 s, then the unit is hidden; it is
            // destroyed later with the rest in PlayAnim.
            obj_anim.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f - progress);

            yield return null;
        }

        obj_anim.gameObject.SetActive(false);
    }

    private IEnumerator PlayScreenBlack(bool is_black)
    {
        // A 0.5 s fade; is_black true raises alpha from 0 to 1, false lowers it from 1 to 0.
        float time_start = Time.time;
        float time_total = 0.5f;
        while (true)
        {
            float progress = ((Time.time - time_start) / time_total);
            if (progress >= 1)
            {
                break;
            }
            img_black.color = new Color(0, 0, 0, is_black ? progress : 1 - progress);
            yield return null;
        }
        // The final alpha is set exactly, because the loop exits before progress reaches 1.
        img_black.color = new Color(0, 0, 0, is_black ? 1 : 0);
    }



    private Vector2 GetPosAtt(int cost_total_att, int cost_total_def)
    {
        // Every full row of 5 units lost by either side moves the attackers 0.5 toward negative y,
        // and GetPosDef moves the defenders 0.5 the other way. The gap closes by 1 per row, the
        // row spacing, so the remaining front rows stay 0.4 apart. For example with 7 and 12 units
        // lost, 7 / 5 = 1 and 12 / 5 = 2, giving y = 2.2 - 1.5 = 0.7 and -0.7.
        return new Vector2(0, 2.2f) + new Vector2(0, -0.5f * (cost_total_att / 5) - 0.5f * (cost_total_def / 5));
    }
    private Vector2 GetPosDef(int cost_total_att, int cost_total_def)
    {
        return new Vector2(0, -2.2f) + new Vector2(0, 0.5f * (cost_total_def / 5) + 0.5f * (cost_total_att / 5));
    }

    private static Vector3 GetPosFromXY(Vector2 xy)
    {
        const float width = 0.64f;
        const float height = 0.36f;
        // Flips y, then projects the grid onto an isometric view with tiles 0.64 wide and 0.36
        // high. For example (0, 4) becomes (-2.56, -1.44, 0.006). The z value shrinks as x + y
        // grows, which sets the draw depth of overlapping sprites.
        xy = new Vector2(xy.x, -xy.y);

        float x = (xy.x + xy.y) * width;
        float y = (-xy.x + xy.y) * height;
        float z = (xy.y - xy.x + 10) / 1000f;
        return new Vector3(x, y, z);
    }



    private void ReadTalkData()
    {
        // Splitting on '\n' can leave '\r' at line ends; the Trim on each stored line removes it.
        string[] lines = ((TextAsset)Resources.Load("GameData/Talk/ATTCITY")).text.Split('\n');

        //0 begin
        //1 lose
        //2 win
        //3 draw

        m_talk_begin.Clear();
        m_talk_lose.Clear();
        m_talk_win.Clear();
        m_talk_draw.Clear();

        foreach (string line in lines)
        {
            // Blank lines are skipped here, before line[0] is read.
            if (line.Trim().Equals("")) continue;
            // Lines starting with '/' are comments in the talk file; other first characters not
            // matched below are ignored too.
            if (line[0].Equals('/')) continue;

            switch (line[0])
            {
                case '0':
                    // The category digit is dropped and the rest trimmed, so "0 text" and "0text"
                    // both store "text".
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

                default:
                    break;
            }
        }
    }

    private string GetRandString(List<string> str_list)
    {
        // An empty list gives an empty string, so a missing category shows an empty bubble.
        if (str_list.Count == 0)
        {
            return "";
        }

        return str_list[UnityEngine.Random.Range(0, str_list.Count)];
    }

    private List<string> Get2String(List<string> str_list)
    {
        // Always returns exactly two lines: two empty strings for an empty list, the same line
        // twice for one entry.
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
        // idx_2 is drawn from one fewer slot and shifted past idx_1, so the two picks always differ.
        // For example, with 3 lines and idx_1 = 1, idx_2 drawn as 1 becomes 2.
        int idx_2 = UnityEngine.Random.Range(0, str_list.Count - 1);
        if (idx_2 >= idx_1)
        {
            idx_2++;
        }

        List<string> res = new List<string>();
        res.Add(str_list[idx_1]);
        res.Add(str_list[idx_2]);
        return res;
    }

}
