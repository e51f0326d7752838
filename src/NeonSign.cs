using UnityEngine;

/// <summary>
/// A neon sign of the first world map (World/NeonSign_N) or the second world's TV
/// (secondworld World2_Tv): scenery; its prefab plays its own animation.
/// </summary>
public class NeonSign : MonoBehaviour
{
	public void InitNeonSign(int idx)
	{
		gameObject.name = "NeonSign_" + idx;
	}
}
