/*
 * Builds per-stage lookup tables of bowl, ingredient and product data, plus layout data for
 * display. InfoManager.FindStage must run before any lookup. It fills the bowl and ingredient
 * dictionaries from what the stage has opened, adds ingredients that machines can make, and then
 * builds one GoodsInfo per opened product. Each GoodsInfo reads those same dictionaries to resolve
 * its bowl and ingredients and to total its price. FindStage ends by loading layout data from a
 * JSON text that refers back to these entries.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using SimpleJSON;

/// <summary>
/// Read-only bowl record whose level and price are held as MemEnc byte arrays and decoded on every
/// property read.
/// </summary>
public class BowlInfo
{
	BowlItems m_ID;
	byte[] m_Lv;
	byte[] m_Price;

	/// <summary>
	/// Placeholder with no ID, level 1 and price 0; GoodsInfo uses it when a product names no bowl.
	/// </summary>
	public BowlInfo()
	{
		m_ID = BowlItems.None;
		m_Lv = MemEnc.SetInt( 1 );
		m_Price = MemEnc.SetInt( 0 );
	}

	public BowlInfo( BowlStruct obj )
	{
		m_ID = obj.ID;
		m_Lv = MemEnc.SetInt( obj.Lv );
		m_Price = MemEnc.SetInt( obj.Price );
	}

	//============================================
	public BowlItems ID{
		get { return m_ID; }
	}

	public int Lv{
		get { return MemEnc.GetInt( m_Lv ); }
	}

	public int Price{
		get { return MemEnc.GetInt( m_Price ); }
	}
}

//=======================================================
public class GoodsInfo
{
	GoodsItems m_ID;
	GoodsType m_Type;

	JsonParse m_Parser;

	/// <summary>
	/// These are the dictionaries that InfoManager fills, held by reference rather than copied, so
	/// a GoodsInfo must be built only after they are complete.
	/// </summary>
	Dictionary<BowlItems, BowlInfo> m_RefBowlInfo;
	Dictionary<StuffItems, StuffInfo> m_RefStuffInfo;

	BowlInfo m_BowlInfo;

	/// <summary>
	/// Ingredients this product uses, keyed by ID; an ingredient that appears in several groups is
	/// stored once.
	/// </summary>
	Dictionary<StuffItems, StuffInfo> m_StuffLevel;

	/// <summary>
	/// Running total price, built up in Init by decoding, adding and re-encoding.
	/// </summary>
	byte[] m_Price;

	//============================================
	public GoodsInfo( GoodsItems id, Dictionary<BowlItems, BowlInfo> bowl_info, Dictionary<StuffItems, StuffInfo> stuff_info )
	{
		m_ID = id;
		m_RefBowlInfo = bowl_info;
		m_RefStuffInfo = stuff_info;

		m_Type = GameExtern.GetGoodsType( m_ID );
		m_Parser = JsonParse.Instance;

		m_StuffLevel = new Dictionary<StuffItems, StuffInfo>();

		Init();
	}

	private void Init()
	{
		// Any bowl or ingredient this definition names must already be in the stage dictionaries,
		// or the dictionary indexer throws KeyNotFoundException.
		GoodsStruct obj = m_Parser.GetItemInfo( m_ID );

		// ボウルの設定
		if( obj.Bowl != BowlItems.None )
		{
			m_BowlInfo = m_RefBowlInfo[ obj.Bowl ];

			// Adds the bowl price to the total; for example, a bowl priced 50 on a running total
			// of 0 leaves 50.
			m_Price = MemEnc.SetInt( MemEnc.GetInt( m_Price ) + m_RefBowlInfo[ obj.Bowl ].Price );
		}
		else
		{
			m_BowlInfo = new BowlInfo();
		}

		// 食材の設定（グループ設定）
		List<List<StuffItems>> arGroup = new List<List<StuffItems>> { obj.Group1, obj.Group2, obj.Group3, obj.Group4, obj.Group5 };
		// The five groups are scanned in order, and the ContainsKey check skips an ingredient
		// already seen, so its price counts only once.
		foreach( List<StuffItems> group in arGroup )
		{
			foreach( StuffItems m in group )
			{
				if( !m_StuffLevel.ContainsKey( m ) )
				{
					m_StuffLevel.Add( m, m_RefStuffInfo[ m ] );

					// A negative level marks a composite ingredient, which is priced as the sum of
					// its SubLevel ingredients instead of its own price; for example, subs priced
					// 10 and 15 add 25. Each sub must also be in the stage dictionary.
					if( m_RefStuffInfo[m].Lv < 0 )
					{
						foreach( StuffItems sub in m_RefStuffInfo[m].SubLevel.Keys )
						{
							m_Price = MemEnc.SetInt( MemEnc.GetInt( m_Price ) + m_RefStuffInfo[sub].Price );
						}
					}else{
						m_Price = MemEnc.SetInt( MemEnc.GetInt( m_Price ) + m_RefStuffInfo[m].Price );
					}
				}
			}
		}
	}

	//============================================
	public GoodsItems ID{
		get { return m_ID; }
	}

	public GoodsType GoodsType{
		get { return m_Type; }
	}

	public int Price{
		get { return MemEnc.GetInt( m_Price ); }
	}

	public BowlInfo BowlInfo{
		get { return m_BowlInfo; }
	}

	public Dictionary<StuffItems, StuffInfo> StuffInfoDict{
		get { return m_StuffLevel; }
	}

	public List<StuffInfo> StuffInfoList{
		// Builds a new list on each read, so reordering the result does not reorder the
		// dictionary.
		get { return m_StuffLevel.Values.ToList(); }
	}
}

//=======================================================
public class InfoManager
{
	JsonParse m_Parser;
	ModelManager m_Model;

	/// <summary>
	/// Created and filled by FindStage; GetInfo and GetPrefabInfo read them, so they need FindStage
	/// to have run first.
	/// </summary>
	Dictionary<BowlItems, BowlInfo> m_BowlDict;
	Dictionary<StuffItems, StuffInfo> m_StuffDict;
	Dictionary<GoodsItems, GoodsInfo> m_GoodsDict;

	Dictionary<GoodsItems, PrefabInfo> m_PrefabGoodsDict;
	Dictionary<BowlItems, PrefabBowlInfo> m_PrefabBowlDict;

	//============================================
	public InfoManager()
	{
		m_Parser = JsonParse.Instance;
		m_Model = ModelManager.Instance;
	}

	/// <summary>
	/// Rebuilds every table from scratch. The order matters: machine outputs need the ingredient
	/// table, goods need both bowls and ingredients, and the layout load needs goods and bowls.
	/// </summary>
	public void FindStage( StageStruct m_Stage )
	{
		m_BowlDict = new Dictionary<BowlItems, BowlInfo>();
		m_StuffDict = new Dictionary<StuffItems, StuffInfo>();

		m_GoodsDict = new Dictionary<GoodsItems, GoodsInfo>();

		m_PrefabGoodsDict = new Dictionary<GoodsItems, PrefabInfo>();
		m_PrefabBowlDict = new Dictionary<BowlItems, PrefabBowlInfo>();

		// オープンしているボウル
		foreach( BowlItems bowl in System.Enum.GetValues( typeof(BowlItems) ) )
		{
			if( !m_Stage.OpenedBowl.Contains( bowl ) ) continue;

			// The stored level is looked up by enum member name and picks which level's data the
			// parser returns.
			int nLv = m_Model.GetItemData().GetPriceLv( bowl.ToString() );

			BowlInfo info = new BowlInfo( m_Parser.GetItemInfo( bowl, nLv ) );
			m_BowlDict.Add( bowl, info );
		}

		// オープンしている食材
		foreach( StuffItems stuff in System.Enum.GetValues( typeof(StuffItems) ) )
		{
			if( !m_Stage.OpenedStuff.Contains( stuff ) ) continue;

			int nLv = m_Model.GetItemData().GetPriceLv( stuff.ToString() );

			StuffInfo info = new StuffInfo( m_Parser.GetItemInfo( stuff, nLv ) );
			m_StuffDict.Add( stuff, info );
		}


		// 機械で生成できる食材
		foreach( MachineItems me in System.Enum.GetValues( typeof(MachineItems) ) )
		{
			if( !m_Stage.OpenedMachine.Contains( me ) ) continue;

			int operation = m_Model.GetItemData().GetOperationLv( me.ToString() );
			int slot = m_Model.GetItemData().GetSlotLv( me.ToString() );
			MachineStruct obj = m_Parser.GetItemInfo( me, operation, slot );


			// 機械から生成できる情報が無かったら続行
			List<MachineTable> list;
			// A machine with no recipe table raises DataNotFoundException, and that machine is
			// skipped.
			try
			{
				list = m_Parser.GetMachineFunc( me );
			}catch(DataNotFoundException)
			{
				continue;
			}

			foreach( MachineTable table in list )
			{
				int price = 0;
				Dictionary<StuffItems, int> parts = new Dictionary<StuffItems, int>();

				// Inputs not opened this stage are skipped. A composite input copies its
				// sub-ingredient levels into parts, and any other input adds its own level; a
				// later entry for the same key overwrites an earlier one.
				foreach( StuffItems m in table.Input1 )
				{
					if( !m_StuffDict.ContainsKey( m ) ) continue;

					if( m_StuffDict[m].Lv < 0 )
					{
						foreach(KeyValuePair<StuffItems, int> data in m_StuffDict[m].SubLevel)
						{
							parts[data.Key] = data.Value;
						}
					}
					else
					{
						parts[m] = m_StuffDict[m].Lv;
					}
					price += m_StuffDict[m].Price;
				}

				foreach( StuffItems m in table.Output )
				{
					// Outputs and waste are registered at price 0 with the collected parts; Add
					// throws ArgumentException if another table or machine already registered that
					// ID.
					StuffInfo info = new StuffInfo( m, 0, parts, obj.Rule );
					m_StuffDict.Add( m, info );
				}

				if( table.Waste != StuffItems.None )
				{
					StuffInfo info = new StuffInfo( table.Waste, 0, parts, obj.Rule );
					m_StuffDict.Add( table.Waste, info );
				}
			}
		}

		foreach( GoodsItems goods in System.Enum.GetValues( typeof(GoodsItems) ) )
		{
			if( !m_Stage.OpenedGoods.Contains( goods ) ) continue;
			if( goods == GoodsItems.None ) continue;  // This Goodがきたらはいらない。

			// Every product gets the same live bowl and ingredient dictionaries.
			m_GoodsDict.Add( goods, new GoodsInfo( goods, m_BowlDict, m_StuffDict ) );
		}

		LoadBowlPrefabs();
	}

	//============================================
	public BowlInfo GetInfo( BowlItems item )
	{
		// Unlike the two overloads below, a bowl that is not found returns null instead of
		// throwing.
		if( m_BowlDict.ContainsKey( item ) )
		{
			return m_BowlDict[ item ];
		}

		return null;
	}

	public StuffInfo GetInfo( StuffItems item )
	{
		if( m_StuffDict.ContainsKey( item ) )
		{
			return m_StuffDict[ item ];
		}
		throw new DataNotFoundException();
	}

	public GoodsInfo GetInfo( GoodsItems item )
	{
		if( m_GoodsDict.ContainsKey( item ) )
		{
			return m_GoodsDict[ item ];
		}
		throw new DataNotFoundException();
	}


	//============================================
	private List<StuffItems> JSONArray2List( JSONArray array )
	{
		List<StuffItems> list = new List<StuffItems>();
		for( int i=0,m=array.Count; i<m; ++i )
		{
			if( !Enum.IsDefined( typeof(StuffItems), array[i].Value ) ) continue;
			StuffItems item = (StuffItems)Enum.Parse( typeof(StuffItems), array[i].Value );
			list.Add( item );
		}

		return list;
	}

	/// <summary>
	/// One area reads the layout JSON from a bundled resource; every other area reads it from the
	/// current area's asset bundle.
	/// </summary>
	private void LoadBowlPrefabs()
	{
		string str = string.Empty;
		if( GameExtern.Instance.AreaItem == AreaItems.A_0003 ) {
			TextAsset text_asset = (TextAsset)Resources.Load("Area/A_0003/GoodsLayerInfo");
			str = text_asset.ToString ();
		} else {
			str = MyAssetBundle.LoadText( GameExtern.Instance.GetAreaString(), "GoodsLayerInfo" );
		}
		JSONNode json = JSONNode.Parse( str );



		// 組み合わせパターンを持たないアイテム
		foreach( string goods in json["Completion"].Keys )
		{
			// Any exception here drops just this entry and moves on: a name that is not a
			// GoodsItems member, a product not opened this stage (GetInfo throws), or a duplicate
			// key.
			try
			{
				GoodsItems item = (GoodsItems)Enum.Parse( typeof(GoodsItems), goods );

				PrefabInfo info = new PrefabInfo( GetInfo( item ),
												  json["Completion"][goods]["Scale"].AsFloat,
				                                  json["Completion"][goods]["Top"].AsFloat );

				m_PrefabGoodsDict.Add( item, info );
			}
			catch(Exception)
			{
			}
		}

		// ボウルの組み合わせパターンから生成できるアイテム情報
		foreach( string bowl in json["Combine"].Keys )
		{
			// Not inside a try, so Enum.Parse on an undefined name throws out of FindStage; a bowl
			// not opened this stage reaches PrefabBowlInfo as null from GetInfo.
			BowlItems item = (BowlItems)Enum.Parse( typeof(BowlItems), bowl );


			PrefabBowlInfo info = new PrefabBowlInfo(  GetInfo( item ), json["Combine"][bowl]["Scale"].AsFloat, json["Combine"][bowl]["Top"].AsFloat, m_StuffDict );

			// Each Layers key is added with its ingredient list, after unknown names are filtered
			// out.
			foreach( string elm in json["Combine"][bowl]["Layers"].Keys )
			{
				info.AddLayer( elm, JSONArray2List( json["Combine"][bowl]["Layers"][elm] as JSONArray ) );
			}

			m_PrefabBowlDict.Add( item, info );
		}
	}

	//============================================
	public PrefabInfo GetPrefabInfo( GoodsItems item )
	{
		if( m_PrefabGoodsDict.ContainsKey( item ) )
		{
			return m_PrefabGoodsDict[item];
		}
		throw new DataNotFoundException();
	}

	public PrefabBowlInfo GetPrefabInfo( BowlItems item )
	{
		if( m_PrefabBowlDict.ContainsKey( item ) )
		{
			// Hands out Clone() of the stored entry, whereas the goods overload returns its stored
			// PrefabInfo itself.
			return m_PrefabBowlDict[item].Clone() as PrefabBowlInfo;
		}
		throw new DataNotFoundException();
	}

	private void Test()
	{
	}
}
