/*
 * Schedules time-limited bonus events and claims each one from the server when its start time
 * arrives. Init creates one TimeControl per event under this singleton's object. CheckTimeBonus
 * acts only on its first call: it drops expired events and arms the rest. When a TimeControl
 * reports that its start time has passed, the bonus request is sent and the control released, and
 * on success a social request fetches the gift mail list. The singleton destroys its own object
 * once no events remain.
 */
using UnityEngine;
using Dalrivio.Event;
using System;
using System.Collections.Generic;
using PathologicalGames;
using System.Linq;

#pragma warning disable 618

public class TimeBonus : MonoBehaviour
{
	private static TimeBonus _instance = null;
	private bool _start;
    private List<TimeControl> remove = new List<TimeControl>();
	private List<TimeControl> bonus = new List<TimeControl>();

	public static TimeBonus Instance
	{
		get
		{
			if(_instance == null)
				_instance = FindObjectOfType(typeof(TimeBonus)) as TimeBonus;

			if(_instance == null)
			{
				GameObject go = new GameObject("TimeBonus");
				_instance = go.AddComponent(typeof(TimeBonus)) as TimeBonus;
				DontDestroyOnLoad(go);
			}

			return _instance;
		}
	}

	public void Init(SimpleJSON.JSONArray json,int delay_time)
	{
		// Finds the object by the name the Instance getter gives it, so the controls become its
		// children and share its survival across scene loads and its destruction.
		GameObject DontDestroyObj = GameObject.Find ("TimeBonus");


		for(int i = 0; i < json.Count; i++)
		{
            string code = json[i]["event_code"].Value;
            // DateTime.Parse throws on a date it cannot read, and events added before that one
            // stay in the list.
            DateTime end_date = DateTime.Parse(json[i]["end_date"].Value);
            DateTime start_date = DateTime.Parse(json[i]["start_date"].Value);

            GameObject go = new GameObject ("TimeControl");
			if (DontDestroyObj != null)
				go.transform.parent = DontDestroyObj.transform;
			

			TimeControl tc = go.AddComponent<TimeControl>();

            // Each control watches the start time; a future start gets up to delay_time seconds of
            // random delay.
            tc.Init(code, start_date, end_date, this.TimeBonusCallBack, ACTION_TYPE.START_TIME,delay_time );
            bonus.Add(tc);
		}
	}

	public void CheckTimeBonus()
	{
		if(_start)
			return;

		_start = true;

		// Expired controls are collected first and removed in a second loop, because removing from
		// bonus while walking it by index would skip entries.
		for(int i = 0; i < bonus.Count; i++)
		{
			// For an expired event, IsExpire calls back with live false, which TimeBonusCallBack
			// ignores; for a live one it switches on the control's periodic check.
			if(bonus[i].IsExpire())
			{
				remove.Add(bonus[i]);
			}
		}

		for(int i = 0; i < remove.Count; i++)
		{
			bonus.Remove(remove[i]);
			remove[i].Release();
		}

		CheckDelete();
	}

	public void TimeBonusCallBack(TimeControl tc, bool live)
	{
		// Only a live callback claims the bonus. The control is released right away so its
		// periodic check cannot send the same code again.
		if(live)
		{
			SendTimeBonusPacket(tc.Code);

			bonus.Remove(tc);
			tc.Release();

			CheckDelete();
		}
	}

	private void CheckDelete()
	{
		if(bonus.Count <= 0)
		{
			// Destroying this object also destroys the child controls; a later read of Instance
			// creates a fresh object.
			Destroy(this.gameObject);
		}
	}

	//보너스 이벤트 지급 시
	private void SendTimeBonusPacket(string code)
	{
		ModelManager manager = ModelManager.Instance;

		GameObject go = new GameObject("Request");
		Request request = go.AddComponent<Request> ();
		request.JsonInsertString( manager.GetSessionKey(), "session_key" );
		request.JsonInsertString( code, "code" );
        request.DoneFun = RecvTimeBonusPacket;
        request.SetForce(true);
        request.m_nCmd = Cmds.REQUEST_TIME_BONUS;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvTimeBonusPacket( SimpleJSON.JSONNode node, Errors error )
	{
		if (error != Errors.NONE)
		{
            return;
		}
        else//성공 시 소셜 통신
        {
            SendSocialPacket();
        }
	}

	public void SendSocialPacket()
	{
		ModelManager manager = ModelManager.Instance;

		GameObject go = new GameObject("Request");
		Request request = go.AddComponent<Request>();
		request.JsonInsertString( manager.GetSessionKey(), "session_key");
		request.JsonInsertString( FacebookSDKManager.Instance.FacebookID, "social_id" );
        request.DoneFun = RecvSocialPacket;
        request.m_nCmd = Cmds.SOCIAL;
		VirtualServer.Instance.PushPacket(request);
	}

	private void RecvSocialPacket(SimpleJSON.JSONNode response, Errors error )
	{
		if (error != Errors.NONE)
		{
			return;
		}
		else
		{
			// On success the player sees a toast and the mail list is reloaded from the response's
			// gift post list. The world menu checks for new mail only when a world scene is
			// current and its menu exists.
			DefaultToast.Instance.Init(Extern.GetMsg("LOGIN_REWARD_MENT"), 2f, 0, 0);

            OperaterMailManager.Instance.Init(response["gift"]["post_list"].AsArray);

            if( ( Extern.m_CurScene == SCENE.FIRST_WORLD  ||  Extern.m_CurScene == SCENE.SECOND_WORLD ) && WorldMenuUI.IsCreatedInstance() )
            {
                WorldMenuUI.Instance.CheckNewMail();
            }

        }    
	}
}
