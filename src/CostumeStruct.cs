/*
 * Holds one costume part definition read from a BSON node, with name and descriptions looked up in
 * a text table by the node's id. The function ID and value are kept as MemEnc-encoded byte arrays
 * and decoded on each read. ToString serializes all fields as JSON.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Kernys.Bson;
using SimpleJSON;

public class CostumeStruct
{
	string m_id;				///< ID
	CostumeParts m_part;		///< 部位
	string m_Name;				///< 名称
	string m_Description1;		///< 説明1
	string m_Description2;		///< 説明2

	byte[] m_FunctionId;		///< 機能
	byte[] m_Value;				///< 加算(加速パーセンテージ、減算パーセンテージ等)

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public CostumeStruct( BSONObject node, Dictionary<string,Dictionary<string,string>> text )
	{
		// Any exception is swallowed. Fields assigned before the failing step keep their values
		// and the rest stay at their defaults, so an id missing from the text table leaves the
		// name, descriptions, part and both encoded numbers unset.
		try {
			m_id		= node["id"].stringValue;
			m_Name		= text[m_id]["name"];
			m_Description1 = text[m_id]["description1"];
			m_Description2 = text[m_id]["description2"];
			// The parts integer is cast to CostumeParts without a range check.
			m_part		= (CostumeParts)node["parts"].int32Value;
			m_FunctionId = MemEnc.SetInt(node["function_id"].int32Value);
			m_Value		= MemEnc.SetInt(node["value"].int32Value);
		} catch ( Exception ) {
		}
	}

	public string ID
	{
		get { return m_id; }
	}

	public string Name
	{
		get { return m_Name; }
	}

	public string Description1
	{
		get { return m_Description1; }
	}

	public string Description2
	{
		get { return m_Description2; }
	}

	public CostumeParts Parts
	{
		get { return m_part; }
	}

	public int FunctionId
	{
		get { return MemEnc.GetInt(m_FunctionId); }
	}

	public int Value
	{
		get { return MemEnc.GetInt(m_Value); }
	}

	#region "Implementation of ToString"
	
	public override string ToString()
	{
		var json = new JSONClass();
		json.Add("ID", this.ID.ToString());
		json.Add("Name", this.Name.ToString());
		json.Add("Description1", this.Description1.ToString());
		json.Add("Description2", this.Description2.ToString());
		json.Add("Parts", this.Parts.ToString());
		json.Add("FunctionId", this.FunctionId.ToString());
		json.Add("Value", this.Value.ToString());
		
		return json.ToString();
	}
	
	#endregion
}
