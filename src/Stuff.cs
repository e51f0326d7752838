using UnityEngine;

/// <summary>
/// A draggable ingredient or product. The object is named after its id (the trash and the
/// machines read the id from the name). Where two images are given, the second shows where it
/// rests and the first while it is held.
/// </summary>
public class Stuff : MonoBehaviour
{
	public StuffInfo m_StuffInfo;
	public STUFF_TYPE m_Type = STUFF_TYPE.NONE;
	// The slot a shelved copy sits in; -1 for anything else.
	public int m_Index = -1;
	// Frame of the last InitStuff: an item set up in the frame its drag starts was made for that
	// drag (GameManager.SelectObject).
	public int m_InitFrame = -1;

	string m_OnImage;
	string m_OffImage;
	bool m_bHeld;

	public void InitStuff(StuffInfo info)
	{
		Init(info, STUFF_TYPE.TK2DSPRITE);
	}

	/// <summary>
	/// on and off are image suffixes: "&lt;id&gt;_on" held, "&lt;id&gt;_off" at rest.
	/// </summary>
	public void InitStuff(StuffInfo info, Vector3 pos, string on, string off)
	{
		Init(info, STUFF_TYPE.TK2DSPRITE);
		gameObject.transform.localPosition = pos;
		SetImages(info.ID + "_" + on, info.ID + "_" + off);
	}

	public void InitStuff(StuffInfo info, Vector3 pos, int idx)
	{
		Init(info, STUFF_TYPE.TK2DSPRITE);
		gameObject.transform.localPosition = pos;
		m_Index = idx;
	}

	public void InitStuffWithImageName(StuffInfo info, Vector3 pos, string on_image, string off_image)
	{
		Init(info, STUFF_TYPE.TK2DSPRITE_MIX);
		gameObject.transform.localPosition = pos;
		SetImages(on_image, off_image);
	}

	/// <summary>
	/// The images carry the machine level: "&lt;id&gt;_&lt;lv&gt;_on".
	/// </summary>
	public void InitStuffWithMachineLv(StuffInfo info, Vector3 pos, int lv, string on, string off)
	{
		Init(info, STUFF_TYPE.TK2DSPRITE);
		gameObject.transform.localPosition = pos;
		SetImages(string.Format("{0}_{1}_{2}", info.ID, lv, on), string.Format("{0}_{1}_{2}", info.ID, lv, off));
	}

	/// <summary>
	/// A Spine item; name is its object name, e.g. "S_3001_Raw" for the raw state.
	/// </summary>
	public void InitStuffWithSpine(StuffInfo info, string name)
	{
		Init(info, STUFF_TYPE.SPINE);
		gameObject.name = name;
	}

	/// <summary>
	/// The item turned into another (cooked, burnt ...).
	/// </summary>
	public void SetStuffInfo(StuffInfo info)
	{
		m_StuffInfo = info;
		if (info != null)
			gameObject.name = info.ID.ToString();
	}

	void Init(StuffInfo info, STUFF_TYPE type)
	{
		m_StuffInfo = info;
		m_Type = type;
		m_InitFrame = Time.frameCount;
		gameObject.name = info.ID.ToString();
	}

	void SetImages(string on_image, string off_image)
	{
		m_OnImage = on_image;
		m_OffImage = off_image;
		m_bHeld = false;
		ShowImage(m_OffImage);
	}

	void ShowImage(string image)
	{
		tk2dSprite sprite = gameObject.GetComponentInChildren<tk2dSprite>();
		if (sprite != null)
			sprite.SetSprite(image);
	}

	void Update()
	{
		if (m_OnImage == null || GameManager.Instance == null)
			return;

		bool held = GameManager.Instance.m_SelectObj == gameObject;
		if (held != m_bHeld)
		{
			m_bHeld = held;
			ShowImage(held ? m_OnImage : m_OffImage);
		}
	}
}
