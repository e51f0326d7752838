/// <summary>
/// Two choices: Base64 is the zero value, and Rijndael is 1.
/// </summary>
public enum EncodingType
{
	Base64,
	Rijndael,
}
