/// <summary>
/// Null is 0, so a default StoreID means no store.
/// </summary>
public enum StoreID{
	Null,
	Casino,
	Weapon,
	Method,
	Soldier,
	Mount,
	GetGen,// 2017/11/18 MOD 酒館以及水池 酒館為可以召募人才 水池是挖寶
	Heal,
	Book,
	Trap,
	Bank,
	Horse,
	Gym,
	King
}
