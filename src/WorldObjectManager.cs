/*
 * Builds and runs the objects of the world map for whichever world GameSetting reports: tiles that
 * wandering guests move between, shops per area, decorations, special characters and the
 * background music. InitWorldObjectManager sets up tiles, star positions and the chosen guests,
 * then creates shops and world-specific props; LoadWorldChar must be called afterwards to turn the
 * chosen guests into scene objects. Guests claim tiles through GetStartTile or GetMoveTile
 * followed by GetWorldPos, which keeps each tile's empty flag in step with who stands on it. Daily
 * income and quest triggers go out as Request packets whose callbacks update shops, money and
 * quest popups.
 */
using UnityEngine;
using System.Collections.Generic;
using SimpleJSON;
using Spine.Unity;

public class WorldObjectManager : MonoBehaviour 
{
	private static WorldObjectManager _instance = null;

	/// <summary>
	/// Returns the scene's existing manager, or creates a new GameObject carrying one when none is
	/// found, so reading Instance never yields null.
	/// </summary>
	public static WorldObjectManager Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = FindObjectOfType( typeof(WorldObjectManager) ) as WorldObjectManager;

				if( _instance == null )
				{
					GameObject container = new GameObject("WorldObjectManager");
					_instance = container.AddComponent( typeof(WorldObjectManager) ) as WorldObjectManager;
				}
			}

			return _instance;
		}
	}

	/// <summary>
	/// Unlike Instance, this never creates a manager, so callers can check for one without spawning
	/// it.
	/// </summary>
	public static bool IsCreatedInstance()
	{
		if(_instance == null) return false;
		
		return true;
	}

	/// <summary>
	/// Clears the static reference so a later Instance call searches the scene again instead of
	/// returning a destroyed object.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Filled by CreateWorldShop with one shop per created area; AreaBuy and the daily income
	/// callback look shops up here.
	/// </summary>
	Dictionary<AreaItems, WorldShop> m_WorldShopDic = new Dictionary<AreaItems, WorldShop>();
	FacebookBench m_Bench = null;
	LuckMan m_LuckMan = null;
	Dog m_Dog = null;
	Looloo m_Looloo = null;

	Dictionary<AreaItems, Vector3> m_WorldStarPosDic = new Dictionary<AreaItems, Vector3>();
	List<WorldTile> m_WorldTileList = new List<WorldTile>();
	Dictionary<GuestItems, GameObject> m_WorldCharPrefabsDic = new Dictionary<GuestItems, GameObject>();
	/// <summary>
	/// Guests to show on the map and their quest status, filled by SetWorldChar and read by
	/// LoadWorldChar.
	/// </summary>
	Dictionary<GuestItems, GuestQuestStatus> m_QuestCharDic = new Dictionary<GuestItems, GuestQuestStatus>();
	Dictionary<GuestItems, WorldChar> m_WorldCharDic = new Dictionary<GuestItems, WorldChar>();

	/// <summary>
	/// Largest distance, in world units, between a guest and a tile it may move to in GetMoveTile.
	/// </summary>
	const int TILE_RADIUS = 250;
	const int MAX_FIRST_WORLD_CHAR = 12;
	const int MAX_SECOND_WORLD_CHAR = 10;
	const int MAX_SHOP = 12;

	Sound m_WorldBgm = null;


	public LuckMan GetLuckMan() 	{ return m_LuckMan; }
	public Dog GetDog() 			{ return m_Dog; }
	public Looloo GetLooloo() 		{ return m_Looloo; }

	public void PauseSound() 
	{
		if(m_WorldBgm)
		{
			m_WorldBgm.Pause();
		}
	}

	/// <summary>
	/// Resumes existing music only when the music setting is 1; if no music object exists yet it
	/// starts the current world's track regardless of that setting.
	/// </summary>
	public void ResumeSound() 
	{
		if(m_WorldBgm)
		{
			if(GameSetting.Instance.Music == 1)
			{
				m_WorldBgm.Resume();
			}
		}
		else
		{
			if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
			{
				m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true, false);
			}
			else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
			{
				m_WorldBgm = Sound.Play(SND.WORLD_2_BGM_SND, true, false);
			}
		}
	}

	/// <summary>
	/// SetWorldChar only picks guests here; their objects are made later by LoadWorldChar.
	/// </summary>
	public void InitWorldObjectManager()
	{
		SetWorldTile();
		SetWorldStarPos();
		SetWorldChar();
		
		//첫번째 월드용 카페
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			// The int loop value is turned into its decimal string and parsed, which Enum.Parse
			// accepts as a numeric value: i = 3 gives the AreaItems member whose value is 3.
			for(int i = 1; i <= MAX_FIRST_WORLD_CHAR; ++i)
			{
				AreaItems item = (AreaItems)System.Enum.Parse(typeof(AreaItems),
				                                              ((int)i).ToString());
				
				int star = GameExtern.Instance.GetThemeStar(item);
				// A theme with no sales group for its current star count gets a shop with grade 0.
				AreaStructReward area = JsonParse.Instance.GetItemInfo(item).GetSalesGroup(star);
				if(area == null)
				{
					CreateWorldShop(item, 0);
				}
				else
				{
					CreateWorldShop(item, area.Grade);
				}
			}

			CreateFirstWorld_Winter();
		}

		//두번째 월드용 카페
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			// Second-world shops run from area 13 up to the number of theme entries, so with 21
			// entries areas 13 through 21 are created.
			for(int i = 13; i <= GameExtern.Instance.ThemeSeq.Count; ++i)
			{
				AreaItems item = (AreaItems)System.Enum.Parse(typeof(AreaItems),
				                                              ((int)i).ToString());
				
				int star = GameExtern.Instance.GetThemeStar(item);
				AreaStructReward area = JsonParse.Instance.GetItemInfo(item).GetSalesGroup(star);
				if(area == null)
				{
					CreateWorldShop(item, 0);
				}
				else
				{
					CreateWorldShop(item, area.Grade);
				}
			}

			CreateUpdateThemaObj();
			CreateLasVegasObj();
			CreateLasVegasAddObj();

			CreateSecondWorld_Winter();
			CreateWorldFerriswheel();
		}

		CreateLimousine();
		CreateLuckBall();
		CreateBeautySalon();
		CreateNeonSign();
		CreateDailyRewardObj();
		CreateRankingBoard();

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			CreateSign();
			CreateWorldWaste();
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			CreateTree();
		}

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			m_WorldBgm = Sound.Play(SND.WORLD_MAP_SND, true, false);
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			m_WorldBgm = Sound.Play(SND.WORLD_2_BGM_SND, true, false);
		}


		if( RankingEvent.Instance.OpenAreaID != null )
		{
			for(int i = 0; i < RankingEvent.Instance.OpenAreaID.Count; ++i)
			{
				AreaItems itemKey = RankingEvent.Instance.OpenAreaID[i];
				ModelManager.Instance.GetStageModel().GetAreaStars(itemKey);
			}
		}
	}


	///<summary>
	///Function : 첫번째 월드 겨울 딜레이 크리스마스 장식품
	///</summary>
	private void CreateFirstWorld_Winter()
	{
		// Loads WinterObj_1 through WinterObj_9; any index with no prefab is skipped.
		for(int i = 1; i <= 9; ++i)
		{
			GameObject objPrefab = Resources.Load("WinterObj/WinterObj_"+i) as GameObject;
			if(objPrefab != null)
			{
				GameObject obj = Object.Instantiate(objPrefab) as GameObject;

				WinterObj winterobj = obj.AddComponent<WinterObj>();
				winterobj.InitWinterObj();
			}
		}
	}

	///<summary>
	///Function : 두번째 월드 겨울 딜레이 크리스마스 장식품
	///</summary>
	private void CreateSecondWorld_Winter()
	{
		// Names and positions are paired by index, so both arrays must keep the same length.
		string[] objName = new string[2]{ "WinterObj_2", "WinterObj_9" };
		Vector3[] localPos = new Vector3[2]{ new Vector3(1149f, -880f, -160f),
											 new Vector3(1610f, -792f, -150f) };
		
		for(int i = 0; i < objName.Length; ++i)
		{
			GameObject objPrefab = Resources.Load("WinterObj/"+objName[i]) as GameObject;
			if(objPrefab != null)
			{
				GameObject obj = Object.Instantiate(objPrefab) as GameObject;

				WinterObj winterobj = obj.AddComponent<WinterObj>();
				winterobj.InitWinterObj();
				
				obj.transform.localPosition = localPos[i];
			}
		}
	}


	private void CreateLasVegasObj()
	{
		for(int i = 1; i <= 9; ++i)
		{
			GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "WorldObj_"+i);
			if(objPrefab != null)
			{
				MyAssetBundle.ChangeShader(objPrefab);
				
				GameObject obj = Object.Instantiate(objPrefab) as GameObject;
				
				LasvegasObj lasvegasObj = obj.AddComponent<LasvegasObj>();
				lasvegasObj.InitLasvegasObj();
			}
		}
	}

	private void CreateLasVegasAddObj()
	{
		// Starts at the constant's value of 10 and loads WorldObj_10 through WorldObj_16 from the
		// secondworld bundle, skipping any that are absent.
		for(int i = MAX_SECOND_WORLD_CHAR; i <= 16; ++i)
		{
			GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "WorldObj_"+i);
			if(objPrefab != null)
			{
				MyAssetBundle.ChangeShader(objPrefab);
				
				GameObject obj = Object.Instantiate(objPrefab) as GameObject;
				
				LasvegasAddObj lasvegasAddObj = obj.AddComponent<LasvegasAddObj>();
				lasvegasAddObj.InitLasvegasAddObj();
			}
		}
	}


	private void CreateWorldFerriswheel()
	{
		GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "WorldFerriswheel");
		MyAssetBundle.ChangeShader(objPrefab);

		GameObject obj = Object.Instantiate(objPrefab) as GameObject;

		SkeletonAnimation anim = obj.GetComponentInChildren<SkeletonAnimation>();
		// Clears track 0 and resets the pose before starting "roop" once, without looping, so the
		// wheel begins from its setup pose.
		anim.state.ClearTrack(0);
		anim.skeleton.SetToSetupPose();
		anim.state.SetAnimation(0, "roop", false);
	}


	private void SetWorldChar()
	{
		// Each guest may appear only once across both quest lists, since Dictionary.Add throws on
		// a key already present.
		List<GuestQuestStruct> notEnoughList = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.NotEnought);
		for(int i = 0; i < notEnoughList.Count; ++i)
		{
			GuestItems item = JsonParse.Instance.GetGuestByQuestID(notEnoughList[i].ID);
			m_QuestCharDic.Add(item, notEnoughList[i].Status);
		}

		List<GuestQuestStruct> completeList = ModelManager.Instance.GetGuestQuestManager().GetQuests(GuestQuestStatus.Complete);
		for(int i = 0; i < completeList.Count; ++i)
		{
			GuestItems item = JsonParse.Instance.GetGuestByQuestID(completeList[i].ID);
			m_QuestCharDic.Add(item, completeList[i].Status);
		}

		List<GuestItems> randomList = new List<GuestItems>();
		randomList.Add(GuestItems.C_0001);
		randomList.Add(GuestItems.C_0002);
		randomList.Add(GuestItems.C_0003);
		randomList.Add(GuestItems.C_0004);
		randomList.Add(GuestItems.C_0005);
		randomList.Add(GuestItems.C_0006);
		randomList.Add(GuestItems.C_0007);

		// Worked example: in the first world with 3 quest guests, count is 12 - 3 = 9, but only 7
		// random guests exist, so the loop stops after 7 draws and 10 guests are listed.
		int count = 0;
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			count = MAX_FIRST_WORLD_CHAR - m_QuestCharDic.Count;
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			count = MAX_SECOND_WORLD_CHAR - m_QuestCharDic.Count;
		}
		
		// Each drawn guest is removed from the pool, so no random guest is added twice; the loop
		// ends when the quota or the pool runs out.
		while(true)
		{
			if(count <= 0 || randomList.Count <= 0)
				break;
			
			int idx = UnityEngine.Random.Range(0, randomList.Count);
			GuestItems item = randomList[idx];
			randomList.Remove(item);

			m_QuestCharDic.Add(item, GuestQuestStatus.NoQuest);

			--count;
		}
	}

	/// <summary>
	/// Relies on LoadWorldChar having stored a prefab for id first; the indexer throws otherwise.
	/// </summary>
	private void CreateWorldChar(GuestItems id, GuestQuestStatus status)
	{
		GameObject obj = Object.Instantiate(m_WorldCharPrefabsDic[id]);

		WorldChar worldChar = obj.AddComponent<WorldChar>();
		worldChar.InitWorldChar(id, status);

		m_WorldCharDic.Add(id, worldChar);
	}

	/// <summary>
	/// Adds a guest at runtime with the 0.33 scale used for map guests; the WorldChar is
	/// initialised and registered only if that guest is not already on the map.
	/// </summary>
	public void AddWorldChar(GuestItems id, GuestQuestStatus status)
	{
		GameObject prefab = Resources.Load("Customer/"+id.ToString()+"_Prefab") as GameObject;
		if(prefab != null)
		{
			GameObject obj = Object.Instantiate(prefab) as GameObject;
			obj.transform.localScale = new UnityEngine.Vector3(0.33f, 0.33f, 1f);
			
			WorldChar worldChar = obj.AddComponent<WorldChar>();

			if(!m_WorldCharDic.ContainsKey(id))
			{
				worldChar.InitWorldChar(id, status);
				m_WorldCharDic.Add(id, worldChar);
			}
		}

		//퀘스트 버튼 갱신
		if(WorldMenuUI.IsCreatedInstance())
		{
			WorldMenuUI.Instance.UpdateQuestBtn();
		}
	}

	public void CompleteQuestIcon(GuestItems id)
	{
		if(m_WorldCharDic.ContainsKey(id))
		{
			m_WorldCharDic[id].SetQuestIconMotion(QUEST_ICON_MOTION.COMPLETE);
		}
	}

	/// <summary>
	/// Remove on a missing key does nothing, so deleting an absent guest is harmless.
	/// </summary>
	public void DeleteWorldChar(GuestItems id)
	{
		if(m_WorldCharDic.ContainsKey(id))
		{
			m_WorldCharDic[id].DeleteChar();
		}

		m_WorldCharDic.Remove(id);
	}

	/// <summary>
	/// Loads and scales every prefab before instantiating any, then creates one WorldChar per guest
	/// picked in SetWorldChar.
	/// </summary>
	public void LoadWorldChar()
	{
		foreach(KeyValuePair<GuestItems, GuestQuestStatus> iter in m_QuestCharDic)
		{
			GameObject prefab = Resources.Load("Customer/"+iter.Key.ToString()+"_Prefab") as GameObject;
			prefab.transform.localScale = new UnityEngine.Vector3(0.33f, 0.33f, 1f);
			m_WorldCharPrefabsDic.Add(iter.Key, prefab);
		}

		foreach(KeyValuePair<GuestItems, GuestQuestStatus> iter in m_QuestCharDic)
		{
			CreateWorldChar(iter.Key, iter.Value);
		}
	}

	private void SetWorldTile()
	{
		TextAsset textAsset = null;

		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			textAsset = (TextAsset)Resources.Load("Data/FirstWorldCharPos");
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			textAsset = (TextAsset)Resources.Load("Data/SecondWorldCharPos");
		}

		// The position file is stored encrypted and is decrypted with the save key and IV before
		// parsing; the JSON root is an array of entries, each with pos.x, pos.y and pos.z.
		string str = Crypt.DecryptRJ256FromKey(textAsset.ToString(), Extern.SAVE_KEY, Extern.SAVE_IV);
		JSONNode root = JSON.Parse(str);

		for(int i = 0; i < root.Count; ++i)
		{
			Vector3 pos = new Vector3(root[i]["pos"]["x"].AsFloat, root[i]["pos"]["y"].AsFloat, root[i]["pos"]["z"].AsFloat);
			// Every tile starts empty; GetWorldPos marks it occupied when a guest takes it.
			WorldTile tile = new WorldTile(pos, true);
			m_WorldTileList.Add(tile);
		}
	}

	/// <summary>
	/// Keeps drawing until it hits an empty tile; int Random.Range excludes its upper bound, so
	/// indices 0 to Count-2 are drawn.
	/// </summary>
	public int GetStartTile()
	{
		int startIdx = 0;

		while(true)
		{
			int idx = UnityEngine.Random.Range(0, m_WorldTileList.Count-1);
			if(m_WorldTileList[idx].GetEmpty())
			{
				startIdx = idx;
				break;
			}
		}

		return startIdx;
	}

	/// <summary>
	/// Collects empty tiles closer than TILE_RADIUS to pos: a tile 249 units away qualifies, one at
	/// 250 does not. Returns -1 and leaves curIdx occupied when none qualify; otherwise frees
	/// curIdx and returns a random candidate, which the caller should claim through GetWorldPos.
	/// </summary>
	public int GetMoveTile(int curIdx, Vector3 pos)
	{
		List<int> tileList = new List<int>();

		for(int i = 0; i < m_WorldTileList.Count; ++i)
		{
			//이동불가능 패스
			if(!m_WorldTileList[i].GetEmpty())
				continue;

			float dis = Vector3.Distance(pos, m_WorldTileList[i].GetPos());

			//수치 이상 패스
			if(dis >= TILE_RADIUS)
				continue;

			tileList.Add(i);
		}

		if(tileList.Count <= 0)
		{
			return -1;
		}
		else
		{
			int idx = UnityEngine.Random.Range(0, tileList.Count);
			m_WorldTileList[curIdx].SetEmpty(true);

			return tileList[idx];
		}
	}

	/// <summary>
	/// Reading a position also claims the tile, so call this only for the tile the guest is moving
	/// onto.
	/// </summary>
	public Vector3 GetWorldPos(int idx)
	{
		m_WorldTileList[idx].SetEmpty(false);
		return m_WorldTileList[idx].GetPos();
	}

	/// <summary>
	/// Star positions for the 21 listed areas, all at z = -1.
	/// </summary>
	private void SetWorldStarPos()
	{
		m_WorldStarPosDic.Add(AreaItems.A_0003, new Vector3(39, 256, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0004, new Vector3(-25, 235, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0001, new Vector3(-22, 166, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0002, new Vector3(-6, 208, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0005, new Vector3(133, 162, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0006, new Vector3(-91, 242, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0007, new Vector3(-30, 269, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0008, new Vector3(62, 271, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0009, new Vector3(-31, 241, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0010, new Vector3(-67, 257, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0011, new Vector3(-22, 257, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0012, new Vector3(-9, 227, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0013, new Vector3(55, 197, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0014, new Vector3(77, 199, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0015, new Vector3(-42, 167, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0016, new Vector3(-29, 150, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0017, new Vector3(-76, 154, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0018, new Vector3(57, 138, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0019, new Vector3(38, 156, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0020, new Vector3(6, 150, -1));
		m_WorldStarPosDic.Add(AreaItems.A_0021, new Vector3(-15, 170, -1));
	}

	/// <summary>
	/// Areas not in the table get Vector3.zero instead of an exception.
	/// </summary>
	public Vector3 GetWorldStarPos(AreaItems area)
	{
		if( m_WorldStarPosDic.ContainsKey( area ) )
			return m_WorldStarPosDic[area];

		return Vector3.zero;
	}


	/// <summary>
	/// The star argument receives the sales group's Grade from InitWorldObjectManager, or 0 when no
	/// group exists; a second call for the same area throws in Dictionary.Add.
	/// </summary>
	private void CreateWorldShop(AreaItems item, int star)
	{
		GameObject storeObj = GameExtern.Instance.GetThemeObject(item);
		
		GameObject obj = Object.Instantiate(storeObj) as GameObject;
		
		WorldShop worldShop = obj.AddComponent<WorldShop>();
		worldShop.InitWorldShop(item, star);
		
		m_WorldShopDic.Add(item, worldShop);
	}


	///<summary>
	///Function : Update 테마 오브젝트 생성
	///</summary>
	private void CreateUpdateThemaObj()
	{
		GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "Update_Theme_Empty");
		MyAssetBundle.ChangeShader(objPrefab);

		// The same empty-theme prefab is placed twice, once at each position, at 0.75 scale.
		Vector3[] localPos = new Vector3[2]{ new Vector3(2473, -151, -4), new Vector3(2761, -229, -5) };
		
		for(int i = 0; i < 2; ++i)
		{
			GameObject obj = Object.Instantiate(objPrefab) as GameObject;
			
			obj.transform.localPosition = localPos[i];
			obj.transform.localScale = new Vector3(0.75f, 0.75f, 1f);
		}
	}

	///<summary>
	///Function : 리무진 생성
	///</summary>
	private void CreateLimousine()
	{
		GameObject objPrefab = Resources.Load("World/Limousine") as GameObject;
		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		Limousine limousine = obj.AddComponent<Limousine>();
		limousine.InitLimousine();
	}

	///<summary>
	///Function : 소유권이 변경되었을 때오픈애니하는 함수
	///</summary>
	public void AreaBuy(AreaItems item)
	{
		if(m_WorldShopDic.ContainsKey(item))
		{
			m_WorldShopDic[item].BuyShop();
		}
	}

	/// <summary>
	/// The first world loop runs once, loading NeonSign_0; the second world uses the TV prefab with
	/// sign index 0.
	/// </summary>
	private void CreateNeonSign()
	{
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			for(int i = 0; i < 1; ++i)
			{
				GameObject objPrefab = Resources.Load("World/NeonSign_"+i) as GameObject;
				GameObject obj = Object.Instantiate(objPrefab) as GameObject;

				NeonSign neonSign = obj.AddComponent<NeonSign>();
				neonSign.InitNeonSign(i);
			}
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "World2_Tv");
			MyAssetBundle.ChangeShader(objPrefab);
			GameObject obj = Object.Instantiate(objPrefab) as GameObject;
			
			NeonSign neonSign = obj.AddComponent<NeonSign>();
			neonSign.InitNeonSign(0);
		}
	}

	private void CreateSign()
	{
		GameObject objPrefab = Resources.Load("World/Sign_3") as GameObject;
		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		Sign sign = obj.AddComponent<Sign>();
		sign.InitSign(3);
	}

	/// <summary>
	/// Stores the bench so ChangeFacebookBenchMotion can drive it; that method requires this to
	/// have run first.
	/// </summary>
	private void CreateDailyRewardObj()
	{
		GameObject objPrefab = null;
		
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			objPrefab = Resources.Load("World/DailyReward") as GameObject;
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			objPrefab = MyAssetBundle.LoadPrefab("secondworld", "DailyReward_2");
			MyAssetBundle.ChangeShader(objPrefab);
		}

		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		m_Bench = obj.AddComponent<FacebookBench>();
		m_Bench.InitFacebookBench();
	}

	public void ChangeFacebookBenchMotion(BENCH_MOTION motion)
	{
		m_Bench.SetFacebookBenchMotion(motion);
	}

	/// <summary>
	/// Stores LuckMan for GetLuckMan; the prefab depends on the current world.
	/// </summary>
	private void CreateLuckBall()
	{
		GameObject objPrefab = null;
		
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			objPrefab = Resources.Load("World/LuckBall") as GameObject;
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			objPrefab = MyAssetBundle.LoadPrefab("secondworld", "LuckBall_2");
			MyAssetBundle.ChangeShader(objPrefab);
		}

		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		m_LuckMan = obj.AddComponent<LuckMan>();
		m_LuckMan.InitLuckMan();
	}

	/// <summary>
	/// Created on demand rather than in InitWorldObjectManager; GetDog returns null until this
	/// runs.
	/// </summary>
	public void CreateDog()
	{
		GameObject obj = Object.Instantiate(Resources.Load("World/Dog_Prefab")) as GameObject;
		
		m_Dog = obj.AddComponent<Dog>();
		m_Dog.InitDog();
	}


	/// <summary>
	/// Function : 월드에 Looloo 생성
	/// </summary>
	public void CreateWorldLooloo()
	{
		GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "Looloo_Prefab");
		MyAssetBundle.ChangeShader(objPrefab);

		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		m_Looloo = obj.AddComponent<Looloo>();
		m_Looloo.InitWorldLooloo();
	}

	private void CreateBeautySalon()
	{
		GameObject objPrefab =  null;
		
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			objPrefab = Resources.Load("World/BeautySalon") as GameObject;
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			objPrefab = MyAssetBundle.LoadPrefab("secondworld", "BeautySalon_2");
			MyAssetBundle.ChangeShader(objPrefab);
		}
		
		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		BeautySalon beautySalon = obj.AddComponent<BeautySalon>();
		beautySalon.InitBeautySalon();
	}

	private void CreateWorldWaste()
	{
		GameObject objPrefab = Resources.Load("World/WorldWaste") as GameObject;
		
		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		WorldWaste worldWaste = obj.AddComponent<WorldWaste>();
		worldWaste.InitWorldWaste();
	}

	RankingBoard m_RankingBoard = null;

	private void CreateRankingBoard()
	{
		GameObject objPrefab = Resources.Load("World/RankingBoard") as GameObject;
		
		GameObject obj = Object.Instantiate(objPrefab) as GameObject;
		
		m_RankingBoard = obj.AddComponent<RankingBoard>();
		m_RankingBoard.InitRankingBoard();
	}

	/// <summary>
	/// Requires CreateRankingBoard to have run, which InitWorldObjectManager does for both worlds.
	/// </summary>
	public void UpdateRankingBoard()
	{
		m_RankingBoard.UpdateState(true);
	}


	/// <summary>
	/// Function : 나무 생성
	/// </summary>
	private void CreateTree()
	{
		GameObject objPrefab = MyAssetBundle.LoadPrefab("secondworld", "Tree");
		MyAssetBundle.ChangeShader(objPrefab);

		GameObject obj = Object.Instantiate(objPrefab) as GameObject;

		obj.transform.localPosition = new Vector3(-1005, -321, -90);
	}
	
	/// <summary>
	/// Starts each world's tutorial at most once: the flag is set and saved before the tutorial
	/// opens, and only while that world's first area (A_0003 or A_0013) has no stars. Returns true
	/// only when a tutorial was started.
	/// </summary>
	public bool CheckTutorial()
	{
		if(GameSetting.Instance.CurWorld == WORLD.FIRST_WORLD)
		{
			if(!GameSetting.Instance.ShowFirstTutorial)
			{
				int star = GameExtern.Instance.GetThemeStar(AreaItems.A_0003);
				if(star <= 0)
				{
					GameSetting.Instance.ShowFirstTutorial = true;
					GameSetting.Instance.SaveSetting();

					UITutorialManager.Instance.InitUITutorialManager("World", false);
					return true;
				}
			}
		}
		else if(GameSetting.Instance.CurWorld == WORLD.SECOND_WORLD)
		{
			if(!GameSetting.Instance.ShowSecondTutorial)
			{
				int star = GameExtern.Instance.GetThemeStar(AreaItems.A_0013);
				if(star <= 0)
				{
					GameSetting.Instance.ShowSecondTutorial = true;
					GameSetting.Instance.SaveSetting();

					UITutorialManager.Instance.InitUITutorialManager("World2", false);
					return true;
				}
			}
		}
		
		return false;
	}

	public bool m_SendPacket = false;
	AreaItems m_IncomeArea;

	/// <summary>
	/// While a request is pending, further calls return at once and their onComplete is never
	/// invoked. The area is kept in a field so the callback can find the shop that earned the
	/// coins.
	/// </summary>
	public void SendDailyInComePacket(AreaItems area, System.Action onComplete = null)
	{
		if(m_SendPacket) return;
			
		m_IncomeArea = area;
		
		m_SendPacket = true;
		
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(area.ToString(), "area_id");
		req.JsonInsertString(InGameEvent.Instance.GetIDs(), "ingame_evt_code");
		req.DoneFun = delegate(JSONNode response, Errors error)
		{
			// Cleared first so another income request can be sent whatever the outcome; onComplete
			// runs on both error and success.
			m_SendPacket = false;
			
			if(error != Errors.SUCCESS)
			{
				GameExtern.OkBox(error.ToString(), null);
			}
			else
			{
				UserMoneyUI.Instance.UpdateUserMoney(true);
				int addCoin = response["user"]["add_coin"].AsInt;
				
				// Shows the coin effect on the area's shop, then feeds the same amount into guest
				// quest C_2002 as a trigger and sends any pending triggers.
				m_WorldShopDic[m_IncomeArea].CreateInComeEffect(addCoin);
				
				//퀘스트 트리거 수집
				ModelManager.Instance.GetGuestQuestManager().AddTrigger(GuestItems.C_2002, addCoin);
				SendTriggerPacket();

				GameAnalyticsManager.Instance.GAMoenyGetLog("restaurant top conys", "RestaurantConys", "Conys", addCoin);
			}
			
			if(onComplete != null)
				onComplete();
		};
		
		req.m_nCmd = Cmds.DAILY_INCOME;
		VirtualServer.Instance.PushPacket( req );
	}

	///<summary>
	///Function : 일일미션에 대한 트리거 날림
	///</summary>
	public void SendTriggerPacket()
	{
		// An empty trigger string means nothing was collected, so no request is sent.
		string trigger = ModelManager.Instance.GetGuestQuestManager().GetTriggerString();
		if(trigger.Length == 0)
			return;
		
		Request req = new GameObject("Request").AddComponent<Request>();
		req.JsonInsertString(ModelManager.Instance.GetSessionKey(), "session_key");
		req.JsonInsertString(trigger, "trigger");
		req.DoneFun = RecvTriggerPacket;

		req.m_nCmd = Cmds.QUEST_TRIGGER;
		VirtualServer.Instance.PushPacket( req );
	}
	
	///<summary>
	///Function : 일일미션에 대한 트리거 받기
	///</summary>
	private void RecvTriggerPacket(JSONNode response, Errors error)
	{
		if(error == Errors.SUCCESS)
		{
			if(response["quest"].Count > 0)
			{
				List<GuestQuestItems> triggerList = new List<GuestQuestItems>();
				
				for(int i = 0; i < response["quest"].Count; ++i)
				{
					triggerList.Add((GuestQuestItems)System.Enum.Parse(typeof(GuestQuestItems), response["quest"][i]["id"].Value));
				}
				
				QuestPopupManager.Instance.InitQuestManager(triggerList, GuestQuestStatus.NotEnought, true);
			}
		}
	}
}
