/*
 * Builds the grill body and one GrillSlot child per machine slot. Each slot is loaded from an area
 * prefab named by its index and gets its own MachineInfo built from the same MachineStruct. The
 * grill keeps the slot list only to pass sound pause and resume on to each slot.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
using Spine.Unity;

public class Grill : MonoBehaviour
{
	SkeletonAnimation m_Ani;

	/// <summary>
	/// Local position per slot index. With six entries, a machine.SlotCount above six would index
	/// past the end.
	/// </summary>
	Vector3[] m_SlotPos = new Vector3[6]
	{
		new Vector3(144.4245f, 327f, -2.0f),
		new Vector3(-0.1f, 327f, -2.0f),
		new Vector3(-144.6f, 327f, -2.0f),
		new Vector3(156f, 430f, -1.0f),
		new Vector3(29.75f, 430f, -1.0f),
		new Vector3(-101.5f, 430f, -1.0f)
	};

	public List<GrillSlot> m_SlotList = new List<GrillSlot>();


	public void InitGrill(ModelManager model, MachineStruct machine)
	{
		gameObject.transform.position = new Vector3(-259.0f, -549.0f, -140f);

		m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();
		m_Ani.state.SetAnimation(0, "wait", true);


		for (int i = 0; i < machine.SlotCount; i++)
		{
			string name = "M_3001_" + i;
			GameObject prefab = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), name);
			GameObject slot = Instantiate(prefab);

			GrillSlot grill = slot.AddComponent<GrillSlot>();
			// Parenting comes before setting localPosition, so each offset is relative to the
			// grill.
			slot.transform.parent = gameObject.transform;
			slot.transform.localPosition = m_SlotPos[i];

			slot.name = name;

			MachineInfo info = new MachineInfo(machine);

			grill.InitGrillSlot(info, i);

			m_SlotList.Add(grill);
		}

		MyAssetBundle.ChangeShader(gameObject);
	}

	public void PauseSound()
	{
		foreach (GrillSlot grill in m_SlotList)
			grill.PauseSound();
	}

	public void ResumeSound()
	{
		foreach (GrillSlot grill in m_SlotList)
			grill.ResumeSound();
	}
}
