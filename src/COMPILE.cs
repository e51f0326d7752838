/// <summary>
/// Two build targets; PRODUCT is 0, the value of an unset field.
/// </summary>
public enum COMPILE
{
	PRODUCT,
	AWS_DEV,
}
