/// <summary>
/// Values follow declaration order, and PassCost is the last one, 8.
/// </summary>
public enum SortWayCity {
	Name,//依城池名稱排序
	Leader,//依城主名稱排序
	Master,//依城主黨派排序
	Level,//依城池等級排序
	NumGen,//依據武將數量排序
	Soldier,//依據兵力排序
	Money,//依據金額排序
	People,//依據人口排序
    PassCost//依過路費
}
