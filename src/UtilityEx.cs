using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Small helpers: the device language, number text, curves.
/// </summary>
public static class UtilityEx
{
	/// <summary>
	/// The device language by name. Unity has no Hindi, so an unknown language in India is
	/// Hindi; anything else unknown is English.
	/// </summary>
	public static SystemLanguageEx GetCurLanguageEx()
	{
		string name = Application.systemLanguage.ToString();
		if (Enum.IsDefined(typeof(SystemLanguageEx), name))
			return (SystemLanguageEx)Enum.Parse(typeof(SystemLanguageEx), name);
		if (Extern.m_CountryCode.Equals("IN"))
			return SystemLanguageEx.Hindi;
		return SystemLanguageEx.English;
	}

	/// <summary>
	/// 1234567 gives "1,234,567".
	/// </summary>
	public static string SetCountComma(long value)
	{
		return Extern.GetByTheThousands(value);
	}

	/// <summary>
	/// 1234567.GetByTheThousands() gives "1,234,567".
	/// </summary>
	public static string GetByTheThousands(this int value)
	{
		return Extern.GetByTheThousands(value);
	}

	/// <summary>
	/// A copy that shares nothing with the original (through serialization, so T must be
	/// serializable).
	/// </summary>
	public static T DeepCopy<T>(this T obj)
	{
		using (MemoryStream stream = new MemoryStream())
		{
			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(stream, obj);
			stream.Position = 0;
			return (T)formatter.Deserialize(stream);
		}
	}

	/// <summary>
	/// Radians to degrees.
	/// </summary>
	public static float GetDegree(float radian)
	{
		return (float)(radian * 180.0 / Math.PI);
	}

	public static long Lerp(long from, long to, float t)
	{
		return from + (long)((to - from) * (double)t);
	}

	/// <summary>
	/// The quadratic Bezier curve from p0 to p2 pulled by p1, at t from 0 to 1.
	/// </summary>
	public static Vector3 GetVector3Bezier3Curve(Vector3 p0, Vector3 p1, Vector3 p2, float t)
	{
		float u = 1f - t;
		return new Vector3(u * u * p0.x + 2f * u * t * p1.x + t * t * p2.x,
		                   u * u * p0.y + 2f * u * t * p1.y + t * t * p2.y,
		                   u * u * p0.z + 2f * u * t * p1.z + t * t * p2.z);
	}

	/// <summary>
	/// Another player's name with all but its first character hidden: "Tester" gives "T*****".
	/// </summary>
	public static string MakePrivateNickName(string name)
	{
		if (string.IsNullOrEmpty(name))
			return name;
		return name.Substring(0, 1) + new string('*', name.Length - 1);
	}
}
