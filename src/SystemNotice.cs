/*
 * Holds the server's system notice, meaning whether it is shown and its text, in a single
 * component that is found in the scene or created on first access.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemNotice : MonoBehaviour
{
	private static SystemNotice _instance = null;
    private bool _enable = false;
    private string _msg;
    
    public bool Enable{
		get{
            return _enable;
		}
    }
    public string Msg{
		get{
			return _msg;
		}
	}

    public static SystemNotice Instance{
		get{
			if(_instance == null)
                _instance = FindObjectOfType( typeof( SystemNotice ) ) as SystemNotice;
            
			if(_instance == null){
				GameObject go = new GameObject("SystemNotice");
                _instance = go.AddComponent( typeof( SystemNotice ) ) as SystemNotice;
            }
            
            return _instance;
		}
	}

    public void SetNotice(SimpleJSON.JSONNode json)
    {
        // Any enable value other than 1 turns the notice off; the message is stored either way.
        if( json["enable"].AsInt == 1)
        {
            _enable = true;
        }
        else
        {
            _enable = false;
        }
	
        _msg = json["content"].Value;
    }
}
