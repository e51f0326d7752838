using UnityEngine;

/// <summary>
/// A building of the second world's Las Vegas street (secondworld WorldObj_1 .. WorldObj_9):
/// scenery.
/// </summary>
public class LasvegasObj : MonoBehaviour
{
	public void InitLasvegasObj()
	{
	}
}
