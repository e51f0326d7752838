using UnityEngine;

/// <summary>
/// A place on the world map where a walking guest may stand (Data/FirstWorldCharPos,
/// Data/SecondWorldCharPos); one guest holds it at a time.
/// </summary>
public class WorldTile
{
	Vector3 m_Pos;
	bool m_bEmpty;

	public WorldTile(Vector3 pos, bool empty)
	{
		m_Pos = pos;
		m_bEmpty = empty;
	}

	public Vector3 GetPos()
	{
		return m_Pos;
	}

	public bool GetEmpty()
	{
		return m_bEmpty;
	}

	public void SetEmpty(bool empty)
	{
		m_bEmpty = empty;
	}
}
