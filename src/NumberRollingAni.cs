using UnityEngine;

/// <summary>
/// A number that rolls from a start value to an end value over a short time (the currency counts of
/// UserMoneyUI). The owner calls Update each frame while IsUpdate and shows curNumber.
/// </summary>
public class NumberRollingAni
{
	const float ROLL_TIME = 0.5f;

	public float curNumber;

	float m_Start;
	float m_End;
	float m_Time = ROLL_TIME;

	// Stands still at the value.
	public void Init(int number)
	{
		curNumber = m_Start = m_End = number;
		m_Time = ROLL_TIME;
	}

	// Rolls from start to end.
	public void SetStart(int start, int end)
	{
		curNumber = m_Start = start;
		m_End = end;
		m_Time = 0f;
	}

	// Ends the roll at its end value and returns it.
	public int SetEnd()
	{
		m_Time = ROLL_TIME;
		curNumber = m_End;
		return (int)m_End;
	}

	public bool IsUpdate()
	{
		return m_Time < ROLL_TIME;
	}

	public void Update()
	{
		m_Time = Mathf.Min(m_Time + Time.deltaTime, ROLL_TIME);
		curNumber = Mathf.Lerp(m_Start, m_End, m_Time / ROLL_TIME);
	}
}
