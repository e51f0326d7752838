/*
 * Stores a long XORed with a static key and recovers it on the explicit cast. GenerateKey swaps
 * the key for all instances, so it should run before values are stored.
 */
using System;
using UnityEngine;

/// <summary>
/// Encryption type variables
/// </summary>
[Serializable] public class SecureLong
{
    private static long encryptionKey = -1;
    private long secureValue;

    public SecureLong()
    {
        secureValue = 0 ^ SecureLong.encryptionKey;
    }

    public SecureLong(long value)
    {
        secureValue = value ^ SecureLong.encryptionKey;
    }

    public static void GenerateKey()
    {
        // Random.value is in [0, 1], so the key spans 0 to about long.MaxValue after the float
        // product is truncated.
        encryptionKey = (long)(UnityEngine.Random.value * long.MaxValue);
    }

    public static implicit operator SecureLong(long value)
    {
        return (new SecureLong(value));
    }

    public static explicit operator long(SecureLong value)
    {
        return (value.secureValue ^ SecureLong.encryptionKey);
    }

}
