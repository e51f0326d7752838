/*
 * Holds a float masked with a static key, so the stored field never keeps the plain value. The
 * float's 32-bit pattern is read as an int, XORed with the key, and decoded the same way on the
 * explicit cast back. GenerateKey replaces the key for every instance, so values built before it
 * no longer decode to what was stored.
 */
using System;
using UnityEngine;

/// <summary>
/// Encryption type variables
/// </summary>
[Serializable] public class SecureFloat
{
    private static int encryptionKey = -1;
    private int secureValue;

    public SecureFloat()
    {
        secureValue = ConvertTo(0f) ^ SecureFloat.encryptionKey;
    }

    public SecureFloat(float value)
    {
        secureValue = ConvertTo(value) ^ SecureFloat.encryptionKey;
    }

    public static void GenerateKey()
    {
        encryptionKey = UnityEngine.Random.Range(10000000, 200000000);
    }

    /// <summary>
    /// Reinterprets the float's four bytes as an int with no numeric conversion, so 1.0f yields its
    /// IEEE 754 bit pattern rather than 1.
    /// </summary>
    private static int ConvertTo(float value)
    {
        var byte_array = BitConverter.GetBytes(value);
        return BitConverter.ToInt32(byte_array, 0);
    }

    private static float ConvertTo(int value)
    {
        var byte_array = BitConverter.GetBytes(value);
        return BitConverter.ToSingle(byte_array, 0);
    }

    public static implicit operator SecureFloat(float value)
    {
        return (new SecureFloat(value));
    }

    public static explicit operator float(SecureFloat value)
    {
        // XOR with the same key undoes the mask, then the bits are read back as a float.
        return (ConvertTo(value.secureValue ^ SecureFloat.encryptionKey));
    }

}
