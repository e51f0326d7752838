using UnityEngine;

/// <summary>
/// A later addition to the second world's Las Vegas street (secondworld WorldObj_10 ..
/// WorldObj_16): scenery.
/// </summary>
public class LasvegasAddObj : MonoBehaviour
{
	public void InitLasvegasAddObj()
	{
	}
}
