/*
 * Rocks the object about one local axis: each frame m_fNowAngle moves linearly at m_fSpeed degrees
 * per second between -m_fGapAngle and +m_fGapAngle, reversing at either end, and its sine, passed
 * through UtilityEx.GetDegree, replaces the chosen Euler component.
 */
using UnityEngine;

/// <summary>
/// 終端で移動方向をかえて、サイン波のように往復する
/// </summary>
public class RotationSin : MonoBehaviour {
	public enum E_ROTATION_TYPE
	{
		X,
		Y,
		Z,
	}



	public float m_fNowAngle;

	public float m_fSpeed=1f;
	public float m_fGapAngle=50f;

	public bool m_bModePlus = true;

	public E_ROTATION_TYPE m_rotationType = E_ROTATION_TYPE.Z;
	

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		// The sine uses the angle before this frame's step; with gap 50 and speed 1, one sweep
		// takes 100 seconds.
		var rad = Mathf.Deg2Rad * m_fNowAngle;
		var sinVar = Mathf.Sin (rad);

		// 増加モードのとき
		if (m_bModePlus) {
			m_fNowAngle += m_fSpeed * Time.deltaTime;
			
			if (m_fGapAngle <= m_fNowAngle) {
				// 終端で減少へ
				m_fNowAngle = m_fGapAngle;
				m_bModePlus = false;
			}
		} else {
			m_fNowAngle -= m_fSpeed * Time.deltaTime;
			
			if (m_fGapAngle*-1f >= m_fNowAngle) {
				// 終端で増加へ
				m_fNowAngle = m_fGapAngle*-1f;
				m_bModePlus = true;
			}
		}
		var nowAngle = transform.localEulerAngles;
		switch( m_rotationType )
		{
		case E_ROTATION_TYPE.X:
			nowAngle.x = UtilityEx.GetDegree( sinVar );
			break;
		case E_ROTATION_TYPE.Y:
			nowAngle.y = UtilityEx.GetDegree( sinVar );
			break;
		case E_ROTATION_TYPE.Z:
			nowAngle.z = UtilityEx.GetDegree( sinVar );
			break;
		}

		transform.localEulerAngles = nowAngle;

	}
}
