/*
 * Holds an int XORed with a static key and gives it back through explicit casts. GenerateKey draws
 * a new key for all instances, so it must run before any value is stored if those values are to
 * decode correctly.
 */
using System;
using UnityEngine;

/// <summary>
/// Encryption type variables
/// </summary>
[Serializable]
public class SecureInt
{
    private static int encryptionKey = 45807255;
    private int secureValue;

    public SecureInt()
    {
        secureValue = 0 ^ SecureInt.encryptionKey;
    }

    public SecureInt(int value)
    {
        secureValue = value ^ SecureInt.encryptionKey;
    }

    public static void GenerateKey()
    {
        // The upper bound of the int Range overload is exclusive, so the key lies from 10000000 to
        // 199999999.
        encryptionKey = UnityEngine.Random.Range(10000000, 200000000);
    }

    public static implicit operator SecureInt(int value)
    {
        return (new SecureInt(value));
    }

    public static explicit operator int(SecureInt value)
    {
        return (value.secureValue ^ SecureInt.encryptionKey);
    }

    public static explicit operator float(SecureInt value)
    {
        // The decoded int is converted to float, which can lose precision above 2^24.
        return (value.secureValue ^ SecureInt.encryptionKey);
    }
}
