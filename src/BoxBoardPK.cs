/*
 * Plays a scripted duel between two generals as an overlay scene, then returns control to the map.
 * Show loads both generals' data, loads the talk lines on first use and starts the PlayAnim
 * coroutine. PlayAnim fades to black, moves the main camera onto the board and spawns one random
 * animated figure per side. It then walks both figures together, replays each entry of GameData's
 * PK record list as one exchange, and stages the ending from the last record's HP values. Figures
 * are placed in a board grid that GetPosFromXY projects to local positions. PlayScreenBlack fades
 * in and out around the scene, and PlayTalk shows speech bubbles.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BoxBoardPK : MonoBehaviour
{
		private static BoxBoardPK instance;
		[SerializeField]
		private GameObject board_gomap;
		[SerializeField]
		private Animator[] prefab_anim_gen_att;
		[SerializeField]
		private Animator[] prefab_anim_gen_def;
		[SerializeField]
		private Transform group_item;
		[SerializeField]
		private Image img_gen_att;
		[SerializeField]
		private Image img_gen_def;
		[SerializeField]
		private Image img_black;
		/// <summary>
		/// Data for the attacking and defending generals, set by Show and read by PlayAnim for
		/// portraits, names, starting HP and the winner's id.
		/// </summary>
		private GenData m_gdata_att;
		private GenData m_gdata_def;
		/// <summary>
		/// Current figure positions in board coordinates, not local space; every placement passes
		/// them through GetPosFromXY.
		/// </summary>
		private Vector2 m_pos_att;
		private Vector2 m_pos_def;
		/// <summary>
		/// Talk pools filled by ReadTalkData. Each pool gets the lines whose first character is its
		/// category digit, '0' through '5' in field order.
		/// </summary>
		private List<string> m_talk_begin = new List<string>();
		private List<string> m_talk_15round = new List<string>();
		private List<string> m_talk_draw = new List<string>();
		private List<string> m_talk_runaway = new List<string>();
		private List<string> m_talk_win = new List<string>();
		private List<string> m_talk_killwin = new List<string>();
		/// <summary>
		/// Multiplies animator speed while figures move and divides the per-record wait, so 1.5
		/// makes each exchange take 0.5 / 1.5, about 0.33 s.
		/// </summary>
		private float m_play_speed_rate = 1.5f;
		public static BoxBoardPK get()
		{
				return BoxBoardPK.instance;
		}
		private void Awake()
		{
				// Registers the singleton and hides the board until Show is called.
				BoxBoardPK.instance = base.gameObject.GetComponent<BoxBoardPK>();
				base.gameObject.SetActive(false);
		}
		public void Show(short id_gen_att, short id_gen_def, short id_gen_win)
		{
				base.gameObject.SetActive(true);
				this.img_gen_att.gameObject.SetActive(false);
				this.img_gen_def.gameObject.SetActive(false);
				this.m_gdata_att = GameData.get().GetGenData(id_gen_att);
				this.m_gdata_def = GameData.get().GetGenData(id_gen_def);
				// The talk file is read only while the opening pool is empty, so later duels reuse
				// the parsed lines.
				if (this.m_talk_begin.Count == 0)
				{
						this.ReadTalkData();
				}
				GameData.PlayMusic(8);
				base.StartCoroutine(this.PlayAnim(id_gen_att, id_gen_def, id_gen_win));
		}
		private IEnumerator PlayAnim(short id_gen_att, short id_gen_def, short id_gen_win)
		{
				// Each record holds the HP and step values after one exchange; the record count
				// sets the number of exchanges shown.
				List<RecordPK> m_record_pk_list = GameData.get().m_record_pk_list;
				this.img_black.gameObject.SetActive(true);
				// Starts the overlay transparent so the fade below goes from clear to black.
				this.img_black.color = new Color(0f, 0f, 0f, 0f);
				yield return base.StartCoroutine(this.PlayScreenBlack(true));
				// Saved so the camera can be put back on the map after the duel.
				Vector3 m_origin_camera_pos = Camera.main.transform.position;
				Camera.main.transform.position = new Vector3(this.group_item.parent.position.x, this.group_item.parent.position.y, -50f);
				this.board_gomap.SetActive(false);
				this.img_gen_att.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(this.m_gdata_att.id));
				this.img_gen_att.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(this.m_gdata_att.name);
				Image img_gen_att_hp = this.img_gen_att.transform.Find("img_hp").GetComponent<Image>();
				Text talk_att = this.img_gen_att.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
				talk_att.transform.parent.gameObject.SetActive(false);
				this.img_gen_att.gameObject.SetActive(true);
				this.img_gen_def.sprite = Resources.Load<Sprite>(GameData.GetGenPhotoPath(this.m_gdata_def.id));
				this.img_gen_def.transform.Find("txt_name").GetComponent<Text>().text = MyGameTool.get().StrShow(this.m_gdata_def.name);
				Image img_gen_def_hp = this.img_gen_def.transform.Find("img_hp").GetComponent<Image>();
				Text talk_def = this.img_gen_def.transform.Find("board_talk").Find("txt_talk").GetComponent<Text>();
				talk_def.transform.parent.gameObject.SetActive(false);
				this.img_gen_def.gameObject.SetActive(true);
				// HP bars turn red at half or below; for example m_hp at half of max_hp gives
				// fillAmount 0.5, which is not above 0.5, so it shows red.
				img_gen_att_hp.fillAmount = (float)this.m_gdata_att.m_hp / GenData.max_hp;
				if (img_gen_att_hp.fillAmount > 0.5)
				{
						img_gen_att_hp.color = Color.white;
				}
				else
				{
						img_gen_att_hp.color = Color.red;
				}
				img_gen_def_hp.fillAmount = (float)this.m_gdata_def.m_hp / GenData.max_hp;
				if (img_gen_def_hp.fillAmount > 0.5)
				{
						img_gen_def_hp.color = Color.white;
				}
				else
				{
						img_gen_def_hp.color = Color.red;
				}
				// Figures start five rows either side of the centre. GetPosFromXY turns (0, 5)
				// into local (-3.2, -1.25, 0.005) and (0, -5) into (3.2, 1.25, 0.015).
				this.m_pos_att = new Vector2(0f, 5f);
				this.m_pos_def = new Vector2(0f, -5f);
				int prefab_idx_att = UnityEngine.Random.Range(0, this.prefab_anim_gen_att.Length);
				Animator item_att = UnityEngine.Object.Instantiate<Animator>(this.prefab_anim_gen_att[prefab_idx_att], this.group_item);
				item_att.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_att);
				// Speed 0 freezes the figures while the fade and opening lines play.
				item_att.speed = 0f;
				int prefab_idx_def = UnityEngine.Random.Range(0, this.prefab_anim_gen_def.Length);
				Animator item_def = UnityEngine.Object.Instantiate<Animator>(this.prefab_anim_gen_def[prefab_idx_def], this.group_item);
				item_def.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_def);
				item_def.speed = 0f;
				yield return base.StartCoroutine(this.PlayScreenBlack(false));
				// Get2String gives the two speakers different opening lines whenever the pool has
				// at least two.
				List<string> talk_str_begin = this.Get2String(this.m_talk_begin);
				yield return base.StartCoroutine(this.PlayTalk(talk_att, talk_str_begin[0]));
				yield return base.StartCoroutine(this.PlayTalk(talk_def, talk_str_begin[1]));
				item_att.Play("go");
				item_def.Play("go");
				item_att.speed = this.m_play_speed_rate;
				item_def.speed = this.m_play_speed_rate;
				float time_start = Time.time;
				// The approach lasts 2 seconds, moving each figure from row 5 or -5 to row 1 or
				// -1.
				float time_total = 2f;
				Vector2 pos_att_start = this.m_pos_att;
				Vector2 pos_def_start = this.m_pos_def;
				Vector2 pos_att_target = new Vector2(0f, 1f);
				Vector2 pos_def_target = new Vector2(0f, -1f);
				// Set to the start time so a step sound plays on the first frame and then at most
				// every 0.14 s.
				float time_play_sound = time_start;
				for (; ; )
				{
						float progress = (Time.time - time_start) / time_total;
						if (progress >= 1f)
						{
								break;
						}
						this.m_pos_att = Vector2.Lerp(pos_att_start, pos_att_target, progress);
						this.m_pos_def = Vector2.Lerp(pos_def_start, pos_def_target, progress);
						item_att.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_att);
						item_def.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_def);
						if (Time.time >= time_play_sound)
						{
								time_play_sound = Time.time + 0.14f;
								GameData.PlaySound(13);
						}
						yield return null;
				}
				for (int k = 0; k < m_record_pk_list.Count; k++)
				{
						RecordPK record = m_record_pk_list[k];
						// Integer Random.Range excludes its upper bound, so this picks "attack_1"
						// or "attack_2".
						item_att.Play("attack_" + UnityEngine.Random.Range(1, 3).ToString());
						item_def.Play("attack_" + UnityEngine.Random.Range(1, 3).ToString());
						GameData.PlaySound(14 + UnityEngine.Random.Range(0, 4));
						// Every fourth exchange (k = 3, 7, 11, ...) adds a second sound picked
						// from ids 18 to 21.
						if (k % 4 == 3)
						{
								GameData.PlaySound(18 + UnityEngine.Random.Range(0, 4));
						}
						// HP bars and positions update after the strike delay, so each hit shows
						// mid-animation.
						yield return new WaitForSeconds(0.5f / this.m_play_speed_rate);
						img_gen_att_hp.fillAmount = (float)record.hp_att / GenData.max_hp;
						if (img_gen_att_hp.fillAmount > 0.5)
						{
								img_gen_att_hp.color = Color.white;
						}
						else
						{
								img_gen_att_hp.color = Color.red;
						}
						img_gen_def_hp.fillAmount = (float)record.hp_def / GenData.max_hp;
						if (img_gen_def_hp.fillAmount > 0.5)
						{
								img_gen_def_hp.color = Color.white;
						}
						else
						{
								img_gen_def_hp.color = Color.red;
						}
						float x = this.m_pos_att.x;
						// Both figures share one sideways offset that drifts by up to 0.3 per
						// exchange and stays within [-1, 1].
						x += UnityEngine.Random.Range(-0.3f, 0.3f);
						if (x < -1f)
						{
								x = -1f;
						}
						else if (x > 1f)
						{
								x = 1f;
						}
						// Steps push each figure back from its side of the centre by 0.8 rows; for
						// example step_att 2 gives row 1 - 1.6 = -0.6, and step_def 0 keeps the
						// defender at row -1.
						this.m_pos_att = new Vector2(x, -(float)record.step_att * 0.8f + 1f);
						this.m_pos_def = new Vector2(x, (float)record.step_def * 0.8f - 1f);
						item_att.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_att);
						item_def.transform.localPosition = BoxBoardPK.GetPosFromXY(this.m_pos_def);
						// After the 15th exchange (k == 14) the figures freeze for a mid-fight
						// line from each side.
						if (k == 14)
						{
								item_att.speed = 0f;
								item_def.speed = 0f;
								List<string> talk_str_15round = this.Get2String(this.m_talk_15round);
								yield return base.StartCoroutine(this.PlayTalk(talk_att, talk_str_15round[0]));
								yield return base.StartCoroutine(this.PlayTalk(talk_def, talk_str_15round[1]));
								item_att.speed = this.m_play_speed_rate;
								item_def.speed = this.m_play_speed_rate;
						}
				}
				// Picks the winner and loser roles. If id_gen_win matches neither general,
				// is_att_win is false and the defender fills the winner role.
				bool is_att_win = id_gen_win == id_gen_att;
				Text talk_lose = is_att_win ? talk_def : talk_att;
				GenData gdata_win = is_att_win ? this.m_gdata_att : this.m_gdata_def;
				Animator item_lose = is_att_win ? item_def : item_att;
				Vector2 pos_lose = is_att_win ? this.m_pos_def : this.m_pos_att;
				Text talk_win = is_att_win ? talk_att : talk_def;
				Animator item_win = is_att_win ? item_att : item_def;
				Vector2 pos_win = is_att_win ? this.m_pos_att : this.m_pos_def;
				// The last record decides the ending: both alive, both dead, or one dead.
				RecordPK record_last = m_record_pk_list[m_record_pk_list.Count - 1];
				if (record_last.hp_att > 0 && record_last.hp_def > 0)
				{
						// Both alive but a winner is named: the loser speaks, then backs off the
						// board while the winner follows.
						if (id_gen_win == id_gen_att || id_gen_win == id_gen_def)
						{
								item_win.Play("go");
								item_lose.Play("back");
								item_win.speed = 0f;
								item_lose.speed = 0f;
								// A winning general with id 6 gets the fixed line instead of a
								// runaway line on about 20% of these endings.
								if (gdata_win.id == 6 && UnityEngine.Random.value < 0.2f)
								{
										yield return base.StartCoroutine(this.PlayTalk(talk_lose, "亮，你好厲害！"));
								}
								else
								{
										yield return base.StartCoroutine(this.PlayTalk(talk_lose, this.GetRandString(this.m_talk_runaway)));
								}
								item_win.speed = this.m_play_speed_rate;
								item_lose.speed = this.m_play_speed_rate;
								Vector2 pos_win_start = BoxBoardPK.GetPosFromXY(pos_win);
								Vector2 pos_lose_start = BoxBoardPK.GetPosFromXY(pos_lose);
								// The winner stops at row 4 while the loser goes to row 6, both on
								// the loser's own side, so the loser stays ahead of the pursuer.
								Vector2 pos_win_target = BoxBoardPK.GetPosFromXY(new Vector2(0f, (item_win == item_att) ? -4f : 4f));
								Vector2 pos_lose_target = BoxBoardPK.GetPosFromXY(new Vector2(0f, (item_win == item_att) ? -6f : 6f));
								time_start = Time.time;
								// The duration is the loser's local distance divided by 2, so the
								// retreat moves at 2 local units per second.
								time_total = Vector2.Distance(pos_lose_start, pos_lose_target) / 2f;
								time_play_sound = time_start;
								for (; ; )
								{
										float progress = (Time.time - time_start) / time_total;
										if (progress >= 1f)
										{
												break;
										}
										item_win.transform.localPosition = Vector3.Lerp(pos_win_start, pos_win_target, progress);
										item_lose.transform.localPosition = Vector3.Lerp(pos_lose_start, pos_lose_target, progress);
										if (Time.time >= time_play_sound)
										{
												time_play_sound = Time.time + 0.14f;
												GameData.PlaySound(13);
										}
										yield return null;
								}
								item_win.speed = 0f;
								item_lose.speed = 0f;
								yield return base.StartCoroutine(this.PlayTalk(talk_win, this.GetRandString(this.m_talk_win)));
						}
						else
						{
								// No winner was named, so both figures freeze and each speaks a
								// different draw line.
								item_win.speed = 0f;
								item_lose.speed = 0f;
								List<string> talk_str_draw = this.Get2String(this.m_talk_draw);
								yield return base.StartCoroutine(this.PlayTalk(talk_att, talk_str_draw[0]));
								yield return base.StartCoroutine(this.PlayTalk(talk_def, talk_str_draw[1]));
						}
				}
				else if (record_last.hp_att <= 0 && record_last.hp_def <= 0)
				{
						// Both figures fell together, so both die animations and both death sounds
						// play, followed by a 2-second pause.
						item_att.Play("die");
						item_def.Play("die");
						GameData.PlaySound(22);
						GameData.PlaySound(23);
						yield return new WaitForSeconds(2f);
				}
				else
				{
						// Exactly one side is at 0 HP or below, so only the loser dies, with the
						// death sound matching its side.
						item_lose.Play("die");
						if (item_lose == item_att)
						{
								GameData.PlaySound(22);
						}
						else
						{
								GameData.PlaySound(23);
						}
						item_win.speed = 0f;
						yield return new WaitForSeconds(2f);
						yield return base.StartCoroutine(this.PlayTalk(talk_win, this.GetRandString(this.m_talk_killwin)));
				}
				// Fades to black before restoring the camera and map and destroying the spawned
				// figures, so the switch back is hidden, then fades in and hides the board.
				yield return base.StartCoroutine(this.PlayScreenBlack(true));
				Camera.main.transform.position = m_origin_camera_pos;
				this.board_gomap.SetActive(true);
				this.img_gen_att.gameObject.SetActive(false);
				this.img_gen_def.gameObject.SetActive(false);
				UnityEngine.Object.Destroy(item_att.gameObject);
				UnityEngine.Object.Destroy(item_def.gameObject);
				GameController.get().PlayMapWalkMusic();
				yield return base.StartCoroutine(this.PlayScreenBlack(false));
				base.gameObject.SetActive(false);
		}
		private IEnumerator PlayTalk(Text talk_obj, string msg)
		{
				// The bubble is the text's parent; it stays visible for a fixed 2 seconds,
				// whatever the text length.
				talk_obj.transform.parent.gameObject.SetActive(true);
				talk_obj.text = MyGameTool.get().StrShow(msg);
				yield return new WaitForSeconds(2f);
				talk_obj.transform.parent.gameObject.SetActive(false);
				yield break;
		}
		private IEnumerator PlayScreenBlack(bool is_black)
		{
				float time_start = Time.time;
				float time_total = 0.5f;
				for (; ; )
				{
						// Alpha follows elapsed time over 0.5 s, rising when going black and
						// falling otherwise.
						float progress = (Time.time - time_start) / time_total;
						if (progress >= 1f)
						{
								break;
						}
						this.img_black.color = new Color(0f, 0f, 0f, is_black ? progress : (1f - progress));
						yield return null;
				}
				// The loop exits before progress reaches 1, so the final alpha is set exactly
				// here.
				this.img_black.color = new Color(0f, 0f, 0f, is_black ? 1f : 0f);
				yield break;
		}
		private static Vector3 GetPosFromXY(Vector2 xy)
		{
				// Projects board (x, y) onto an isometric layout. y is negated, then screen x is
				// (x + y) * 0.64, screen y is (y - x) * 0.25, and z is (y - x + 10) / 1000, so
				// rows further down sit slightly further back.
				float scale_x = 0.64f;
				float scale_y = 0.25f;
				xy = new Vector2(xy.x, -xy.y);
				float x = (xy.x + xy.y) * scale_x;
				float y = (-xy.x + xy.y) * scale_y;
				float z = (xy.y - xy.x + 10f) / 1000f;
				return new Vector3(x, y, z);
		}
		private void ReadTalkData()
		{
				// The file is split on '\n' only; the Trim calls remove any trailing '\r'.
				string[] lines = (Resources.Load("GameData/Talk/SFTALK") as TextAsset).text.Split(new char[]
				{
						'\n'
				});
				this.m_talk_begin.Clear();
				this.m_talk_15round.Clear();
				this.m_talk_draw.Clear();
				this.m_talk_runaway.Clear();
				this.m_talk_win.Clear();
				this.m_talk_killwin.Clear();
				foreach (string line in lines)
				{
						// Blank lines are skipped. Lines starting with '/' are also skipped, as
						// are lines whose first character is not a digit from '0' to '5'.
						if (!line.Trim().Equals(""))
						{
								char type_char = line[0];
								if (!type_char.Equals('/'))
								{
										switch (type_char)
										{
										case '0':
												this.m_talk_begin.Add(line.Substring(1).Trim());
												break;
										case '1':
												this.m_talk_15round.Add(line.Substring(1).Trim());
												break;
										case '2':
												this.m_talk_draw.Add(line.Substring(1).Trim());
												break;
										case '3':
												this.m_talk_runaway.Add(line.Substring(1).Trim());
												break;
										case '4':
												this.m_talk_win.Add(line.Substring(1).Trim());
												break;
										case '5':
												this.m_talk_killwin.Add(line.Substring(1).Trim());
												break;
										}
								}
						}
				}
		}
		private string GetRandString(List<string> str_list)
		{
				// An empty pool yields an empty line rather than failing.
				if (str_list.Count == 0)
				{
						return "";
				}
				return str_list[UnityEngine.Random.Range(0, str_list.Count)];
		}
		/// <summary>
		/// Returns two lines for the two speakers, distinct whenever the list has two or more
		/// entries. The second index is picked from Count-1 slots and shifted past the first; for
		/// example with Count 4 and a first pick of 2, a second pick of 2 becomes 3.
		/// </summary>
		private List<string> Get2String(List<string> str_list)
		{
				// Every result has two entries, so callers can always index [0] and [1].
				if (str_list.Count == 0)
				{
						return new List<string>
						{
								"",
								""
						};
				}
				if (str_list.Count == 1)
				{
						return new List<string>
						{
								str_list[0],
								str_list[0]
						};
				}
				int idx_1 = UnityEngine.Random.Range(0, str_list.Count);
				int idx_2 = UnityEngine.Random.Range(0, str_list.Count - 1);
				if (idx_2 >= idx_1)
				{
						idx_2++;
				}
				return new List<string>
				{
						str_list[idx_1],
						str_list[idx_2]
				};
		}
}
