using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Rijndael (the default 128-bit block) with the caller's key and IV; the text travels as Base64.
/// </summary>
public static class Crypto
{
	public static string EncryptString(string text, byte[] key, byte[] iv)
	{
		using (RijndaelManaged rm = new RijndaelManaged())
		using (ICryptoTransform enc = rm.CreateEncryptor(key, iv))
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(enc.TransformFinalBlock(data, 0, data.Length));
		}
	}

	public static string DecryptString(string text, byte[] key, byte[] iv)
	{
		using (RijndaelManaged rm = new RijndaelManaged())
		using (ICryptoTransform dec = rm.CreateDecryptor(key, iv))
		{
			byte[] data = Convert.FromBase64String(text);
			return Encoding.UTF8.GetString(dec.TransformFinalBlock(data, 0, data.Length));
		}
	}
}
