/// <summary>
/// 0 to 3: the costume data's "parts" number and the index of every per-part array.
/// </summary>
public enum CostumeParts
{
	DRESS,
	HAIR,
	EYE,
	DOLL,
}
