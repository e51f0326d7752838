/// <summary>
/// Read from the shop data's "background" number; 0 is no badge.
/// </summary>
public enum BackgroundBadgeCode
{
	HighLight = 1,
}
