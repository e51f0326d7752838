/*
 * Syncs static data files with the CDN. LoadStaticFileFromCdn stores a callback and fetches a
 * Base64 BSON manifest. CheckHash compares each listed file on disk with its SHA1 and collects
 * missing or changed entries, and LoadDataFile downloads them one at a time by m_Cnt, saving zips
 * as bytes and other files as text. CompleteLoadFile removes the indicators and runs the callback;
 * it is also reached when the manifest fails three times.
 */
using UnityEngine;
using System.Collections;
using System.Security;
using System.Security.Cryptography;
using Kernys.Bson;
using System.Collections.Generic;
 using System;


public class StaticData : MonoBehaviour {


	StaticDataFunc m_Func;
	/// <summary>
	/// Index in m_DownloadList of the file being fetched.
	/// </summary>
	int m_Cnt = 0;
	WWW m_LoadWWW;
	/// <summary>
	/// Failed attempts in a row. The manifest and file downloads share it, and CheckHash resets it.
	/// </summary>
	int m_ErrorCnt = 0;

	List<BSONObject> m_DownloadList = new List<BSONObject>();
	void Start () {
		// CompleteLoadFile removes this indicator.
		Network.Instance.Loading ();
	}

	Loading m_Loading = null;

	void Update () {

		// m_Loading exists only once downloads have started, and by then LoadDataFile has created
		// m_LoadWWW before its first yield. For example, the second of five files shows "2/5".
		if(m_Loading)
		{
			m_Loading.UpdateState( (m_Cnt+1) + "/" + m_DownloadList.Count, m_LoadWWW.progress);
		}

	}
	
	void CheckHash( BSONObject download_bson )
	{
		m_ErrorCnt = 0;	
        CheckStageDatas(download_bson);
		foreach( string item in download_bson.Keys ) {

			// The key is the id without ".txt". It is added to Extern.m_DownLoadFileName before
			// the language filter, so skipped language files are listed too.
			var key = (download_bson[item]["id"].stringValue).Replace(".txt","");
			string path = Extern.GetBsonDataFilePath( download_bson[item]["id"].stringValue);

            Extern.m_DownLoadFileName.Add(key);
			string data = string.Empty;
			// Language files are kept only for english or the configured language, lowercased. For
			// example, with a language of French, a key containing "french" stays, and other
			// languages are deleted and not downloaded.
			if( key.Contains("Language") ) {
				var name = (Config.Instance.LANGUAGE).ToString().ToLower();
				if( !key.Contains("english") && !key.Contains( name ) ) {
					Extern.DeleteFile( path );
					continue;
				}
			}


			
			if(!Extern.GetFileExists( path ) ) {	
				m_DownloadList.Add( download_bson[item] as BSONObject );
			}
			else {

				byte[] loaddata;
				// Zip files are hashed as raw bytes. Other files are stored as Base64 text and
				// hashed after decoding, and text that is not valid Base64 is queued for download
				// again.
				if( path.EndsWith(".zip") ) {
					loaddata = Extern.LoadBinFile( path );
				} 
				else {
					data = Extern.LoadFile( path );
					try {
						loaddata = Convert.FromBase64String( data );
					}
					catch( Exception ) {
						m_DownloadList.Add( download_bson[item] as BSONObject );
						continue;
					}
				}

				SHA1 sha1 = new SHA1CryptoServiceProvider();
				byte[] retVal = sha1.ComputeHash( loaddata );
			
				System.Text.StringBuilder builder = new System.Text.StringBuilder();
				for (int i = 0; i < retVal.Length; i++)
				{
				    // Produces a lowercase hex digest, compared by exact string equality with the
				    // manifest's hash.
				    builder.Append(retVal[i].ToString("x2"));
	 			}
				
				string szHash = builder.ToString();
				
				if( !download_bson[item]["hash"].stringValue.Equals( szHash ) ) {
					m_DownloadList.Add( download_bson[item] as BSONObject );
				}
				
				
			}			
		}
		
		if( m_DownloadList.Count > 0 ) {
			DownloadStaticData();
		}
		else {
			CompleteLoadFile();
		}
	}

	void DownloadStaticData(){
		CreateLoading();
		StartCoroutine("LoadDataFile");
	}
	void ExitApp()
	{
		Extern.GoTitleScene();
	}
	public void LoadStaticFileFromCdn( StaticDataFunc func )
	{
		m_Func = func;

		StartCoroutine("StaticDataInfo");	
	}
	
	IEnumerator StaticDataInfo()
	{
		var url = GetUrl() + "game.txt";
		WWW www = new WWW(url);
		
		do{
			yield return null;	
		}while( !www.isDone );
		
		if( string.IsNullOrEmpty(www.error) ) {
			
			// The manifest is a BSON document whose top-level keys are read as file entries with
			// id, source and hash fields, and are also matched against area names.
			BSONObject msg = Kernys.Bson.SimpleBSON.Load(	Convert.FromBase64String( www.text ) );
			CheckHash( msg );
		}
		else {
			// Up to three attempts. After the third failure the callback still runs with whatever
			// files are already on disk.
			if((++m_ErrorCnt) < 3)
				StartCoroutine("StaticDataInfo");
			else
			{
				m_ErrorCnt = 0;
				CompleteLoadFile();
			}
		}
		www.Dispose();
	}
	
	private string GetUrl() {
        string url = Network.Instance.GetStaticUrl();
        
		return url;
	}

	/// <summary>
	/// Deletes the MySource file of each area except Area_Test that has no key of the same name in
	/// the manifest.
	/// </summary>
	private void CheckStageDatas(BSONObject name)
	{
		string area = string.Empty;
		string file_name = string.Empty;
		foreach(AreaItems area_item in Enum.GetValues(typeof(AreaItems)))
		{
            if (area_item == AreaItems.Area_Test)
                continue;
			area = area_item.ToString();
			file_name = "MySource_" + area_item + ".txt";
			if(!name.ContainsKey(area))
			{
				Extern.DeleteFile(Extern.GetFilePath(file_name));
			}
		}
	}

	IEnumerator LoadDataFile()
	{

		// The source path loses its first character before being appended to the static URL, so
		// "/a.txt" becomes "a.txt".
		string url = GetUrl() + m_DownloadList[ m_Cnt ]["source"].stringValue.Substring(1);
		m_LoadWWW = new WWW(url);
		
		do{
			yield return null;	
		}while( !m_LoadWWW.isDone );
			
		if( string.IsNullOrEmpty(m_LoadWWW.error) ) {
			if( m_DownloadList[ m_Cnt ]["id"].stringValue.EndsWith(".zip") ) {
				SaveDownLoadBinFile(m_DownloadList[m_Cnt]["id"].stringValue, m_LoadWWW.bytes);

			} else {
				SaveDownLoadFile(m_DownloadList[m_Cnt]["id"].stringValue, m_LoadWWW.text);
			}

			m_ErrorCnt = 0;
			// Each success starts a fresh coroutine for the next index, so files download strictly
			// one after another.
			if( ++m_Cnt < m_DownloadList.Count ) {

				StartCoroutine("LoadDataFile");
			}
			else {
				CompleteLoadFile();
			}
		}
		else {
			// Each file gets three attempts. After that the user is sent to the title scene and
			// the callback is not called.
			if((++m_ErrorCnt) < 3)
				StartCoroutine("LoadDataFile");
			else
			{
				m_ErrorCnt = 0;
				GameExtern.OkBox(Extern.GetMsg("UNSTABLE_NETWORK"), ExitApp);				
			}
		}	
	}
	private void SaveDownLoadFile( string path, string data ) {
		string str_path = Extern.GetFilePath( path );

		Extern.SaveFile( str_path, data );
	}

	private void SaveDownLoadBinFile( string path, byte[] data ) {
		string str_path = Extern.GetFilePath( path );

		Extern.SaveBinFile( str_path, data );
	}
	
	private void CompleteLoadFile()
	{		
		Network.Instance.DeleteLoading();

		if(m_Loading)
		{
			m_Loading.Release();
		}
		
		// m_Func is null when LoadStaticFileFromCdn was never called.
		if (m_Func != null)
		{
			m_Func();
		}
	}
	void CreateLoading(){
		GameObject d = Instantiate(Resources.Load("Over100/UI/LoadingUI")) as GameObject;
		m_Loading = d.AddComponent<Loading>();
		m_Loading.Init("now loading", false);
	}
}
