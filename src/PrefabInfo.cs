/*
 * Holds the display data for one goods prefab: its GoodsInfo, plus a scale and top position stored
 * through MemEnc. Scale is returned as a vector with equal X and Y and Z set to 1.
 */
using UnityEngine;

public class PrefabInfo
{
	GoodsInfo m_Info;
	byte[] m_Scale;
	byte[] m_Top;

	public PrefabInfo( GoodsInfo info, float scale, float top )
	{
		m_Info				= info;
		m_Scale				= MemEnc.SetFloat(scale);
		m_Top				= MemEnc.SetFloat(top);
	}

	public GoodsInfo Info
	{
		get { return m_Info; }
	}

	public Vector3 Scale
	{
		get {
			float value		= MemEnc.GetFloat(m_Scale);
			return new Vector3(value, value, 1f);
		}
	}

	public float Ypos
	{
		get { return MemEnc.GetFloat(m_Top); }
	}
}
