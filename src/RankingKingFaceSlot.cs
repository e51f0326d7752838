/*
 * Displays one king's profile picture and nickname, and can place or slide itself among three
 * fixed positions, each with its own scale and draw order. SetFaceData fills or hides the face.
 * ResetPos either snaps to the position for m_nPosIndex or starts a slide that Update advances
 * each frame.
 */
using UnityEngine;

public class RankingKingFaceSlot : MonoBehaviour
{
	private UISprite m_sprIcon;

	private UILabel m_labelName;

	private string m_strName = string.Empty;

	/// <summary>
	/// Picks the entries of m_postions and m_scales, and the draw order, used by ResetPos and
	/// Update; valid values are 0 to 2.
	/// </summary>
	public int m_nPosIndex;

	/// <summary>
	/// Slot 0 is full size; the side slots 1 and 2 are scaled to 0.8.
	/// </summary>
	private Vector3[] m_scales = new Vector3[3];

	private Vector3[] m_postions = new Vector3[3];

	private bool m_bMoveing;

	private float m_fNowMoveingStep;

	private Vector3 m_posMoveStart = Vector3.zero;

	private Vector3 m_scaleMoveStart = Vector3.zero;

	private UIPanel m_panelBase;

	private UIPanel m_panelFace;

	private void Awake()
	{
		m_scales[0] = new Vector3(1f, 1f, 1f);
		m_scales[1] = new Vector3(0.8f, 0.8f, 0.8f);
		m_scales[2] = new Vector3(0.8f, 0.8f, 0.8f);
		m_postions[0] = new Vector3(313f, -34.1f, 1f);
		m_postions[1] = new Vector3(-476.9f, 52f, 1f);
		m_postions[2] = new Vector3(766.2f, 52f, 1f);
	}

	private void Start()
	{
	}

	/// <summary>
	/// Child lookups are cached on the first call. An index of -1 hides the picture, name and face
	/// root; any other index selects the sprite named profile_ plus that index, so 7 gives
	/// profile_7.
	/// </summary>
	public void SetFaceData(int nPhotoIndex, string strName)
	{
		if (strName != null)
		{
			strName = Extern.EscapeUnicode(strName);
		}
		else
		{
			strName = string.Empty;
		}
		m_strName = strName;
		if (m_sprIcon == null)
		{
			m_sprIcon = base.transform.Find("FaceCtrl/PictureIcon").gameObject.GetComponent<UISprite>();
		}
		if (m_labelName == null)
		{
			m_labelName = base.transform.Find("Label_Stage_Num").gameObject.GetComponent<UILabel>();
			m_labelName.trueTypeFont = Config.Instance.FONT;
		}
		if (nPhotoIndex == -1)
		{
			m_sprIcon.gameObject.SetActive(value: false);
			m_labelName.text = string.Empty;
			base.transform.Find("FaceCtrl").gameObject.SetActive(value: false);
			m_labelName.gameObject.SetActive(value: false);
			return;
		}
		m_sprIcon.gameObject.SetActive(value: true);
		m_sprIcon.spriteName = "profile_" + nPhotoIndex;
		m_labelName.text = strName;
		base.transform.Find("FaceCtrl").gameObject.SetActive(value: true);
		m_labelName.gameObject.SetActive(value: true);
	}

	/// <summary>
	/// Marks the name label as changed on every physics step, so it is rebuilt.
	/// </summary>
	private void FixedUpdate()
	{
		if (m_labelName != null)
		{
			m_labelName.MarkAsChanged();
		}
	}

	private void Update()
	{
		if (m_bMoveing)
		{
			// A speed of 3 makes a slide take about a third of a second; the step is clamped at 1,
			// where movement stops.
			m_fNowMoveingStep += Time.deltaTime * 3f;
			if (m_fNowMoveingStep >= 1f)
			{
				m_fNowMoveingStep = 1f;
				m_bMoveing = false;
			}
			base.transform.position = Vector3.Lerp(m_posMoveStart, m_postions[m_nPosIndex], m_fNowMoveingStep);
			base.transform.localScale = Vector3.Lerp(m_scaleMoveStart, m_scales[m_nPosIndex], m_fNowMoveingStep);
		}
	}

	/// <summary>
	/// With bFirst the slot snaps to its target; otherwise its current position and scale become
	/// the start of a slide.
	/// </summary>
	public void ResetPos(bool bLeft, bool bFirst = false)
	{
		if (m_panelBase == null)
		{
			m_panelBase = base.gameObject.GetComponent<UIPanel>();
		}
		if (m_panelFace == null)
		{
			m_panelFace = base.transform.Find("FaceCtrl").gameObject.GetComponent<UIPanel>();
		}
		SpriteRenderer[] componentsInChildren = base.gameObject.GetComponentsInChildren<SpriteRenderer>();
		if (bFirst)
		{
			base.transform.position = m_postions[m_nPosIndex];
			base.transform.localScale = m_scales[m_nPosIndex];
		}
		else
		{
			m_bMoveing = true;
			m_posMoveStart = base.transform.position;
			m_scaleMoveStart = base.transform.localScale;
			m_fNowMoveingStep = 0f;
		}
		// Slot 0 always draws on top at 32 and 33. bLeft puts slot 2 above slot 1, and otherwise
		// slot 1 is above slot 2. The face panel is always one above the base panel.
		if (bLeft)
		{
			if (m_nPosIndex == 0)
			{
				m_panelBase.sortingOrder = 32;
				m_panelFace.sortingOrder = 33;
			}
			else if (m_nPosIndex == 1)
			{
				m_panelBase.sortingOrder = 12;
				m_panelFace.sortingOrder = 13;
			}
			else if (m_nPosIndex == 2)
			{
				m_panelBase.sortingOrder = 22;
				m_panelFace.sortingOrder = 23;
			}
		}
		else if (m_nPosIndex == 0)
		{
			m_panelBase.sortingOrder = 32;
			m_panelFace.sortingOrder = 33;
		}
		else if (m_nPosIndex == 1)
		{
			m_panelBase.sortingOrder = 22;
			m_panelFace.sortingOrder = 23;
		}
		else if (m_nPosIndex == 2)
		{
			m_panelBase.sortingOrder = 12;
			m_panelFace.sortingOrder = 13;
		}
	}
}
