/*
 * Carries one server call as its own persistent GameObject. Callers add values with the JsonInsert
 * methods; then JsonAsk or JsonAskFriend builds the JSON in insertion order, adds a SHA1 hash of
 * the values, takes the URL, encoding and response handler from ModelManager, and queues itself on
 * Network. Network advances the state field, RecvData decodes the reply, runs RecvFun and marks
 * RECV, and Network then destroys the object through RemoveRequest.
 */
using UnityEngine;
using SimpleJSON;
using System;
using System.Collections.Generic;

public class Request : MonoBehaviour, System.ICloneable
{
	public Cmds			m_nCmd;
	public bool			m_Force;
	/// <summary>
	/// Holds a Network.NETWORK_STATE value as an int.
	/// </summary>
	private int			m_nState;
	private string		m_szSendBuf = null;
	private string		m_szRecvBuf = null;
	public List<string> m_szHash = null;
	public DeleFunc		RecvFun;
	public DoneFunc		DoneFun;

	
	/// <summary>
	/// Values by key. m_Keys keeps insertion order, which fixes both the JSON field order and the
	/// order of values in the hash.
	/// </summary>
	public Dictionary<string, string> m_DataDic = new Dictionary<string, string>();
	public List<string> m_Keys = new List<string>();
	
	JSONNode m_Json = null;
	JSONNode m_RecvJson = null;
    /// <summary>
    /// Copies by assignment, so the dictionary, key list, hash list and JSON nodes are shared with
    /// the original. URL and Encoding are not copied: the clone keeps the Base64 default that Awake
    /// sets during AddComponent.
    /// </summary>
    public object Clone()
	{
		Request result = (new GameObject("RequestClone")).AddComponent<Request>();
		result.m_nCmd = m_nCmd;
		result.m_Force = m_Force;
		result.m_nState = m_nState;
		result.m_szSendBuf = m_szSendBuf;
		result.m_szRecvBuf = m_szRecvBuf;
		result.m_DataDic = m_DataDic;
		result.m_szHash = m_szHash;
		result.RecvFun = RecvFun;
		result.DoneFun = DoneFun;
		result.m_Json = m_Json;
		result.m_RecvJson = m_RecvJson;
		result.m_Keys = m_Keys;
		return result;
	}
	void Awake()
	{
		m_szSendBuf = null;
		m_szRecvBuf = null;
		m_szHash = new List<string>();
		Encoding = EncodingType.Base64;
		
		// Requests survive scene changes until Network calls RemoveRequest.
		DontDestroyOnLoad( gameObject );
	}
	
	public void RemoveRequest()
	{
		try
		{
		Destroy( gameObject );
		}
		catch(Exception)
		{
		}
	}
	public EncodingType Encoding
	{
		set;
		get;
	}
	
	public string URL
	{
		set;
		get;
	}
	
	
	public string GetSendBuf()
	{
		return m_szSendBuf;
	}
	
	public SimpleJSON.JSONNode GetRecvBuf()
	{
		return m_RecvJson;
	}
	
	public void SetState( int state )
	{
		m_nState = state;
	}
	
	public int GetState()
	{
		return m_nState;
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated key, so each key can be inserted once per request.
	/// </summary>
	public void JsonInsertInt( int nValue, string key )
	{
		m_DataDic.Add( key, nValue.ToString() );
		m_Keys.Add(key);
	}
	
	public void JsonInsertFloat( float fValue, string key )
	{
		// Invariant culture keeps a decimal point, so 1.5 becomes "1.5" on any device locale.
		m_DataDic.Add( key, fValue.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
		m_Keys.Add(key);
	}

	public void JsonInsertDouble( double dValue, string key )
	{
		m_DataDic.Add( key, dValue.ToString( System.Globalization.CultureInfo.InvariantCulture ) );
		m_Keys.Add(key);
	}
	
	public void JsonInsertString( string szValue, string key )
	{
		m_DataDic.Add( key, szValue );
		m_Keys.Add(key);
	}

	/// <summary>
	/// Rebuilds the JSON and the hash list from scratch in m_Keys order.
	/// </summary>
	public void Generator()
	{
		m_Json = new JSONClass();
		m_szHash.Clear();
		foreach( var item in m_Keys ) {
			m_Json.Add(item, m_DataDic[item]);

			m_szHash.Add(m_DataDic[item]);
		}
	}
	
	/// <summary>
	/// Affects the payload only when session_key was added through a JsonInsert call, because
	/// Generator reads keys from m_Keys. It also has to run before JsonAsk serializes.
	/// </summary>
	public void ChangeKey( string key )
	{
		m_DataDic["session_key"] = key;
	}
	
	public void JsonAsk()
	{
		Network.Instance.Loading();
		
		Generator();
		m_nState = (int)Network.NETWORK_STATE.WAIT;
		ModelManager model = ModelManager.Instance;
		URL = model.GetServerPath(m_nCmd);
		Encoding = model.GetEncoding(m_nCmd);	
		RecvFun = new DeleFunc(model.ParseReponse);
		
		// The hash covers only the values, joined with "|": keys a=1 and b=x hash the string
		// "1|x". It is added after Generator, so the hash field is not part of its own input.
		string hash = Crypt.SHA1_HASH(string.Join("|", m_szHash.ToArray() ) );
		m_Json["hash"] = hash;

		m_szSendBuf = m_Json.ToString();
		
		// The indicator shown at the start of JsonAsk is removed by RecvData.
		Network.Instance.Push( this, m_Force );
	}

	public void SetForce(bool force) {
		m_Force = force;
	}

	/// <summary>
	/// Like JsonAsk, but it sets the command itself, shows no indicator and goes to the friend
	/// queue.
	/// </summary>
	public void JsonAskFriend( Cmds nCmd )
	{
		m_nCmd = nCmd;
		
		Generator();
		m_nState = (int)Network.NETWORK_STATE.WAIT;
		ModelManager model = ModelManager.Instance;
		URL = model.GetServerPath(m_nCmd);
		Encoding = model.GetEncoding(m_nCmd);	
		RecvFun = new DeleFunc(model.ParseReponse);
		
		string hash = Crypt.SHA1_HASH(string.Join("|", m_szHash.ToArray() ) );
		m_Json["hash"] = hash;

		m_szSendBuf = m_Json.ToString();

		Network.Instance.PushFriend( this );
	}

	
	public void RecvData( string str )
	{
        Network.Instance.DeleteLoading();
		
		// In ERROR state the string is the synthetic result from Network.SetError, which is always
		// Base64 whatever Encoding says.
		if(m_nState == (int)Network.NETWORK_STATE.ERROR)
		{
			m_szRecvBuf = Crypt.DecodeFrom64( str );
			m_RecvJson = SimpleJSON.JSONNode.Parse( m_szRecvBuf );
		}
		else
		{
			switch( Encoding )
			{
			case EncodingType.Base64:
				m_szRecvBuf = Crypt.DecodeFrom64( str );
				m_RecvJson = SimpleJSON.JSONNode.Parse( m_szRecvBuf );
				break;
			case EncodingType.Rijndael:
				m_szRecvBuf = Crypt.DecryptRJ256( str );
				m_RecvJson = SimpleJSON.JSONNode.Parse( m_szRecvBuf );
				break;
			}
		}
		
		// The handler runs before RECV is set. For an ERROR request, Network removes the request
		// right after SetError returns.
		RecvFun( this );
		SetState((int)Network.NETWORK_STATE.RECV);
	}
	
	
}
