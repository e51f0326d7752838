/*
 * Sends game server calls one at a time and keeps the server settings they use. Push puts requests
 * on a main list and PushFriend on a second list, and Update drives the current request through
 * WAIT, SEND, RECV, ERROR or RE_SEND. WWWSend encodes and posts the request, and the
 * WaitForRequest coroutine writes the outcome back through the shared m_Req field and the single
 * m_ErrorCode. A failure becomes a synthetic result passed to the request, a delayed resend, or an
 * exit prompt. The singleton also holds server and CDN addresses, queries the Android activity
 * class for region, Play services and app hash, and shows loading indicators.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

public class Network : MonoBehaviour
{
	/// <summary>
	/// Each Request stores its state as an int, and CheckSendList and CheckFriendSendList cast it
	/// back to this enum to choose the next step.
	/// </summary>
	public enum NETWORK_STATE
	{
		WAIT = 0,
		SEND,
		RECV,
		RE_SEND,
		ERROR,
	}

	private static Network _instance = null;
	/// <summary>
	/// A component already in the scene is reused as found. Only when none exists is a persistent
	/// GameObject created, and only then do Init and InitActivity run.
	/// </summary>
	public static Network Instance
	{
		get
		{
			if ( _instance == null ) {
				_instance = FindObjectOfType( typeof( Network ) ) as Network;

				if ( _instance == null ) {
					GameObject container = new GameObject( "Network" );
					_instance = container.AddComponent( typeof( Network ) ) as Network;
					DontDestroyOnLoad( container );

					_instance.Init();
					_instance.InitActivity();
				}
			}
			return _instance;
		}
	}

	private AndroidJavaClass g_Activity = null;
	private string m_szHttp = string.Empty;
	private string m_szHttps = string.Empty;
	
	private string m_szAssetUrl = string.Empty;
	private string m_StaticUrl = string.Empty;

	private string m_NoticeUrl = string.Empty;

	/// <summary>
	/// Selects the server set: GlobalSetIP fills addresses for each mode, and SetIP replaces the
	/// HTTP endpoints only while this is PRODUCT.
	/// </summary>
	COMPILE m_Compile = COMPILE.PRODUCT;

    /// <summary>
    /// Inserted into the asset and static URL templates, and used as the key under AssetVersion in
    /// the server JSON.
    /// </summary>
    private string AssetBuildVersion = "40500";

    /// <summary>
    /// These stay "0" unless SetIP finds a version object for this build.
    /// </summary>
    private string AssetFolder = "0";
    private string StaticFolder = "0";


    
    /// <summary>
    /// Main queue. Only its head is worked on, so requests go out strictly in push order.
    /// </summary>
    private List<Request> m_SendList = new List<Request>();
	private List<Request> m_FriendSendList = new List<Request>();
    
	/// <summary>
	/// The one request being driven right now. Both queues share it, and WaitForRequest reports its
	/// result through this field rather than through its argument.
	/// </summary>
	Request m_Req = null;
    
	const int RE_SEND_TIME = 5;
	/// <summary>
	/// The last failure reason. Push, WWWSend and WaitForRequest set it, and SetError reads it
	/// later, when the failed request is handled.
	/// </summary>
	Errors m_ErrorCode = Errors.NONE;
	/// <summary>
	/// Counts exceptions in a row while an error response is read. The first one schedules a resend
	/// and the second one gives up.
	/// </summary>
	int	   m_ErrorCnt = 0;
	/// <summary>
	/// Set when a request enters RE_SEND. The resend waits until RE_SEND_TIME seconds have passed
	/// since this moment.
	/// </summary>
	DateTime m_ErrorTime;
	GameObject objIndicatePrefab = null;
	

	public COMPILE GetCompile()
	{
		return m_Compile;
	}

	/// <summary>
	/// Takes the server's address JSON. In PRODUCT mode the HTTP and HTTPS endpoints come from it,
	/// and other modes keep the values from GlobalSetIP. Asset and CDN templates always come from
	/// it, using the CN keys when the activity reports the China region.
	/// </summary>
	public void SetIP( SimpleJSON.JSONNode json ) {

		if (m_Compile == COMPILE.PRODUCT) {
			m_szHttp = json["Http"].Value;
			m_szHttps = json["Https"].Value;
		}

		if (CheckCountryChina()) {
			m_szAssetUrl = json["CNAssetURL"].Value;
			m_StaticUrl = json["CNCdnURL"].Value;
		} else {
			m_szAssetUrl = json["AssetURL"].Value;
			m_StaticUrl = json["CdnURL"].Value;
		}

		string platform = string.Empty;
		platform = "Android";

		// The type-name check only accepts an actual version object at this path. Otherwise both
		// folders keep their previous values.
		if (json["AssetVersion"][platform][AssetBuildVersion].GetType().Name == "JSONClass") {
			AssetFolder = json["AssetVersion"][platform][AssetBuildVersion]["assetversion"].Value;
			StaticFolder = json["AssetVersion"][platform][AssetBuildVersion]["staticversion"].Value;
		}
	}
    /// <summary>
    /// A marker file holds "&lt;build&gt;-&lt;asset folder&gt;", for example "40500-7". When the
    /// file is missing or holds a different string, the asset bundle cache is cleared and the
    /// marker is rewritten, so each new combination clears the cache once.
    /// </summary>
    private void CleanAssetBundle()
    {
        string  versioin = AssetBuildVersion + "-" + AssetFolder;
        string path = Extern.GetFilePath("cleanasset.dat");
        if (Extern.GetFileExists(path))
        {
            string str = Extern.LoadFile(path);
            if (!str.Equals(versioin))
            {
                MyAssetBundle.CleanCache();
                Extern.SaveFile(path, versioin);

            }
        }
        else {
            MyAssetBundle.CleanCache();
            Extern.SaveFile(path, versioin);
        }
    }

	/// <summary>
	/// Fills fixed addresses for the development mode. PRODUCT gets only the notice address here
	/// and relies on SetIP for the rest, and any other mode leaves everything empty.
	/// </summary>
	private void GlobalSetIP() {
		switch( m_Compile ) {
		case COMPILE.AWS_DEV:
			m_szHttp = "http://devgame.example:11000/";
			m_szHttps = "https://devgame.example:10000/";
			m_szAssetUrl = "https://cdn-test.example";
			m_StaticUrl =  "https://cdn-test.example";
			m_NoticeUrl = "https://devnotice.example/";
			break;
		case COMPILE.PRODUCT:
			m_NoticeUrl = "https://notice.example/";
			break;
		default:
			break;
		}
	}

	public string GetStaticUrl()
	{
        // m_StaticUrl is a format template: {0} receives AssetBuildVersion and {1} receives
        // StaticFolder. For example, "base/{0}/{1}/" with StaticFolder "3" becomes
        // "base/40500/3/".
        string strUrl = string.Format(m_StaticUrl, AssetBuildVersion, StaticFolder);
        return strUrl;
	}

	public string GetHttp()
	{
		return m_szHttp;
	}

	public string GetNoticeUrl()
	{
		return m_NoticeUrl;
	}

	public string GetHttps()
	{
		return m_szHttps;
	}

	public string GetAssetUrl()
	{
		// Same scheme with three slots: {0} is the build version, {1} the platform folder and {2}
		// AssetFolder.
		string strUrl = string.Format (m_szAssetUrl, AssetBuildVersion, GetFolderWithPlatform (), AssetFolder);
		return strUrl;
	}

	public string GetFolderWithPlatform() {
		string platform = "Android";
		platform = "Android";

		return platform;
	}

	void Init()
	{
		// The indicator prefab has to be loaded before Loading or AssetLoading instantiate it.
		objIndicatePrefab = Resources.Load ("Prefabs/Indicate/Indicate") as GameObject;
		
		GlobalSetIP ();
	
	}
	
	public void Clear()
	{
		m_SendList.Clear();
		m_FriendSendList.Clear();
	}
	
	void InitActivity()
	{
		// Attaches the calling thread to the JVM before any Java class is used. The activity
		// object fetched below is disposed at once; only the class handle kept in g_Activity is
		// used later, for static calls.
		AndroidJNI.AttachCurrentThread();
		using (AndroidJavaClass actClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject activity = actClass.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				g_Activity = new AndroidJavaClass("com.evdalin.cookingadventure.UnityPlayerActivity");
			}
		}
	}
	
	public AndroidJavaClass GetActivity()
	{
		return g_Activity;
	}
	
	void Update()
	{
		CheckSendList();
	}
	
	
	/// <summary>
	/// Turns m_ErrorCode into the request's outcome. HTTP-style codes and duplicate commands are
	/// passed back as Base64 of {"result":"&lt;numeric code&gt;"}. RecvData decodes this because
	/// the request is in ERROR state, so the response handler sees the code like a normal reply.
	/// UNSTABLE_NETWORK instead shows a message box whose OK returns to the title scene, and other
	/// codes produce no callback.
	/// </summary>
	void SetError( Request req )
	{
		switch(m_ErrorCode)
		{
		case Errors.BAD_REQUEST:
		case Errors.UNAUTHORIZED:
		case Errors.FORBIDDEN:
		case Errors.NOT_FOUND:
		case Errors.METHOD_NOT_ALLOWED:
		case Errors.NOT_ACCEPTABLE:
		case Errors.INTERNAL_SERVER_ERROR:
		case Errors.NOT_IMPLEMENTED:
		case Errors.BAD_GATEWAY:
		case Errors.SERVICE_UNAVAILABLE:
		case Errors.GATEWAY_TIMEOUT:
		case Errors.DUPLECATION_CMD:
			{
				string str = "{" + "\"result\":" + "\"" + ((int)m_ErrorCode).ToString() + "\"" + "}";
				string str64 = Crypt.EncodeTo64(str);
				req.RecvData(str64);
				break;
			}
		case Errors.UNSTABLE_NETWORK:
			GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), new PopupCallBackFunc(this.ExitApp));
			break;
		default:	
			break;
		}
		
	}


    private void ExitApp()
    {
        Extern.GoTitleScene();
    }
    
    /// <summary>
    /// Unless force is set, a command already in the main queue (including the one in flight) is
    /// still queued, but marked ERROR with DUPLECATION_CMD. It is therefore never sent, and its
    /// handler receives that code when it reaches the head.
    /// </summary>
    public void Push( Request request, bool force = false  )
	{
		if (force) {
			m_SendList.Add( request );
		}
		else {
		    if ( IsEmptyCmd( request.m_nCmd ) ) {
				m_SendList.Add( request );
		    }
		    else {
				request.SetState((int)NETWORK_STATE.ERROR);
				m_ErrorCode = Errors.DUPLECATION_CMD;
				m_SendList.Add( request );
		    }
		}
	}


	/// <summary>
	/// The friend queue has no duplicate check and runs only while the main queue is idle.
	/// </summary>
	public void PushFriend( Request request  )
	{
		m_FriendSendList.Add( request );
	}

	/// <summary>
	/// True when no main-queue request carries this command. Friend requests are not checked.
	/// </summary>
	bool IsEmptyCmd( Cmds cmd )
	{
		foreach( Request req in m_SendList ) {
			if ( req.m_nCmd == cmd )
				return false;
		}
		return true;
	}

	/// <summary>
	/// Called every frame. Only the head of the main queue is processed. The friend queue runs while
	/// the main queue is empty, and a friend request already in flight is finished first.
	/// </summary>
	void CheckSendList()
	{
		if( m_SendList.Count <= 0 || ( m_Req != null && m_FriendSendList.Contains( m_Req ) ) ) {
			CheckFriendSendList();
			return;
		}

		// m_Req is cleared only after RECV or ERROR, so the head is taken again only once the
		// previous request has left the list.
		if( m_Req == null )
			m_Req = m_SendList[0];
		
		if( m_Req != null )
		{
			switch( (NETWORK_STATE)m_Req.GetState() )
			{
			// The state moves to SEND before posting, so the following frames fall into the SEND
			// case and do nothing until WaitForRequest changes the state.
			case NETWORK_STATE.WAIT:
				m_Req.SetState( (int)NETWORK_STATE.SEND );
				WWWSend( m_Req );
				break;
			case NETWORK_STATE.SEND:
				break;
			case NETWORK_STATE.RECV:
				// Removal and destruction happen only after RecvData has already run the request's
				// handler.
				m_SendList.Remove( m_Req );
				
				m_Req.RemoveRequest();
				m_Req = null;
				break;
			case NETWORK_STATE.ERROR:
				// SetError has to run before RemoveRequest, because it calls RecvData on this
				// request.
				SetError( m_Req );
				
				m_SendList.Remove( m_Req );
				m_Req.RemoveRequest();
				m_Req = null;
				break;
			case NETWORK_STATE.RE_SEND:
				// For example, an error recorded at time t switches back to WAIT on the first
				// frame at least 5 seconds later, and the frame after that sends the request
				// again.
				TimeSpan timeSpan = DateTime.UtcNow - m_ErrorTime;
				if(timeSpan.TotalSeconds >= RE_SEND_TIME){
					m_Req.SetState((int)NETWORK_STATE.WAIT);
				}
				break;
			}
		}
	}

	void CheckFriendSendList()
	{
		if( m_FriendSendList.Count <= 0 ) {
			return;
		}
		// Friend requests reuse m_Req. This is only reached while the main queue is empty or a
		// friend request holds m_Req, so the two queues never share it at the same time.
		m_Req = m_FriendSendList[0];
		// Same state handling as the main queue, except that finished or failed requests are
		// removed from the friend list.
		switch( (NETWORK_STATE)m_Req.GetState() )
		{
		case NETWORK_STATE.WAIT:
			m_Req.SetState( (int)NETWORK_STATE.SEND );
			WWWSend( m_Req );
			break;
		case NETWORK_STATE.SEND:
			break;
		case NETWORK_STATE.RECV:
			m_FriendSendList.Remove( m_Req );
			
			m_Req.RemoveRequest();
			m_Req = null;
			break;
		case NETWORK_STATE.ERROR:
			SetError( m_Req );
			
			m_FriendSendList.Remove( m_Req );
			m_Req.RemoveRequest();
			m_Req = null;
			break;	
		case NETWORK_STATE.RE_SEND:
			TimeSpan timeSpan = DateTime.UtcNow - m_ErrorTime;
			if(timeSpan.TotalSeconds >= RE_SEND_TIME){
				m_Req.SetState((int)NETWORK_STATE.WAIT);
			}
			break;
		}						
	}
	
	/// <summary>
	/// Waits for the request each frame, then either hands the body to the current request or turns
	/// the failure into m_ErrorCode. An empty body counts as an unstable network.
	/// </summary>
	IEnumerator WaitForRequest(WWW www)
	{
		// Polls once per frame until the transfer finishes; the body and error are read only after
		// that.
		do{
			yield return null;
		}while( !www.isDone);
		
		if( string.IsNullOrEmpty(www.error) ) {
			if( www.text != null )
			{
				// An empty body is treated like a dropped connection instead of being passed to
				// RecvData.
				if (www.text.Length <= 0) {
					m_Req.SetState((int)NETWORK_STATE.ERROR);
					m_ErrorCode = Errors.UNSTABLE_NETWORK;
				}else {
					// A good reply resets the error counter, and exceptions from decoding or
					// handling the reply are caught here.
					m_ErrorCnt = 0;
					try
					{
						m_Req.RecvData(www.text);
					}
					catch {

					}

				}
			}
		}
		else
		{
			// ERROR is set first, and the catch below may still move the request to RE_SEND.
			m_Req.SetState((int)NETWORK_STATE.ERROR);
			
			try{
				// The status is the first three-digit run in the STATUS header: "HTTP/1.1 404 Not
				// Found" gives "404", which is cast directly to Errors. An empty header set leaves
				// status empty, which counts as an unstable network. A missing STATUS key throws
				// and ends up in the catch.
				const string pattern = @"[0-9]{3}";
				var regex = new Regex(pattern);
				string status = string.Empty;
                if (www.responseHeaders.Count > 0)
                {
                    status = regex.Match(www.responseHeaders["STATUS"]).ToString();
                }

				if(status.Equals(string.Empty))
				{
					m_ErrorCnt = 0;
					m_ErrorCode = Errors.UNSTABLE_NETWORK;
				}
				else
				{
					int err = Convert.ToInt32(status);
					m_ErrorCode = (Errors)err;
				}
			}
			catch (Exception)
			{
				// On the first failure the time is recorded and the state becomes RE_SEND, so the
				// request is resent after RE_SEND_TIME. On the second failure in a row the count
				// resets and the request stays ERROR with UNSTABLE_NETWORK, which leads to the
				// exit prompt.
				if(++m_ErrorCnt <= 1)
				{
					m_ErrorTime = DateTime.UtcNow;
					m_Req.SetState((int)NETWORK_STATE.RE_SEND);
				}
				else
				{
					m_ErrorCnt = 0;
					m_ErrorCode = Errors.UNSTABLE_NETWORK;
				}
			}
		}
		
		www.Dispose();
	}

	/// <summary>
	/// Encodes the send buffer according to the request's encoding and posts it as the form field
	/// szData. A null URL, an unknown encoding or a failed encryption marks the request ERROR
	/// without sending, and the queue reports it on a later frame.
	/// </summary>
	void WWWSend(Request request)
	{
		string szEnc = string.Empty;
		
		string szSendBuf = request.GetSendBuf();
		string szUrl = request.URL;
		if (request.URL == null) {
			m_ErrorCode = Errors.NOT_FOUND;
			request.SetState( (int)NETWORK_STATE.ERROR );
			return;
		}
		switch( request.Encoding )
		{
		case EncodingType.Base64:
			szEnc = Crypt.EncodeTo64( szSendBuf );
			break;
		case EncodingType.Rijndael:
			ModelManager model = ModelManager.Instance;
			string str_encrypt = Crypt.EncryptRJ256(szSendBuf);
			if(str_encrypt == null)
			{
				m_ErrorCode = Errors.UNAUTHORIZED;
				request.SetState((int)NETWORK_STATE.ERROR);
				return;
			}
			// The Rijndael payload is the ModelManager session key followed directly by the
			// ciphertext.
			szEnc = model.GetSessionKey() + str_encrypt;
			break;
		default:
			m_ErrorCode = Errors.NOT_FOUND;
			request.SetState( (int)NETWORK_STATE.ERROR );
			return;
		}
		
		Dictionary<string, string> header = new Dictionary<string, string>();
		// Server-Level carries GameSetting's TestServer value as text.
		header.Add("Server-Level", string.Empty + GameSetting.Instance.TestServer);
		header.Add("Content-type", "application/x-www-form-urlencoded;charset=utf-8" );
		
		WWWForm form = new WWWForm();
		form.AddField("szData", szEnc );
		
		// Passing form data makes this a POST. The coroutine then writes into m_Req, which stays
		// this request while its state is SEND.
		WWW recv = new WWW( szUrl, form.data, header );
		
		StartCoroutine( WaitForRequest( recv ) );		
		
	}
	
	GameObject m_Loading;
	
	/// <summary>
	/// Shows the network indicator under the "UI Root" object and replaces any indicator already
	/// shown, so at most one exists. RecvData and StaticData remove it through DeleteLoading.
	/// </summary>
	public void Loading()
	{
		if (m_Loading != null) {
			DeleteLoading();
		}
		
		GameObject parent = GameObject.Find("UI Root");
		m_Loading = Instantiate( objIndicatePrefab ) as GameObject;
		m_Loading.transform.parent = parent.transform;
		m_Loading.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
	}
	
	public void DeleteLoading()
	{
		if( m_Loading != null ) {
			Destroy( m_Loading );
			m_Loading = null;
		}
	}

	GameObject m_AssetLoading;
	/// <summary>
	/// A separate asset indicator; calling again while one exists does nothing.
	/// </summary>
	public void AssetLoading()
	{
		if (m_AssetLoading == null)
		{
			GameObject parent = GameObject.Find("UI Root");
			
			m_AssetLoading = Instantiate( objIndicatePrefab ) as GameObject;
			m_AssetLoading.transform.parent = parent.transform;
			m_AssetLoading.transform.localScale = new Vector3(1.5f, 1.5f, 1.0f);
		}
	}
	
	public void DeleteAssetLoading()
	{
			Destroy( m_AssetLoading );
			m_AssetLoading = null;
	}

	public COMPILE GetCompileType() {
		return m_Compile;
	}

	/// <summary>
	/// True only when the Java side returns 1. Without the activity class the result is false.
	/// </summary>
	public bool CheckCountryChina() {
		bool result = false;

		if (GetActivity() != null) {
			int iCountry = GetActivity().CallStatic<int>("CheckCountryChina");
			if (iCountry == 1) {
				result = true;
			}
		}
		
		return result;
		
	}

	/// <summary>
	/// Any non-zero return counts as available. Without the activity class the result is false.
	/// </summary>
	public bool CheckHasGooglePlayServices() {
		bool result = false;
		
		if (GetActivity ()!=null) {
			int iCountry = GetActivity().CallStatic<int>("isHasGooglePlayServices");
			if (iCountry == 0) {
				result = false;
			} else {
				result = true;
			}
		}
		return result;
		
	}

	/// <summary>
	/// WECHAT and GUEST logins use GLOBAL in the editor or when Play services exist. Failing that
	/// they use WECHAT in the China region, and NONE otherwise. Every other login platform uses
	/// GLOBAL.
	/// </summary>
	public ANDROID_PAYMENT_TYPE GetAndroidPaymentType() {
		ANDROID_PAYMENT_TYPE ePaymentType = ANDROID_PAYMENT_TYPE.NONE;
		
		switch (GameSetting.Instance.m_LoginPlatforms) {
		case LOGIN_PLATFORMS.WECHAT:
		case LOGIN_PLATFORMS.GUEST:
			if( Application.isEditor )
				ePaymentType = ANDROID_PAYMENT_TYPE.GLOBAL;
			else if (CheckHasGooglePlayServices()) {
				ePaymentType = ANDROID_PAYMENT_TYPE.GLOBAL;
			} else if (CheckCountryChina()) {
				ePaymentType = ANDROID_PAYMENT_TYPE.WECHAT;
			}
			break;
		default:
			ePaymentType = ANDROID_PAYMENT_TYPE.GLOBAL;
			break;
		}
		
		return ePaymentType;
		
	}

	/// <summary>
	/// Empty when the activity class is missing.
	/// </summary>
	public string GetAppHash()
	{
		string result = string.Empty;
		if (GetActivity () != null) {
			result = GetActivity().CallStatic<string>("MakeHash");
		}


		return result;
	}

    /// <summary>
    /// GETs the times path under the notice address and passes the body to Extern.SetServerTime; a
    /// failed request is ignored.
    /// </summary>
    IEnumerator RequestSeverTime()
    {
        string strUrl = m_NoticeUrl;

        strUrl += "accountv2/times";
        WWW www = new WWW(strUrl);

        do
        {
            yield return null;
        } while (!www.isDone);

        if (string.IsNullOrEmpty(www.error))
        {
            Extern.SetServerTime(www.text);
        }
        www.Dispose();
    }

    /// <summary>
    /// Each time the app gains focus, the server time is fetched again.
    /// </summary>
    void OnApplicationFocus(bool focus)
    {
        if (focus)
        {
            StartCoroutine(RequestSeverTime());
        }
    }
}
