/// <summary>
/// Road item kinds; Null is set to -1, so Box, Twister and Begger take 0 to 2.
/// </summary>
public enum RoadItemID {
	Null = -1,
	Box,
	Twister,
	Begger,
}
