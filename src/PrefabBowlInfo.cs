/*
 * Holds the display data for one bowl prefab: the BowlInfo, a scale and a top position stored
 * through MemEnc, named layers of stuff items, and a shared reference map from item to StuffInfo.
 * Layers can be added, read and trimmed. Clone copies every layer list, so trimming a clone does
 * not affect the source.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabBowlInfo : ICloneable
{
	BowlInfo m_Info;
	byte[] m_Scale;
	byte[] m_Top;
	Dictionary<string,List<StuffItems>> m_Layers;					///< スタッフリスト
	Dictionary<StuffItems,StuffInfo> m_RefStuff;					///< 参照

	public PrefabBowlInfo( BowlInfo info, float scale, float top, Dictionary<StuffItems,StuffInfo> refStuff )
	{
		m_Info				= info;
		m_Scale				= MemEnc.SetFloat(scale);
		m_Top				= MemEnc.SetFloat(top);
		m_RefStuff			= refStuff;
		m_Layers			= new Dictionary<string, List<StuffItems>>();
	}

	public void AddLayer( string name, List<StuffItems> layer )
	{
		// A layer added under an existing name replaces the previous list.
		m_Layers[name]		= layer;
	}

	public BowlInfo Info
	{
		get { return m_Info; }
	}

	public Vector3 Scale
	{
		get {
			float value		= MemEnc.GetFloat(m_Scale);
			// The same factor is used for X and Y, while Z stays 1.
			return new Vector3(value, value, 1f);
		}
	}

	public float Ypos
	{
		get { return MemEnc.GetFloat(m_Top); }
	}

	public List<StuffItems> GetLayer( string name )
	{
		if ( m_Layers.ContainsKey(name) )
		{
			// Returns the stored list itself, so changes made by the caller change the layer. A
			// missing name gives a new empty list that is not stored.
			return m_Layers[name];
		}
		return new List<StuffItems>();
	}

	public void RemoveLayer( string name, StuffItems item )
	{
		if ( m_Layers.ContainsKey(name) )
		{
			m_Layers[name].Remove(item);
		}
	}

	#region "Implementation of ICloneable"

	/// <summary>
	/// 複製された現在のオブジェクトを生成する。
	/// </summary>
	public  object  Clone(){
		// The layer lists are copied, but Info and m_RefStuff are the same references in both
		// objects.
		PrefabBowlInfo cpy = new PrefabBowlInfo( this.Info, MemEnc.GetFloat(m_Scale), MemEnc.GetFloat(m_Top), m_RefStuff );
		foreach ( var kv in m_Layers )
		{
			cpy.AddLayer( kv.Key, new List<StuffItems>(kv.Value) );
		}
		return cpy;
	}

	#endregion
}
