/*
 * Holds the state of one game in a single shared instance: lookup tables for generals, cities,
 * masters, weapons, traps, books and methods, plus the 96x96 tile map, the day counter and the
 * message lists. InitGame fills these from Unity text and binary resources in a fixed order, with
 * generals loaded before cities because city rows write into already loaded generals. The battle
 * methods read the tables and report outcomes through out parameters, leaving the caller to apply
 * losses. OnMonthOver advances the monthly economy. Static helpers build resource paths, play
 * audio and read or write options through PlayerPrefs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class GameData
{
	private static GameData shared;

	/// <summary>
	/// Creates the instance on first call and returns the same one afterwards, so every caller
	/// reads and writes the same tables.
	/// </summary>
	public static GameData get()
	{
		if (shared == null)
		{
			shared = new GameData();
		}
		return shared;
	}

	/// <summary>
	/// When true, sounds, music and waits are skipped and the battle and computer display options
	/// read as off. The static constructor does not set it, so it keeps its false initializer.
	/// </summary>
	public static bool IsFastMode { get; } = false;

	public const int map_width = 96;

	public const int map_height = 96;

	/// <summary>
	/// Holds one 16-bit tile per cell, indexed as y * map_width + x. The array is sized from
	/// map_size, which is a const, so declaring it later is fine.
	/// </summary>
	public ushort[] map_data = new ushort[map_size];

	public const int map_size = 9216;

	/// <summary>
	/// InitGame replaces this default with the chapter's start year from GetChapStartYear.
	/// </summary>
	public int year_start = 180;

	public int m_id_chap;

	public bool m_is_cheat;

	public int bank_rate = 10;

	public List<string> m_game_message_list = new List<string>();

	public List<string> m_game_message_city_up_list = new List<string>();

	public List<string> m_game_message_city_down_list = new List<string>();

	/// <summary>
	/// This and the following tables are keyed by the id read from each data row. A later row with
	/// the same id overwrites the earlier one.
	/// </summary>
	public Dictionary<MasterID, MasterData> master_info = new Dictionary<MasterID, MasterData>();

	public Dictionary<short, GenData> gen_info = new Dictionary<short, GenData>();

	public Dictionary<short, CityData> city_info = new Dictionary<short, CityData>();

	public Dictionary<short, WeaponData> weapon_info = new Dictionary<short, WeaponData>();

	public Dictionary<short, TrapData> trap_info = new Dictionary<short, TrapData>();

	public Dictionary<short, BookData> book_info = new Dictionary<short, BookData>();

	public Dictionary<short, MethodData> method_info = new Dictionary<short, MethodData>();

	public Dictionary<int, RoadItemID> roaditem_info = new Dictionary<int, RoadItemID>();

	public List<MapDir> arrow_info = new List<MapDir>();

	public MasterID[] master_order;

	/// <summary>
	/// InitGame resets this index into master_order to 0.
	/// </summary>
	public int idx_order;

	/// <summary>
	/// Counts elapsed days since year_start. GetGameDate turns it into a date using 30-day months
	/// and 360-day years.
	/// </summary>
	public int round_day;

	public Dictionary<MasterID, bool> auto_info = new Dictionary<MasterID, bool>();

	public Dictionary<MasterID, int> order_info = new Dictionary<MasterID, int>();

	public MasterID id_master_win;

	public List<RecordPK> m_record_pk_list = new List<RecordPK>();

	/// <summary>
	/// Ignores chapters outside 1..4 and leaves all state unchanged. InitGenData must run before
	/// InitCityData, because city loading sets the leader general's owner and location. Running
	/// them the other way round would let the general file overwrite those values.
	/// </summary>
	public void InitGame(int chap)
	{
		if (chap > 0 && chap <= 4)
		{
			m_id_chap = chap;
			m_is_cheat = false;
			InitWeaponData();
			InitTrapData();
			InitBookData();
			InitMethodData();
			InitMapData(chap);
			InitGenData(chap);
			InitCityData(chap);
			InitMasterData(chap);
			roaditem_info.Clear();
			arrow_info.Clear();
			year_start = GetChapStartYear(chap);
			round_day = 0;
			idx_order = 0;
			bank_rate = 10;
		}
	}

	private void InitGenData(int chap)
	{
		// Row fields are id, name, str, iq, tran, ground, tree, water, working master, hoped
		// master, location and exp. Blank lines and lines starting with '/' are skipped. A field
		// that fails to parse is left at 0.
		string[] lines = (Resources.Load("GameData/gen" + chap) as TextAsset).text.Split('\n');
		gen_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			GenData t = new GenData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_str);
			int.TryParse(temps[index++], out t.m_iq);
			int.TryParse(temps[index++], out t.m_tran);
			int.TryParse(temps[index++], out t.war_ground);
			int.TryParse(temps[index++], out t.war_tree);
			int.TryParse(temps[index++], out t.war_water);
			int temp_int = 0;
			int.TryParse(temps[index++], out temp_int);
			t.work_id = (MasterID)temp_int;
			int.TryParse(temps[index++], out temp_int);
			t.hope_id = (MasterID)temp_int;
			short.TryParse(temps[index++], out t.locate);
			int.TryParse(temps[index++], out t.m_exp);
			// Each general starts at full HP. The current stats are copied into the begin stats
			// before level gains, so the gains are based on the file values.
			t.m_hp = GenData.max_hp;
			t.m_begin_str = t.m_str;
			t.m_begin_iq = t.m_iq;
			t.m_begin_tran = t.m_tran;
			int lv = t.GetLv();
			for (int i = 0; i < lv; i++)
			{
				// Per level, a stat gains (begin - 70) / 6, floored at 0, plus 2. For example, a
				// begin str of 88 gives 18 / 6 = 3, plus 2, so AddAttStr is asked for 5 per level.
				// A begin str below 76 gives just 2. Using m_begin_* rather than the current value
				// keeps gains from compounding.
				int stradd = (t.m_begin_str - 70) / 6;
				int iqadd = (t.m_begin_iq - 70) / 6;
				int tranadd = (t.m_begin_tran - 70) / 6;
				if (stradd < 0)
				{
					stradd = 0;
				}
				if (iqadd < 0)
				{
					iqadd = 0;
				}
				if (tranadd < 0)
				{
					tranadd = 0;
				}
				t.AddAttStr(stradd + 2);
				t.AddAttIq(iqadd + 2);
				t.AddAttTran(tranadd + 2);
			}
			gen_info[t.id] = t;
		}
	}

	private void InitCityData(int chap)
	{
		// Row fields are id, name, level, soldiers, money, people, leader general id, owner, x and
		// y.
		string[] lines = (Resources.Load("GameData/city" + chap) as TextAsset).text.Split('\n');
		city_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			CityData t = new CityData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			byte.TryParse(temps[index++], out t.level);
			int.TryParse(temps[index++], out t.m_soldier);
			int.TryParse(temps[index++], out t.m_money);
			int.TryParse(temps[index++], out t.m_people);
			short.TryParse(temps[index++], out t.m_gen_list[0]);
			int temp_int = 0;
			int.TryParse(temps[index++], out temp_int);
			t.m_owner = (MasterID)temp_int;
			int pos_x = 0;
			int.TryParse(temps[index++], out pos_x);
			int.TryParse(temps[index++], out temp_int);
			// Packs the coordinates row-major. For example, x 10 and y 3 give 3 * 96 + 10 = 298.
			t.map_pos = temp_int * map_width + pos_x;
			city_info[t.id] = t;
			// The leader general gets the city's owner and this city as its location, overriding
			// what its own row said. An unknown leader id is skipped.
			GenData leader = GetGenData(t.m_gen_list[0]);
			if (leader != null)
			{
				leader.work_id = t.m_owner;
				leader.locate = t.id;
			}
		}
	}

	private void InitMasterData(int chap)
	{
		// Row fields are master id, money, soldiers, fame, tran, x, y and facing direction. The
		// name comes from a fixed table keyed by id, and ids outside it get an empty name.
		string[] lines = (Resources.Load("GameData/master" + chap) as TextAsset).text.Split('\n');
		master_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			MasterData t = new MasterData();
			byte temp_byte = 0;
			byte.TryParse(temps[index++], out temp_byte);
			t.id = (MasterID)temp_byte;
			int.TryParse(temps[index++], out t.m_money);
			int.TryParse(temps[index++], out t.m_soldier);
			int.TryParse(temps[index++], out t.m_fame);
			int.TryParse(temps[index++], out t.m_tran);
			int temp_int = 0;
			int.TryParse(temps[index++], out temp_int);
			int pos_y = 0;
			int.TryParse(temps[index++], out pos_y);
			t.map_pos = pos_y * map_width + temp_int;
			byte.TryParse(temps[index++], out temp_byte);
			t.map_dir = (MapDir)temp_byte;
			t.name = ((t.id == MasterID.LiuBe) ? "劉備" : ((t.id == MasterID.SouSou) ? "曹操" : ((t.id == MasterID.SonKen) ? "孫權" : ((t.id == MasterID.DonChow) ? "董卓" : ""))));
			master_info[t.id] = t;
		}
		// Sets friendship 50 for every ordered pair of distinct masters, so both directions of
		// each pair start equal.
		foreach (KeyValuePair<MasterID, MasterData> pair in master_info)
		{
			MasterData master = pair.Value;
			foreach (KeyValuePair<MasterID, MasterData> other_pair in master_info)
			{
				MasterData other = other_pair.Value;
				if (other.id != master.id)
				{
					master.SetFriendship(other.id, 50);
				}
			}
		}
	}

	public void InitMapData(int chap)
	{
		// Reads two bytes per tile, low byte first. Loading stops at the end of the data or after
		// map_size tiles. Tiles the data does not reach keep their previous values, since map_data
		// is not cleared.
		byte[] bytes = (Resources.Load("GameData/chap" + chap + "map") as TextAsset).bytes;
		int i = 0;
		int idx = 0;
		while (i < bytes.Length)
		{
			if (idx >= map_data.Length)
			{
				break;
			}
			int x = idx % map_width;
			// Because pos = (idx / 96) * 96 + (idx % 96) equals idx, tiles land in plain row-major
			// order; e.g. idx 200 gives x 8, row 2, pos 200.
			int pos = idx / map_width * map_width + x;
			// Combines the bytes little-endian. For example, bytes 0x34 then 0x12 give 0x1234.
			map_data[pos] = (ushort)((bytes[i + 1] << 8) + bytes[i]);
			i += 2;
			idx++;
		}
	}

	private void InitWeaponData()
	{
		// Weapon rows are id, name, price, add and num, with the same comment and blank-line
		// skipping as the other loaders.
		string[] lines = (Resources.Load("GameData/weapon") as TextAsset).text.Split('\n');
		weapon_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			WeaponData t = new WeaponData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_price);
			int.TryParse(temps[index++], out t.m_add);
			int.TryParse(temps[index++], out t.m_num);
			weapon_info[t.id] = t;
		}
	}

	private void InitTrapData()
	{
		// Trap rows are id, name, price, attack and an info text. MakeAttCityRecord sums the
		// attack values of the traps in use.
		string[] lines = (Resources.Load("GameData/trap") as TextAsset).text.Split('\n');
		trap_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			TrapData t = new TrapData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_price);
			int.TryParse(temps[index++], out t.m_attack);
			t.m_info = temps[index++].Trim();
			trap_info[t.id] = t;
		}
	}

	private void InitBookData()
	{
		// Book rows are id, name, price and the ground, tree and water values.
		string[] lines = (Resources.Load("GameData/book") as TextAsset).text.Split('\n');
		book_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			BookData t = new BookData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_price);
			int.TryParse(temps[index++], out t.m_ground);
			int.TryParse(temps[index++], out t.m_tree);
			int.TryParse(temps[index++], out t.m_water);
			book_info[t.id] = t;
		}
	}

	private void InitMethodData()
	{
		// Method rows are id, name, price, a remark text, hit rate and value.
		string[] lines = (Resources.Load("GameData/method") as TextAsset).text.Split('\n');
		method_info.Clear();
		foreach (string line in lines)
		{
			if (line.Trim().Equals("") || line[0].Equals('/'))
			{
				continue;
			}
			string[] temps = line.Split('|');
			int index = 0;
			MethodData t = new MethodData();
			short.TryParse(temps[index++], out t.id);
			t.name = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_price);
			t.m_remark = temps[index++].Trim();
			int.TryParse(temps[index++], out t.m_hitrate);
			int.TryParse(temps[index++], out t.m_value);
			method_info[t.id] = t;
		}
	}

	public void AddGameMessage(string msg)
	{
		m_game_message_list.Add(msg);
	}

	/// <summary>
	/// Fills the parameters into the template through BoxGameMsg.GetParamsMsg, then adds the result
	/// to the general message list.
	/// </summary>
	public void AddGameMessage(string msg_no_params, params string[] str_params)
	{
		string msg = BoxGameMsg.GetParamsMsg(msg_no_params, str_params);
		AddGameMessage(msg);
	}

	/// <summary>
	/// Wraps the single parameter in an array so it takes the same formatting path as the params
	/// overload.
	/// </summary>
	public void AddGameMessage(string msg_no_params, string str_param)
	{
		AddGameMessage(msg_no_params, new string[1] { str_param });
	}

	/// <summary>
	/// City rise and fall messages go to their own lists, not to m_game_message_list.
	/// </summary>
	public void AddGameCityUpMessage(string msg_no_params, params string[] str_params)
	{
		string msg = BoxGameMsg.GetParamsMsg(msg_no_params, str_params);
		m_game_message_city_up_list.Add(msg);
	}

	public void AddGameCityDownMessage(string msg_no_params, params string[] str_params)
	{
		string msg = BoxGameMsg.GetParamsMsg(msg_no_params, str_params);
		m_game_message_city_down_list.Add(msg);
	}

	/// <summary>
	/// Decides which actions an arriving master may take at a city, checking cases in order and
	/// returning at the first that applies. A city with no generals allows only taking the city.
	/// Friendship of 100 or more plus enough money allows only paying. An attacker with no generals
	/// may only pay, even without the money. Otherwise pay needs the toll, and a field battle needs
	/// at least 500 soldiers on both sides.
	/// </summary>
	public void GetOtherCityAct(MasterID master_id_attack, short city_id, out bool can_pay, out bool can_sf, out bool can_field, out bool can_city)
	{
		can_field = false;
		can_pay = false;
		can_sf = false;
		can_city = false;
		MasterData md = GetMasterData(master_id_attack);
		CityData ct = GetCityData(city_id);
		MasterID master_id = ct.m_owner;
		MasterData m = GetMasterData(master_id);
		// An unowned city has no master record, so friendship counts as absent.
		bool haveFriendship = (m != null && md.GetFriendship(m.id) >= 100);
		bool is_money_enough = (md.m_money >= ct.GetPassCost());
		if (ct.GetNumGen() == 0)
		{
			can_city = true;
			return;
		}
		if (is_money_enough && haveFriendship)
		{
			can_pay = true;
			return;
		}
		if (md.NumHaveGen() == 0)
		{
			can_pay = true;
			return;
		}
		can_pay = is_money_enough;
		can_sf = md.NumHaveGen() > 0;
		can_field = (can_sf && md.m_soldier >= 500 && md.NumHaveGen() > 0 && ct.m_soldier >= 500);
		can_city = (md.NumHaveGen() > 0 && md.m_soldier > 0);
	}

	/// <summary>
	/// Runs a duel of at most 29 recorded rounds between two generals and leaves the rounds in
	/// m_record_pk_list for playback. The winner is -1 for a draw or if no decision is reached.
	/// Attack power is weapon AP halved, or quartered when strlow, plus a quarter of HP. For
	/// example, weapon AP 100 and HP 100 give 50 + 25 = 75.
	/// </summary>
	public void MakePKRecord(short id_gen_att, short id_gen_def, bool is_att_strlow, bool is_def_strlow, out short id_gen_win, out int hp_att, out int hp_def)
	{
		GenData ga = get().GetGenData(id_gen_att);
		GenData gd = get().GetGenData(id_gen_def);
		hp_att = ga.m_hp;
		hp_def = gd.m_hp;
		int ap_att = ga.GetAPWithWeapon() / (is_att_strlow ? 4 : 2) + hp_att / 4;
		int ap_def = gd.GetAPWithWeapon() / (is_def_strlow ? 4 : 2) + hp_def / 4;
		int step_att = 0;
		int step_def = 0;
		id_gen_win = -1;
		m_record_pk_list.Clear();
		for (int round = 1; round <= 30; round++)
		{
			// deltaHP_def is the damage the defender deals, later taken from hp_att. The damage is
			// ap * roll(1..10) / 60 - 5, clamped to 0..20. For example, ap 75 gives 750 / 60 - 5 =
			// 7 on a roll of 10, but 0 on a roll of 4.
			int deltaHP_def = ap_def * UnityEngine.Random.Range(1, 11) / 60 - 5;
			int deltaHP_att = ap_att * UnityEngine.Random.Range(1, 11) / 60 - 5;
			if (deltaHP_def < 0)
			{
				deltaHP_def = 0;
			}
			else if (deltaHP_def > 20)
			{
				deltaHP_def = 20;
			}
			if (deltaHP_att < 0)
			{
				deltaHP_att = 0;
			}
			else if (deltaHP_att > 20)
			{
				deltaHP_att = 20;
			}
			// Round 30 stops before its damage is applied, so at most 29 rounds are recorded.
			if (round >= 30)
			{
				break;
			}
			// From round 11, attack power is recomputed from current HP, so a wounded side
			// weakens.
			if (round > 10)
			{
				ap_att = ga.GetAPWithWeapon() / (is_att_strlow ? 4 : 2) + hp_att / 4;
				ap_def = gd.GetAPWithWeapon() / (is_def_strlow ? 4 : 2) + hp_def / 4;
				// A side under 50 HP can lose outright. The chance is (AP gap in the other side's
				// favour + 500 / its own AP + 5) out of 30. For example, ap_att 50 and ap_def 60
				// give 10 + 10 + 5 = 25, about 83%. Only one side is tested per round, the
				// attacker first.
				if (hp_att < 50)
				{
					int win_def = ((ap_att < ap_def) ? (ap_def - ap_att) : 0);
					win_def += 500 / ap_att + 5;
					if (UnityEngine.Random.Range(0, 30) < win_def)
					{
						id_gen_win = gd.id;
						break;
					}
				}
				else if (hp_def < 50)
				{
					int win_att = ((ap_def < ap_att) ? (ap_att - ap_def) : 0);
					win_att += 500 / ap_def + 5;
					if (UnityEngine.Random.Range(0, 30) < win_att)
					{
						id_gen_win = ga.id;
						break;
					}
				}
				// Separately, the stronger side wins with a chance equal to the AP gap in percent.
				// For example, a gap of 10 gives 10% per round.
				if (ap_att < ap_def)
				{
					int win_def2 = ap_def - ap_att;
					if (UnityEngine.Random.Range(0, 100) < win_def2)
					{
						id_gen_win = gd.id;
						break;
					}
				}
				else if (ap_def < ap_att)
				{
					int win_att2 = ap_att - ap_def;
					if (UnityEngine.Random.Range(0, 100) < win_att2)
					{
						id_gen_win = ga.id;
						break;
					}
				}
			}
			// Only a hit more than 3 points larger moves the step counters, in opposite
			// directions. A side pushed to -5 loses.
			if (deltaHP_def > deltaHP_att + 3)
			{
				step_def++;
				step_att--;
			}
			else if (deltaHP_att > deltaHP_def + 3)
			{
				step_att++;
				step_def--;
			}
			hp_att -= deltaHP_def;
			hp_def -= deltaHP_att;
			RecordPK record_pk = new RecordPK
			{
				hp_att = hp_att,
				hp_def = hp_def,
				step_att = step_att,
				step_def = step_def
			};
			m_record_pk_list.Add(record_pk);
			// When both fall to 0 HP in the same round, the duel ends with no winner.
			if (hp_att <= 0 && hp_def <= 0)
			{
				break;
			}
			if (hp_att <= 0)
			{
				id_gen_win = gd.id;
				return;
			}
			if (hp_def <= 0)
			{
				id_gen_win = ga.id;
				break;
			}
			if (step_att <= -5)
			{
				id_gen_win = gd.id;
				break;
			}
			if (step_def <= -5)
			{
				id_gen_win = ga.id;
				break;
			}
		}
	}

	/// <summary>
	/// Resolves a field battle in one calculation rather than in rounds. Each side's tran is
	/// (master or city tran * 6 + terrain skill * 4 + iq + hp + tran) / 20, doubled by strup. AP is
	/// 3 * tran + the tran gap + weapon AP / 2 + a random 0..19, clamped to 0..500. Higher AP wins
	/// and a tie gives -1. Each side's soldier cost is the other side's AP.
	/// </summary>
	public void MakeFieldRecord(short id_gen_att, short id_gen_def, FieldLWWID lww, bool is_att_strup, bool is_def_strup, out short id_gen_win, out int cost_soldier_att, out int cost_soldier_def)
	{
		GenData ga = get().GetGenData(id_gen_att);
		GenData gd = get().GetGenData(id_gen_def);
		CityData cd = ((gd != null) ? get().GetCityData(gd.locate) : null);
		MasterData ma = get().GetMasterData(ga.work_id);
		MasterData md = ((gd != null) ? get().GetMasterData(gd.work_id) : null);
		id_gen_win = -1;
		// With no defending general, id_gen_def % 3 picks a generic enemy whose tran is 48, 55 or
		// 65.
		int emy_id = id_gen_def % 3;
		int enyTran;
		if (gd == null)
		{
			enyTran = emy_id switch
			{
				0 => 48, 
				1 => 55, 
				_ => 65, 
			};
		}
		else if (cd == null)
		{
			// A defender that is not in a city uses its master's tran; otherwise the city's tran
			// is used.
			enyTran = (md.m_tran * 6 + gd.GetFieldLWW(lww) * 4 + gd.m_iq + gd.m_hp + gd.m_tran) / 20;
		}
		else
		{
			enyTran = (cd.m_tran * 6 + gd.GetFieldLWW(lww) * 4 + gd.m_iq + gd.m_hp + gd.m_tran) / 20;
		}
		int myTran = (ma.m_tran * 6 + ga.GetFieldLWW(lww) * 4 + ga.m_iq + ga.m_hp + ga.m_tran) / 20;
		if (is_def_strup)
		{
			enyTran *= 2;
		}
		if (is_att_strup)
		{
			myTran *= 2;
		}
		int ap_att;
		int ap_def;
		if (gd == null)
		{
			ap_att = myTran * 3 + (myTran - enyTran) + ga.GetAPWithWeapon() / 2 + UnityEngine.Random.Range(0, 20);
			// The generic enemy's weapon term is (100 - emy_id * 10) / 2, that is 50, 45 or 40.
			ap_def = enyTran * 3 + (enyTran - myTran) + (100 - emy_id * 10) / 2 + UnityEngine.Random.Range(0, 20);
		}
		else
		{
			ap_att = myTran * 3 + (myTran - enyTran) + ga.GetAPWithWeapon() / 2 + UnityEngine.Random.Range(0, 20);
			ap_def = enyTran * 3 + (enyTran - myTran) + gd.GetAPWithWeapon() / 2 + UnityEngine.Random.Range(0, 20);
		}
		if (ap_att > 500)
		{
			ap_att = 500;
		}
		if (ap_def > 500)
		{
			ap_def = 500;
		}
		if (ap_att < 0)
		{
			ap_att = 0;
		}
		if (ap_def < 0)
		{
			ap_def = 0;
		}
		if (ap_att != ap_def)
		{
			id_gen_win = ((ap_att <= ap_def) ? id_gen_def : id_gen_att);
		}
		cost_soldier_att = ap_def;
		cost_soldier_def = ap_att;
	}

	/// <summary>
	/// Resolves a city siege from average general scores and soldier counts. It returns only the
	/// winner and each side's losses, so the city's soldiers and att_soldier outside the method are
	/// unchanged. The general averages are taken only when the first listed id is 0 or more, and
	/// are otherwise 0.
	/// </summary>
	public void MakeAttCityRecord(MasterData mdata_att, short city_id, FieldLWWID lww, short[] att_gen_id, int att_soldier, bool defCityBase, bool is_wall_down, bool is_wall_up, out MasterID id_master_win, out int cost_soldier_att, out int cost_soldier_def)
	{
		CityData cd = get().GetCityData(city_id);
		id_master_win = MasterID.Null;
		int num_gen_att = 0;
		int num_gen_def = 0;
		int gen_sum = 0;
		int gen_sum_def = 0;
		for (int ti = 0; ti < att_gen_id.Length; ti++)
		{
			GenData gd = get().GetGenData(att_gen_id[ti]);
			if (gd != null)
			{
				gen_sum += gd.GetFieldLWW(lww) * 4 + gd.m_iq + gd.m_hp + gd.m_tran;
				num_gen_att++;
			}
		}
		if (att_gen_id[0] >= 0)
		{
			gen_sum /= num_gen_att;
		}
		else
		{
			gen_sum = 0;
		}
		int ap_att = mdata_att.m_tran * 6 + gen_sum;
		for (int i = 0; i < cd.m_gen_list.Length; i++)
		{
			GenData gc = get().GetGenData(cd.m_gen_list[i]);
			if (gc != null)
			{
				gen_sum_def += gc.GetFieldLWW(lww) * 4 + gc.m_iq + gc.m_hp + gc.m_tran;
				num_gen_def++;
			}
		}
		if (cd.m_gen_list[0] >= 0)
		{
			gen_sum_def /= num_gen_def;
		}
		else
		{
			gen_sum_def = 0;
		}
		int tran_def = cd.m_tran * 6 + gen_sum_def;
		int ap_def;
		// Outside the city base both powers are divided by 20. At the base the attacker is scaled
		// by (100 + total trap attack) / 2000, and the defender by (100 + (level + 1) * 20, plus
		// 50 with construct 0) / 2000. For example, tran_def 1000 at level 2 with construct 0
		// gives 1000 * 210 / 2000 = 105.
		if (!defCityBase)
		{
			ap_def = tran_def / 20;
			ap_att = ap_att / 20;
		}
		else
		{
			int trap_add = 0;
			for (int j = 0; j < mdata_att.m_trap_use_idx.Length; j++)
			{
				TrapData trap = mdata_att.GetUseTrapData(j);
				if (trap != null)
				{
					trap_add += trap.m_attack;
				}
			}
			ap_att = ap_att * (100 + trap_add) / 2000;
			ap_def = tran_def * (100 + (cd.GetLevel() + 1) * 20 + (cd.has_construct[0] ? 50 : 0)) / 2000;
			// A lowered wall halves defence and a raised wall doubles it. Both apply if both flags
			// are set.
			if (is_wall_down)
			{
				ap_def /= 2;
			}
			if (is_wall_up)
			{
				ap_def *= 2;
			}
		}
		int soldier_att = att_soldier;
		int soldier_def = cd.m_soldier;
		int ap_gen_att = 0;
		int ap_gen_def = 0;
		for (int k = 0; k < att_gen_id.Length; k++)
		{
			GenData gen = get().GetGenData(att_gen_id[k]);
			if (gen != null)
			{
				ap_gen_att += gen.GetAPWithWeapon();
			}
		}
		for (int l = 0; l < cd.m_gen_list.Length; l++)
		{
			GenData gen = get().GetGenData(cd.m_gen_list[l]);
			if (gen != null)
			{
				ap_gen_def += gen.GetAPWithWeapon();
			}
		}
		// Above 100000 soldiers the count is processed in units of a thousandth, keeping ap *
		// soldiers small. For example, 250000 soldiers give unit 250 and 1000 units.
		int unit_def;
		if (soldier_def > 100000)
		{
			unit_def = soldier_def / 1000;
		}
		else
		{
			unit_def = 1;
		}
		int unit_att;
		if (soldier_att > 100000)
		{
			unit_att = soldier_att / 1000;
		}
		else
		{
			unit_att = 1;
		}
		int loss_def;
		int loss_att;
		// Off the base, each side loses enemy AP * soldiers * 5 / 1000, plus the enemy generals'
		// total weapon AP, plus a random 0..99. At the base the attacker inflicts only 2 / 1000,
		// while the defender inflicts 6 / 1000 plus a quarter of its soldiers.
		if (!defCityBase)
		{
			loss_def = ap_att * (soldier_att / unit_att) * 5 / 1000 * unit_att + ap_gen_att + UnityEngine.Random.Range(0, 100);
			loss_att = ap_def * (soldier_def / unit_def) * 5 / 1000 * unit_def + ap_gen_def + UnityEngine.Random.Range(0, 100);
		}
		else
		{
			loss_def = ap_att * (soldier_att / unit_att) * 2 / 1000 * unit_att + ap_gen_att + UnityEngine.Random.Range(0, 100);
			loss_att = ap_def * (soldier_def / unit_def) * 6 / 1000 * unit_def + ap_gen_def + UnityEngine.Random.Range(0, 100) + soldier_def / 4;
		}
		// Losses are capped at each side's current soldiers.
		if (loss_att > att_soldier)
		{
			loss_att = att_soldier;
		}
		if (loss_def > cd.m_soldier)
		{
			loss_def = cd.m_soldier;
		}
		att_soldier -= loss_att;
		int num_def_new = cd.m_soldier - loss_def;
		// The side with more soldiers left wins. Equal counts leave MasterID.Null.
		if (att_soldier != num_def_new)
		{
			id_master_win = ((att_soldier > num_def_new) ? mdata_att.id : cd.m_owner);
		}
		cost_soldier_att = loss_att;
		cost_soldier_def = loss_def;
	}

	/// <summary>
	/// Scans all cities for one at that packed map position and returns its id, or -1 if none is
	/// there.
	/// </summary>
	public short FindCityData(int map_pos)
	{
		foreach (KeyValuePair<short, CityData> pair in city_info)
		{
			if (map_pos == pair.Value.map_pos)
			{
				return pair.Key;
			}
		}
		return -1;
	}

	/// <summary>
	/// This and the getters below return null for an unknown id instead of throwing.
	/// </summary>
	public MasterData GetMasterData(MasterID id)
	{
		if (!master_info.ContainsKey(id))
		{
			return null;
		}
		return master_info[id];
	}

	public GenData GetGenData(short id)
	{
		if (!gen_info.ContainsKey(id))
		{
			return null;
		}
		return gen_info[id];
	}

	public CityData GetCityData(short id)
	{
		if (!city_info.ContainsKey(id))
		{
			return null;
		}
		return city_info[id];
	}

	public WeaponData GetWeaponData(short id)
	{
		if (!weapon_info.ContainsKey(id))
		{
			return null;
		}
		return weapon_info[id];
	}

	public TrapData GetTrapData(short id)
	{
		if (!trap_info.ContainsKey(id))
		{
			return null;
		}
		return trap_info[id];
	}

	public MethodData GetMethodData(short id)
	{
		if (!method_info.ContainsKey(id))
		{
			return null;
		}
		return method_info[id];
	}

	public BookData GetBookData(short id)
	{
		if (!book_info.ContainsKey(id))
		{
			return null;
		}
		return book_info[id];
	}

	/// <summary>
	/// For example, r_day 400 gives year y_start + 1, month 400 / 30 % 12 + 1 = 2 and day 400 % 30
	/// + 1 = 11.
	/// </summary>
	public static void GetGameDate(int y_start, int r_day, out int year, out int month, out int day)
	{
		year = y_start + r_day / 360;
		month = r_day / 30 % 12 + 1;
		day = r_day % 30 + 1;
	}

	/// <summary>
	/// Returns a fixed title for chapters 1..4 and an empty string otherwise.
	/// </summary>
	public static string GetChapName(int id_chap)
	{
		return id_chap switch
		{
			4 => "富甲天下", 
			3 => "一統中原", 
			2 => "群雄割據", 
			1 => "黃巾之亂", 
			_ => "", 
		};
	}

	/// <summary>
	/// Returns 0 for an unknown chapter. InitGame calls it only for 1..4.
	/// </summary>
	public static int GetChapStartYear(int id_chap)
	{
		return id_chap switch
		{
			4 => 210, 
			3 => 208, 
			2 => 197, 
			1 => 184, 
			_ => 0, 
		};
	}

	/// <summary>
	/// Returns true as soon as any master is flagged is_auto.
	/// </summary>
	public bool IsHaveComputer()
	{
		foreach (KeyValuePair<MasterID, MasterData> pair in master_info)
		{
			if (pair.Value.is_auto)
			{
				return true;
			}
		}
		return false;
	}

	public void AddAllGeneralHP()
	{
		foreach (KeyValuePair<short, GenData> pair in gen_info)
		{
			GenData g = pair.Value;
			// Dead generals (location Locate_DIE, -2) do not recover HP.
			if (g.locate != GenData.Locate_DIE)
			{
				// Range's int maximum is exclusive, so the gain is 2 to 4.
				g.AddHp(UnityEngine.Random.Range(2, 5));
			}
		}
	}

	/// <summary>
	/// Runs the monthly update in order. It first resets each master's monthly counters so the sums
	/// cover this month only, then applies city income, recruits and population to owned cities.
	/// Next it gives experience to employed, placed generals, and last adds bank interest.
	/// </summary>
	public void OnMonthOver()
	{
		foreach (KeyValuePair<MasterID, MasterData> pair in master_info)
		{
			MasterData master = pair.Value;
			master.month_add_tax = 0;
			master.month_add_soldier = 0;
			master.month_add_bankmoney = 0;
		}
		foreach (KeyValuePair<short, CityData> pair in city_info)
		{
			CityData c = pair.Value;
			if (c.m_owner == MasterID.Null)
			{
				continue;
			}
			MasterData m = GetMasterData(c.m_owner);
			// Net tax can be negative when a city's outgoings exceed its tax.
			int net_tax = c.GetCityTax() - c.GetCityOut();
			c.AddMoney(net_tax, check_lv: true);
			m.month_add_tax += net_tax;
			c.CalCityTran();
			int recruit = c.GetCityRecruit();
			c.AddSoldier(recruit);
			m.month_add_soldier += recruit;
			c.AddPeople(c.GetCityPopRate(), true);
			// A city with construct 5 gives each of its generals 0 or 1 iq.
			if (c.has_construct[5])
			{
				for (int i = 0; i < c.m_gen_list.Length; i++)
				{
					GenData gen = GetGenData(c.m_gen_list[i]);
					if (gen != null)
					{
						gen.AddAttIq(UnityEngine.Random.Range(0, 2));
					}
				}
			}
		}
		foreach (KeyValuePair<short, GenData> pair in gen_info)
		{
			GenData g = pair.Value;
			// Generals need a master and a location of 0 or more to gain 3 to 5 exp, so dead or
			// unplaced generals gain none.
			if (g.work_id != MasterID.Null && g.locate >= 0)
			{
				g.AddExp(UnityEngine.Random.Range(3, 6));
			}
		}
		foreach (KeyValuePair<MasterID, MasterData> pair in master_info)
		{
			MasterData master = pair.Value;
			// Divides before multiplying, so balances under 100 earn nothing. For example, 12345
			// at rate 10 gives 123 * 10 = 1230.
			int bankm = master.bank_money / 100 * bank_rate;
			master.bank_money += bankm;
			// The balance is capped at 99999999, and the reported gain shrinks to the amount
			// actually added.
			if (master.bank_money > 99999999)
			{
				bankm -= master.bank_money - 99999999;
				master.bank_money = 99999999;
			}
			master.month_add_bankmoney = bankm;
		}
	}

	public static string GetMasterPhotoPath(MasterID id)
	{
		// Prefixes "0" to id + 1, so id 0 gives "Images/mhead/01".
		return "Images/mhead/0" + (int)(id + 1);
	}

	public static string GetMasterBigPhotoPath(MasterID id)
	{
		return "Images/mbighead/0" + (int)(id + 1);
	}

	public static string GetMountPhotoPath()
	{
		return "Images/mbighead/05";
	}

	public static string GetGenPhotoPath(short id)
	{
		// Pads to two digits. For example, id 4 gives "05" and id 14 gives "15".
		int i = id + 1;
		return "Images/genhead/" + ((i < 10) ? "0" : "") + i;
	}

	private static List<string> m_table_city_name;

	/// <summary>
	/// The image index is the name's position in the static table, padded to three digits, so index
	/// 7 gives "name_007". An unknown name gives an empty string.
	/// </summary>
	public static string GetCityNameImgPath(string city_name)
	{
		int idx = m_table_city_name.IndexOf(city_name);
		if (idx < 0)
		{
			return "";
		}
		return "Images/cityname/name_" + ((idx < 100) ? "0" : "") + ((idx < 10) ? "0" : "") + idx;
	}

	public static string GetStoreImgPath(StoreID id_store)
	{
		int idx = (int)id_store;
		// Uses the same three-digit padding as the city name images.
		return "Images/special/special_" + ((idx < 100) ? "0" : "") + ((idx < 10) ? "0" : "") + idx;
	}

	/// <summary>
	/// Fills the city name table once, before any static member is used. Insertion order sets each
	/// name's image index, so reordering these entries changes which image is shown.
	/// </summary>
	static GameData()
	{
		List<string> table = new List<string>();
		table.Add("南皮");
		table.Add("北平");
		table.Add("代縣");
		table.Add("太原");
		table.Add("安定");
		table.Add("武威");
		table.Add("平原");
		table.Add("洛陽");
		table.Add("弘農");
		table.Add("長安");
		table.Add("天水");
		table.Add("北海");
		table.Add("陳留");
		table.Add("許昌");
		table.Add("南陽");
		table.Add("漢中");
		table.Add("陰平");
		table.Add("下邳");
		table.Add("徐州");
		table.Add("譙郡");
		table.Add("汝南");
		table.Add("新野");
		table.Add("上庸");
		table.Add("巴西");
		table.Add("襄陽");
		table.Add("巴東");
		table.Add("梓潼");
		table.Add("成都");
		table.Add("壽春");
		table.Add("吳郡");
		table.Add("建業");
		table.Add("廬江");
		table.Add("江夏");
		table.Add("江陵");
		table.Add("江洲");
		table.Add("長沙");
		table.Add("武陵");
		table.Add("永安");
		table.Add("建寧");
		table.Add("鄱陽");
		table.Add("豫章");
		table.Add("桂陽");
		table.Add("零陵");
		table.Add("廬陵");
		m_table_city_name = table;
	}

	public static int option_gamespeed
	{
		get
		{
			// Defaults to 5 when unset, the middle of the 0..10 range the wait tables accept.
			return PlayerPrefs.GetInt("option_gamespeed", 5);
		}
		set
		{
			PlayerPrefs.SetInt("option_gamespeed", value);
		}
	}

	public static int option_msgspeed
	{
		get
		{
			return PlayerPrefs.GetInt("option_msgspeed", 5);
		}
		set
		{
			PlayerPrefs.SetInt("option_msgspeed", value);
		}
	}

	public static bool option_showbattle
	{
		get
		{
			if (IsFastMode)
			{
				return false;
			}
			// Stored as 1 or 0 and defaults to on.
			return PlayerPrefs.GetInt("option_showbattle", 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt("option_showbattle", value ? 1 : 0);
		}
	}

	public static bool option_showpc
	{
		get
		{
			if (IsFastMode)
			{
				return false;
			}
			return PlayerPrefs.GetInt("option_showpc", 1) > 0;
		}
		set
		{
			PlayerPrefs.SetInt("option_showpc", value ? 1 : 0);
		}
	}

	/// <summary>
	/// True only when the current culture name is exactly zh-CN or zh-SG.
	/// </summary>
	public static bool area_lang_cn
	{
		get
		{
			CultureInfo currentCulture = CultureInfo.CurrentCulture;
			if (!currentCulture.Name.Equals("zh-CN"))
			{
				return currentCulture.Name.Equals("zh-SG");
			}
			return true;
		}
	}

	public static bool option_lang_cn
	{
		get
		{
			// On first read, the culture-based default is saved, so later reads keep that value
			// even if the culture changes.
			if (!PlayerPrefs.HasKey("option_lang_cn"))
			{
				bool lang_cn = area_lang_cn;
				option_lang_cn = lang_cn;
				return lang_cn;
			}
			return PlayerPrefs.GetInt("option_lang_cn", 0) > 0;
		}
		set
		{
			PlayerPrefs.SetInt("option_lang_cn", value ? 1 : 0);
		}
	}

	public static float GetMsgWaitTime()
	{
		if (IsFastMode)
		{
			return 0f;
		}
		// Higher settings wait less. Out-of-range settings are clamped to the ends, and the
		// default 5 gives 1.5 seconds.
		float[] table = new float[11]
		{
			3f, 2.7f, 2.4f, 2.1f, 1.8f, 1.5f, 1.3f, 1.1f, 0.9f, 0.7f,
			0.5f
		};
		int idx = option_msgspeed;
		if (idx < 0)
		{
			idx = 0;
		}
		else if (idx >= table.Length)
		{
			idx = table.Length - 1;
		}
		return table[idx];
	}

	public static float GetMasterGoWaitTime()
	{
		if (IsFastMode)
		{
			return 0f;
		}
		// Works the same way as GetMsgWaitTime, with the default 5 giving 0.2 seconds per step.
		float[] table = new float[11]
		{
			0.3f, 0.28f, 0.26f, 0.24f, 0.22f, 0.2f, 0.19f, 0.18f, 0.17f, 0.16f,
			0.15f
		};
		int idx = option_gamespeed;
		if (idx < 0)
		{
			idx = 0;
		}
		else if (idx >= table.Length)
		{
			idx = table.Length - 1;
		}
		return table[idx];
	}

	/// <summary>
	/// Grows with the chapter: chapter 1 gives 0 and chapter 4 gives 1.
	/// </summary>
	public float Computer_hard => (float)(m_id_chap - 1) / 3f;

	public static void PlaySound(int id)
	{
		if (!IsFastMode)
		{
			// Pads to two digits, so id 7 gives "Sounds/M07".
			string path_file_sound = "Sounds/M" + ((id < 10) ? "0" : "") + id;
			SoundController.get().PlaySound(path_file_sound);
		}
	}

	public static void PlayMusic(int id)
	{
		if (!IsFastMode)
		{
			// Pads to two digits, so id 7 gives "Musics/FJ-07".
			string path_file_music = "Musics/FJ-" + ((id < 10) ? "0" : "") + id;
			MusicController.get().PlayMusic(path_file_music, true);
		}
	}

	/// <summary>
	/// Sound ids that the scripts hand to PlaySound.
	/// </summary>
	public static class SoundID
	{
		public const int endLv = 10;
	}

	public enum MUSIC
	{
		ATTCITY = 7
	}

	public enum SOUND
	{
		MARCH = 24
	}

	/// <summary>
	/// Zero or a negative time stops the music at once, while a positive time passes that duration
	/// to StopSmooth.
	/// </summary>
	public static void StopMusic(float smoothTime = 0f)
	{
		if (smoothTime <= 0f)
		{
			MusicController.get().Stop();
		}
		else
		{
			MusicController.get().StopSmooth(smoothTime);
		}
	}
}
