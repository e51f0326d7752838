/// <summary>
/// Thrown when the static data has no entry for what was asked.
/// </summary>
public class DataNotFoundException : System.Exception
{
	public DataNotFoundException()
	{
	}

	public DataNotFoundException(string message) : base(message)
	{
	}
}
