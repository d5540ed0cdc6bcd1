/// <summary>
/// Music ids for GameData.PlayMusic (Musics/FJ-nn).
/// </summary>
public static class us_music
{
	public const int Home = 1;
	public const int Map = 2;
}
