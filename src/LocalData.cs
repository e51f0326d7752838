/*
 * Keeps player data as JSON text in encrypted local files, with a hash of each text, so callers
 * can tell whether the server's copy differs from the local one. A lazily created singleton holds
 * two stores: common data (user, areas, mailbox, postbox, quest) in one "Common" file, and
 * per-area data (items, stages, mstages, master mode play date) in one file per AreaItems value.
 * An area is read from disk the first time any area accessor touches it, and common data the first
 * time Load or GetHash misses a key; any changed value causes the whole file to be written back.
 * Server hashes arrive through SetServerHashs or are recorded by Save, and CompareHash checks them
 * against the local hashes.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using SimpleJSON;
using UnityEngine;

public class LocalData : MonoBehaviour {
	private const string m_FilePrefix   = "data";
	private const string m_FileExt      = ".dat";
	private static LocalData _instance  = null;

//----------------------------------------------------------------------------------------------------------------------------

    public static readonly Dictionary<string, string> DUMMY_FACEBOOK_IDS = new Dictionary<string, string> {
        { "Tester1",  "100000000000001" },
        { "Tester2",  "100000000000002" },
        { "Tester3",  "100000000000003" },
        { "Tester4",  "100000000000004" },
        { "Tester5",  "100000000000005" },
        { "Tester6",  "100000000000006" },
        { "Tester7",  "100000000000007" },
        { "Tester8",  "100000000000008" },
        { "Tester9",  "100000000000009" },
    };
    //================================================
    public LocalData() { }

    /// <summary>
    /// Returns the single instance. An existing LocalData in the scene is used if found; otherwise
    /// a new GameObject is created that survives scene loads. Init runs only on that creation path,
    /// and it is what creates the dictionaries.
    /// </summary>
    public static LocalData Instance {
		get {
			if( _instance == null ) {
				_instance = FindObjectOfType( typeof( LocalData ) ) as LocalData;
			}
			if( _instance == null ) {
				GameObject obj  = new GameObject( "LocalData" );
				_instance       = obj.AddComponent( typeof( LocalData ) ) as LocalData;
				DontDestroyOnLoad( obj );
				_instance.Init();
			}
			return _instance;
		}
	}
    /// <summary>
    /// Replaces the local hash of a common item with the hash of the text "null". It then no longer
    /// matches the hash of the stored text, so CompareHash reports a difference unless the server
    /// hash is also of "null".
    /// </summary>
    public void SetDefaultHash(HashItems item) { m_Hash[item] = Crypt.SHA1_HASH("null"); }

    /// <summary>
    /// The area's inner dictionary must already exist, meaning the area was loaded, or the indexer
    /// throws KeyNotFoundException.
    /// </summary>
    public void SetDefaultHash(AreaItems area, HashItems item) {
        m_AreaHash[area][item] = Crypt.SHA1_HASH("null");
        m_AreaHash[area][item] = Crypt.SHA1_HASH("null");
    }
    /// <summary>
    /// "area" and "quest" are plain hash strings. "item", "stage" and "mstage" are objects keyed by
    /// AreaItems names: {"item":{"X":"h1"}} stores "h1" as area X's server ITEMS hash when X names
    /// an AreaItems value.
    /// </summary>
    public void SetServerHashs(JSONNode node) {
        m_HashFromServer[global::HashItems.AREAS] = node["area"].Value;
        m_HashFromServer[global::HashItems.QUEST] = node["quest"].Value;
        foreach (String index in node["item"].Keys) {
            // Names that are not AreaItems values are skipped rather than letting Enum.Parse
            // throw; the string match is case-sensitive.
            if( !Enum.IsDefined( typeof( AreaItems ), index ) ) continue;
            AreaItems area = (AreaItems)Enum.Parse( typeof( AreaItems ), index );

            if (m_AreaHashFromServer[area].ContainsKey(global::HashItems.ITEMS)) {
                m_AreaHashFromServer[area][global::HashItems.ITEMS] = node["item"][index].Value;
            }
            else { m_AreaHashFromServer[area].Add(global::HashItems.ITEMS, node["item"][index].Value); }
        }
        foreach (String index in node["stage"].Keys) {
            if( !Enum.IsDefined( typeof( AreaItems ), index ) ) continue;
            AreaItems area = (AreaItems)Enum.Parse( typeof( AreaItems ), index );
            if (!m_AreaHashFromServer.ContainsKey(area))
                m_AreaHashFromServer[area].Add(global::HashItems.STAGES, node["stage"][index].Value);
            else
                m_AreaHashFromServer[area][global::HashItems.STAGES] = node["stage"][index].Value;
        }

        foreach (String index in node["mstage"].Keys)
        {
            if (!Enum.IsDefined(typeof(AreaItems), index)) continue;
            AreaItems area = (AreaItems)Enum.Parse(typeof(AreaItems), index);
            if (!m_AreaHashFromServer.ContainsKey(area))
                m_AreaHashFromServer[area].Add(global::HashItems.MSTAGES, node["mstage"][index].Value);
            else
                m_AreaHashFromServer[area][global::HashItems.MSTAGES] = node["mstage"][index].Value;
        }
    }
    //----------------------------------------------------------------
    private void Init() {
        // Creates the empty stores. Only m_AreaHashFromServer gets an inner dictionary for every
        // AreaItems value up front, so SetServerHashs and Save can index any area directly; the
        // local area stores are filled one area at a time on first use.
        m_Data	= new Dictionary<HashItems, string> ();
		m_Hash  = new Dictionary<HashItems, string> ();
		m_AreaData	= new Dictionary<AreaItems, Dictionary<HashItems, string>> ();
        m_AreaHash	= new Dictionary<AreaItems, Dictionary<HashItems, string>> ();
	    m_HashFromServer = new Dictionary<HashItems, string>();

        m_AreaHashFromServer = new Dictionary<AreaItems, Dictionary<HashItems, string>>();
        foreach (AreaItems index in Enum.GetValues(typeof(AreaItems)))
        {
            m_AreaHashFromServer[index] = new Dictionary<HashItems, string>();
        }
    }

    /// <summary>
    /// True only when a server hash exists for the item and equals the local hash. The local hash
    /// must already exist (common data loaded), else the indexer throws. Because DataLoad() copies
    /// local hashes into the server map, freshly loaded items compare equal until SetServerHashs or
    /// Save replaces them.
    /// </summary>
    public bool CompareHash(HashItems item )
    {
	   if(m_HashFromServer.ContainsKey(item) == false)
		  return false;
	   if (m_HashFromServer[item].Equals(m_Hash[item]))
		  return true ;
	  return false ;
    }

    public bool CompareHash(AreaItems area, HashItems item)
    {
        // This lazy-load step recurs in every area accessor. Both inner dictionaries are created
        // before DataLoad(area) because DataLoad writes into them by index.
        if (!m_AreaData.ContainsKey(area)) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad(area);
        }
        // With no server hash for the item, the local copy counts as current only when it is the
        // empty array text "[]". For example, an area with no file defaults to "[]" and passes.
        if (m_AreaHashFromServer[area].ContainsKey(item) == false)
        {
	       if (m_AreaData[area][item].Equals("[]"))
	            return true;
	        return false;
        }
        
        if (m_AreaHashFromServer[area][item].Equals(m_AreaHash[area][item]))
		  return true ;
	  return false ;
    }

    /// <summary>
    /// Exact string comparison with the stored play date. That date is empty when the area file is
    /// missing or lacks the field.
    /// </summary>
    public bool CompareMasterModeDate(AreaItems area, String date)
    {
        if (!m_AreaData.ContainsKey(area)) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad(area);
        }
        if (m_AreaData[area][HashItems.MASTERMODEPLAYDATE].Equals(date))
            return true;
        return false;
    }

    /// <summary>
    /// The area file is rewritten only when the date actually changes; repeating the same date
    /// causes no disk write.
    /// </summary>
    public void SetMasterModePlayDate(AreaItems area, String date)
    {
        if (!m_AreaData.ContainsKey(area)) {
            m_AreaData[area] = new Dictionary<HashItems, string>();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad(area);
        }
        if (m_AreaData[area][HashItems.MASTERMODEPLAYDATE].Equals(date))
            return; //데이터 수정 불필요 
        m_AreaData[area][HashItems.MASTERMODEPLAYDATE] = date;
        DataSave(area);
    }
    //---------------------------------------
	public void Save(AreaItems area, HashItems key, String val) {
		// The hash of val is recorded as the server hash before the comparison, so
		// CompareHash(area, key) reports a match afterwards whether or not the file was rewritten.
		if( !m_AreaData.ContainsKey( area ) )  {
			m_AreaData[area] = new Dictionary<HashItems, string> ();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad( area );
		}
        //현재 서버 저장된 해쉬값 로컬에 저장
	    String Hash = Crypt.SHA1_HASH( val );
	    m_AreaHashFromServer[area][key] = Hash;

	    if (m_AreaHash[area][key].Equals(Hash)) //로컬데이터와 비교
		    return; //데이터 수정 불필요 
	    // Only a changed value reaches this point, and the whole area file is rewritten, not just
	    // this key.
	    m_AreaData[area][key] = val;
	    m_AreaHash[area][key] = Hash;
		DataSave( area );
    }

    /// <summary>
    /// Common-data version of Save. It does not load the common file itself, so m_Hash[key] must
    /// already have been filled by an earlier Load or GetHash call, or the indexer throws.
    /// </summary>
    public void Save( HashItems key, String val) { 
		String Hash = Crypt.SHA1_HASH(val);
	    m_HashFromServer[key] = Hash;

	    if (m_Hash[key].Equals(Hash))
		    return;
		m_Data[key]			= val ;
	    m_Hash[key]			= Hash ;
		DataSave();
    }

	/// <summary>
	/// Acts as Save(key, "[]"): the item becomes the empty array, and that is also recorded as the
	/// server state.
	/// </summary>
	public void DataReset(HashItems key) {
        //현재 서버 저장된 해쉬값 로컬에 저장
        String val = "[]";
	    String Hash = Crypt.SHA1_HASH(val);
	    m_HashFromServer[key] = Hash;

	    if (m_Hash[key].Equals(Hash)) //로컬데이터와 비교
		    return; //데이터 수정 불필요 
		m_Data[key] = val ;
	    m_Hash[key] = Hash;
		DataSave();
    }
    //--------------------------------------------------
	public JSONNode Load( AreaItems area, HashItems key ) {
		if( !m_AreaData.ContainsKey( area ) )  {
			m_AreaData[area] = new Dictionary<HashItems, string> ();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad( area );
		}
		// Parses the stored text anew on every call. A key that DataLoad(area) did not fill
		// throws.
		return JSONNode.Parse( m_AreaData[area][key] );
	}

	/// <summary>
	/// Loads the common file only when the key is missing from m_Data. DataLoad() fills all five
	/// common keys at once, so later calls are served from memory.
	/// </summary>
	public JSONNode Load( HashItems key ) {
		if( !m_Data.ContainsKey( key ) ) {
			DataLoad();
		}
		return JSONNode.Parse( m_Data[key] );
	}
	//--------------------------------------------------
	public String GetHash( AreaItems area, HashItems key ) {
		if( !m_AreaData.ContainsKey( area ) )  {
			m_AreaData[area] = new Dictionary<HashItems, string> ();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad( area );
		}
		
		if (m_AreaHash.ContainsKey(area) == false )
			return string.Empty;
		
		// Returns an empty string instead of throwing when the key has no local hash, e.g.
		// MASTERMODEPLAYDATE, which DataLoad(area) never hashes.
		if (m_AreaHash[area].ContainsKey(key) == false )
			return string.Empty;
		
		return m_AreaHash[area][key];
	}

    public String GetHash(HashItems key)
    {
		if( !m_Data.ContainsKey( key ) ) {
			DataLoad();
		}
        return m_Hash[key];
    }

	public JSONNode GetData(AreaItems area, HashItems item) {
		if( !m_AreaData.ContainsKey( area ) )  {
			m_AreaData[area] = new Dictionary<HashItems, string> ();
            m_AreaHash[area] = new Dictionary<HashItems, string>();
            DataLoad( area );
		}
        return JSONNode.Parse(m_AreaData[area][item]);
	}
 //---------------------------------------------------
	private string SaveFileName( AreaItems area ) {
		// Joins prefix, dash, name and extension, e.g. "data-Common.dat"; the area overload uses
		// the enum name as the middle part.
		return string.Concat( m_FilePrefix, "-", area.ToString(), m_FileExt );
	}

    private string SaveFileName(String name)
    {
        return string.Concat(m_FilePrefix, "-", name, m_FileExt);
    }
//=====================================================
	private void DataLoad( AreaItems area ) {
		string fpath = Extern.GetFilePath( SaveFileName( area ) );
		if( !Extern.GetFileExists( fpath ) ) {
			// With no file, items, stages and mstages start as the empty array "[]" and the play
			// date as an empty string.
			m_AreaData[area][HashItems.ITEMS]	            = "[]" ;
			m_AreaData[area][HashItems.STAGES]	            = "[]";
		    m_AreaData[area][HashItems.MSTAGES] = "[]";
		    m_AreaData[area][HashItems.MASTERMODEPLAYDATE] = string.Empty;
		}
		else {
			try {
				String userdata = Crypt.DecryptRJ256FromKey(Extern.LoadFile(fpath), Extern.SAVE_KEY, Extern.SAVE_IV);
				JSONNode load = JSONNode.Parse(userdata);
				m_AreaData[area][HashItems.ITEMS]	            = (string)load["ITEM"];
				m_AreaData[area][HashItems.STAGES]	            = (string)load["STAGE"];
                // MSTAGE and MasterModePlayDate are taken only when the node is a SimpleJSON
                // JSONData leaf. Any other node, such as for an absent key, falls back to the
                // default, so files without those fields still load.
                if (load["MSTAGE"].GetType().Name.Equals("JSONData"))
                    m_AreaData[area][HashItems.MSTAGES] = (string)load["MSTAGE"];
                else
                    m_AreaData[area][HashItems.MSTAGES] = "[]";

                if (load["MasterModePlayDate"].GetType().Name.Equals("JSONData"))
                    m_AreaData[area][HashItems.MASTERMODEPLAYDATE] = load["MasterModePlayDate"].Value;
                else
                    m_AreaData[area][HashItems.MASTERMODEPLAYDATE] = string.Empty;
            }
			catch( Exception ) {
				// Any failure while reading, decrypting or parsing sets all four values to "[]"
				// instead of propagating. A damaged file is then overwritten on the next
				// DataSave(area).
				m_AreaData[area][HashItems.ITEMS]	            = "[]";
				m_AreaData[area][HashItems.STAGES]	            = "[]";
                m_AreaData[area][HashItems.MSTAGES] = "[]";
                m_AreaData[area][HashItems.MASTERMODEPLAYDATE] = "[]";
			}
		}
		// Hashes are recomputed from the loaded text rather than read from the file, and only for
		// ITEMS, STAGES and MSTAGES.
		m_AreaHash[area][HashItems.ITEMS]		        = Crypt.SHA1_HASH( m_AreaData[area][HashItems.ITEMS]);
		m_AreaHash[area][HashItems.STAGES]		        = Crypt.SHA1_HASH( m_AreaData[area][HashItems.STAGES]);
        m_AreaHash[area][HashItems.MSTAGES] = Crypt.SHA1_HASH(m_AreaData[area][HashItems.MSTAGES]);
	}

    /// <summary>
    /// Writes all four area values as one JSON object, using the field names DataLoad(area) reads
    /// back and encrypting with the same key and IV.
    /// </summary>
    private void DataSave(AreaItems area)
    {
        string fpath = Extern.GetFilePath(SaveFileName(area));

        JSONClass save = new JSONClass();
        save["ITEM"] = m_AreaData[area][HashItems.ITEMS];
        save["STAGE"] = m_AreaData[area][HashItems.STAGES];
        save["MSTAGE"] = m_AreaData[area][HashItems.MSTAGES];
        save["MasterModePlayDate"] = m_AreaData[area][HashItems.MASTERMODEPLAYDATE];
        Extern.SaveFile(fpath, Crypt.EncryptRJ256FromKey(save.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
    }

	/// <summary>
	/// Mirrors DataLoad(area) for the common file: a missing file, or any read, decrypt or parse
	/// failure, yields "[]" for all five items.
	/// </summary>
	private void DataLoad() {
		string fpath = Extern.GetFilePath( SaveFileName( "Common" ) );
		if( !Extern.GetFileExists( fpath ) ) {
			m_Data[HashItems.USER]		= "[]" ;
			m_Data[HashItems.AREAS]				= "[]";
			m_Data[HashItems.MAILBOX]			= "[]";
			m_Data[HashItems.POSTBOX]			= "[]";
			m_Data[HashItems.QUEST]		= "[]";
		}
		else {
			try {
				string userdata = Crypt.DecryptRJ256FromKey(Extern.LoadFile( fpath ), Extern.SAVE_KEY, Extern.SAVE_IV );
				JSONNode load   = JSONNode.Parse( userdata );
				m_Data[HashItems.USER]		    = load["USER"].Value ;
				m_Data[HashItems.AREAS]				= load["AREA"].Value;
				m_Data[HashItems.MAILBOX]			= load["MAILBOX"].Value;
				m_Data[HashItems.POSTBOX]			= load["POSTBOX"].Value;
				m_Data[HashItems.QUEST]		    = load["QUEST"].Value;
			}
			catch( Exception ) {
				m_Data[HashItems.USER]		    = "[]" ;
				m_Data[HashItems.AREAS]				= "[]";
				m_Data[HashItems.MAILBOX]			= "[]";
				m_Data[HashItems.POSTBOX]			= "[]";
				m_Data[HashItems.QUEST]		    = "[]";
			}
		}
		m_Hash[HashItems.USER]		        = Crypt.SHA1_HASH( m_Data[HashItems.USER]);
		m_Hash[HashItems.AREAS]				= Crypt.SHA1_HASH( m_Data[HashItems.AREAS]);
		m_Hash[HashItems.MAILBOX]			= Crypt.SHA1_HASH( m_Data[HashItems.MAILBOX]);
		m_Hash[HashItems.POSTBOX]			= Crypt.SHA1_HASH( m_Data[HashItems.POSTBOX]);
		m_Hash[HashItems.QUEST]		        = Crypt.SHA1_HASH( m_Data[HashItems.QUEST]);

	    // Seeds the server hashes with the local ones, so CompareHash(item) treats freshly loaded
	    // data as current until SetServerHashs or a Save records a different server hash.
	    m_HashFromServer[HashItems.USER] = m_Hash[HashItems.USER];
	    m_HashFromServer[HashItems.AREAS] = m_Hash[HashItems.AREAS];
	    m_HashFromServer[HashItems.MAILBOX] = m_Hash[HashItems.MAILBOX];
	    m_HashFromServer[HashItems.POSTBOX] = m_Hash[HashItems.POSTBOX];
	    m_HashFromServer[HashItems.QUEST] = m_Hash[HashItems.QUEST];
    }

	/// <summary>
	/// Rewrites the common file from all five items, so m_Data must hold each of them.
	/// </summary>
	private void DataSave() {
		string fpath = Extern.GetFilePath( SaveFileName( "Common" ) );

		JSONClass save      = new JSONClass();
		save["USER"]		= m_Data[HashItems.USER]	    ;
		save["AREA"]				= m_Data[HashItems.AREAS]			;
		save["MAILBOX"]				= m_Data[HashItems.MAILBOX]			;
		save["POSTBOX"]				= m_Data[HashItems.POSTBOX]			;
		save["QUEST"]		        = m_Data[HashItems.QUEST]   ;
		Extern.SaveFile( fpath, Crypt.EncryptRJ256FromKey(save.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV));
	}
	//--------------------------------------------------
	private Dictionary<AreaItems, Dictionary<HashItems, string>> m_AreaData;
	/// <summary>
	/// Hash of each text in m_AreaData, with the same nesting, compared against
	/// m_AreaHashFromServer.
	/// </summary>
	private Dictionary<AreaItems, Dictionary<HashItems, string>> m_AreaHash;
	
	/// <summary>
	/// Common items as raw JSON text; DataLoad() fills all five together.
	/// </summary>
	private Dictionary<HashItems, string>	m_Data;
	private Dictionary<HashItems, string>	m_Hash;

	/// <summary>
	/// Hash the server is known to hold for each common item; a missing entry makes
	/// CompareHash(item) return false.
	/// </summary>
	private Dictionary<HashItems, string> m_HashFromServer;
	private Dictionary<AreaItems, Dictionary<HashItems, string>> m_AreaHashFromServer; 


    //-------------------
	private JSONArray m_Packet;

	public const float TICK              = 0.5f;

	public const string SCENARIO_ASSETS_DIR  = "secnario";
	public const string OPTION_RES_DIR       = "Over100/OptionUI/";
	public const string SOCIAL_RES_DIR       = "Over100/SocialUI/";
	
	public const string PREF_FRIENDS_SCORE_LIST = "PREF_FRIENDS_SCORE_LIST";
    //--------------------------
	public const string PREF_DUMMY_FACE_BOOK_ID = "PREF_DUMMY_FACE_BOOK_IDS";
}
