using UnityEngine;

/// <summary>
/// Flies an object along a quadratic Bezier curve (start, pivot, end), in its parent's
/// coordinates. On arrival the owner gets DoneBezierCurve(moving); half a second later the curve
/// ends and the owner gets DestroyBezier.
/// </summary>
public class Bezier : MonoBehaviour
{
	GameObject m_Owner;
	GameObject m_Moving;
	Vector2 m_Start;
	Vector2 m_Pivot;
	Vector2 m_End;
	float m_Speed;
	float m_Step;
	bool m_DestroyMoving;
	bool m_Arrived;

	/// <summary>
	/// speed is the share of the curve covered each frame (0.02 takes 50 frames). With
	/// destroy_moving the flying object goes when the curve ends.
	/// </summary>
	public void InitBezier(GameObject owner, GameObject moving, Vector2 start, Vector2 pivot, Vector2 end, float speed, bool destroy_moving = false)
	{
		m_Owner = owner;
		m_Moving = moving;
		m_Start = start;
		m_Pivot = pivot;
		m_End = end;
		m_Speed = speed;
		m_DestroyMoving = destroy_moving;
		m_Step = 0.0f;
		m_Arrived = false;
		SetPosition(0.0f);
	}

	void Update()
	{
		if (m_Arrived)
			return;
		if (GameManager.Instance != null && GameManager.Instance.m_bPause)
			return;

		if (m_Moving == null)
		{
			Destroy(gameObject);
			return;
		}

		m_Step = Mathf.Min(1.0f, m_Step + m_Speed);
		SetPosition(m_Step);

		if (m_Step >= 1.0f)
		{
			m_Arrived = true;
			if (m_Owner != null)
				m_Owner.SendMessage("DoneBezierCurve", m_Moving);
			Invoke("EndBezier", 0.5f);
		}
	}

	void SetPosition(float t)
	{
		float u = 1.0f - t;
		float x = u * u * m_Start.x + 2.0f * u * t * m_Pivot.x + t * t * m_End.x;
		float y = u * u * m_Start.y + 2.0f * u * t * m_Pivot.y + t * t * m_End.y;
		m_Moving.transform.localPosition = new Vector3(x, y, m_Moving.transform.localPosition.z);
	}

	void EndBezier()
	{
		if (m_DestroyMoving && m_Moving != null)
			Destroy(m_Moving);
		if (m_Owner != null)
			m_Owner.SendMessage("DestroyBezier");
		Destroy(gameObject);
	}
}
