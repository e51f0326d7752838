using UnityEngine;

/// <summary>
/// Blinks a child object (the "touch" prompt of a scenario cut): shown and hidden in turn every
/// m_Interval seconds while this object is active.
/// </summary>
public class BlinkGameObject : MonoBehaviour
{
	public GameObject m_objBlink;
	public float m_Interval = 0.5f;

	float m_Time = 0f;

	void OnEnable()
	{
		m_Time = 0f;
		if (m_objBlink != null)
			m_objBlink.SetActive(true);
	}

	void Update()
	{
		if (m_objBlink == null)
			return;

		m_Time += Time.deltaTime;
		if (m_Time >= m_Interval)
		{
			m_Time = 0f;
			m_objBlink.SetActive(!m_objBlink.activeSelf);
		}
	}
}
