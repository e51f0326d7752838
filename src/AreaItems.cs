/// <summary>
/// 0 is no area (None, NONE and AREA_NONE are the same value); A_000n is n, the area index.
/// Names are the data keys and bundle names.
/// </summary>
public enum AreaItems
{
	NONE = 0,
	AREA_NONE = 0,
	None = 0,
	A_0001 = 1,
	A_0002 = 2,
	A_0003 = 3,
	A_0004 = 4,
	A_0005 = 5,
	A_0006 = 6,
	A_0007 = 7,
	A_0008 = 8,
	A_0009 = 9,
	A_0010 = 10,
	A_0011 = 11,
	A_0012 = 12,
	A_0013 = 13,
	A_0014 = 14,
	A_0015 = 15,
	A_0016 = 16,
	A_0017 = 17,
	A_0018 = 18,
	A_0019 = 19,
	A_0020 = 20,
	A_0021 = 21,
	Area_Test,
}
