using UnityEngine;

/// <summary>
/// A sign of the first world map (World/Sign_N): scenery.
/// </summary>
public class Sign : MonoBehaviour
{
	public void InitSign(int idx)
	{
		gameObject.name = "Sign_" + idx;
	}
}
