/*
 * Shows the in-game pause menu from a Resources prefab under "UI Root", with a stage label, resume
 * and exit buttons, and toggles for music and sound effects. Init hides customer order balloons,
 * registers with PopupUIManager, builds the prefab and starts a grow-edge open animation that is
 * handed the name EndOpen. Until EndOpen runs, every button handler returns without acting. Resume
 * restores the balloons, destroys the popup and resumes the game. Exit sends a PLAY_OUT request
 * through VirtualServer, and the reply destroys the popup and changes scene by game mode.
 */
using UnityEngine;
using System;

public class PausePopup : MonoBehaviour
{
	// Prefab Object
	private GameObject		    objPrefab = null;
	private UILabel				labelStageNumber = null;
	private UIWidget		    widgetBg = null;
	private UIButton			btnBGM = null;
	private UIButton			btnSoundEffect = null;
	/// <summary>
	/// Set once the PLAY_OUT request is queued, so repeated exit taps send only one request; the
	/// reply destroys the popup, so the flag is never cleared.
	/// </summary>
	private bool				sendPacket = false;
	/// <summary>
	/// False from Init until EndOpen runs, and checked first by every button handler.
	/// </summary>
	private	bool				_isOpenCompleted = false;

    static PausePopup _instance = null;

	//------------------------------------
	// Singleton?
	//------------------------------------
	public static PausePopup Instance
	{
		get
		{
			if(!_instance)
			{
				_instance = (PausePopup) FindObjectOfType(typeof(PausePopup));
				if(!_instance)
				{
					GameObject container = new GameObject("PausePopup");
					_instance = (PausePopup) container.AddComponent(typeof(PausePopup));
				}
			}
			return _instance;
		}
	}

	//------------------------------------
	// Destroy object
	//------------------------------------
	private void OnDestroy()
	{
		_instance = null;
		objPrefab = null;
	}

	//------------------------------------
	// Init
	//------------------------------------
	public void Init()
	{
		_isOpenCompleted = false;
		CustomerManager.Instance.HideOrderBalloon();

		PopupUIManager.Instance.AddPopup(gameObject);

		CreatePopup();

		UIWidget[] widgetLabel = objPrefab.GetComponentsInChildren<UIWidget>();
		foreach( var var in widgetLabel )
		{
			if (var.name.Equals("Bg"))
			{
				widgetBg = var;
				// EndOpen is named here only as a string, so renaming that method means changing
				// this argument. If no widget is named "Bg", EndOpen is never named, and the
				// buttons stay inert.
				PopupUIManager.Instance.StartOpenShow_GrowEdge(widgetBg.gameObject, this.gameObject, "EndOpen");
				break;
			}
		}
    }

    //------------------------------------
    // End Open
    //------------------------------------
	private void EndOpen()
	{
		_isOpenCompleted= true;
	}

	//------------------------------------
	// Create Popup
	//------------------------------------
	private void CreatePopup()
	{
		objPrefab = Instantiate(Resources.Load("Over100/GameUI/PausePopup")) as GameObject;

		GameObject goUIRoot = GameObject.Find("UI Root");
		objPrefab.transform.parent = goUIRoot.transform;
		objPrefab.transform.localScale = new Vector3(1f, 1f, 1f);
		objPrefab.transform.localPosition = new Vector3(1.0f, 11.0f, 1f);

		// Label Setup
		UILabel[] labelLayout = objPrefab.GetComponentsInChildren<UILabel>();
		foreach( var var in labelLayout )
		{
			if (var.name.Equals("StageNumber"))
			{
				// labelStageNumber must be found here, because both branches below write to it.
				labelStageNumber = var;
				labelStageNumber.trueTypeFont = Config.Instance.FONT;
			}
		}

        // Text
        if( GameExtern.Instance.IsMasterMode )
        {
            // Master mode swaps the two back sprites, makes the stage label white and moves Back_1
            // to y 302.
            UISprite back = objPrefab.transform.Find("Bg/Back").gameObject.GetComponent<UISprite>();
            if( null != back )
            {
                back.spriteName = "box_r_1";
            }
            labelStageNumber.color = Color.white;

            UISprite back1 = objPrefab.transform.Find("Bg/Back_1").gameObject.GetComponent<UISprite>();
            if( null != back1 )
            {
                back1.spriteName = "box_r_3";
                back1.transform.localPosition = new Vector3( 0, 302, 0 );
            }

            // The label is the message text, a space and the stage number; for example, stage 12
            // gives the message followed by " 12".
            labelStageNumber.text = Extern.GetMsg("MASTER_TEXT1") + " " + GameExtern.Instance.GetStage().ToString();
        }
        else
        {
            labelStageNumber.text = Extern.GetMsg("STAGE_START_TEXT2") + " " + GameExtern.Instance.GetStage().ToString();
        }

		// Button Setup
		UIButton[] btn = objPrefab.GetComponentsInChildren<UIButton>();
		foreach( var var in btn )
		{
			if (var.name.Equals("CloseBtn"))
			{
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickClose)));

				UILabel[] labelText = var.gameObject.GetComponentsInChildren<UILabel>();
				foreach( var name in labelText )
				{
					if (name.name.Equals("Label"))
					{
						name.trueTypeFont = Config.Instance.FONT;
						name.text = Extern.GetMsg("PAUSE_RESUME");
					}
				}
			}
			else if (var.name.Equals("ExitBtn"))
			{
				var.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickExit)));

				UILabel[] labelText = var.gameObject.GetComponentsInChildren<UILabel>();
				foreach( var name in labelText )
				{
					if (name.name.Equals("Label"))
					{
						name.trueTypeFont = Config.Instance.FONT;
						name.text = Extern.GetMsg("PAUSE_EXIT");
					}
				}
			}
			else if (var.name.Equals("iOSBtn"))
			{
				// The iOS help button is hidden and gets no click handler.
				var.gameObject.SetActive(false);
			}
			else if (var.name.Equals("BgmBtn"))
			{
				btnBGM = var;
				btnBGM.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickBGM)));
			}
			else if (var.name.Equals("SoundEffectBtn"))
			{
				btnSoundEffect = var;
				btnSoundEffect.onClick.Add(new EventDelegate(new EventDelegate.Callback(ClickSoundEffect)));
			}
		}

		// Runs after the buttons are stored, so btnBGM and btnSoundEffect are set. It syncs the
		// button sprites and the playing sounds with the saved settings when the menu opens.
		ChangeBGM(GameSetting.Instance.Music);
		ChangeSoundEffect(GameSetting.Instance.Sound);
	}
	
	private void ChangeBGM(int BGM)
	{
		// 0 means off and any other value means on; the shop object gets the change by SendMessage
		// with the sound type.
		if (BGM == 0)
		{
			btnBGM.normalSprite = "music_off";
            ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.BGM);
        }
		else
		{
			btnBGM.normalSprite = "music_on";
            ThemeManager.Instance.m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.BGM);
        }
    }

	private void ChangeSoundEffect(int SoundEffect)
	{
		if (SoundEffect == 0)
		{
			btnSoundEffect.normalSprite = "sound_off";
            ThemeManager.Instance.m_ObjShop.SendMessage("PauseSound", SOUND_TYPE.EFFECT);
            // Effects are paused and resumed on both the shop object and CustomerManager, while
            // music changes only on the shop object.
            CustomerManager.Instance.PauseSound(SOUND_TYPE.EFFECT);
        }
		else
		{
			btnSoundEffect.normalSprite = "sound_on";
            ThemeManager.Instance.m_ObjShop.SendMessage("ResumeSound", SOUND_TYPE.EFFECT);
            CustomerManager.Instance.ResumeSound(SOUND_TYPE.EFFECT);
        }
    }

	private void ClickiOS()
	{
		// Picks one of four help links from the country check and two device model strings, then
		// opens it with Application.OpenURL.
		string linkiOS = string.Empty;
		if( Network.Instance.CheckCountryChina() )
		{
			if( SystemInfo.deviceModel.Equals("iPhone10,3") || SystemInfo.deviceModel.Equals("iPhone10,6") )
			{
				linkiOS = "https://resource.support-cn.example/ios.html#iphonex";
			}
			else
			{
				linkiOS = "https://resource.support-cn.example/ios.html#ios";
			}
		}
		else
		{
			if( SystemInfo.deviceModel.Equals( "iPhone10,3" ) || SystemInfo.deviceModel.Equals( "iPhone10,6" ) )
			{
				linkiOS = "https://cdn.game-support.example/support/ios.html#iphonex";
			}
			else
			{
				linkiOS = "https://cdn.game-support.example/support/ios.html#ios";
			}
		}

        Application.OpenURL( linkiOS );
    }

	// BGM BT
	private void ClickBGM()
	{
		if (!_isOpenCompleted)
			return;

		// XOR with 1 flips the stored flag, so 1 becomes 0 and 0 becomes 1. The setting is saved
		// before the button sprite and the sounds are updated.
		GameSetting.Instance.Music ^= 1;
		GameSetting.Instance.SaveSetting();

		ChangeBGM(GameSetting.Instance.Music);

		Sound.Play(SND.SELECT_BT_SND);
    }

	private void ClickSoundEffect()
	{
		if (!_isOpenCompleted)
			return;

		GameSetting.Instance.Sound ^= 1;
		GameSetting.Instance.SaveSetting();

		ChangeSoundEffect(GameSetting.Instance.Sound);

		Sound.Play(SND.SELECT_BT_SND);
    }

	// EXIT BT
	private void ClickExit()
	{
		if (!_isOpenCompleted)
			return;
	
		SendPlayOutPacket();
    }

	// CLOSE BT
	private void ClickClose()
	{
		if (!_isOpenCompleted)
			return;

		// Undoes the balloon hiding done in Init.
		CustomerManager.Instance.ShowOrderBalloon();

        PopupUIManager.Instance.RemoveObject(gameObject);
        Release();
		GameManager.Instance.m_GameUI.ResumeGame();
	
		Sound.Play(SND.SELECT_BT_SND);
    }

	//------------------------------------
	// Release
	//------------------------------------
	private void Release()
	{
		// The prefab instance sits under "UI Root", apart from the host object, so both are
		// destroyed.
		Destroy(objPrefab);
		Destroy(gameObject);
	}

    private void SendPlayOutPacket()
    {
        if (sendPacket)
            return;
        sendPacket = true;
        // The request rides on its own new GameObject and carries the session key, area, mode,
        // stage and StageLog play data as JSON fields.
        Request request = new GameObject("Request").AddComponent<Request>();
        request.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
        request.JsonInsertString(GameExtern.Instance.AreaItem.ToString(), "area_id");
        request.JsonInsertString(GameExtern.Instance.m_GameMode.ToString(), "mode");
        request.JsonInsertInt(GameExtern.Instance.GetStage(), "stage");
		request.JsonInsertString(StageLog.Instance.Result(), "playdata");
		request.DoneFun = new DoneFunc(RecvPlayOutPacket);
		request.m_nCmd = Cmds.PLAY_OUT;
        VirtualServer.Instance.PushPacket(request);
    }

	private void RecvPlayOutPacket(SimpleJSON.JSONNode response, Errors error)
	{
		// Neither the response nor the error is read, so the popup is torn down and the scene
		// changes whatever the reply.
		PopupUIManager.Instance.RemoveObject(gameObject);
		GameExtern.Instance.m_Norma.HideNorma();
        Release();
        Sound.Play(SND.SELECT_BT_SND);

		// Ranking mode returns to the ranking lobby and any other mode goes to the circle stage
		// scene, with SCENE.GAME passed as the second argument.
		if (GameExtern.Instance.m_GameMode == GameMode.RANKING)
			Extern.GoScene(SCENE.RANKING_LOBBY, SCENE.GAME);
		else
			Extern.GoScene(SCENE.CIRCLE_STAGE, SCENE.GAME);
	}
}
