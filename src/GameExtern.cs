/*
 * Holds game-wide session state in a single component that is found or created on first access and
 * kept across scene loads, and supplies static and instance helpers for popups, scale tweens and
 * building goods images. Star counts per area are kept in a dictionary that is filled from JSON or
 * by single updates and summed over area lists, while a fixed area order drives index and
 * previous-area lookups. The current game mode picks which of three stage counters GetStage
 * reports. Goods images are built by cloning a prefab, then choosing sprite names from the order's
 * ingredient list, a per-area suffix rule and upgrade levels read from ModelManager. Pause and
 * resume callbacks record when the app went to the background and send the player to the resume
 * scene after a long absence.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using SimpleJSON;

public class GameExtern : MonoBehaviour
{
	public NormaSkinManager m_Norma = null;
	public FacebookFriendMap m_FaceBookFriend = null;
	public KakaoFriendMap m_KakaoFriend = null;
	/// <summary>
	/// Compared against TimeSpan.TotalSeconds in OnApplicationPause, so this is a threshold in
	/// seconds: 600 means ten minutes in the background before the resume scene is forced.
	/// </summary>
	private const int BACKGROUND_TIME = 600;
	/// <summary>
	/// The normal, master and ranking counters are separate; GetStage returns only the one that
	/// matches m_GameMode.
	/// </summary>
	private int m_Stage = 0;
	private int m_MasterStage = 0;
	private int m_RankingStage = 0;
	public bool m_IsUpgradeShop = false;
	public bool m_IsStartPopup = false;
	public GameMode m_GameMode = GameMode.NONE;
	private AreaItems m_AreaItem = AreaItems.A_0003;
	public List<InGameItems> m_UseItemList = new List<InGameItems>();
	public string m_szUseOnceItem = string.Empty;
	public string m_szUseFreeItem = string.Empty;
	/// <summary>
	/// Fixed area order used by GetThemeIndex, ThemeSeq and GetPreviousThemeID. Position here, not
	/// the enum value, decides order, so A_0003 comes first and A_0001 third.
	/// </summary>
	private AreaItems[] m_ThemeSeq = new AreaItems[]
	{
		AreaItems.A_0003, AreaItems.A_0004, AreaItems.A_0001, AreaItems.A_0002, AreaItems.A_0005,
		AreaItems.A_0006, AreaItems.A_0007, AreaItems.A_0008, AreaItems.A_0009, AreaItems.A_0010,
		AreaItems.A_0011, AreaItems.A_0012, AreaItems.A_0013, AreaItems.A_0014, AreaItems.A_0015,
		AreaItems.A_0016, AreaItems.A_0017, AreaItems.A_0018, AreaItems.A_0019, AreaItems.A_0020,
		AreaItems.A_0021
	};
	/// <summary>
	/// Holds zero ticks until the first pause, and the resume branch checks Ticks &gt; 0, so a
	/// resume with no recorded pause does nothing.
	/// </summary>
	private System.DateTime m_BackGroundTime = new System.DateTime();
	private InappShopV3 _special_promotion = null;
	/// <summary>
	/// Areas with no entry read as 0 stars through GetThemeStar, so a missing key and a stored 0
	/// look the same to callers.
	/// </summary>
	private Dictionary<AreaItems, int> m_ThemeStar = new Dictionary<AreaItems, int>();	// area - star count
	private bool _newuser = false;
	public bool NewUser
	{
		get { return _newuser; }
		set { _newuser = value; }
	}
	
	#region UserSigningKey
	
	private string _SignKey = string.Empty;
	
	public string SignKey {
		get { return _SignKey; }
		set { _SignKey = value; }
	}
	
	#endregion

	public bool bCheatWin = true;

	/// <summary>
	/// Looks for an existing GameExtern in the scene first and creates a new object only if none is
	/// found; only that created object is marked DontDestroyOnLoad here. The result is cached in
	/// _instance, so later calls skip the search.
	/// </summary>
	public static GameExtern Instance 
	{
		get
		{
			if(_instance == null)
			{
				_instance = FindObjectOfType(typeof(GameExtern)) as GameExtern;
				if(_instance == null)
				{
					GameObject obj = new GameObject("GameExtern");
					_instance = obj.AddComponent(typeof(GameExtern)) as GameExtern;
					DontDestroyOnLoad(obj);
				}
			}

			return _instance;
		}
	}

	/// <summary>
	/// Each JSON key that names an AreaItems member is parsed and its value read with AsInt; keys
	/// that are not members are skipped. Existing entries are overwritten and new ones added, while
	/// areas absent from the node keep their old counts. Example: {"A_0001":3,"X":5} sets A_0001 to
	/// 3 and ignores X.
	/// </summary>
	public void SetThemeStar(JSONNode node)
	{
		foreach(string key in node.Keys) {
			if (!Enum.IsDefined(typeof(AreaItems), key)) continue;

			AreaItems item = (AreaItems)Enum.Parse( typeof(AreaItems), key);
			if (m_ThemeStar.ContainsKey(item) == false)
			{
				m_ThemeStar.Add(item, node[key].AsInt);
			}
			else 
			{
				m_ThemeStar[item] = node[key].AsInt;
			}
		}
	}

	/// <summary>
	/// Same add-or-overwrite rule as the JSON overload, for one area.
	/// </summary>
	public void SetThemeStar(AreaItems area, int star)
	{
		if (m_ThemeStar.ContainsKey(area) == false)
			m_ThemeStar.Add(area, star);
		else
			m_ThemeStar[area] = star;
	}

	public int GetThemeStar(AreaItems area)
	{
		if (m_ThemeStar.ContainsKey(area))
			return m_ThemeStar[area];

		return 0;
	}

	/// <summary>
	/// Sums GetThemeStar over the list, so missing areas add 0 and an empty list gives 0. Example:
	/// A_0003 stored at 5 and A_0004 absent gives 5.
	/// </summary>
	public int GetThemeOpenStar(List<AreaItems> list)
	{
		int star = 0;
		for (int i = 0; i < list.Count; ++i) {
			star += GetThemeStar(list[i]);
		}

		return star;
	}

	public void ClearThemeStar()
	{
		if (m_ThemeStar != null)
			m_ThemeStar.Clear();
	}

	/// <summary>
	/// Returns a 1-based position in m_ThemeSeq, e.g. A_0003 gives 1 and A_0001 gives 3; 0 means
	/// the area is not in the sequence.
	/// </summary>
	public int GetThemeIndex(AreaItems area)
	{
		for (int i = 0; i < m_ThemeSeq.Length; ++i) {
			if (m_ThemeSeq[i] == area)
				return i + 1;
		}

		return 0;
	}

	public bool IsNormalMode 
	{
		get
		{
			if(m_GameMode == GameMode.NORMAL) 
				return true;
			
			return false;
		}
	}
	
	public bool IsMasterMode 
	{
		get
		{
			if(m_GameMode == GameMode.MASTER) 
				return true;
			
			return false;
		}
	}

	public InappShopV3 SpecialPromotion
	{
		get
		{
			if(_special_promotion != null)
				return _special_promotion;
			
			return null;
		}
		set
		{
			_special_promotion = value;
		}
	}

	/// <summary>
	/// Raises the application pause event.
	/// </summary>
	/// <param name="pause">If set to <c>true</c> pause.</param>
	private void OnApplicationPause(bool pause)
	{
		// On pause the time is stored, and during the game scene the in-game pause button is
		// triggered so play is halted when the player returns.
		if(pause == true)
		{
			m_BackGroundTime = Extern.GetCurTime();
			if(Extern.m_CurScene == SCENE.GAME && GameManager.Instance.m_GameUI != null) {
				GameManager.Instance.m_GameUI.ClickPauseBtn();
			}
		}
		else if(m_BackGroundTime.Ticks > 0)
		{
			// Elapsed wall time since the stored pause; at BACKGROUND_TIME seconds or more the
			// resume scene is loaded, shorter absences resume in place.
			System.TimeSpan span = Extern.GetCurTime() - m_BackGroundTime;
			if(span.TotalSeconds >= BACKGROUND_TIME)
			{
				Extern.GoScene(SCENE.RESUME, SCENE.NONE);
			}
		}
	}
	
	/// <summary>
	/// Clears the Network component found on the object named "Network" and then removes that
	/// component before the application exits.
	/// </summary>
	private void OnApplicationQuit()
	{
		GameObject pGO = GameObject.Find("Network");
		Network pBase = pGO.GetComponent<Network>();
		pBase.Clear();
		if(pGO)
		{
			Destroy(pBase);
		}
	}
	
	/// <summary>
	/// Returns a new copy of m_ThemeSeq on each access, so callers may change the list without
	/// touching the stored order, but every read allocates.
	/// </summary>
	public List<AreaItems> ThemeSeq
	{
		get
		{
			return new List<AreaItems>(m_ThemeSeq);
		}
	}
	
	/// <summary>
	/// The first area in the sequence has no predecessor and gives AreaItems.None; otherwise the
	/// entry one position earlier is returned, e.g. A_0001 at position 2 gives A_0004.
	/// </summary>
	public AreaItems GetPreviousThemeID(AreaItems item)
	{
		if(ThemeSeq[0] == item)
		{
			return AreaItems.None;
		}
		
		int num = 0;
		for(int i=0; i < ThemeSeq.Count; ++i)
		{
			if(ThemeSeq[i] == item)
			{
				num = i - 1;
				break;
			}
		}
		
		return ThemeSeq[num];
	}
	
	public string GetThemeName(AreaItems area)
	{
		// Builds a localisation key from the enum name, e.g. A_0005 gives "THEMA_NAME_A_0005", and
		// looks it up through Extern.GetMsg.
		string key = "THEMA_NAME_" + area.ToString();
		return Extern.GetMsg(key);
	}
	
	public int NormalStage
	{
		get
		{
			return m_Stage;
		}
		set
		{
			m_Stage = value;
		}
	}

	public int MasterStage
	{
		get
		{
			return m_MasterStage;
		}
		set
		{
			m_MasterStage = value;
		}
	}

	public int RankingStage
	{
		get
		{
			return m_RankingStage;
		}
		set
		{
			m_RankingStage = value;
		}
	}
	
	public string GetAreaString()
	{
		return m_AreaItem.ToString();
	}

	public AreaItems AreaItem
	{
		get
		{
			return m_AreaItem;
		}
		set
		{
			m_AreaItem = value;
		}
	}
	
	public void SetAreaInfo(string area,int normal,int master)
	{
		// Enum.Parse throws an ArgumentException when the string is not an AreaItems member;
		// because it runs first, a failed parse leaves both stage counters unchanged.
		m_AreaItem = (AreaItems)System.Enum.Parse(typeof(AreaItems), area);
		NormalStage = normal;
		MasterStage = master;
	}

	/// <summary>
	/// Each confirm or ok helper creates a fresh GameObject carrying its own popup component;
	/// ConfirmBox and ConfirmBigBox differ only in the last flag passed to ShowYesNoBox.
	/// </summary>
	public static void ConfirmBoxForShop(string str, PopupCallBackFunc yes, PopupCallBackFunc no = null)
	{
		GoShopPopup popup = new GameObject().AddComponent<GoShopPopup>();
		popup.ShowYesNoBox(str, yes, no);
	}

	public static void ConfirmBox(string str, PopupCallBackFunc yes, PopupCallBackFunc no = null)
	{
		DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
		popup.ShowYesNoBox(str, yes, no, false);
	}

	public static void ConfirmBigBox(string str, PopupCallBackFunc yes, PopupCallBackFunc no)
	{
		DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
		popup.ShowYesNoBox(str, yes, no, true);
	}

	public static void OkBox(string str, PopupCallBackFunc ok = null)
	{
		DefaultPopup popup = new GameObject().AddComponent<DefaultPopup>();
		popup.ShowOkBox(str, ok, false);
	}

	public static void AppearBox(GameObject box)
	{
		// The curve starts at 0.5, overshoots to 1.2 at the halfway point and settles at 1, so the
		// box grows from zero past full size and snaps back over 0.3 seconds.
		AnimationCurve animateCurve = new AnimationCurve(new Keyframe(0, 0.5f, 0.5f, 0), new Keyframe(0.5f, 1.2f, 1.2f, 1f ), new Keyframe(1f, 1f, 1f, 0f));
		// A new TweenScale component is added on every call rather than reusing an existing one.
		TweenScale tScale = box.AddComponent<TweenScale>();
		tScale.from = new Vector3(0,0,0);
		tScale.to = new Vector3(1,1,1);
		tScale.duration = 0.3f;
		tScale.animationCurve = animateCurve;
	}

	/// <summary>
	/// Shrinks the box from full size to zero over 0.1 seconds, then calls the method named by func
	/// on target when the tween finishes.
	/// </summary>
	public static void DisAppearBox(GameObject box, GameObject target, string func)
	{
		TweenScale tScale = box.AddComponent<TweenScale>();
		tScale.from = new Vector3(1,1,1);
		tScale.to = new Vector3(0,0,0);
		tScale.duration = 0.1f;
		tScale.method = UITweener.Method.EaseInOut;
		tScale.callWhenFinished = func;
		tScale.eventReceiver = target;
	}

	public static GameObject FindBoxBg(GameObject obj, string name)
	{
		// Returns the first UI2DSprite in obj or its children whose name matches exactly, or null
		// when none matches.
		UI2DSprite[] sprs = obj.GetComponentsInChildren<UI2DSprite>();
		foreach(UI2DSprite spr in sprs) {
			if(spr.name.Equals(name)) {
				return spr.gameObject;
			}
		}

		return null;
	}

	public static void ChangeUITextures(UITexture texture, Texture src, float percent = 1f, float alpha = 1f)
	{
		// A null source leaves the texture untouched. Otherwise size is the source pixel size
		// times percent, truncated: a 200x100 source at 0.5 gives 100x50.
		if (src == null) return;
		texture.mainTexture = src;
		texture.width = (int)(texture.mainTexture.width * percent);
		texture.height = (int)(texture.mainTexture.height * percent);
		texture.alpha = alpha;
	}
	
	public static ItemTypes GetItemType(string id)
	{
		ItemTypes type = ItemTypes.None;
		// Only the first character decides the type, and a second character of 'P' splits
		// Bowl_Product from Bowl; unlisted letters give None. The id needs at least one character,
		// and two when it starts with 'B', or indexing throws.
		switch(id[0]) {
		case 'S': type = ItemTypes.Sauce; break;
		case 'I': type = ItemTypes.Interior; break;
		case 'T': type = ItemTypes.Table; break;
		case 'M': type = ItemTypes.Machine; break;
		case 'P': type = ItemTypes.Product; break;
		case 'G': type = ItemTypes.Goods; break;
		case 'W': type = ItemTypes.Waste; break;
		case 'A': type = ItemTypes.Area; break;
		case 'C': type = ItemTypes.Customer; break;
		case 'B': {
				if(id[1] == 'P') {
					type = ItemTypes.Bowl_Product;
				}
				else {
					type = ItemTypes.Bowl; 
				}
			} 
			break;
		}
		return type;
	}

	public static StuffInfo InputSutff(StuffItems item)
	{
		ModelManager modelInstance = ModelManager.Instance;
		// The item's current price level, looked up by its enum name, selects which level of item
		// data JsonParse returns for the new StuffInfo.
		int lv = modelInstance.GetItemData().GetPriceLv(item.ToString());
		StuffInfo sInfo = new StuffInfo(JsonParse.Instance.GetItemInfo(item, lv));
		return sInfo;
	}

	public static GoodsType GetGoodsType(GoodsItems item)
	{
		// Goods in this list are drawn as finished images (Completion); any goods not listed are
		// treated as Combine and assembled from layers. The array is rebuilt on every call.
		GoodsItems[] list = new GoodsItems[] 
		{
			GoodsItems.G_1001, GoodsItems.G_1002, GoodsItems.G_1003, GoodsItems.G_1004, GoodsItems.G_1005,					// A_0001
			GoodsItems.G_1006, GoodsItems.G_1007, GoodsItems.G_1008, GoodsItems.G_1009, GoodsItems.G_1010, GoodsItems.G_1015,
			GoodsItems.G_2028, GoodsItems.G_2029, GoodsItems.G_2030,														// A_0002
			GoodsItems.G_3038, GoodsItems.G_3039,																			// A_0003
			GoodsItems.G_4001, GoodsItems.G_4002, GoodsItems.G_4003, GoodsItems.G_4004, GoodsItems.G_4005,					// A_0004
			GoodsItems.G_4006, GoodsItems.G_4007, GoodsItems.G_4008, GoodsItems.G_4009, GoodsItems.G_4011,
			GoodsItems.G_4012, GoodsItems.G_4013,
			GoodsItems.G_5049, GoodsItems.G_5050,																			// A_0005
			GoodsItems.G_6025, GoodsItems.G_6026, GoodsItems.G_6027, GoodsItems.G_6028,										// A_0006
			GoodsItems.G_7035, GoodsItems.G_7036,																			// A_0007
			GoodsItems.G_9021,																								// A_0009
			GoodsItems.G_11061, GoodsItems.G_11062, GoodsItems.G_11063, GoodsItems.G_11064, GoodsItems.G_11065,				// A_0011
			GoodsItems.G_11066,
			GoodsItems.G_14049, GoodsItems.G_14050, GoodsItems.G_14051,														// A_0014
			GoodsItems.G_15045,																								// A_0015
			GoodsItems.G_16077, GoodsItems.G_16078,																			// A_0016
			GoodsItems.G_19073, GoodsItems.G_19074,																			// A_0019
			GoodsItems.G_21041, GoodsItems.G_21042, GoodsItems.G_21043, GoodsItems.G_21044, GoodsItems.G_21045				// A_0021
		};

		if(list.Contains(item))
		{
			return GoodsType.Completion;
		}

		return GoodsType.Combine;
	}

	public GameObject GetCompletionImageFromA_0001(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject image = null;
		// Scale and vertical offset come from the per-goods prefab info; the clone then shows a
		// single sprite named after the goods enum, placed at Ypos with z = -2.
		PrefabInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		tk2dSprite sprite = image.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(item.ToString());			//e.g.) G_1001
		sprite.transform.localPosition = new Vector3(0f, pInfo.Ypos, -2f);
		return image;
	}

	public GameObject GetCombineImageFromA_0001(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject image = null;
		// Layer data comes from the bowl's prefab info, while the ingredient list comes from the
		// order info for the goods.
		PrefabBowlInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(info.BowlInfo.ID);
		scale = pInfo.Scale;
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		GoodsInfo orderInfo = GameManager.Instance.m_Info.GetInfo(item);
		tk2dSprite[] sprites = image.GetComponentsInChildren<tk2dSprite>();
		// Each sprite is matched against every ingredient listed for its layer; a match sets
		// sprite "<ID><Image>_off", adds Ypos and passes the layer and ID to RemoveLayer. When
		// several ingredients match one sprite the last sets the image and Ypos is added once per
		// match.
		foreach(tk2dSprite spr in sprites) {
			List<StuffItems> layer = pInfo.GetLayer(spr.name);
			foreach(StuffInfo sInfo in orderInfo.StuffInfoList) {
				if(layer.Contains(sInfo.ID)) {
					string imgName = string.Format("{0}{1}_off", sInfo.ID, sInfo.Image);
					spr.SetSprite(imgName);
					ChangeYos(spr, pInfo.Ypos);
					pInfo.RemoveLayer(spr.name, sInfo.ID);
				}
			}
		}

		return image;
	}

	/// <summary>
	/// Adds ypos to the sprite's current local y, so each call shifts it again; callers call it
	/// once per placement.
	/// </summary>
	private void ChangeYos(tk2dSprite spr, float ypos)
	{
		Vector3 pos = spr.transform.localPosition;
		pos.y += ypos;
		spr.transform.localPosition = pos;
	}

	public GameObject GetCompletionImageFromA_0004(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject image = null;
		PrefabInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		GoodsInfo orderInfo = GameManager.Instance.m_Info.GetInfo(item);
		// The sprite name comes from GetGoodsItemImage, e.g. G_4001 becomes "G_4001_" plus the
		// level of S_4005.
		string imgName = GetGoodsItemImage(item.ToString());
		
		tk2dSprite sprite = image.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(imgName);			
		sprite.transform.localPosition = new Vector3(0f, pInfo.Ypos, -2f);
		return image;
	}

	public GameObject GetCompletionImageFromA_0011(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject image = null;
		PrefabInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		// Only the first ingredient is used, and its ID alone names the sprite, so StuffInfoList
		// must not be empty.
		StuffInfo sInfo = info.StuffInfoList[0];
		string imgName = string.Format("{0}", sInfo.ID);
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		tk2dSprite sprite = image.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(imgName);			
		sprite.transform.localPosition = new Vector3(0f, pInfo.Ypos, -2f);
		return image;
	}

	public GameObject GetCompletionImage(GameObject goods, GoodsInfo info, GoodsItems item, out Vector3 scale)
	{
		GameObject image = null;
		PrefabInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(item);
		scale = pInfo.Scale;
		StuffInfo sInfo = info.StuffInfoList[0];
		// The first ingredient's ID and Image are joined to name the sprite; StuffInfoList must
		// not be empty.
		string imgName = string.Format("{0}{1}", sInfo.ID, sInfo.Image);
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		tk2dSprite sprite = image.GetComponentInChildren<tk2dSprite>();
		sprite.SetSprite(imgName);			
		sprite.transform.localPosition = new Vector3(0f, pInfo.Ypos, -2f);
		return image;
	}

	public GameObject GetCombineImage(GameObject goods, GoodsInfo info, GoodsItems item, BowlItems bowl, out Vector3 scale)
	{
		ModelManager modelInstance = ModelManager.Instance;
		GameObject image = null;
		PrefabBowlInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(info.BowlInfo.ID);
		scale = pInfo.Scale;
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);

		List<StuffInfo> stuffs = null;
		// For bowl B_13001 the ingredients come from the M_13001 machine recipe that produces this
		// goods, at current price levels; every other bowl uses the order's own list.
		if(bowl == BowlItems.B_13001) {
			stuffs = GetGoodsInfo(MachineItems.M_13001, item);
		}
		else {
			GoodsInfo orderInfo = GameManager.Instance.m_Info.GetInfo(item);
			stuffs = orderInfo.StuffInfoList;
		}
		
		tk2dSprite[] sprites = image.GetComponentsInChildren<tk2dSprite>();
		// Sorting by name puts Layer_0 before Layer_1 and so on, so lower layers have their
		// visibility set before GetLayerPos counts them for a higher one.
		System.Array.Sort(sprites, delegate(tk2dSprite a, tk2dSprite b) { return string.Compare(a.name, b.name); } );

		foreach(tk2dSprite spr in sprites) {
			// Sprites named with "Layer_" are ingredient layers; all others are only checked for
			// the Bowl, Cover and Back names below.
			if(spr.name.Contains("Layer_")) {
				List<StuffItems> layer = pInfo.GetLayer(spr.name);
				bool visible = false;
				foreach(StuffInfo sInfo in stuffs) {
					if(layer.Contains(sInfo.ID)) {
						string imgName = string.Format("{0}{1}", sInfo.ID, sInfo.Image);
						// The suffix rule is chosen by the current area (Instance.AreaItem), not
						// by a parameter; areas without a case keep "<ID><Image>" unchanged.
						switch(Instance.AreaItem) {
						case AreaItems.A_0005:
							imgName = CheckDonutDiffImageFromOrderMenu(imgName, stuffs, sInfo.ID);
							break;
						case AreaItems.A_0009:
							imgName = CheckRamenDiffImageFromOrderMenu(imgName, sInfo.ID);
							break;
						case AreaItems.A_0010:
							imgName = CheckDiffImageFromBowl(imgName, bowl, sInfo.ID);
							break;
						case AreaItems.A_0011:
							imgName = CheckIcecreamImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0012:
							imgName = CheckBurgerImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0013:
							imgName = CheckSpanishImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0015:
							imgName = CheckVietnamImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0016:
							imgName = CheckBakeryImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0017:
							imgName = CheckPizzaImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0018:
							imgName = CheckPanCakeImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0020:
							imgName = CheckDessertImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						case AreaItems.A_0021:
							imgName = CheckJapanishFoodTruckImage(imgName, bowl, sInfo.ID, stuffs);
							break;
						}
						spr.SetSprite(imgName);

						switch(bowl) {
						case BowlItems.B_12001:
							// B_12001 stacks ingredients: the position depends on how many lower
							// layers are already visible, and the existing z is kept.
							Vector3 pos = Instance.GetLayerPos(spr.name, sprites, spr.transform.localPosition.z);
							spr.transform.localPosition = pos;
							break;
						case BowlItems.B_13001:
							// For B_13001 the Layer_5 sprite is moved down 16 units when the
							// ingredient list holds no S_13002 entry, matched by ID.
							if(spr.name.Equals("Layer_5")) {
								StuffInfo info1 = GameManager.Instance.m_Info.GetInfo(StuffItems.S_13002);
								StuffInfo info2 = stuffs.Find(delegate(StuffInfo it) { return it.ID.Equals(info1.ID); });
								if(info2 == null) {
									Vector3 pos2 = spr.transform.localPosition;
									pos2.y -= 16f;
									spr.transform.localPosition = pos2;
								}
							}
							break;
						}

						// Ypos is added after the bowl-specific placement, because GetLayerPos
						// sets an absolute position that would otherwise erase the offset.
						ChangeYos(spr, pInfo.Ypos);
						pInfo.RemoveLayer(spr.name, sInfo.ID);
						visible = true;
					}
				}

				MeshRenderer mesh = spr.GetComponent<MeshRenderer>();
				// A layer is shown only when at least one ingredient matched it, so unused layers
				// of the prefab stay hidden.
				mesh.enabled = visible;
			}
			else {
				if(spr.name.Equals("Bowl")) {
					int lv = 0;
					// The bowl sprite is named "<bowl>_<level>", with the level source chosen per
					// bowl: B_12002 uses the price level of S_12014, B_13001 the operation level
					// of M_13001, B_15004 the price level of S_15018, and others their own price
					// level. Example: B_11001 at price level 3 gives "B_11001_3".
					switch(bowl) {
					case BowlItems.B_12002:
						lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_12014.ToString());
						break;
					case BowlItems.B_13001:
						lv = ModelManager.Instance.GetItemData().GetOperationLv(MachineItems.M_13001.ToString());
						break;
					case BowlItems.B_15004:
						lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_15018.ToString());
						break;
					default:
						lv = modelInstance.GetItemData().GetPriceLv(bowl.ToString());
						break;
					}

					spr.SetSprite(bowl.ToString() + "_" + lv);
					ChangeYos(spr, pInfo.Ypos);
				}
				//햄버거홀
				if(bowl == BowlItems.B_12001 && spr.name.Equals("Cover")) {
					int lv = modelInstance.GetItemData().GetPriceLv(bowl.ToString());
					spr.SetSprite(bowl.ToString() + "_" + lv + "_cover");
					Vector3 pos = Instance.MoveCoverPos(spr, stuffs.Count);
					spr.transform.localPosition = pos;
					ChangeYos(spr, pInfo.Ypos);
				}

				// B_20003 also has a back sprite named "<bowl>_<level>_back", using the bowl's own
				// price level.
				if(bowl == BowlItems.B_20003 && spr.name.Equals("Back")) {
					int lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_20003.ToString());
					string imgName = string.Format("{0}_{1}_back", bowl.ToString(), lv);
					spr.SetSprite(imgName);
					ChangeYos(spr, pInfo.Ypos);
				}
			}
		}
		
		return image;
	}

	public GameObject GetCombineImageFromA_0011(GameObject goods, GoodsInfo info, GoodsItems item, BowlItems bowl, out Vector3 scale)
	{
		ModelManager modelInstance = ModelManager.Instance;

		GameObject image = null;
		PrefabBowlInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(info.BowlInfo.ID);
		scale = pInfo.Scale;
		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		GoodsInfo orderInfo = GameManager.Instance.m_Info.GetInfo(item);
		tk2dSprite[] sprites = image.GetComponentsInChildren<tk2dSprite>();
		tk2dSprite[] layers = new tk2dSprite[sprites.Length];
		tk2dSprite bowlSpr = null;

		// The number after "Layer_" is used as an array index, so every layer name must be an
		// integer smaller than the sprite count. Layers start hidden; any sprite not named as a
		// layer is kept as the bowl sprite, the last one found winning.
		foreach(tk2dSprite spr in sprites) {
			if(spr.name.Contains("Layer_")) {
				int layer = System.Convert.ToInt32(spr.name.Replace("Layer_", string.Empty));
				layers[layer] = spr;

				MeshRenderer mesh = spr.GetComponent<MeshRenderer>();
				mesh.enabled = false;
			}
			else {
				bowlSpr = spr;
			}
		}

		// Ingredient i is drawn only on layer i, and only if that layer lists it; there must be at
		// least as many layers as ingredients. The icecream suffix rule is applied to every name
		// here, whatever the current area.
		for(int i=0; i<orderInfo.StuffInfoList.Count; ++i) {
			List<StuffItems> layer = pInfo.GetLayer(layers[i].name);
			StuffInfo sInfo = orderInfo.StuffInfoList[i];
			if(layer.Contains(sInfo.ID)) {
				string imgName = string.Format("{0}{1}", sInfo.ID, sInfo.Image);
				imgName = CheckIcecreamImage(imgName, bowl, sInfo.ID, orderInfo.StuffInfoList);
				layers[i].SetSprite(imgName);
				ChangeYos(layers[i], pInfo.Ypos);
				pInfo.RemoveLayer(layers[i].name, sInfo.ID);

				MeshRenderer mesh = layers[i].GetComponent<MeshRenderer>();
				mesh.enabled = true;
			}
		}

		// The bowl sprite is named from the bowl's own price level; a prefab with no non-layer
		// sprite leaves bowlSpr null.
		int lv2 = modelInstance.GetItemData().GetPriceLv(bowl.ToString());
		bowlSpr.SetSprite(bowl.ToString() + "_" + lv2);
		ChangeYos(bowlSpr, pInfo.Ypos);

		return image;
	}

	public GameObject GetCombineImageFromA_0016(GameObject goods, GoodsInfo info, GoodsItems item, BowlItems bowl, out Vector3 scale)
	{
		ModelManager modelInstance = ModelManager.Instance;
		GameObject image = null;
		PrefabBowlInfo pInfo = GameManager.Instance.m_Info.GetPrefabInfo(info.BowlInfo.ID);
		scale = pInfo.Scale;

		image = Instantiate(goods) as GameObject;
		MyAssetBundle.ChangeShader(image);
		List<StuffInfo> stuffs = null;
		GoodsInfo orderInfo = GameManager.Instance.m_Info.GetInfo(item);
		stuffs = orderInfo.StuffInfoList;

		tk2dSprite[] sprites = image.GetComponentsInChildren<tk2dSprite>();
		System.Array.Sort(sprites, delegate(tk2dSprite a, tk2dSprite b) { return string.Compare(a.name, b.name); } );

		// Ingredients in this list are named without a level, e.g. "S_16002_B", while other
		// ingredients carry their level.
		List<string> toppings = new List<string>(new string[]{"S_16002","S_16004","S_16005","S_16006","S_16007"});

		// Only layer sprites are handled; any bowl sprite in this prefab keeps the image it was
		// cloned with.
		foreach(tk2dSprite spr in sprites) {
			if(spr.name.Contains("Layer_")) {
				List<StuffItems> layer = pInfo.GetLayer(spr.name);
				bool visible = false;
				foreach(StuffInfo sInfo in stuffs) {
					if(layer.Contains(sInfo.ID)) {
						string imgName = string.Empty;
						// S_16008 is drawn on two layers: "Layer_4_0" gets the front image and any
						// other matching layer the back. Example: level 2 with cake type B gives
						// "S_16008_2_B_front" on Layer_4_0.
						if(sInfo.ID == StuffItems.S_16008) {
							imgName = string.Format("{0}_{1}_{2}", sInfo.ID, sInfo.Lv, GetCakeType());
							if(spr.name.Equals("Layer_4_0")) {
								imgName += "_front";
							}
							else {
								imgName += "_back";
							}
						}
						else {
							if(toppings.Contains(sInfo.ID.ToString())) {
								imgName = string.Format("{0}_{1}", sInfo.ID, GetCakeType());
							}
							else {
								imgName = string.Format("{0}_{1}_{2}", sInfo.ID, sInfo.Lv, GetCakeType());
							}
						}

						spr.SetSprite(imgName);
						ChangeYos(spr, pInfo.Ypos);
						pInfo.RemoveLayer(spr.name, sInfo.ID);
						visible = true;
					}
				}
				
				MeshRenderer mesh = spr.GetComponent<MeshRenderer>();
				mesh.enabled = visible;
			}
		}
		
		return image;
	}

	private string GetCakeType()
	{
		// Cake type follows the price level of S_16022: levels 1 to 5 map to "A" through "E", and
		// any other level gives an empty string.
		int lv = ModelManager.Instance.GetItemData().GetPriceLv(StuffItems.S_16022.ToString());
		string type = string.Empty;
		switch(lv) {
		case 1: type = "A"; break;
		case 2: type = "B"; break;
		case 3: type = "C"; break;
		case 4: type = "D"; break;
		case 5: type = "E"; break;
		}

		return type;
	}

	private string CheckDonutDiffImageFromOrderMenu(string img, List<StuffInfo> list, StuffItems item)
	{
		string imgName = img;
		// S_5003 and S_5005 themselves are never suffixed. Any other ingredient gets "_A" when
		// S_5003 is in the order and "_B" when S_5005 is, in list order, so both present gives
		// "_A_B" or "_B_A".
		if(item == StuffItems.S_5003 || item == StuffItems.S_5005)
			return imgName;

		foreach(StuffInfo sInfo in list) {
			if(sInfo.ID == StuffItems.S_5003) {
				imgName += "_A";
			}
			if(sInfo.ID == StuffItems.S_5005) {
				imgName += "_B";
			}
		}
		
		return imgName;
	}
	private string CheckRamenDiffImageFromOrderMenu(string img, StuffItems item)
	{
		string imgName = img;
		// These ramen ingredients always get "_B", whatever the bowl or other ingredients; all
		// others keep their name.
		switch(item) {
		case StuffItems.S_9001:
		case StuffItems.S_9002:
		case StuffItems.S_9004:
		case StuffItems.S_9005:
		case StuffItems.S_9006:
		case StuffItems.S_9007:
		case StuffItems.S_9008:
			imgName += "_B";
			break;
		}
		
		return imgName;
	}

	private string CheckDiffImageFromBowl(string img, BowlItems bowl, StuffItems stuff)
	{
		string imgName = img;
		// Only S_10014 in bowl B_10002 gets "_B"; every other pair is unchanged.
		if(bowl == BowlItems.B_10002 && stuff == StuffItems.S_10014) {
			imgName += "_B";
		}
		
		return imgName;
	}

	private string CheckIcecreamImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		// Bowls B_11001 and B_11003 add "_A" to S_11011 to S_11016. In B_11002 those get "_B",
		// while S_11007 to S_11010 and S_11017 get "_B" appended once for each S_11011 to S_11016
		// entry in the order, or "_A" when none is present.
		switch(bowl) {
		case BowlItems.B_11001:
			switch(stuff) {
			case StuffItems.S_11011:
			case StuffItems.S_11012:
			case StuffItems.S_11013:
			case StuffItems.S_11014:
			case StuffItems.S_11015:
			case StuffItems.S_11016:
				imgName += "_A";
				break;
			}
			break;
		case BowlItems.B_11002:
			switch(stuff) {
			case StuffItems.S_11011:
			case StuffItems.S_11012:
			case StuffItems.S_11013:
			case StuffItems.S_11014:
			case StuffItems.S_11015:
			case StuffItems.S_11016:
				imgName += "_B";
				break;
			case StuffItems.S_11007:
			case StuffItems.S_11008:
			case StuffItems.S_11009:
			case StuffItems.S_11010:
			case StuffItems.S_11017:
				foreach(StuffInfo sInfo in list) {
					switch(sInfo.ID) {
					case StuffItems.S_11011:
					case StuffItems.S_11012:
					case StuffItems.S_11013:
					case StuffItems.S_11014:
					case StuffItems.S_11015:
					case StuffItems.S_11016:
						imgName += "_B";
						break;
					}
				}
				if(imgName.Contains("_B") == false) {
					imgName += "_A";
				}
				break;
			}
			break;
		case BowlItems.B_11003:
			switch(stuff) {
			case StuffItems.S_11011:
			case StuffItems.S_11012:
			case StuffItems.S_11013:
			case StuffItems.S_11014:
			case StuffItems.S_11015:
			case StuffItems.S_11016:
				imgName += "_A";
				break;
			}
			break;
		}

		return imgName;
	}

	private string CheckBurgerImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		// In bowl B_12001, S_12004 to S_12007 get "_B" when the order contains S_12002 and "_A"
		// otherwise; other bowls and ingredients are unchanged.
		if(bowl == BowlItems.B_12001) {
			switch(stuff) {
			case StuffItems.S_12004:
			case StuffItems.S_12005:
			case StuffItems.S_12006:
			case StuffItems.S_12007:
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_12002; });
				if(info == null) {
					imgName += "_A";
				}
				else {
					imgName += "_B";
				}
				break;
			}
		}

		return imgName;
	}

	private string CheckSpanishImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		// Each bowl suffixes only specific ingredients: B_13001 adds "_A" to S_13005 and S_13006,
		// B_13002 adds "_B" to S_13006, and B_13004 adds "_B" to S_13005.
		switch(bowl) {
		case BowlItems.B_13001:
			if(stuff == StuffItems.S_13005 || stuff == StuffItems.S_13006) {
				imgName += "_A";
			}
			break;
		case BowlItems.B_13002:
			if(stuff == StuffItems.S_13006) {
				imgName += "_B";
			}
			break;
		case BowlItems.B_13004:
			if(stuff == StuffItems.S_13005) {
				imgName += "_B";
			}
			break;
		}
		
		return imgName;
	}

	private string CheckVietnamImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		switch(bowl) {
		case BowlItems.B_15001:
			switch(stuff) {
			case StuffItems.S_15002:
			case StuffItems.S_15004:
			case StuffItems.S_15005:
			case StuffItems.S_15006:
			case StuffItems.S_15007:
			case StuffItems.S_15008:
				imgName += "_B";
				break;
			}
			break;
		case BowlItems.B_15002:
			switch(stuff) {
			case StuffItems.S_15008:
				imgName += "_C";
				break;
			case StuffItems.S_15010:
			case StuffItems.S_15013:
				imgName += "_A";
				break;
			// In B_15002, S_15002 depends on the rest of the order: "_D" when S_15008 is also
			// present, "_C" when it is not.
			case StuffItems.S_15002:
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_15008; });
				if(info == null) {
					imgName += "_C";
				}
				else {
					imgName += "_D";
				}
				break;
			}
			break;
		case BowlItems.B_15003:
			switch(stuff) {
			case StuffItems.S_15008:
				imgName += "_D";
				break;
			case StuffItems.S_15010:
			case StuffItems.S_15013:
				imgName += "_B";
				break;
			}
			break;
		}

		return imgName;
	}

	private string CheckBakeryImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		// Only bowl B_16002 changes names; there S_16011 to S_16013 get "_T".
		if(bowl != BowlItems.B_16002) return imgName;

		switch(stuff) {
		case StuffItems.S_16011:
		case StuffItems.S_16012:
		case StuffItems.S_16013:
			imgName += "_T";
			break;
		}		
		
		return imgName;
	}

	private string CheckPizzaImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		switch(bowl) {
		case BowlItems.B_17001:
			switch(stuff) {
			case StuffItems.S_17004:
			case StuffItems.S_17005:
			case StuffItems.S_17006:
				imgName += "_A";
				break;
			}
			break;
		case BowlItems.B_17002:
			switch(stuff) {
			case StuffItems.S_17004:
			case StuffItems.S_17005:
			case StuffItems.S_17006:
				imgName += "_B";
				break;
			}
			break;
		// In B_17003 only S_17013 changes: "_B" when S_17014 is also ordered, "_A" otherwise.
		case BowlItems.B_17003:
			if(stuff == StuffItems.S_17013) {
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_17014; });
				if(info == null) {
					imgName += "_A";
				}
				else {
					imgName += "_B";
				}
			}
			break;
		}
		
		return imgName;
	}

	private string CheckPanCakeImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		switch(bowl) {
		case BowlItems.B_18001:
			switch(stuff) {
			case StuffItems.S_18009:
			case StuffItems.S_18010:
			case StuffItems.S_18011:
			case StuffItems.S_18012:
				// In B_18001 these toppings get "_B" when either S_18002 or S_18005 is in the
				// order, and "_A" only when neither is.
				StuffInfo info1 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18002; });
				StuffInfo info2 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18005; });
				if(info1 != null || info2 != null) {
					imgName += "_B";
				}
				else {
					imgName += "_A";
				}
				break;
			case StuffItems.S_18013:
			case StuffItems.S_18014:
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18025; });
				if(info == null) {
					imgName += "_A";
				}
				else {
					imgName += "_B";
				}
				break;
			}
			break;
		case BowlItems.B_18003:
			switch(stuff) {
			case StuffItems.S_18022:
				int lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_18003.ToString());
				// The base name is replaced here, not extended: with B_18003 at price level 2 and
				// S_18023 ordered, S_18022 becomes "S_18022_2_B".
				imgName = string.Format("{0}_{1}", stuff, lv);
				StuffInfo it1 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18023; });
				StuffInfo it2 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18024; });
				if(it1 == null && it2 == null) {
					imgName += "_A";
				}
				else {
					imgName += "_B";
				}
				break;
			case StuffItems.S_18023:
			case StuffItems.S_18024:
				StuffInfo info3 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_18022; });
				if(info3 == null) {
					imgName += "_A";
				}
				else {
					imgName += "_B";
				}
				break;
			}
			break;
		}
		
		return imgName;
	}

	private string CheckDessertImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		switch(bowl) {
		case BowlItems.B_20001:
			switch(stuff) {
			case StuffItems.S_20003:
			case StuffItems.S_20004:
			case StuffItems.S_20005:
			case StuffItems.S_20006:
			case StuffItems.S_20007:
			case StuffItems.S_20008:
				StuffInfo it = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_20002; });
				if(it == null) {
					imgName += "_B";
				}
				else {
					imgName += "_A";
				}
				break;
			}
			break;
		case BowlItems.B_20002:
			// B_20002 adds "_C" to every ingredient with no further checks.
			imgName += "_C";
			break;
		case BowlItems.B_20003:
			switch(stuff) {
			case StuffItems.S_20009:
			case StuffItems.S_20011:
				int lv = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_20003.ToString());
				// S_20009 and S_20011 in B_20003 drop the Image part and become "<ID>_<level>_D"
				// from the bowl's price level; other ingredients just get "_D".
				imgName = string.Format("{0}_{1}_D", stuff.ToString(), lv);
				break;
			default:
				imgName += "_D";
				break;
			}
			break;
		case BowlItems.B_20004:
			switch(stuff) {
			case StuffItems.S_20004:
			case StuffItems.S_20005:
			case StuffItems.S_20015:
			case StuffItems.S_20016:
				// In B_20004 these ingredients get "_E" when S_20013 is ordered and "_F" when it
				// is not; all other ingredients get "_E".
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_20013; });
				if(info == null) {
					imgName += "_F";
				}
				else {
					imgName += "_E";
				}
				break;
			default:
				imgName += "_E";
				break;
			}
			break;
		case BowlItems.B_20005:
			// B_20005 replaces every ingredient name with "<ID>_<level>_A" or "_B", using the
			// bowl's price level and whether S_20011 is in the order.
			int lv2 = ModelManager.Instance.GetItemData().GetPriceLv(BowlItems.B_20005.ToString());
			StuffInfo info2 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_20011; });
			if(info2 == null) {
				imgName = string.Format("{0}_{1}_A", stuff.ToString(), lv2);
			}
			else {
				imgName = string.Format("{0}_{1}_B", stuff.ToString(), lv2);
			}
			break;
		}

		return imgName;
	}

	private string CheckJapanishFoodTruckImage(string img, BowlItems bowl, StuffItems stuff, List<StuffInfo> list)
	{
		string imgName = img;
		switch(bowl) {
		case BowlItems.B_21001:
			switch(stuff) {
			case StuffItems.S_21014:
			case StuffItems.S_21017:
			case StuffItems.S_21008:
			case StuffItems.S_21011:
				imgName += "_B";
				break;
			case StuffItems.S_21019:
			case StuffItems.S_21020:
			case StuffItems.S_21021:
				StuffInfo info = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_21002; });
				if(info == null) {
					imgName += "_B";
				}
				else {
					imgName += "_A";
				}
				break;
			// S_21009 and S_21010 have explicit empty cases, so in B_21001 they keep their name
			// unchanged.
			case StuffItems.S_21009:
				break;
			case StuffItems.S_21010:
				break;
			}
			break;
		case BowlItems.B_21002:
			switch(stuff) {
			case StuffItems.S_21019:
			case StuffItems.S_21020:
			case StuffItems.S_21021:
				// In B_21002 these ingredients get "_C" when S_21005 is ordered and "_D" when it
				// is not.
				StuffInfo info2 = list.Find(delegate(StuffInfo item) { return item.ID == StuffItems.S_21005; });
				if(info2 == null) {
					imgName += "_D";
				}
				else {
					imgName += "_C";
				}
				break;
			}
			break;
		}
		
		return imgName;
	}
	
	public string GetGoodsItemImage(string str)
	{
		int lv = 1;
		// Enum.Parse throws when the string is not a GoodsItems member. Mapped goods take the
		// level of their linked ingredient, and G_4006/G_4012 and G_4007/G_4013 share one
		// ingredient each; unmapped goods use level 1, giving e.g. "G_4010_1".
		GoodsItems gItem = (GoodsItems)Enum.Parse(typeof(GoodsItems), str);
		StuffItems stuff = StuffItems.None;
		switch(gItem) {
		case GoodsItems.G_4001: stuff = StuffItems.S_4005; break;
		case GoodsItems.G_4002: stuff = StuffItems.S_4006; break;
		case GoodsItems.G_4003: stuff = StuffItems.S_4007; break;
		case GoodsItems.G_4004: stuff = StuffItems.S_4008; break;
		case GoodsItems.G_4005: stuff = StuffItems.S_4009; break;
		case GoodsItems.G_4006: 
		case GoodsItems.G_4012: stuff = StuffItems.S_4010; break;
		case GoodsItems.G_4007:
		case GoodsItems.G_4013:	stuff = StuffItems.S_4011; break;
		case GoodsItems.G_4008: stuff = StuffItems.S_4012; break;
		case GoodsItems.G_4009: stuff = StuffItems.S_4014; break;
		case GoodsItems.G_4011: stuff = StuffItems.S_4025; break;
		}

		if(stuff != StuffItems.None) {
			StuffInfo stuffInfo = GameManager.Instance.m_Info.GetInfo(stuff);
			lv = stuffInfo.Lv;
		}

		return string.Format("{0}_{1}", str, lv);
	}

	public string GetProductItemImage(string str)
	{
		int lv = 1;
		// Same scheme as GetGoodsItemImage for products: BP_4004 and BP_4005 follow ingredient
		// levels, all others end in "_1".
		ProductItems pItem = (ProductItems)Enum.Parse(typeof(ProductItems), str);
		StuffItems stuff = StuffItems.None;
		switch(pItem) {
		case ProductItems.BP_4004: stuff = StuffItems.S_4006; break;
		case ProductItems.BP_4005: stuff = StuffItems.S_4008; break;
		}
		
		if(stuff != StuffItems.None) {
			StuffInfo stuffInfo = GameManager.Instance.m_Info.GetInfo(stuff);
			lv = stuffInfo.Lv;
		}
		
		return string.Format("{0}_{1}", str, lv);
	}

	public InGameMoney CreateInGameMoneyEffect(MoneyTypes type, int cnt, Vector3 pos, Transform parent = null)
	{
		// A zero count creates nothing and returns null; otherwise the prefab is loaded and
		// cloned, and a new InGameMoney component is initialised with the type, count, position
		// and optional parent.
		if(cnt == 0) return null;
		GameObject obj = Resources.Load("Prefabs/Effect/InGameMoney") as GameObject;
		GameObject prefab = Instantiate(obj) as GameObject;
		InGameMoney money = prefab.AddComponent<InGameMoney>();
		money.Init(type, cnt, pos, parent);
		
		return money;
	}

	public int GetStage()
	{
		int stage = 0;
		// NONE and any other unlisted mode give 0.
		switch(m_GameMode) {
		case GameMode.NORMAL: stage = NormalStage; break;
		case GameMode.MASTER: stage = MasterStage; break;
		case GameMode.RANKING: stage = RankingStage; break;
		default: break;
		}

		return stage;
	}

	public string GetRemainingTime(TimeSpan time)
	{
		string timeStr = string.Empty;
		// Only the largest unit is shown: 1 day 5 hours uses the day message with 1, and 0 days 3
		// hours 40 minutes uses the hour message with 3. Spans under an hour fall to the minute
		// message, including zero.
		if(time.Days > 0) {
			timeStr = string.Format(Extern.GetMsg("MAIL_DEADLINE_DAY"), time.Days);
		}
		else if(time.Days <= 0 && time.Hours > 0) {
			timeStr = string.Format(Extern.GetMsg("MAIL_DEADLINE_HOUR"), time.Hours);
		}
		else {
			timeStr = string.Format(Extern.GetMsg("MAIL_DEADLINE_MINUTE"), time.Minutes);
		}

		return timeStr;
	}

	public Vector3 GetLayerPos(string name, tk2dSprite[] list, float z)
	{
		int cnt = 0;
		// The layer number is parsed from the name, so name must be "Layer_" followed by an
		// integer, or Convert.ToInt32 throws.
		int layer = System.Convert.ToInt32(name.Replace("Layer_", string.Empty));
		
		List<string> nameList = new List<string>();
		for(int i=0; i<layer; ++i) {
			nameList.Add("Layer_" + i);
		}

		// Counts sprites named Layer_0 up to the layer below this one whose MeshRenderer is
		// enabled, so hidden lower layers do not raise the stack.
		for(int i=0; i<list.Length; ++i) {
			for(int j=0; j<nameList.Count; ++j) {
				if(list[i].name.Equals(nameList[j]) && list[i].GetComponent<MeshRenderer>().enabled) {
					++cnt;
				}
			}
		}

		Vector3[] pos = new Vector3[]
		{
			new Vector3(0f, 0f, z),
			new Vector3(0f, 5f, z),
			new Vector3(-1f, 10f, z),
			new Vector3(-2f, 20f, z)
		};
		
		// Layer_0 always sits at the base position. Otherwise the count of visible lower layers
		// picks the offset: Layer_2 with only Layer_0 visible gives count 1 and (0, 5, z). At most
		// three visible lower layers fit the four positions.
		if(layer == 0) {
			return pos[0];
		}

		return pos[cnt];
	}

	public Vector3 MoveCoverPos(tk2dSprite spr, int cnt)
	{
		// Indexed by ingredient count, so the count must be 0 to 4; 0 and 1 share a position, and
		// the sprite's existing z is kept in every entry.
		Vector3[] pos = new Vector3[]
		{
			new Vector3(-14f, 15f, spr.transform.localPosition.z),
			new Vector3(-14f, 15f, spr.transform.localPosition.z),
			new Vector3(-13f, 29f, spr.transform.localPosition.z),
			new Vector3(-14f, 38f, spr.transform.localPosition.z),
			new Vector3(-15f, 44f, spr.transform.localPosition.z)
		};
		return pos[cnt];
	}

	public void ExceptionMsg()
	{
		var dic = new Dictionary<SystemLanguageEx, string>();
		dic.Add(SystemLanguageEx.English, "Your internet connection is unstable.\nPlease check your internet connection.");
		dic.Add(SystemLanguageEx.Korean, "인터넷 연결이 불안정하여 재접속합니다.\n인터넷 연결 상태를 확인해 주세요.");
		dic.Add(SystemLanguageEx.ChineseSimplified, "因网络连接的不稳定， 正在重新连接。\n请确认网络连接状态。");
		dic.Add(SystemLanguageEx.ChineseTraditional, "網路連線不穩定，將重新登入遊戲。\n請確認您的網路是否已連線。");
		dic.Add(SystemLanguageEx.Japanese, "インターネット環境が不安定のため再接続します。\nインターネットの接続状況をご確認ください。");
		dic.Add(SystemLanguageEx.French, "Votre connexion à Internet n'est pas stable.\nVeuillez vérifier votre connexion à Internet.");
		dic.Add(SystemLanguageEx.German, "Deine Internetverbindung ist instabil.\nBitte prüfe deine Internetverbindung.");
		dic.Add(SystemLanguageEx.Russian, "Ваше Интернет-соединение нестабильно.\nПроверьте свое Интернет-соединение.");
		dic.Add(SystemLanguageEx.Thai, "การเชื่อมต่ออินเตอร์เน็ตของคุณไม่เสถียร \nกรุณาตรวจสอบ การเชื่อมต่ออินเตอร์เน็ตของคุณ");
		dic.Add(SystemLanguageEx.Spanish, "Tu conexión de internet no es estable.\nPor favor, comprueba tu conexión de internet.");
		dic.Add(SystemLanguageEx.Portuguese, "A sua conexão de internet é instável.\nPor favor, verifique a sua conexão de internet.");
		dic.Add(SystemLanguageEx.Indonesian, "Koneksi tidak stabil.\nMohon periksa koneksi internetmu.");
		dic.Add(SystemLanguageEx.Vietnamese, "Kết nối internet của bạn không ổn định và sẽ kết nối lại.\nHãy kiểm tra kết nối internet của bạn.");

		// The message follows the current language and falls back to English when no entry exists;
		// pressing OK goes to the title scene through GoTitle.
		if(dic.ContainsKey(UtilityEx.GetCurLanguageEx())) {
			OkBox(dic[UtilityEx.GetCurLanguageEx()], GoTitle);
		}
		else {
			OkBox(dic[SystemLanguageEx.English], GoTitle);
		}
	}

	private void GoTitle()
	{
		Extern.GoTitleScene();
	}

	private List<StuffInfo> GetGoodsInfo(MachineItems machine, GoodsItems goods)
	{
		// Returns an empty list when no recipe of the machine produces the goods; otherwise one
		// StuffInfo per Input1 entry, each built at its current price level.
		MachineTable table = GetMachineTable(machine, goods);
		if(table == null) return new List<StuffInfo>();

		List<StuffInfo> list = new List<StuffInfo>();
		foreach(StuffItems stuff in table.Input1) {
			StuffInfo sInfo = InputSutff(stuff);
			list.Add(sInfo);
		}

		return list;
	}

	private MachineTable GetMachineTable(MachineItems machine, GoodsItems goods)
	{
		List<MachineTable> mTable = JsonParse.Instance.GetMachineFunc(machine);
		GoodsStruct list = JsonParse.Instance.GetItemInfo(goods);
		// Returns the first table whose first output is in the goods' Group1 list, or null when
		// none matches; each table's Output must hold at least one item.
		foreach(MachineTable table in mTable) {
			if(list.Group1.Contains(table.Output[0])) {
				return table;
			}
		}

		return null;
	}
	
	public int GetMaxNormalStage(AreaItems item)
	{
		int stage = 0;
		// Compares the enum's numeric value: values 1 to 12 allow 45 normal stages, and every
		// other value, including 0, allows 55.
		if((int)item >= 1 && (int)item <= 12) {
			stage = 45;
		}
		else {
			stage = 55;
		}

		return stage;
	}

	public GameObject GetThemeObject(AreaItems item)
	{
		GameObject go = null;
		CollaboEvent info = JsonParse.Instance.GetCollaboEvent(item);
		string collabo = string.Empty;
		// An active collabo event appends its name to the prefab name, e.g.
		// "Shop_<area><collabo>"; with no event or an inactive one nothing is appended.
		if(info != null && info.IsActive == true) {
			collabo = info.CollaboName;
		}

		// Areas with enum values up to 12 load from Resources under "World/"; higher values load
		// from the "secondworld" asset bundle and get their shaders changed after loading.
		if((int)item <= 12) {
			string name = string.Format("World/Shop_{0}{1}", item, collabo);
			go = Resources.Load(name) as GameObject;
		}
		else {
			string name = string.Format("Shop_{0}{1}", item, collabo);
			go = MyAssetBundle.LoadPrefab("secondworld", name);
			MyAssetBundle.ChangeShader(go);
		}

		return go;
	}

	public void Cheat(int star = 0)
	{
	}

	/// <summary>
	/// Backing field for Instance, filled on the first Instance access.
	/// </summary>
	private static GameExtern _instance = null;
}
