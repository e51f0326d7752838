/// <summary>
/// Indexes into the per-area array of platform_correction: play time factor first, then wait time.
/// </summary>
public enum DateType
{
	PLAYTIME,
	WAITTIME,
}
