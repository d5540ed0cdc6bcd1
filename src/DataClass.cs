/*
 * Holds the game state for rulers, generals and cities, and the rules that change it; the ruler
 * and city classes read and write the shared GameData.get() instance. Ruler totals such as money,
 * soldiers, tax and recruits are not stored: they are recomputed on each call by scanning every
 * entry of city_info or gen_info for a matching owner or work_id. A general's locate ties the two
 * kinds of record together: it is a city id while the general sits in that city's m_gen_list,
 * Locate_Master while the general waits with the ruler, and Locate_DIE once dead. The fixed-size
 * id arrays use -1 for an empty slot, and most setters clamp a value into its range instead of
 * rejecting it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RecordPK{
	public int hp_att;
	public int hp_def;
	public int step_att;
	public int step_def;

}

public class MasterData{
	public MasterID id;
	public string name;
	public int m_money;
	public int m_soldier;
	public int m_fame;
	public int m_tran;
	public int bank_money;
	public int m_sleep;
	public int m_double_cost_day;//每次加倍的經過計時
	public bool is_auto;//勢力是否自動化
	public int m_order;//勢力行動順位
	public int map_pos;
	public int map_force_go_pos;
	public MapDir map_dir;
	public int m_walk_length;
	public int m_walk_time;
	public bool m_is_go_now;

	/// <summary>
	/// Set to -1 when the ruler has no teacher. SetGenGoDef, GenExit and GenData.AddHp reset it to
	/// -1 when the teacher is stationed in a city, defects or dies.
	/// </summary>
	public short id_teacher = -1;
	/// <summary>
	/// A key that is missing reads as 0 through GetFriendship. AddFriendship keeps values between 0
	/// and MAX_FAME, but SetFriendship stores any value it is given.
	/// </summary>
	public Dictionary<MasterID, int> friendShip = new Dictionary<MasterID, int>();
	public short[] m_id_weapon = new short[10];
	public short[] m_id_trap = new short[10];
	public short[] m_id_method = new short[10];
	/// <summary>
	/// Each entry is an index into m_id_trap rather than a trap id, and -1 means the slot is
	/// unused.
	/// </summary>
	public int[] m_trap_use_idx = new int[2];

	public const int MAX_FAME = 255;
	public const int MAX_SOLDIER = 99999999;
	public const int MAX_MONEY = 99999999;


	public int month_add_tax;
	public int month_add_soldier;
	public int month_add_bankmoney;


	/// <summary>
	/// Every slot starts at -1 because 0 is a valid id. With the default value of 0, a new ruler
	/// would appear to own item 0 in every slot.
	/// </summary>
	public MasterData(){
		for(int i = 0;i < m_id_weapon.Length;i++){
			m_id_weapon[i] = -1;
		}
		for(int i = 0;i < m_id_trap.Length;i++){
			m_id_trap[i] = -1;
		}
		for(int i = 0;i < m_id_method.Length;i++){
			m_id_method[i] = -1;
		}
		for(int i = 0;i < m_trap_use_idx.Length;i++){
			m_trap_use_idx[i] = -1;
		}
	}

	public int NumHaveCity(){
		int r = 0;

		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				r++;
			}
		}

		return r;
	}

	/// <summary>
	/// Counts only the generals waiting with the ruler (locate == Locate_Master). Generals
	/// stationed in a city are left out; NumTotalGen counts them as well.
	/// </summary>
	public int NumHaveGen(){
		int r = 0;

		foreach(var gen_item in GameData.get().gen_info){
			GenData gen_data = gen_item.Value;
			if(gen_data.work_id == this.id && gen_data.locate == GenData.Locate_Master){
				r++;
			}
		}
		return r;
	}

	public List<short> IDHaveGen(){
		List<short> r = new List<short>();
		foreach(var gen_item in GameData.get().gen_info){
			GenData gen_data = gen_item.Value;
			if(gen_data.work_id == this.id && gen_data.locate == GenData.Locate_Master){
				r.Add(gen_data.id);
			}
		}
		return r;
	}

	/// <summary>
	/// Adds the ruler's own purse, the bank and the treasury of every owned city.
	/// </summary>
	public int NumTotalMoney(){
		int r = this.m_money + this.bank_money;
		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				r += city_data.m_money;
			}
		}
		return r;
	}

	public int NumTotalSoldier(){
		int r = this.m_soldier;
		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				r += city_data.m_soldier;
			}
		}
		return r;
	}


	/// <summary>
	/// Averages tran weighted by soldier count. Example: the ruler has 1000 soldiers at 50 and one
	/// city has 3000 at 70, so (50000 + 210000) / 4000 = 65. The early return avoids dividing by
	/// zero when there are no soldiers at all.
	/// </summary>
	public int AvgTotalTran(){
		int cnt_soldier = NumTotalSoldier();
		if(cnt_soldier == 0){
			return 0;
		}
		float total = (float)this.m_soldier * this.m_tran;
		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				total += (float)city_data.m_soldier * city_data.m_tran;
			}
		}
		return Mathf.RoundToInt(total / cnt_soldier);
	}

	public int NumTotalGen(){
		int r = 0;

		foreach(var gen_item in GameData.get().gen_info){
			GenData gen_data = gen_item.Value;
			if(gen_data.work_id == this.id){
				r ++;
			}
		}

		return r;
	}


	public int GetTotalTax(){
		int r = 0;
		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				r += city_data.GetCityTax();
			}
		}
		return r;
	}

	public int GetTotalRecruit(){
		int r = 0;
		foreach(var city_item in GameData.get().city_info){
			CityData city_data = city_item.Value;
			if(city_data.m_owner == this.id){
				r += city_data.GetCityRecruit();
			}
		}
		return r;
	}

	public void SetTeacher(short id){
		this.id_teacher = id;
	}

	/// <summary>
	/// Draws random ids from 0 to 44 until one passes three checks: the id has method data, a roll
	/// from 0 to 10 is below its m_hitrate, and the ruler does not already own it. Only an id that
	/// passes all three is returned. A method whose m_hitrate is 11 or more always passes the roll.
	/// </summary>
	public short FindOneNewMethod(){
		while(true){
			short id_method = (short)UnityEngine.Random.Range(0, 45);
			MethodData method_data = GameData.get().GetMethodData(id_method);
			if(method_data == null){
				continue;
			}
			if(UnityEngine.Random.Range(0, 11) >= method_data.m_hitrate){
				continue;
			}
			bool is_have_method = false;
			for(int i = 0;i < this.m_id_method.Length;i++){
				short id_my_method = this.m_id_method[i];
				if(id_my_method < 0){
					continue;
				}
				if(id_method == id_my_method){
					is_have_method = true;
					break;
				}
			}
			if(is_have_method){
				continue;
			}
			return id_method;
		}
	}

	/// <summary>
	/// SortMethod runs first so that the count it produces matches the packed array.
	/// </summary>
	public short TeacherThinkMethod(){
		this.SortMethod();
		int count_method = this.GetNumMethod();
		if(this.id_teacher < 0){
			return -1;
		}
		// The roll is drawn from 0 to 199 and must not exceed m_iq - 80. Example: a teacher with
		// iq 130 succeeds on rolls 0 to 50, which is 51 chances in 200. At iq 80 or below the
		// teacher never succeeds.
		int idx_rand = UnityEngine.Random.Range(0, 200);
		GenData gen_data = GameData.get().GetGenData(this.id_teacher);
		if(gen_data.m_hp < 50){
			return -1;
		}
		if(gen_data.m_iq <= 80){
			return -1;
		}
		if(idx_rand > gen_data.m_iq - 80){
			return -1;
		}

		//目前仙術欄為滿
		if(count_method >= this.m_id_method.Length){
			return -1;
		}

		return this.FindOneNewMethod();
	}

	public int GetFriendship(MasterID id_master_target){
		if(!this.friendShip.ContainsKey(id_master_target)){
			return 0;
		}
		return this.friendShip[id_master_target];
	}

	public void AddFriendship(MasterID id_master_target, int addv){
		int new_friend = this.GetFriendship(id_master_target);
		new_friend += addv;
		if(new_friend < 0){
			new_friend = 0;
		}else if(new_friend > MasterData.MAX_FAME){
			new_friend = MasterData.MAX_FAME;
		}
		this.friendShip[id_master_target] = new_friend;
	}

	public void SetFriendship(MasterID id_master_target, int point_friend){
		this.friendShip[id_master_target] = point_friend;
	}

	/// <summary>
	/// All gold changes go through SetMoney, so the result always lies between 0 and MAX_MONEY.
	/// </summary>
	public void AddMoney(int addv){
		this.SetMoney(this.m_money + addv);
	}

	public void SetMoney(int setv){
		this.m_money = setv;
		if(this.m_money < 0){
			this.m_money = 0;
		}else if(this.m_money > MAX_MONEY){
			this.m_money = MAX_MONEY;
		}
	}

	public void AddSoldier(int addv){
		this.SetSoldier(this.m_soldier + addv);
	}

	public void SetSoldier(int setv){
		this.m_soldier = setv;
		if(this.m_soldier < 0){
			this.m_soldier = 0;
		}else if(this.m_soldier > MAX_SOLDIER){
			this.m_soldier = MAX_SOLDIER;
		}
	}

	public void AddTran(int addv){
		this.m_tran += addv;
		if(this.m_tran < 0){
			this.m_tran = 0;
		}else if(this.m_tran > 100){
			this.m_tran = 100;
		}
	}

	public void AddFame(int addv){
		this.m_fame += addv;
		if(this.m_fame < 0){
			this.m_fame = 0;
		}else if(this.m_fame > MAX_FAME){
			this.m_fame = MAX_FAME;
		}
	}

	/// <summary>
	/// Slots holding -1 are skipped, so the count does not depend on where the gaps are.
	/// </summary>
	public int GetNumWeapon(){
		int n = 0;
		for(int i = 0;i < this.m_id_weapon.Length;i++){
			if(this.m_id_weapon[i] < 0){
				continue;
			}
			n++;
		}
		return n;
	}
	public int GetNumTrap(){
		int n = 0;
		for(int i = 0;i < this.m_id_trap.Length;i++){
			if(this.m_id_trap[i] < 0){
				continue;
			}
			n++;
		}
		return n;
	}

	public int GetNumMethod(){
		int n = 0;
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] < 0){
				continue;
			}
			n++;
		}
		return n;
	}


	public WeaponData GetWeaponData(int idx){
		if(idx < 0 || idx >= this.m_id_weapon.Length){
			return null;
		}
		return GameData.get().GetWeaponData(this.m_id_weapon[idx]);
	}
	/// <summary>
	/// Returns true exactly when AddWeaponID would find a free slot. When every slot is full,
	/// AddWeaponID returns without storing the id.
	/// </summary>
	public bool GetWeaponIsHaveSpace(){
		for(int i = 0;i < this.m_id_weapon.Length;i++){
			if(this.m_id_weapon[i] < 0){
				return true;
			}
		}
		return false;
	}
	public void AddWeaponID(short id_weapon){
		for(int i = 0;i < this.m_id_weapon.Length;i++){
			if(this.m_id_weapon[i] < 0){
				this.m_id_weapon[i] = id_weapon;
				return;
			}
		}
	}
	/// <summary>
	/// Clears only the first slot holding the id, so duplicate ids are removed one per call.
	/// </summary>
	public void DelWeaponID(short id_weapon){
		for(int i = 0;i < this.m_id_weapon.Length;i++){
			if(this.m_id_weapon[i] == id_weapon){
				this.m_id_weapon[i] = -1;
				return;
			}
		}
	}

	public void DelWeaponIdx(int idx){
		if(idx < 0 || idx >= this.m_id_weapon.Length){
			return;
		}
		this.m_id_weapon[idx] = -1;
	}

	public TrapData GetTrapData(int idx){
		if(idx < 0 || idx >= this.m_id_trap.Length){
			return null;
		}
		return GameData.get().GetTrapData(this.m_id_trap[idx]);
	}
	public bool GetTrapIsHaveSpace(){
		for(int i = 0;i < this.m_id_trap.Length;i++){
			if(this.m_id_trap[i] < 0){
				return true;
			}
		}
		return false;
	}
	public void AddTrapID(short id_trap){
		for(int i = 0;i < this.m_id_trap.Length;i++){
			if(this.m_id_trap[i] < 0){
				this.m_id_trap[i] = id_trap;
				return;
			}
		}
	}
	public void DelTrapID(short id_trap){
		for(int i = 0;i < this.m_id_trap.Length;i++){
			if(this.m_id_trap[i] == id_trap){
				this.m_id_trap[i] = -1;
				return;
			}
		}
	}

	/// <summary>
	/// Clearing the trap slot is not enough: any m_trap_use_idx entry that points at this index is
	/// also reset. Otherwise GetUseTrapData would read an empty slot, or a different trap if
	/// AddTrapID later refills it.
	/// </summary>
	public void DelTrapIdx(int idx){
		if(idx < 0 || idx >= this.m_id_trap.Length){
			return;
		}
		this.m_id_trap[idx] = -1;
		for(int i = 0;i < this.m_trap_use_idx.Length;i++){
			if(this.m_trap_use_idx[i] == idx){
				this.m_trap_use_idx[i] = -1;
			}
		}
	}

	/// <summary>
	/// Follows two levels of indirection: the use slot gives a trap-slot index, and that index
	/// gives the trap id. If the use slot holds -1, GetTrapData returns null.
	/// </summary>
	public TrapData GetUseTrapData(int idx){
		if(idx < 0 || idx >= this.m_trap_use_idx.Length){
			return null;
		}
		int i = this.m_trap_use_idx[idx];
		return this.GetTrapData(i);
	}

	/// <summary>
	/// Consumes an equipped trap. Both the use slot and the trap slot it points to are emptied, and
	/// the index is range-checked before the second write.
	/// </summary>
	public void TrapBreak(int idx){
		if(idx < 0 || idx >= this.m_trap_use_idx.Length){
			return;
		}
		int i = this.m_trap_use_idx[idx];
		this.m_trap_use_idx[idx] = -1;
		if(i < 0 || i >= this.m_id_trap.Length){
			return;
		}
		this.m_id_trap[i] = -1;
	}

	public int GetTeacherIQ(){
		GenData teacher = GameData.get().GetGenData(this.id_teacher);
		if(teacher == null){
			return 0;
		}else{
			return teacher.m_iq;
		}
	}

	public MethodData GetMethodData(int idx){
		if(idx < 0 || idx >= this.m_id_method.Length){
			return null;
		}
		return GameData.get().GetMethodData(this.m_id_method[idx]);
	}
	public bool GetMethodIsHaveSpace(){
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] < 0){
				return true;
			}
		}
		return false;
	}
	/// <summary>
	/// Unlike the weapon and trap versions, every change to the method list ends with SortMethod.
	/// This keeps the owned ids packed at the front of the array.
	/// </summary>
	public void AddMethodID(short id_method){
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] < 0){
				this.m_id_method[i] = id_method;
				break;
			}
		}
		this.SortMethod();
	}
	public void DelMethodID(short id_method){
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] == id_method){
				this.m_id_method[i] = -1;
				break;
			}
		}
		this.SortMethod();
	}
	public void DelMethodIdx(int idx){
		if(idx < 0 || idx >= this.m_id_method.Length){
			return;
		}
		this.m_id_method[idx] = -1;
		this.SortMethod();		
	}
	public bool HasMethodID(short id_method){
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] == id_method){
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Moves every non-negative id left over the gaps while keeping their order. Example:
	/// [5,-1,7,-1,9] becomes [5,7,9,-1,-1]; at i=2 the offset is 1, so 7 moves to slot 1, and at
	/// i=4 the offset is 2, so 9 moves to slot 2.
	/// </summary>
	private void SortMethod(){
		int offset = 0;
		for(int i = 0;i < this.m_id_method.Length;i++){
			if(this.m_id_method[i] < 0){
				offset++;
				continue;
			}
			if(offset > 0){
				this.m_id_method[i-offset] = this.m_id_method[i];
				this.m_id_method[i] = -1;
			}
		}
	}

	

	/// <summary>
	/// Only generals waiting with the ruler can defect; stationed generals are never chosen. The
	/// chosen general's work_id changes but locate stays Locate_Master, so the general joins the
	/// new ruler's pool.
	/// </summary>
	public void GenExit( MasterID new_mid ){
		List<short> list_gen = new List<short>();
		foreach(var gen_item in GameData.get().gen_info){
			GenData gen_data = gen_item.Value;
			if(gen_data.work_id == this.id && gen_data.locate == GenData.Locate_Master){
				list_gen.Add(gen_data.id);
			}
		}
		if(list_gen.Count == 0){
			return;
		}

		short id_gen = list_gen[ UnityEngine.Random.Range(0, list_gen.Count) ];

		//先處理那個軍師跑掉，讓他不再任職
		if(id_gen == this.id_teacher){
			this.SetTeacher(-1);
		}

		GenData gen_data2 = GameData.get().GetGenData(id_gen);
		gen_data2.work_id = new_mid;
		MasterData master_data = GameData.get().GetMasterData(new_mid);
		GameData.get().AddGameMessage("@叛逃加入@陣營", gen_data2.name, master_data.name);

	}

	/// <summary>
	/// Owned cities are reset through DieCity, and each general in service is released with locate
	/// -1, which equals Locate_Master. The money and soldier fields are then set to -1. The
	/// clamping setters never go below 0, so IsDie recognises this state from those two values
	/// alone.
	/// </summary>
	public void MasterGameOver(){
		foreach(var p_city_data in GameData.get().city_info){
			CityData city_data = p_city_data.Value;
			if(city_data.m_owner == this.id){
				city_data.DieCity();
			}
		}
		foreach(var p_gen_data in GameData.get().gen_info){
			GenData gen_data = p_gen_data.Value;
			if(gen_data.work_id == this.id){
				gen_data.work_id = MasterID.Null;
				gen_data.locate = -1;
			}
		}
		this.SetTeacher(-1);
		this.m_money = -1;
		this.m_soldier = -1;
		this.m_tran = -1;
		this.m_fame = -1;
		for(int i = 0;i < this.m_id_weapon.Length;i++){
			this.m_id_weapon[i] = -1;
		}
		for(int i = 0;i < this.m_id_trap.Length;i++){
			this.m_id_trap[i] = -1;
		}
		for(int i = 0;i < this.m_id_method.Length;i++){
			this.m_id_method[i] = -1;
		}
		for(int i = 0;i < this.m_trap_use_idx.Length;i++){
			this.m_trap_use_idx[i] = -1;
		}
	}

	public bool IsDie(){
		return this.m_money == -1 && this.m_soldier == -1;
	}

}

/// <summary>
/// locate holds either a city id or one of the Locate_ constants below.
/// </summary>
public class GenData{
	public short id;
	public string name;
	public int m_str;
	public int m_iq;
	public int m_tran;
	public int war_ground;
	public int war_tree;
	public int war_water;
	public MasterID work_id;
	public MasterID hope_id;
	public short locate;
	
	
	/// <summary>
	/// Cumulative exp needed for each level, starting at 0. The exp cap of 9999 in AddExp is above
	/// the last entry, so level 20 can be reached.
	/// </summary>
	public static int[] exp_lv_list = new int[]{0, 80, 165, 257, 359, 473, 602, 748, 914, 1102, 1315, 1555, 1825, 2127, 2464, 2838, 3252, 3708, 4209, 4757, 5355};

	public const short Locate_DIE = -2;
	public const short Locate_Master = -1;



	public int m_exp;
	public int m_hp;

	public int flag_lvup_AddStr;
	public int flag_lvup_AddIq;
	public int flag_lvup_AddTran;

	public int m_begin_str;
	public int m_begin_iq;
	public int m_begin_tran;

	public const int MAX_ATT_VALUE = 255;

	public int GetLv(){

		// This returns the index before the first threshold that m_exp has not reached, so exp 0
		// to 79 is level 0. Exp at or beyond the last entry is the top level, 20.
		for(int i = 0;i < exp_lv_list.Length;i++){
			if(this.m_exp < exp_lv_list[i]){
				return i - 1;
			}
		}

		return exp_lv_list.Length - 1;
	}

	/// <summary>
	/// Returns the next threshold as text, for example "165" for exp 100. Once exp reaches the last
	/// entry there is no next threshold, so the result is empty.
	/// </summary>
	public string GetNextLvupExp(){
		for(int i = 0;i < exp_lv_list.Length;i++){
			if(this.m_exp < exp_lv_list[i]){
				return "" + exp_lv_list[i];
			}
		}
		return "";
	}

	/// <summary>
	/// Any value other than Ground or Tree falls through to the water stat.
	/// </summary>
	public int GetFieldLWW(FieldLWWID lww){
		if(lww == FieldLWWID.Ground){
			return this.war_ground;
		}else if(lww == FieldLWWID.Tree){
			return this.war_tree;
		}else{//水域
			return this.war_water;
		}
	}

	/// <summary>
	/// These stat adders cap only at MAX_ATT_VALUE, so a negative addv can push a stat below zero.
	/// </summary>
	public void AddAttStr(int addv){
		this.m_str += addv;
		if(this.m_str > MAX_ATT_VALUE){
			this.m_str = MAX_ATT_VALUE;
		}
	}

	public void AddAttIq(int addv){
		this.m_iq += addv;
		if(this.m_iq > MAX_ATT_VALUE){
			this.m_iq = MAX_ATT_VALUE;
		}
	}

	public void AddAttTran(int addv){
		this.m_tran += addv;
		if(this.m_tran > MAX_ATT_VALUE){
			this.m_tran = MAX_ATT_VALUE;
		}
	}

	public void AddLww(FieldLWWID lww, int addv){
		if(lww == FieldLWWID.Ground){
			this.war_ground += addv;
			if(this.war_ground > MAX_ATT_VALUE){
				this.war_ground = MAX_ATT_VALUE;
			}
		}else if(lww == FieldLWWID.Tree){
			this.war_tree += addv;
			if(this.war_tree > MAX_ATT_VALUE){
				this.war_tree = MAX_ATT_VALUE;
			}
		}else{//水域
			this.war_water += addv;
			if(this.war_water > MAX_ATT_VALUE){
				this.war_water = MAX_ATT_VALUE;
			}
		}
	}

	/// <summary>
	/// Stat gains are rolled only once per call, even if one large addv crosses several thresholds.
	/// The chosen amounts stay in the flag_lvup_ fields until ClearFlagLvup resets them.
	/// </summary>
	public void AddExp(int addv){

		int lv_origin = this.GetLv();

		this.m_exp += addv;
		if(this.m_exp > 9999){
			this.m_exp = 9999;
		}

		int lv_after = this.GetLv();
		//lv是否能提昇
		if(lv_after > lv_origin){
			// A starting stat above 70 adds an extra bonus of one point per 6. Example:
			// m_begin_str 100 gives (100-70)/6 = 5, and Random.Range(2,4) adds 2 or 3, so the gain
			// is 7 or 8. The upper bound is exclusive, which gives tran a gain of 2 to 4 on top of
			// its bonus.
			int str_add = (this.m_begin_str - 70)/6;
			int iq_add = (this.m_begin_iq - 70)/6;
			int tran_add = (this.m_begin_tran - 70)/6;
			if(str_add < 0){ str_add = 0;}
			if(iq_add < 0){ iq_add = 0;}
			if(tran_add < 0){ tran_add = 0;}


			this.flag_lvup_AddStr = str_add + UnityEngine.Random.Range(2,4);
			this.flag_lvup_AddIq = iq_add + UnityEngine.Random.Range(2,4);
			this.flag_lvup_AddTran = tran_add + UnityEngine.Random.Range(2,5);
			this.AddAttStr(this.flag_lvup_AddStr);
			this.AddAttIq(this.flag_lvup_AddIq);
			this.AddAttTran(this.flag_lvup_AddTran);
		}
	}

	public void ClearFlagLvup(){
		this.flag_lvup_AddStr = 0;
		this.flag_lvup_AddIq = 0;
		this.flag_lvup_AddTran = 0;
	}

	public const int max_hp = 200;

	/// <summary>
	/// The death branch runs only when hp goes from above 0 to 0, so later damage does not repeat
	/// it.
	/// </summary>
	public void AddHp(int addv){
		int hp_origin = this.m_hp;
		this.m_hp += addv;
		if(this.m_hp < 0){
			this.m_hp = 0;
		}else if(this.m_hp > GenData.max_hp){
			this.m_hp = GenData.max_hp;
		}
		if(this.m_hp<=0 && hp_origin>0){
			//陣亡了
			CityData city_data = GameData.get().GetCityData(this.locate);
			if(city_data != null){
				city_data.RemoveGen(this.id);
			}

			MasterData master_data = GameData.get().GetMasterData(this.work_id);
			if(master_data!=null && master_data.id_teacher == this.id){
				master_data.SetTeacher(-1);
			}

			GameData.get().AddGameMessage("@將軍不幸過世了！",this.name);

			this.locate = GenData.Locate_DIE;
			this.work_id = MasterID.Null;
		}
	}

	public short m_weapon = -1;
	/// <summary>
	/// Adds the weapon's m_add to m_str, capped at MAX_ATT_VALUE. When the weapon lookup returns
	/// null, m_str is used alone.
	/// </summary>
	public int GetAPWithWeapon(){
		WeaponData data = GameData.get().GetWeaponData(this.m_weapon);
		int r;
		if(data == null){
			r = this.m_str;
		}else{
			r = this.m_str + data.m_add;
		}
		if(r > MAX_ATT_VALUE){
			return MAX_ATT_VALUE;
		}
		return r;
	}

	public string GetWeaponName(){
		WeaponData data = GameData.get().GetWeaponData(this.m_weapon);
		if(data == null){
			return "";
		}
		return data.name;
	}
}

public class CityData{
	public short id;
	public string name;
	public byte level;//規模
	public int m_people;
	public int m_money;
	public int m_soldier;//兵量
	public int m_tran = 70;

	public MasterID m_owner;
	
	/// <summary>
	/// Indexed by the int value of ConstructID; GetCityOut and GetNameCon rely on the same
	/// ordering.
	/// </summary>
	public bool[] has_construct = new bool[6];//建物  可擴建的狀態
	public short[] m_gen_list = new short[]{ -1,-1,-1,-1,-1 };
	//0 - 大將軍(1)
	//1 - 軍師
	//2 - 外交(3)
	//3 - 治安
	//4 - 勸農(2)

	public MasterID m_empty_method_master;
	public int m_empty_method_day;

	public int map_pos;

	public const int MAX_CITY_PEOPLE = 99999999;
	public const int MAX_CITY_MONEY = 9999999;
	public const int MAX_CITY_SOLDIER = 9999999;

	public static string GetNameCon(ConstructID id){
		return GetNameCon((int)id);
	}
	/// <summary>
	/// There is no bounds check, so an index outside 0 to 5 throws IndexOutOfRangeException.
	/// </summary>
	public static string GetNameCon(int idx){
		string[] names = new string[]{"護城河", "市集", "糧倉", "練兵場", "兵營", "書院"};
		return names[idx];
	}




	/// <summary>
	/// Each cost is a base amount plus a share of the population, capped at 9999. Example: a Market
	/// with 1,000,000 people costs 10000 + 1500 = 11500, which is capped to 9999.
	/// </summary>
	public int GetConCost(ConstructID id){
		int r;
		switch( id ){
		case ConstructID.Book:
			r = this.m_people / 400 + 800;
			break;
		case ConstructID.Soldier:
			r = this.m_people / 200 + 2000;
			break;
		case ConstructID.Tran:
			r = this.m_people /300 + 1000;
			break;
		case ConstructID.Food:
			r = this.m_people /500 + 1500;
			break;
		case ConstructID.Market:
			r = this.m_people /100 + 1500;
			break;
		case ConstructID.Wall:
			r = this.m_people /350 + 2000;
			break;
		default:
			r = 0;
			break;
		}

		if( r > 9999 ){
			r = 9999;
		}

		return r;
	}


	/// <summary>
	/// Checks from the highest tier down, and a city must meet both the population and the money
	/// threshold. Example: 700,000 people with 3000 money fails tiers 4 to 2 on money and is level
	/// 1.
	/// </summary>
	public int GetLevel(){
		int[] people_level_list = new int[]{0, 100000, 300000, 600000, 1000000};
		int[] money_level_list = new int[]{0, 2000, 5000, 10000, 30000};
		for(int i = 4;i >= 0;i--){
			if(this.m_people >= people_level_list[i] && this.m_money >= money_level_list[i]){
				return i;
			}	
		}
		return 0;
	}

	public string GetNameLevel(){
		return GetNameLevel(this.GetLevel());
	}

	public static string GetNameLevel(int lv){
		string[] level_names = new string[]{ "鄉村", "縣城", "郡城", "都城", "王城" };
		if(lv < 0 || lv >= level_names.Length){
			return "";
		}
		return level_names[lv];
	}

	public int GetNumGen(){
		int r = 0;
		for(int i = 0;i < this.m_gen_list.Length;i++){
			if(this.m_gen_list[i] >= 0){
				r++;
			}
		}
		return r;
	}

	public int GetNumCon(){
		int r = 0;
		for(int i = 0;i < this.has_construct.Length; i++){
			if(this.has_construct[i] == true){
				r++;
			}
		}
		return r;
	}

	public string GetMasterName(){
		MasterData master_data = GameData.get().GetMasterData( this.m_owner );
		if(master_data == null){
			return "";
		}
		return master_data.name;
	}

	public string GetLeaderGenName(){
		GenData gen_data = GameData.get().GetGenData(this.m_gen_list[0]);
		if(gen_data == null){
			return "";
		}
		return gen_data.name;
	}

	/// <summary>
	/// Only the first 100,000 money counts, and construction 1 doubles that part. Example: 200,000
	/// people, 5000 money, construction 1 built and level 1 give 20 + 100 + 600 = 720.
	/// </summary>
	public int GetCityTax(){
		int real_money = this.m_money;
		if(real_money > 100000){
			real_money = 100000;
		}
		int r = this.m_people/10000 + real_money * (1 + Mathf.Min(1, (this.has_construct[1]?1:0))) / 100 + 200 * (this.GetLevel()+2);
		return r;
	}

	/// <summary>
	/// Returns 0 unless construction 4 is built. Example: 500,000 people without construction 1
	/// give 100 + 1000 = 1100, and with it 600. The leader's m_str times the level is then added.
	/// Above 10,000,000 people the division is done before the multiplication.
	/// </summary>
	public int GetCityRecruit(){
		if(!this.has_construct[4]){
			return 0;
		}
		int r = 100;
		if(this.m_people > 10000000){
			r += this.m_people / 1000 * (2 - (this.has_construct[1]?1:0));
		}else{
			r += this.m_people * (2 - (this.has_construct[1]?1:0)) / 1000;
		}
		if(this.m_gen_list[0]>=0){
			r += GameData.get().GetGenData(this.m_gen_list[0]).m_str * this.GetLevel();
		}
		return r;
	}

	/// <summary>
	/// The tran of up to five stationed generals is summed and scaled by 100 / soldiers. Example: a
	/// sum of 150 with 1000 soldiers adds 15. The bonus applies only when construction 3 is built
	/// and slot 0 is filled, and the result is capped at 100.
	/// </summary>
	public void CalCityTran(){
		int total_tran = 0;
		for(int i = 0;i < 5;i++){
			GenData gen_data = GameData.get().GetGenData(this.m_gen_list[i]);
			if(gen_data == null){
				continue;
			}
			total_tran += gen_data.m_tran;
		}
		//以武將平均值表示
		if(this.m_soldier > 0){
			total_tran = total_tran * 100 / this.m_soldier;
		} 

		//加勸農
		if(this.has_construct[3]){
			if(this.m_gen_list[0] >= 0){
				this.m_tran += total_tran;
			}
		}

		//確認最大不可超過100
		if(this.m_tran > 100){
			this.m_tran = 100;
		}
	}
	
	/// <summary>
	/// Upkeep is one hundredth of the cost of each built construction, plus 30 per stationed
	/// general, plus one per 100 soldiers.
	/// </summary>
	public int GetCityOut(){
		int r = 0;

		for(int i = 0;i < 6;i++){
			if(!this.has_construct[i]){
				continue;
			}
			r += this.GetConCost((ConstructID)i)/100;
		}
		r += this.GetNumGen() * 30 + this.m_soldier/100;

		return r;
	}

	/// <summary>
	/// Example: 200,000 people at level 1 give 200 + 12000 = 12200. With no constructions, fame 100
	/// and leader iq 80, the result is 12200 * 1180 / 1000 = 14396. Construction 2 raises the
	/// factor by 800 and construction 4 lowers it by 300.
	/// </summary>
	public int GetCityPopRate(){
		int master_fame;
		int gen_iq;
		if(this.m_gen_list[0] >= 0){
			gen_iq = GameData.get().GetGenData(this.m_gen_list[0]).m_iq;
		}else{
			gen_iq = 0;
		}
		if(this.m_owner != MasterID.Null){
			master_fame = GameData.get().GetMasterData(this.m_owner).m_fame;
		}else{
			master_fame = 0;
		}
		int offset = this.m_people/1000 + (this.GetLevel()+3) * 3000;

		return offset * (1000 + ((this.has_construct[2]?800:0) - (this.has_construct[4]?300:0)) + master_fame + gen_iq)/1000;
	}

	/// <summary>
	/// The level's base cost is multiplied by one plus the number of built constructions. Example:
	/// level 2 with two built gives 600 * 3 = 1800, before adding 100 per general and one per 10
	/// soldiers.
	/// </summary>
	public int GetPassCost(){
		int r = 0;
		for(int i = 0;i < 6;i++){
			if(this.has_construct[i]){
				r++;
			}
		}
		int[] values = new int[5]{200, 400, 600, 900, 1200};
		return values[this.GetLevel()] * (1+r) + this.GetNumGen() * 100 + this.m_soldier / 10;
	}

	/// <summary>
	/// Any current occupant of the slot is sent back to the ruler first. Then the new general's
	/// locate is set to this city, and the general stops being the ruler's teacher if it held that
	/// role, so one general cannot be both.
	/// </summary>
	public void SetGenGoDef(short id_gen, int idx){
		if(idx < 0 || idx >= this.m_gen_list.Length ){
			return;
		}
		if(this.m_gen_list[idx] >= 0){
			//先通知離職者
			this.SetGenOutDef(idx);
		}
		//進駐人員初始化
		this.m_gen_list[idx] = id_gen;
		GenData gen_data = GameData.get().GetGenData(id_gen);
		gen_data.locate = this.id;

		//確認主公手底下的軍師是不是此人
		//若是的話則離職
		MasterData master_data = GameData.get().GetMasterData(gen_data.work_id);
		if(master_data.id_teacher == gen_data.id){
			master_data.SetTeacher(-1);
		}
	}

	/// <summary>
	/// The slot is emptied even when no general data is found for the id it held.
	/// </summary>
	public void SetGenOutDef(int idx){
		if(idx < 0 || idx >= this.m_gen_list.Length){
			return;
		}
		GenData gen_data = GameData.get().GetGenData(this.m_gen_list[idx]);
		this.m_gen_list[idx] = -1;
		if(gen_data == null){
			return;
		}
		gen_data.locate = GenData.Locate_Master;
	}


	/// <summary>
	/// Every stationed general goes back to its ruler's pool; work_id is left unchanged.
	/// m_empty_method_day restarts at 0 for the new owner.
	/// </summary>
	public void ChangeCityOwner(MasterID new_mid){
		for(int i = 0;i < this.m_gen_list.Length;i++){
			GenData gen_data = GameData.get().GetGenData(this.m_gen_list[i]);
			this.m_gen_list[i] = -1;
			if(gen_data != null){
				gen_data.locate = GenData.Locate_Master;
			}
		}
		this.m_owner = new_mid;
		this.m_empty_method_day = 0;
	}

	/// <summary>
	/// check_lv is false, so dropping the money to 0 does not post a downgrade message.
	/// </summary>
	public void DieCity(){
		this.SetMoney(0, false);
		this.SetSoldier(0);
		this.m_owner = MasterID.Null;
		for(int i = 0;i < this.m_gen_list.Length;i++){
			GenData gen_data = GameData.get().GetGenData(this.m_gen_list[i]);
			this.m_gen_list[i] = -1;
			if(gen_data != null){
				gen_data.locate = GenData.Locate_Master;
			}
		}
	}

	/// <summary>
	/// Only the slot is cleared here; the general's locate is not changed. GenData.AddHp sets
	/// locate itself after calling this.
	/// </summary>
	public void RemoveGen(short id_remove){
		for(int i = 0;i < this.m_gen_list.Length;i++){
			if(this.m_gen_list[i] == id_remove){
				this.m_gen_list[i] = -1;
				return;
			}
		}
	}

	public void RemoveAllGen(){
		for(int i = 0;i < this.m_gen_list.Length;i++){
			GenData gen_data = GameData.get().GetGenData(this.m_gen_list[i]);
			if(gen_data != null){
				gen_data.locate = GenData.Locate_Master;
			}
			this.m_gen_list[i] = -1;
		}
	}

	public int GetTeacherIQ(){
		GenData teacher = GameData.get().GetGenData(this.m_gen_list[1]);
		if(teacher == null){
			return 0;
		}else{
			return teacher.m_iq;
		}
	}

	public void AddMoney(int addv, bool check_lv = true){
		this.SetMoney(this.m_money + addv, check_lv);
	}

	/// <summary>
	/// The level is measured before and after the money changes, so a change that crosses a
	/// threshold posts exactly one upgrade or downgrade message.
	/// </summary>
	public void SetMoney(int setv, bool check_lv = true){
		int origin_lv = this.GetLevel();
		this.m_money = setv;
		if(this.m_money < 0){
			this.m_money = 0;
		}else if(this.m_money > MAX_CITY_MONEY){
			this.m_money = MAX_CITY_MONEY;
		}
		int current_lv = this.GetLevel();
		if(check_lv){
			this.CheckLevelChange(origin_lv, current_lv);
		}
	}

	public void AddPeople(int addv, bool check_lv = true){
		this.SetPeople(this.m_people + addv, check_lv);
	}

	public void SetPeople(int setv, bool check_lv = true){
		int origin_lv = this.GetLevel();
		this.m_people = setv;
		if(this.m_people < 0){
			this.m_people = 0;
		}else if(this.m_people > MAX_CITY_PEOPLE){
			this.m_people = MAX_CITY_PEOPLE;
		}

		int current_lv = this.GetLevel();
		if(check_lv){
			this.CheckLevelChange(origin_lv, current_lv);
		}
	}

	public void CheckLevelChange(int lv_before, int lv_after){
		if(lv_after > lv_before){
			GameData.get().AddGameCityUpMessage("@從@升格為@。", this.name, GetNameLevel(lv_before), GetNameLevel(lv_after));
			return;
		}
		if(lv_after < lv_before){
			GameData.get().AddGameCityDownMessage("@從@降格為@。", this.name, GetNameLevel(lv_before), GetNameLevel(lv_after));
			return;
		}
	}

	public void AddSoldier(int addv){
		this.SetSoldier(this.m_soldier + addv);
	}

	public void SetSoldier(int setv){
		this.m_soldier = setv;
		if(this.m_soldier < 0){
			this.m_soldier = 0;
		}else if(this.m_soldier > MAX_CITY_SOLDIER){
			this.m_soldier = MAX_CITY_SOLDIER;
		}
	}

	public void AddTran(int addv){
		this.m_tran += addv;
		if(this.m_tran < 0){
			this.m_tran = 0;
		}else if(this.m_tran > 100){
			this.m_tran = 100;
		}
	}

	/// <summary>
	/// A positive addv moves gold from the ruler to the city, and a negative one moves it back. It
	/// is limited first by what the giver holds and then by the receiver's maximum. Example: ruler
	/// 500, city 100, addv 800 gives addv 500, leaving the city with 600 and the ruler with 0.
	/// </summary>
	public void MoveMoneyFromMaster(int addv, bool check_lv = true){
		MasterData master_data = GameData.get().GetMasterData(this.m_owner);
		if( addv > master_data.m_money ){
			addv = master_data.m_money;
		}else if(addv < -(this.m_money)){
			addv = -(this.m_money);
		}
		if(addv + this.m_money > MAX_CITY_MONEY){
			addv = MAX_CITY_MONEY - this.m_money;
		}else if(-addv + master_data.m_money > MasterData.MAX_MONEY){
			addv = master_data.m_money - MasterData.MAX_MONEY;
		}

		this.AddMoney(addv, check_lv);
		master_data.AddMoney( -addv );
	}

	/// <summary>
	/// Applies the same limits as MoveMoneyFromMaster. The receiving side's tran becomes the
	/// soldier-weighted blend computed by FindNewTran, and this must be done before SetSoldier
	/// changes the counts. Example: city 1000 at 60 receiving 1000 at 80 becomes 70.
	/// </summary>
	public void MoveSoldierFromMaster(int addv){
		MasterData master_data = GameData.get().GetMasterData(this.m_owner);
		if( addv > master_data.m_soldier ){
			addv = master_data.m_soldier;
		}else if(addv < -(this.m_soldier)){
			addv = -(this.m_soldier);
		}
		if(addv + this.m_soldier > MAX_CITY_SOLDIER){
			addv = MAX_CITY_SOLDIER - this.m_soldier;
		}else if(-addv + master_data.m_soldier > MasterData.MAX_SOLDIER){
			addv = master_data.m_soldier - MasterData.MAX_SOLDIER;
		}

		int soldier_origin_city = this.m_soldier;
		int soldier_origin_master = master_data.m_soldier;
		int soldier_after_city = soldier_origin_city + addv;
		int soldier_after_master = soldier_origin_master - addv;

		//計算新的士氣(tran)
		if(addv > 0){
			this.m_tran = CityData.FindNewTran(soldier_origin_city, this.m_tran, addv, master_data.m_tran);
		}else if(addv < 0){
			master_data.m_tran = CityData.FindNewTran(soldier_origin_master, master_data.m_tran, -addv, this.m_tran);
		}

		this.SetSoldier(soldier_after_city);
		master_data.SetSoldier(soldier_after_master);
	}

	/// <summary>
	/// Returns the weighted average of the two tran values, clamped to the range 0 to 100. When the
	/// combined count is 0 or less, it returns 0.
	/// </summary>
	public static int FindNewTran(int soldier_origin, int tran_origin, int soldier_add, int tran_add){
		if(soldier_origin + soldier_add <= 0){
			return 0;
		}
		// Products like soldier_origin * tran_origin would overflow int for very large armies, so
		// both counts are scaled down by the larger one / 1000 first. Example: origin 2,000,000
		// and add 500,000 give divisor 2000, so the counts become 1000 and 250 while keeping their
		// ratio.
		if(soldier_origin >= 1000000 || soldier_add >= 1000000){
			int divisor = Mathf.Max(soldier_origin, soldier_add) / 1000;
			soldier_origin = soldier_origin / divisor;
			soldier_add = soldier_add / divisor;
		}
		int result = Mathf.FloorToInt((soldier_origin * tran_origin + soldier_add * tran_add) / (soldier_origin + soldier_add));
		if(result < 0){
			result = 0;
		}else if(result > 100){
			result = 100;
		}
		return result;
	}
}
