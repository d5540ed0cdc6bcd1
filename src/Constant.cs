/// <summary>
/// Holds the number one as an int constant and as a float constant.
/// </summary>
public static class Constant
{
	public const int int_one = 1;
	public const float float_one = 1f;
}
