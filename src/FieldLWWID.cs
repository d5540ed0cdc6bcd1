/// <summary>
/// Three battlefield terrain kinds, numbered Ground 0, Tree 1 and Water 2.
/// </summary>
public enum FieldLWWID {//戰場地形
	Ground,
	Tree,
	Water,
}
