using System;

/// <summary>
/// Values kept as bytes (the backing fields of the data classes). A value goes in and comes back
/// unchanged; a field never set reads as 0.
/// </summary>
public static class MemEnc
{
	/// <summary>
	/// Nothing to prepare: the bytes are the value's own.
	/// </summary>
	public static void Init()
	{
	}

	public static byte[] SetInt(int value)
	{
		return BitConverter.GetBytes(value);
	}

	public static int GetInt(byte[] data)
	{
		return data == null ? 0 : BitConverter.ToInt32(data, 0);
	}

	public static byte[] SetFloat(float value)
	{
		return BitConverter.GetBytes(value);
	}

	public static float GetFloat(byte[] data)
	{
		return data == null ? 0f : BitConverter.ToSingle(data, 0);
	}
}
