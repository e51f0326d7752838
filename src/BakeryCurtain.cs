/*
 * Plays a level-skinned curtain Spine animation in stages. InitBakeryCurtain instantiates the
 * curtain prefab, subscribes to animation completion and holds the first clip frozen. Two seconds
 * later CurtainOpen plays that clip, and its completion switches to the play clip. CurtainClose
 * plays the end clip once. InitBakeryCurtain must run first, since every other path uses m_Ani.
 */
using UnityEngine;
using Spine;

public class BakeryCurtain : MonoBehaviour
{
	private static BakeryCurtain _instance = null;
	
	private enum BAKERYCURTAIN_MOTION
	{
		NONE = 0,
		WAIT,	// 시작대기
		START,
		PLAY,
		END
	}
	
	private BAKERYCURTAIN_MOTION m_CurMotion;
	private Spine.Unity.SkeletonAnimation m_Ani;
	private bool m_Close;

	public static BakeryCurtain Instance
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(BakeryCurtain)) as BakeryCurtain;
				
				
				if (_instance == null)
				{
					GameObject obj = new GameObject("BakeryCurtain");
					_instance = obj.AddComponent(typeof (BakeryCurtain)) as BakeryCurtain;

				}
			}
			
			return _instance;
		}
	}
	
	void OnDestroy()
	{
		_instance = null;
	}
	
	public void InitBakeryCurtain(int lv)
	{
		m_Close = false;
		
		GameObject obj = MyAssetBundle.LoadPrefab(GameExtern.Instance.GetAreaString(), "Hall_Curtain");
		
		GameObject obj1 = Instantiate(obj) as GameObject;
		obj1.transform.localPosition = new Vector3(-20, 120, 300);
		obj1.transform.localScale = new Vector3(1, 1, 1);
		MyAssetBundle.ChangeShader(obj1);
		
		m_Ani = obj1.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		m_Ani.skeleton.SetSkin(lv.ToString());
		m_Ani.state.Complete += CompleteCurtainMotion;
		SetCurtainMotion(BAKERYCURTAIN_MOTION.WAIT);
		
		Invoke("CurtainOpen", 2.0f);
	}
	
	private void CurtainOpen()
	{
		SetCurtainMotion(BAKERYCURTAIN_MOTION.START);
	}

	public void CurtainClose()
	{
		if(!m_Close)
		{
			m_Close = true;
			SetCurtainMotion(BAKERYCURTAIN_MOTION.END);
		}
	}
	
	
	private void SetCurtainMotion(BAKERYCURTAIN_MOTION motion)
	{
		m_CurMotion = motion;

		// Resetting the pose and clearing track 0 keeps the previous clip from leaving bones or
		// slots in its last state before the new clip starts.
		m_Ani.skeleton.SetToSetupPose();
		m_Ani.state.ClearTrack(0);

		switch (m_CurMotion)
		{
		case BAKERYCURTAIN_MOTION.WAIT:
			// A time scale of 0 holds the start clip on its first frame. START sets it back to 1,
			// and PLAY and END keep that value.
			m_Ani.state.TimeScale = 0f;
			m_Ani.state.SetAnimation(0, "1_start", false);
			break;
			
		case BAKERYCURTAIN_MOTION.START:
			m_Ani.state.TimeScale = 1f;
			m_Ani.state.SetAnimation(0, "1_start", false);
			break;
				
		case BAKERYCURTAIN_MOTION.PLAY:
			m_Ani.state.SetAnimation(0, "2_play", false);
			break;
			
		case BAKERYCURTAIN_MOTION.END:
			m_Ani.state.SetAnimation(0, "3_end", false);
			break;
		}
	}
	
	private void CompleteCurtainMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		// Only a finished START advances. Completions in any other state leave the clip on its
		// last frame.
		switch(m_CurMotion)
		{
		case BAKERYCURTAIN_MOTION.START:
			{
				SetCurtainMotion(BAKERYCURTAIN_MOTION.PLAY);
			}
			break;
		}
	}
}
