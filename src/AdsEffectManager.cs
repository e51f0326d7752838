/*
 * Plays a one-shot Spine animation for an ad reward with a "+N" label, then removes itself. Init
 * picks the reward count and animation suffix, spawns the effect and number prefabs under the "UI
 * Root" object, and starts the OPEN motion. Each time the Spine state reports a finished
 * animation, EndAdsRewardMotion moves from OPEN to REWARD. After REWARD finishes it sends the
 * world trigger packet and destroys the spawned objects and this manager.
 */
using UnityEngine;
using Spine.Unity;
using Spine;

public enum ADS_REWARD_MOTION
{
	WAIT,
	OPEN,
	REWARD,
}

public class AdsEffectManager : MonoBehaviour {
	int rewardCnt = 0;
	GameObject rewardCntObj = null;

	private SkeletonAnimation saAni;
	private ADS_REWARD_MOTION curAdsRewardMotion;
	string motionName = string.Empty;

	UILabel labelRewardCnt;
	
	static AdsEffectManager _instance = null;

	/// <summary>
	/// Returns the instance already in the scene, or else creates a new GameObject that carries
	/// one. OnDestroy clears the cache, so the first call after Release builds a fresh manager.
	/// </summary>
	public static AdsEffectManager Instance
	{
		get{
			if(!_instance){
				//firs the current one.
				_instance = FindObjectOfType(typeof(AdsEffectManager)) as AdsEffectManager;
				
				if(!_instance){
					GameObject obj = new GameObject("AdsEffectManager");
					_instance = obj.AddComponent(typeof(AdsEffectManager)) as AdsEffectManager;
				}
			}
			return _instance;
		}
	}
	
	void OnDestroy() 
	{
		_instance = null;
	}

	/// <summary>
	/// Later checks overwrite earlier ones, so coin beats ticket and ticket beats gem: Init(5, 100,
	/// 0) ends with rewardCnt 100 and motionName "cony_3000". With all three at zero, motionName
	/// stays empty and neither the OPEN nor the REWARD animation is set.
	/// </summary>
	public void Init(int gem, int coin, int ticket)
	{
		if(gem > 0)
		{
			rewardCnt = gem;
			motionName = "jem_1";
		} 
		if(ticket > 0)
		{
			rewardCnt = ticket;
			motionName = "ticket";
		} 
		if(coin > 0)
		{
			rewardCnt = coin;
			// Coin amounts fall into buckets with upper bounds of 30, 300, 1000 and 3000; anything
			// above 3000 takes the last suffix.
			if(coin<=30)
				motionName = "cony_1000";
			else if(coin>30 && coin<=300)
				motionName = "cony_3000";
			else if(coin>300 && coin<=1000)
				motionName = "cony_5000";
			else if(coin>1000 && coin <=3000)
				motionName = "cony_7000";
			else
				motionName = "cony_9000";
		} 
		GameObject refMainCam = GameObject.Find("Main Camera");

		GameObject goEffectPrefab = Resources.Load("Prefabs/WorldObject/AdsReward") as GameObject;
		GameObject effectObject 	= GameObject.Instantiate(goEffectPrefab);

		GameObject UIRoot = GameObject.Find("UI Root");
		effectObject.transform.parent = UIRoot.transform;
		effectObject.transform.localScale = new Vector3(1f,1f,1f);
		effectObject.transform.localPosition = new Vector3(0f,0f,-100f);

		saAni = effectObject.GetComponent<SkeletonAnimation>();
		// The handler is subscribed before the OPEN motion starts, so that animation's completion
		// drives the next step.
		saAni.state.Complete += EndAdsRewardMotion;

		SetAdsRewardMotion(ADS_REWARD_MOTION.OPEN);
		
		CreateNumber(rewardCnt);
	}

	void CreateNumber(int cnt)
	{
		GameObject UIRoot = GameObject.Find("UI Root");
		rewardCntObj = Instantiate(Resources.Load("Prefabs/WorldObject/AdsNumber")) as GameObject;
		rewardCntObj.transform.parent = UIRoot.transform;
		rewardCntObj.transform.localScale = new Vector3(1f,1f,1f);
		rewardCntObj.transform.localPosition = new Vector3(0f,0f,-100f);

		labelRewardCnt = rewardCntObj.GetComponentInChildren<UILabel>();
		// The number stays blank until the REWARD motion writes "+count".
		labelRewardCnt.text = string.Empty;
	}

	private void SetAdsRewardMotion(ADS_REWARD_MOTION motion)
	{
		// Resetting to the setup pose stops bones left over from the previous animation from
		// carrying into the next one.
		saAni.skeleton.SetToSetupPose();
		curAdsRewardMotion = motion;

		switch(curAdsRewardMotion)
		{
		case ADS_REWARD_MOTION.WAIT:
			saAni.state.SetAnimation(0, "0_wait", false);
			break;
		case ADS_REWARD_MOTION.OPEN:
			Sound.Play(SND.GIFT_GET_SND);	
			if(motionName.Length>1)
				saAni.state.SetAnimation(0, "1_"+motionName, false);
			break;
		case ADS_REWARD_MOTION.REWARD:	
			labelRewardCnt.text = "+"+rewardCnt;
			if(motionName.Length>1)
				saAni.state.SetAnimation(0, "2_"+motionName, false);
			UserMoneyUI.Instance.UpdateUserMoney(true);			
			break;
		}
	}

	void EndAdsRewardMotion(Spine.AnimationState state, int trackIndex, int loopcnt)
	{
		switch(curAdsRewardMotion)
		{
		case ADS_REWARD_MOTION.WAIT:
			SetAdsRewardMotion(ADS_REWARD_MOTION.OPEN);
			break;
		case ADS_REWARD_MOTION.OPEN:
			SetAdsRewardMotion(ADS_REWARD_MOTION.REWARD);
			break;
		case ADS_REWARD_MOTION.REWARD:
			if (WorldManager.IsCreatedInstance()) 
				WorldManager.Instance.SendTriggerPacket(false);
			Release();
			break;
		default :
			break;
		}
	}

	/// <summary>
	/// Removes the Spine effect, the number object and this manager; destroying this object fires
	/// OnDestroy, which resets the singleton.
	/// </summary>
	void Release()
	{
		if (saAni != null && saAni.gameObject != null)
		{
			Destroy(saAni.gameObject);
		}
		if(rewardCntObj != null)
		{
			Destroy(rewardCntObj.gameObject);
		}
		Destroy(this.gameObject);
	}

	void ClickClose()
	{
	}

}
