/// <summary>
/// Null is -1 for none and All is 999 for every faction, both outside the range of real ones.
/// </summary>
public enum MasterID {
	Null = -1,//黑幫
	LiuBe,
	SouSou,
	SonKen,
	DonChow,
	All = 999,//全部都在場
}
