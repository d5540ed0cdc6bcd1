/// <summary>
/// Plain data record for one candidate AI action and its score.
/// </summary>
public class MethodAiParams
{
	public MasterID	id_my_master;
	public short	id_method;
	public int		pos_road;
	public short	id_gen;
	public MasterID	id_other_master;
	public short	id_my_city;
	public short	id_other_city;
	public int		score;
}// end class
