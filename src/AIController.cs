// 電腦玩家
public class AIController
{
	/// <summary>
	/// Seconds that a computer player's choice stays on screen before its box closes.
	/// </summary>
	public static float m_time_wait = 1f;
}
