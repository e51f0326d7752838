// Stands in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite): nothing is drawn; a sprite keeps the
// name of the sprite it shows (set by SetSprite, which later game logic compares) and its colour.
using UnityEngine;

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	/// <summary>The name last given to SetSprite (null until then).</summary>
	public string spriteName;

	public void SetSprite(string spriteName)
	{
		this.spriteName = spriteName;
	}
}

public class tk2dSprite : tk2dBaseSprite { }
