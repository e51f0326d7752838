/*
 * Places an object in one of three slots, each with a fixed position and scale, and sets the draw
 * order of its child sprites. Callers set m_nPosIndex, then call ResetPos, which either snaps to
 * that slot or starts a move that Update eases over about a third of a second. Awake fills the
 * slot tables both use.
 */
using UnityEngine;

public class RankingLobbyDish : MonoBehaviour {

	public int m_nPosIndex = 0;

	bool m_bMoveing = false;
	float m_fNowMoveingStep =0.0f;
	Vector3[] m_scales = new Vector3[3];
	Vector3[] m_postions = new Vector3[3];
	Vector3 m_posMoveStart = Vector3.zero;
	Vector3 m_scaleMoveStart = Vector3.zero;
	
	void Awake ()
	{
		m_scales[0] = new Vector3(1.0f, 1.0f, 1.0f);
		m_scales[1] = new Vector3(0.6f, 0.6f, 0.6f);
		m_scales[2] = new Vector3(0.6f, 0.6f, 0.6f);

		m_postions[0]= new Vector3(0.0f, -60.0f, 1.0f);
		m_postions[1]= new Vector3(-584.9f, 5.39f, 1.0f);
		m_postions[2]= new Vector3(602.2f, 5.39f, 1.0f);

	}

	// Use this for initialization
	void Start () {

		MyAssetBundle.ChangeShader(gameObject);

	}
	
	// Update is called once per frame
	void Update () {
	
		if (m_bMoveing)
		{
			// Rate 3 finishes the move in about 1/3 s; clamping to 1 lands exactly on the slot
			// values.
			m_fNowMoveingStep +=  Time.deltaTime * 3.0f;
			if (m_fNowMoveingStep >= 1.0f)
			{
				m_fNowMoveingStep = 1.0f;
				m_bMoveing = false;
			}
			transform.position = Vector3.Lerp (m_posMoveStart, m_postions[m_nPosIndex], m_fNowMoveingStep);
			transform.localScale = Vector3.Lerp (m_scaleMoveStart, m_scales[m_nPosIndex], m_fNowMoveingStep);
		}
	}

	public void ResetPos(bool bLeft, bool bFirst = false)
	{
		//sortingOrder
		UnityEngine.SpriteRenderer[] ren = gameObject.GetComponentsInChildren<SpriteRenderer>();
		if(bFirst == true)
		{
			transform.position = m_postions[m_nPosIndex];
			transform.localScale = m_scales[m_nPosIndex];
		}
		else
		{
			m_bMoveing = true;
			// Capturing the current transform lets a new move start from wherever an unfinished
			// one stopped.
			m_posMoveStart = transform.position;
			m_scaleMoveStart = transform.localScale;
			m_fNowMoveingStep = 0.0f;
		}

		// Slot 0 always draws on top at 30; bLeft decides which side slot gets 20 and which gets
		// 10.
		if (bLeft)
		{
			if (m_nPosIndex == 0)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 30;
				}
			}	
			else if (m_nPosIndex == 1)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 10;
				}
			}
			else if (m_nPosIndex == 2)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 20;
				}
			}
		}
		else //RIGHT
		{
			if (m_nPosIndex == 0)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 30;
				}
			}	
			else if (m_nPosIndex == 1)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 20;
				}
			}
			else if (m_nPosIndex == 2)
			{
				foreach(SpriteRenderer sp in ren)
				{
					sp.sortingOrder = 10;
				}
			}
		}
	}
}
