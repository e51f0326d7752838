/*
 * Drives one oyster slot whose Spine animation is named after a fill count that AddOyster raises
 * from 0 toward COMPLETE_CNT. The mesh stays hidden and the collider off until the first
 * AddOyster. At the full count the object gains a Stuff component and a callback, and a "success"
 * through that callback makes OysterManager replace this oyster with a new one in the same slot.
 */
using UnityEngine;
using Spine;
using Spine.Unity;

public class Oyster : MonoBehaviour 
{
    private int m_SlotID;
    private int m_Count;
    private const int COMPLETE_CNT = 6;
    
    private SkeletonAnimation m_Ani;
	private StuffInfo m_Stuff;
	private BoxCollider2D m_Collider;

	void Start () 
	{
		
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

    public void InitOyster(int idx, StuffInfo stuff)
    {
		m_Stuff = stuff;
        m_SlotID = idx;
        m_Count = 0;

        // Each slot sits 5 units further along negative z, so idx 2 gives z = -150.
        gameObject.transform.localPosition = new Vector3 (822f, -245, -140f - (idx * 5));
        gameObject.name = "Oyster_" + idx;

        m_Ani = gameObject.GetComponentInChildren<SkeletonAnimation>();

        int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_14015.ToString ());
        m_Ani.skeleton.SetSkin(lv.ToString ());

        // This first call runs with m_Count 0, so it never reaches the collider branch before
        // m_Collider is assigned below.
        SetOysterMotion();

		MyAssetBundle.ChangeShader (gameObject);

		gameObject.GetComponent<MeshRenderer> ().enabled = false;
		m_Collider = gameObject.GetComponent <BoxCollider2D> ();
		m_Collider.enabled = false;
    }

    private void SetOysterMotion()
    {
        m_Ani.skeleton.SetToSetupPose();
        m_Ani.state.ClearTrack(0);
        m_Ani.state.SetAnimation (0, m_Count.ToString(), true);

        if (m_Count >= COMPLETE_CNT)
        {
			m_Collider.enabled = true;

			Stuff cmp = gameObject.AddComponent <Stuff>();
			cmp.InitStuffWithSpine (m_Stuff, m_Stuff.ID.ToString());

			MyCallBack cb = gameObject.AddComponent<MyCallBack>();
			cb.SetCallBack(new SelectActionFunc(Move));
        }
    }

	private void Move(string str)
	{
		if (str.Equals ("success"))
		{
			OysterManager.Instance.DeleteOyster (this);
			OysterManager.Instance.CreateOyster (m_SlotID);
			OysterManager.Instance.StartOysterAnimation ();
		}
	}

    public void AddOyster()
    {
		gameObject.GetComponent<MeshRenderer> ().enabled = true;
        m_Count++;

        SetOysterMotion();
    }

    public bool IsEmptySlot()
    {
        // Only an exact count of 6 reports the slot as full.
        if (m_Count == COMPLETE_CNT) 
        {
            return false;  
        }

        return true;
    }
}
