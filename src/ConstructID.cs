/// <summary>
/// Order sets each value, so new entries belong at the end.
/// </summary>
public enum ConstructID {
	Wall,//城門
	Market,//商店
	Food,//兵糧
	Tran,//方法
	Soldier,//新兵
	Book,
}
