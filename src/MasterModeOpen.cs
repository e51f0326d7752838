/*
 * Announces that master mode is open for the current area and then switches into it. Init opens
 * the popup, and when the grow animation ends EndOpen plays the intro animation once. The first
 * time the intro completes, EndSpineEffect switches to a looping wait animation and enables the
 * close button. Clicking it destroys the popup at once, sets the game mode to master and loads the
 * stage scene.
 */
using UnityEngine;

public class MasterModeOpen : MonoBehaviour 
{
	#region -----SingleTon-----
	
	/// <summary>
	/// Finds the popup in the scene or creates it on a new GameObject; OnDestroy clears the cache.
	/// </summary>
	public static MasterModeOpen Instance
	{
		get{
			if(!_instance)
			{
				_instance = FindObjectOfType(typeof(MasterModeOpen)) as MasterModeOpen;
				
				if(!_instance) 
				{
					GameObject obj = new GameObject("MasterModeOpen");
					_instance = obj.AddComponent(typeof(MasterModeOpen)) as MasterModeOpen;
				}
			}
			return _instance;
		}
	}
	
	private static MasterModeOpen _instance = null;
	#endregion
	
	GameObject objPrefab = null;
	UIWidget widgetBg = null;
	Spine.Unity.SkeletonAnimation skelaniOpenEffect = null;
	
	UIButton btnClose = null;
	
	void OnDestroy()
	{
		_instance = null;
		
		objPrefab = null;
	}
	
	public void Init()
	{
		PopupUIManager.Instance.AddPopup(this.gameObject);
		
		CreatePopup();
		
		UIWidget[] widgets = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget widget in widgets)
		{	
			if(widget.name.Equals("Back"))
			{
				widgetBg = widget;
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}		
	}
	
	void EndOpen()
	{
		skelaniOpenEffect.state.SetAnimation(0, "1_start", false);
		// Subscribed after the intro starts, so EndSpineEffect runs on its completion and on each
		// completed loop of the later wait animation.
		skelaniOpenEffect.state.Complete += EndSpineEffect;
	}
	
	void CreatePopup()
	{		
		objPrefab = Instantiate(Resources.Load("Over100/StageUI/MasterModeOpen")) as GameObject;
		
		GameObject objRoot	= GameObject.Find ( "UI Root" );
		
		objPrefab.transform.parent	= objRoot.transform;
		
		objPrefab.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		skelaniOpenEffect = objPrefab.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
		// The "en" skin is always used; the slots are reset so the new skin's attachments show.
		skelaniOpenEffect.skeleton.SetSkin("en");
		skelaniOpenEffect.skeleton.SetSlotsToSetupPose();

		UISprite[] sprites = objPrefab.GetComponentsInChildren<UISprite>();
		
		foreach(UISprite sprite in sprites)
		{
			if(sprite.name.Equals("Icon"))
			{
				// The icon sprite name is built from the current area string, so the atlas needs a
				// "thema_" sprite for each area.
				sprite.spriteName = "thema_" + GameExtern.Instance.GetAreaString();
				
				break;
			}
		}
		
		UILabel label = objPrefab.GetComponentInChildren<UILabel>();
		label.trueTypeFont = Config.Instance.FONT;
		label.text = Extern.GetMsg("MASTER_MODE_OPEN");
		
		btnClose = objPrefab.GetComponentInChildren<UIButton>();
		btnClose.onClick.Add( new EventDelegate( ClickClose ) );
		// The button stays disabled until the intro animation completes, so the player can't leave
		// during it.
		btnClose.enabled = false;
		
		
	}
	
	void EndSpineEffect(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		// The button's enabled state acts as a once-only flag: later completions of the looping
		// wait animation do nothing.
		if(!btnClose.enabled)
		{
			skelaniOpenEffect.skeleton.SetSlotsToSetupPose();
			skelaniOpenEffect.state.ClearTrack(0);
			skelaniOpenEffect.state.SetAnimation(0, "2_wait", true);
			
			btnClose.enabled = true;
		}
				
	}
	
	void ClickClose()
	{
		PopupUIManager.Instance.RemoveObject(this.gameObject);
		// Skips any close animation: the popup is destroyed right away, before the scene change.
		Release();
		
		Sound.Play(SND.SELECT_BT_SND, false, false);
		
		GameExtern.Instance.m_GameMode = GameMode.MASTER;
		
		Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME );
	}
	
	void Release()
	{
		Destroy(objPrefab);
		Destroy (this.gameObject);
	}
}
