/*
 * Cycles the m_Norma character through costume skin combinations, one step every 0.1 s, like an
 * odometer: BACK advances fastest, then HEAD, then ARM, then BODY. Init builds one list of IDs per
 * part, which joins the display, owned and event costumes without duplicates, and then starts the
 * coroutine. The run stops with a message once the BODY index reaches its count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NormaAutoWear : MonoBehaviour {

	/// <summary>
	/// Indexed by (int)CostumeParts, so the code expects four parts.
	/// </summary>
	private List<string>[] m_Skin = new List<string>[ 4 ];
	/// <summary>
	/// The current list index for each part. m_MaxCnt holds the list sizes, taken once at the end
	/// of Init.
	/// </summary>
	private int[] m_CurCnt = new int[4];
	private int[] m_MaxCnt = new int[4];

	private static NormaAutoWear _Instance = null;
	public static NormaAutoWear Instance
	{
		get
		{
			if (!_Instance)
			{
				_Instance = FindObjectOfType(typeof(NormaAutoWear)) as NormaAutoWear;

				if (!_Instance) {
					GameObject obj = new GameObject();
					obj.name = "NormaAutoWear";
					_Instance = obj.AddComponent(typeof(NormaAutoWear)) as NormaAutoWear;
				}
			}

			return _Instance;
		}
	}

	IEnumerator CheckUpdate()
	{
		while(true)
		{
			AutoWear();
			yield return new WaitForSeconds(0.1f);
		}
	}

	public void Init()
	{
		for(int i=0; i<4; i++)
		{
			m_Skin[i] = new List<string>();
			m_CurCnt[i] = 0;
		}

		// BODY starts at index 7, so the first seven body skins are never worn.
		m_CurCnt[(int)CostumeParts.BODY] = 7;

		foreach(CostumeParts each in System.Enum.GetValues(typeof(CostumeParts)))
		{
			List<CostumeDisplayV2> cost_list = JsonParse.Instance.GetCostumeDisplayV2(each);
			for(int i=0; i<cost_list.Count; i++)
			{
				// The Contains checks keep only the first copy, so each list runs display IDs,
				// then owned IDs, then event IDs.
				if(m_Skin[(int)each].Contains(cost_list[i].Product) == false)
					m_Skin[(int)each].Add(cost_list[i].Product);
			}

			List<CostumeStructV2> possess_cost_list = ModelManager.Instance.GetCostumeData().GetPossess(each);
			for(int i=0; i<possess_cost_list.Count; i++)
			{
				if(m_Skin[(int)each].Contains(possess_cost_list[i].ID) == false)
					m_Skin[(int)each].Add(possess_cost_list[i].ID);
			}

			List<EventCostumeData> event_cost_list = EventCostume.Instance.GetEventCostumeData(each);
			for(int i=0; i<event_cost_list.Count; i++)
			{
				if(m_Skin[(int)each].Contains(event_cost_list[i].CostumeID) == false)
					m_Skin[(int)each].Add(event_cost_list[i].CostumeID);
			}
		}

		for(int i=0; i<4; i++)
		{
			m_MaxCnt[i] = m_Skin[i].Count;
		}

		StartCoroutine(CheckUpdate());
	}

	/// <summary>
	/// A part whose index is past its list keeps its last skin. For an event ID the third '.'
	/// segment is the prefab, so "a.Event.Cap" gives "Cap".
	/// </summary>
	public void AutoWear()
	{
		for(int i=0; i<4; i++)
		{
			if(m_CurCnt[i] >= m_Skin[i].Count)
				continue;

			string id = m_Skin[i][m_CurCnt[i]];
			string prefabName = string.Empty;
			if(id.Contains("Event"))
			{
				string[] strArr = id.Split('.');
				prefabName = strArr[2];
			}
			else
			{
				prefabName = id;
			}

			GameExtern.Instance.m_Norma.ChangeSkin((CostumeParts)i, prefabName);
		}

		// The stop check comes before the increment, so the final combination has already been
		// applied.
		if(m_CurCnt[(int)CostumeParts.BODY] >= m_MaxCnt[(int)CostumeParts.BODY])
		{
			StopAllCoroutines();
			GameExtern.OkBox("Success AutoWear ", null);
			return;
		}

		// A carry chain. With BACK max 3 and HEAD max 2, BACK goes 0,1,2, then resets to 0 as HEAD
		// goes to 1. When HEAD reaches 2 it resets and ARM goes up.
		m_CurCnt[(int)CostumeParts.BACK]++;
		if(m_CurCnt[(int)CostumeParts.BACK] >= m_MaxCnt[(int)CostumeParts.BACK])
		{
			m_CurCnt[(int)CostumeParts.HEAD]++;
			m_CurCnt[(int)CostumeParts.BACK] = 0;
		}

		if(m_CurCnt[(int)CostumeParts.HEAD] >= m_MaxCnt[(int)CostumeParts.HEAD])
		{
			m_CurCnt[(int)CostumeParts.ARM]++;
			m_CurCnt[(int)CostumeParts.HEAD] = 0;
		}

		if(m_CurCnt[(int)CostumeParts.ARM] >= m_MaxCnt[(int)CostumeParts.ARM])
		{
			m_CurCnt[(int)CostumeParts.BODY]++;
			m_CurCnt[(int)CostumeParts.ARM] = 0;
		}
	}
}
