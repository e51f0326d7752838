/*
 * Wobbles the object around z with three tween passes, from -3 to 3, then 1.5, then 0.75, halving
 * each time, and then removes the tween.
 */
using UnityEngine;

public class ShakeBowl : MonoBehaviour
{

	TweenRotation m_Tr;
	float m_Value;
	int m_ShakeCnt;

	void Start()
	{
		m_ShakeCnt = 0;

		m_Value = 3.0f;
		Shake();
	}

	void Shake()
	{
		m_Tr = gameObject.AddComponent<TweenRotation>();
		m_Tr.from = new Vector3(0, 0, -m_Value);
		m_Tr.to = new Vector3(0, 0, m_Value);
		m_Tr.duration = 0.1f;
		m_Tr.eventReceiver = gameObject;
		m_Tr.callWhenFinished = "DoneShake";
	}

	void DoneShake()
	{
		if(++m_ShakeCnt >= 3)
		{
			Destroy(m_Tr);
		}
		else
		{
			m_Value /= 2.0f;
			Shake();
		}
	}
}
