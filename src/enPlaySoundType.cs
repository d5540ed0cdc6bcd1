/// <summary>
/// Sound ids for GameData.PlaySound (Sounds/Mnn).
/// </summary>
public static class enPlaySoundType
{
	public const int Dice = 3;
}
