/// <summary>
/// Sound ids for GameData.PlaySound (Sounds/Mnn).
/// </summary>
public static class us_sound
{
	public const int Drum = 2;
}
