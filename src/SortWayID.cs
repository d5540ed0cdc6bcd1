/// <summary>
/// Fourteen sort keys, numbered in declared order from Str (0) to Id (13).
/// </summary>
public enum SortWayID{
	Str,
	Iq,
	Tran,
	WarGround,
	WarTree,
	WarWater,
	Hp,
	Lv,
	Exp,
	Locate,
	Weapon,
	Name,
	Master,
	Id
}
