/// <summary>
/// One map: its tiles, row-major (index = row * 96 + col).
/// </summary>
public class MapDataStruct
{
	public ushort[] dataList = new ushort[GameData.map_size];
}
