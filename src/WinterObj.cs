using UnityEngine;

/// <summary>
/// A Christmas decoration of the world map (WinterObj/WinterObj_N): shown in winter only,
/// December to February.
/// </summary>
public class WinterObj : MonoBehaviour
{
	public void InitWinterObj()
	{
		int month = Extern.GetCurTime().Month;
		gameObject.SetActive(month == 12 || month <= 2);
	}
}
