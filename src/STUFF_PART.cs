/// <summary>
/// The name is a prefix: STUFF_PART.S_ + "" is "S_".
/// </summary>
public enum STUFF_PART
{
	S_,
}
