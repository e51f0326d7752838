/*
 * Encrypts and decrypts strings with Rijndael in CBC mode, using a 256-bit key, 256-bit blocks and
 * ANSI X9.23 padding. The cipher is configured once in the static constructor. Text is UTF-8
 * encoded, encrypted and Base64 encoded, and decryption reverses those steps. One pair of methods
 * uses key and IV strings stored by SetKey and SetIv. The FromKey pair takes them per call, which
 * is the pair Config uses. Errors are swallowed: the stored-key pair returns null and the FromKey
 * pair returns the empty string. SHA-1 hex and plain Base64 helpers are included as well.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;

public class Crypt
{
	public static String szKey;
	public static String szIv;
	/// <summary>
	/// Shared by every call; each method creates its own transform from it.
	/// </summary>
	private static RijndaelManaged myRijndael;

	public Crypt()
	{
	}

	/// <summary>
	/// Only affects DecryptRJ256 and EncryptRJ256. The FromKey methods ignore the stored key.
	/// </summary>
	public static void SetKey(String key)
	{
		szKey = key;
	}

	public static void SetIv(String iv)
	{
		szIv = iv;
	}

	/// <summary>
	/// Returns null on any failure, such as a wrong key length, invalid Base64 or bad padding.
	/// </summary>
	public static String DecryptRJ256(String prm_text_to_decrypt)
	{
        try
        {
            String str = prm_text_to_decrypt;

            // With 256-bit key and block sizes, the UTF-8 bytes of both key and IV must be 32
            // bytes long, or creating the decryptor throws.
            byte[] bytes = Encoding.UTF8.GetBytes(szKey);
            byte[] numArray = Encoding.UTF8.GetBytes(szIv);
            ICryptoTransform d = Crypt.myRijndael.CreateDecryptor(bytes, numArray);

            byte[] strs = Convert.FromBase64String(str);
            // Plaintext is never longer than the ciphertext, so a buffer of the ciphertext's
            // length can hold it. Unused bytes stay zero.
            byte[] numArray1 = new byte[(int)strs.Length];

            MemoryStream r = new MemoryStream(strs);
            CryptoStream s = new CryptoStream(r, d, CryptoStreamMode.Read);

            // A single Read call fills the buffer from the decrypting stream.
            s.Read(numArray1, 0, (int)numArray1.Length);
            r.Close();
            s.Close();

            // Removes the leftover zero bytes, along with any NUL character inside the text
            // itself.
            String str1 = Encoding.UTF8.GetString(numArray1).Replace("\0", String.Empty);

            return str1;
        }
        catch (Exception exception)
        {
        }

        // Reached only when an exception was caught above.
        return null;

    }

    /// <summary>
    /// Same steps as DecryptRJ256 with explicit key and IV, but a failure yields the empty string
    /// instead of null.
    /// </summary>
    public static String DecryptRJ256FromKey(String prm_text_to_decrypt, String file_key, String file_iv)
    {
        try
        {
            String str = prm_text_to_decrypt;

            byte[] bytes = Encoding.UTF8.GetBytes(file_key);
            byte[] numArray = Encoding.UTF8.GetBytes(file_iv);
            ICryptoTransform d = Crypt.myRijndael.CreateDecryptor(bytes, numArray);

            byte[] strs = Convert.FromBase64String(str);
            byte[] numArray1 = new byte[(int)strs.Length];

            MemoryStream r = new MemoryStream(strs);
            CryptoStream s = new CryptoStream(r, d, CryptoStreamMode.Read);

            s.Read(numArray1, 0, (int)numArray1.Length);
            r.Close();
            s.Close();

            String str1 = Encoding.UTF8.GetString(numArray1).Replace("\0", String.Empty);

            return str1;
        }
        catch (Exception exception)
        {
        }
       
        return String.Empty;
    }

    /// <summary>
    /// Returns null on failure. With the empty key the static constructor sets, it fails until
    /// SetKey and SetIv supply 32-byte values.
    /// </summary>
    public static String EncryptRJ256(String prm_text_to_encrypt)
	{
        try
        {
            String str = prm_text_to_encrypt;
            byte[] bytes = Encoding.UTF8.GetBytes(szKey);
            byte[] numArray = Encoding.UTF8.GetBytes(szIv);
            ICryptoTransform e = Crypt.myRijndael.CreateEncryptor(bytes, numArray);
            MemoryStream m = new MemoryStream();
            CryptoStream c = new CryptoStream(m, e, CryptoStreamMode.Write);
            byte[] bytes1 = Encoding.UTF8.GetBytes(str);
            c.Write(bytes1, 0, (int)bytes1.Length);
            // Writes the final padded block; without it m.ToArray would miss the last block.
            c.FlushFinalBlock();
            byte[] array = m.ToArray();
            m.Close();
            c.Close();
            String str1 = Convert.ToBase64String(array);
            return str1;
        }
        catch (Exception exception)
        {
			
        }
        return null;
    }

    /// <summary>
    /// Same steps as EncryptRJ256 with explicit key and IV. Its output is the Base64 text
    /// DecryptRJ256FromKey expects.
    /// </summary>
    public static String EncryptRJ256FromKey(String prm_text_to_encrypt, String file_key, String file_iv)
    {
        try
        {
            String str = prm_text_to_encrypt;
            byte[] bytes = Encoding.UTF8.GetBytes(file_key);
            byte[] numArray = Encoding.UTF8.GetBytes(file_iv);

            ICryptoTransform e = Crypt.myRijndael.CreateEncryptor(bytes, numArray);

            MemoryStream m = new MemoryStream();
            CryptoStream c = new CryptoStream(m, e, CryptoStreamMode.Write);

            byte[] bytes1 = Encoding.UTF8.GetBytes(str);
            c.Write(bytes1, 0, (int)bytes1.Length);
            c.FlushFinalBlock();
            byte[] array = m.ToArray();

            m.Close();
            c.Close();

            String str1 = Convert.ToBase64String(array);

            return str1;
        }
        catch (Exception exception)
        {

        }

        // Reached only when an exception was caught above.
        return String.Empty;
    }						

	/// <summary>
	/// Returns the SHA-1 of the UTF-8 bytes as 40 lowercase hex characters, two per byte.
	/// </summary>
	public static String SHA1_HASH(String str)
	{
		byte[] sHA1CryptoServiceProvider = (new SHA1CryptoServiceProvider()).ComputeHash((new UTF8Encoding()).GetBytes(str));
		StringBuilder sHA1CryptServiceProvider = new StringBuilder();
		for (int i = 0; i < (int)sHA1CryptoServiceProvider.Length; i++)
		{
			sHA1CryptServiceProvider.Append(sHA1CryptoServiceProvider[i].ToString("x2"));
		}
		return sHA1CryptServiceProvider.ToString();
	}

	/// <summary>
	/// Plain Base64 of the UTF-8 bytes, with no encryption; DecodeFrom64 reverses it.
	/// </summary>
	public static String EncodeTo64(String toEncode)
	{
		return Convert.ToBase64String(Encoding.UTF8.GetBytes(toEncode));
	}

	public static String DecodeFrom64(String encodedData)
	{
		return Encoding.UTF8.GetString(Convert.FromBase64String(encodedData));
	}

	/// <summary>
	/// Runs once before the first use of Crypt. It sets empty stored key and IV strings and builds
	/// the single cipher instance every method shares.
	/// </summary>
	static Crypt()
	{
		Crypt.szKey = String.Empty;
		Crypt.szIv = String.Empty;
		RijndaelManaged rijndaelManaged = new RijndaelManaged();
		// Decryption must use the same padding, mode and sizes as encryption, so changing any of
		// these makes existing saved data unreadable.
		rijndaelManaged.Padding = PaddingMode.ANSIX923;
		rijndaelManaged.Mode = CipherMode.CBC;
		rijndaelManaged.KeySize = 256;
		rijndaelManaged.BlockSize = 256;
        Crypt.myRijndael = rijndaelManaged;
	}
}
