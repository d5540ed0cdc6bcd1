/// <summary>
/// The numbered comments give the 0..2 action codes for the rob, battle and occupy branches.
/// </summary>
public enum CityActID {
	AttSelectAct,//攻城媒介方法
	AttPay,
	AttSF,//0:搶劫
	AttField,//1:戰鬥
	AttCity,//2:佔領
	AttSelectSfGen,//攻城(搶劫)選將
	DefSelectSfAct,
	DefSelectSfGen,//守城(搶劫)選將
	AttSelectFieldGen,//攻城(戰鬥)選將
	DefSelectFieldAct,
	DefSelectFieldGen,//守城(戰鬥)選將
	AttSelectCityGen,
	DefSelectCityAct,
	DefSelectCityFight,
	DefSelectCityBase,
	End
}
