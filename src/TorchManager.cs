/*
 * Shows the torch counter. A click takes a torch, attaches a callback and uses up one unit at
 * once. A "free" report from the callback destroys the torch and gives the unit back.
 */
using UnityEngine;

public class TorchManager : MonoBehaviour
{
	private int m_Count
	{
		get { return MemEnc.GetInt(_count); }
		set { _count = MemEnc.SetInt(value); }
	}
	private byte[] _count;

	private GameObject m_TorchObj;
	private tk2dSprite m_Spr;

	public void InitTorchUI()
	{
		gameObject.transform.localPosition = new Vector3(-231, -416, -130);
		gameObject.name = "TorchUI";

		m_Spr = gameObject.GetComponentInChildren<tk2dSprite>();

		MyAssetBundle.ChangeShader(gameObject);

		// The starting count is the slot level of M_18004 and is shown by the sprite suffix; for
		// example, 2 gives UI_S_18025_2.
		m_Count = ModelManager.Instance.GetItemData().GetSlotLv(MachineItems.M_18004.ToString());

		UpdateSprite();
	}

	private void UpdateSprite()
	{
		m_Spr.SetSprite("UI_S_18025_" + m_Count);
	}

	public void ClickTorchUI()
	{
		if(!TutorialManager.Instance.IsButtonDown(gameObject.name))
		{
			return;
		}

		if (m_Count <= 0)
		{
			return;
		}
		GameObject torch = CreateTorch();

		MyCallBack callback = torch.AddComponent<MyCallBack>();
		callback.SetCallBack(CallbackTorchUI);

		--m_Count;
		UpdateSprite();
	}

	private GameObject CreateTorch()
	{
		GameObject torch = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Torch");
		// m_TorchObj holds only the latest torch, which is the one the callback destroys.
		m_TorchObj = (GameObject)Instantiate(torch);
		m_TorchObj.name = "Torch";

		MyAssetBundle.ChangeShader(m_TorchObj);
		m_TorchObj.transform.position = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		GameManager.Instance.SelectObject(m_TorchObj);

		return m_TorchObj;
	}

	private void CallbackTorchUI(string str)
	{
		if (str.Equals("free"))
		{
			Destroy(m_TorchObj);
			AddTorch();
		}
	}

	public void AddTorch()
	{
		++m_Count;
		UpdateSprite();
	}
}
