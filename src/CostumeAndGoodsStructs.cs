/*
 * Turns game data records, mostly BSON nodes, into typed objects for costumes, shop items, daily
 * bonuses, episodes and craftable goods, with display text looked up in dictionaries keyed by each
 * record's id. Most numeric fields are stored as byte arrays from MemEnc.SetInt and turned back
 * with MemEnc.GetInt on every read. GoodsStruct holds a recipe as up to five ordered ingredient
 * groups. GoodsMaking tracks one recipe's progress group by group. GoodsRecipe runs every
 * candidate recipe for a bowl at the same time, drops the candidates that reject an ingredient,
 * and picks the bowl image, effect and final price from whatever still matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using SimpleJSON;
using Kernys.Bson;

/// <summary>
/// A costume shop entry read from one BSON node; its three numeric values go through MemEnc and are
/// never held as plain ints.
/// </summary>
public class CostumeDisplay
{
	private string		m_Product;
	private string		m_Version;
	private CostumeParts	m_Parts;
	/// <summary>
	/// Each getter below calls MemEnc.GetInt on its array on every read, so these arrays are the
	/// only storage for the values.
	/// </summary>
	private byte[]		m_GemPrice;
	private byte[]		m_CoinPrice;
	private byte[]		m_Badge;

	/// <summary>
	/// Reads the keys product, version, part, gem, coin and badge. The part number is cast to
	/// CostumeParts without a range check, so a number with no matching member becomes an unnamed
	/// enum value.
	/// </summary>
	public CostumeDisplay( BSONObject node )
	{
		m_Product	= node["product"].stringValue;
		m_Version	= node["version"].stringValue;
		m_Parts		= (CostumeParts)node["part"].int32Value;
		m_GemPrice	= MemEnc.SetInt( node["gem"].int32Value );
		m_CoinPrice	= MemEnc.SetInt( node["coin"].int32Value );
		m_Badge		= MemEnc.SetInt( node["badge"].int32Value );
	}

	public string Product
	{
		get{ return m_Product; }
	}
	public string Version
	{
		get{ return m_Version; }
	}
	public CostumeParts Parts
	{
		get{ return m_Parts; }
	}
	public int GemPrice
	{
		get{ return MemEnc.GetInt(m_GemPrice); }
	}
	public int CoinPrice
	{
		get{ return MemEnc.GetInt(m_CoinPrice); }
	}
	public int Badge
	{
		get{ return MemEnc.GetInt(m_Badge); }
	}

	/// <summary>
	/// Writes all six properties as JSON strings, with numbers decoded back to ints first, so the
	/// output shows readable values rather than the stored byte arrays.
	/// </summary>
	public override string  ToString()
	{
		JSONClass jc = new JSONClass();
		jc.Add("Product"	, Product.ToString() );
		jc.Add("Version"	, Version.ToString() );
		jc.Add("Parts"	, Parts.ToString() );
		jc.Add("GemPrice"	, GemPrice.ToString() );
		jc.Add("CoinPrice"	, CoinPrice.ToString() );
		jc.Add("Badge"	, Badge.ToString() );
		
		return jc.ToString();
	}
}

/// <summary>
/// A costume definition whose display text comes from the text table and whose per-area bonuses
/// come from an optional bonus_area array.
/// </summary>
public class CostumeStructV2
{
	private string		m_id;
	private CostumeParts	m_part;
	private string		m_Name;
	private string		m_Description1;
	private string		m_Description2;
	private byte[]		m_FunctionId;
	private byte[]		m_Value;


	/// <summary>
	/// Maps each recognised area to its bonus, stored through MemEnc.SetInt; areas missing from
	/// bonus_area are simply absent.
	/// </summary>
	private Dictionary<AreaItems,byte[]> m_Bonus = new Dictionary<AreaItems,byte[]>();

	/// <summary>
	/// The text table must have an entry for the id with name, description1 and description2 keys,
	/// or the dictionary indexers throw KeyNotFoundException.
	/// </summary>
	public CostumeStructV2( BSONObject node ,Dictionary<string, Dictionary<string, string>> text)
	{
		m_id 		= node["id"].stringValue;
		m_Name		= text[m_id]["name"];
		m_Description1	= text[m_id]["description1"];
		m_Description2	= text[m_id]["description2"];
		m_part		= (CostumeParts)node["parts"].int32Value;
		m_FunctionId	= MemEnc.SetInt( node["function_id"].int32Value );
		m_Value		= MemEnc.SetInt( node["value"].int32Value );
		
		if( node.ContainsKey("bonus_area") )
		{
			BSONArray bonus_area = node["bonus_area"] as BSONArray;
			for( int i = 0 ; i < bonus_area.Count ; i ++ )
			{
				// Each array entry is a string in the form areaName:number; for example "<area
				// name>:15" gives the name in area[0] and "15" in area[1].
				string[] area =  bonus_area[i].stringValue.Split(':');
				// Enum.IsDefined with a string is an exact, case-sensitive name match, so an
				// unrecognised or differently cased area name is skipped rather than failing the
				// whole node.
				if( !Enum.IsDefined(typeof(AreaItems), area[0]) ) continue;
				AreaItems key = (AreaItems) System.Enum.Parse( typeof(AreaItems), area[0] );
				// A repeated area name throws, since Dictionary.Add rejects duplicate keys; a
				// number that does not parse makes Convert.ToInt32 throw.
				m_Bonus.Add( key , MemEnc.SetInt( System.Convert.ToInt32(area[1]) ) );
			}
		}
	}
	public string ID
	{
		get{ return m_id; }
	}
	public string Name
	{
		get{ return m_Name; }
	}
	public string Description1
	{
		get{ return m_Description1; }
	}
	public string Description2
	{
		get{ return m_Description2; }
	}
	public CostumeParts Parts
	{
		get{ return m_part; }
	}
	public int FunctionId
	{
		get{ return MemEnc.GetInt(m_FunctionId); }
	}
	public int Value
	{
		get{ return MemEnc.GetInt(m_Value); }
	}
	public List<AreaItems> BonusArea
	{
		// Returns a new list on each call, so changing it does not affect m_Bonus.
		get{ return m_Bonus.Keys.ToList(); } 
	}
	/// <summary>
	/// Returns 0 for any area that has no bonus, including areas that were skipped during parsing.
	/// </summary>
	public int BonusValue( AreaItems area)
	{
		if( m_Bonus.ContainsKey(area) )
		{
			return MemEnc.GetInt( m_Bonus[area] );
		}
		else
		{
			return 0;
		}
	}
	/// <summary>
	/// Only ID and Name are written out.
	/// </summary>
	public override string  ToString()
	{
		JSONClass jc = new JSONClass
		{
			["ID"]		= ID.ToString(),
			["Name"]		= Name.ToString(),
		};
		return jc.ToString();
	}
}


/// <summary>
/// A costume shop entry with one price, read from the "price" key, plus a badge value.
/// </summary>
public class CostumeDisplayV2
{
	private string		m_Product;
	private string		m_Version;
	private CostumeParts	m_Parts;
	private byte[]		m_TiaraPrice;
	private byte[]		m_Badge;

	public CostumeDisplayV2( BSONObject node )
	{
		m_Product	= node["product"].stringValue;
		m_Version	= node["version"].stringValue;
		m_Parts		= (CostumeParts)node["part"].int32Value;
		m_TiaraPrice	= MemEnc.SetInt( node["price"].int32Value );
		m_Badge		= MemEnc.SetInt( node["badge"].int32Value );
	}

	public string Product
	{
		get{ return m_Product; }
	}
	public string Version
	{
		get{ return m_Version; }
	}
	public CostumeParts Parts
	{
		get{ return m_Parts; }
	}
	public int Price
	{
		get{ return MemEnc.GetInt(m_TiaraPrice); }
	}
	public int Badge
	{
		get{ return MemEnc.GetInt(m_Badge); }
	}

	public override string  ToString()
	{
		JSONClass jc = new JSONClass
		{
			["Product"]	= Product.ToString(),
			["Version"]	= Version.ToString(),
			["Parts"]	= Parts.ToString(),
			["Price"]	= Price.ToString(),
		};
		return jc.ToString();
	}
}

/// <summary>
/// One daily bonus reward: an id, a currency type and an amount, all held through MemEnc except the
/// type.
/// </summary>
public class DailyBonusStruct
{
	private byte[]		m_id; 
	private MoneyTypes	m_reward_type;
	private byte[]		m_reward_count;

	/// <summary>
	/// The reward type is cast straight from the stored int, so any number is accepted as a
	/// MoneyTypes value.
	/// </summary>
	public DailyBonusStruct( BSONObject node )
	{
		m_id			= MemEnc.SetInt(node["id"].int32Value );
		m_reward_type	= (MoneyTypes)node["reward_type"].int32Value;
		m_reward_count	= MemEnc.SetInt(node["reward_count"].int32Value );
	}


	/// <summary>
	/// Builds the same record from SimpleJSON. The id is passed in rather than read from the node,
	/// and the keys are money_type and money_amount instead of reward_type and reward_count.
	/// </summary>
	public DailyBonusStruct( int id , SimpleJSON.JSONNode node )
	{
		m_id		= MemEnc.SetInt(id);
		m_reward_type	= (MoneyTypes)node["money_type"].AsInt;
		m_reward_count	= MemEnc.SetInt(node["money_amount"].AsInt);
	}

	public int ID
	{
		get{ return MemEnc.GetInt(m_id);}
	}

	public MoneyTypes Reward
	{
		get{ return m_reward_type;}
	}

	public int RewardCount
	{
		get{ return MemEnc.GetInt(m_reward_count);}
	}

	public override string  ToString()
	{
		JSONClass jc = new JSONClass();
		jc.Add("ID"		, ID.ToString() );
		jc.Add("Reward"	, Reward.ToString() );
		jc.Add("RewardCount"	, RewardCount.ToString() );
		return jc.ToString();
	}
}

/// <summary>
/// An energy shop product. Seq is the position the caller assigns, not a value read from the node.
/// </summary>
public class EnergyShop
{
	private byte[]		m_Seq;
	private string		m_ProductId;
	private string		m_Version;
	private string		m_Name;
	private string		m_Description;
	private byte[]		m_Charge;
	private byte[]		m_FreeTime; 
	private byte[]		m_Price;
	private byte[]		m_Badge;
	private string		m_Icon;

	/// <summary>
	/// Name and description are taken from the text table under product_id, which must hold name
	/// and description1 keys or the lookup throws.
	/// </summary>
	public EnergyShop( BSONObject node , int seq , Dictionary<string,Dictionary<string,string>> text)
	{
		m_Seq			= MemEnc.SetInt(seq);
		m_ProductId		= node["product_id"].stringValue;
		m_Version		= node["version"].stringValue;
		m_Name			= text[m_ProductId]["name"];
		m_Description		= text[m_ProductId]["description1"];
		m_Charge		= MemEnc.SetInt( node["charge"].int32Value );
		m_FreeTime		= MemEnc.SetInt( node["freetime"].int32Value );
		m_Price			= MemEnc.SetInt( node["price"].int32Value );
		m_Icon			= node["icon"].stringValue;
	}

	public int Seq
	{
		get{ return MemEnc.GetInt(m_Seq); }
	}
	public string ProductId
	{
		get{ return m_ProductId; }
	}
	public string Version
	{
		get{ return m_Version; }
	}
	public string Name
	{
		get{ return m_Name; }
	}
	public string Description
	{
		get{ return m_Description; }
	}
	public int Charge
	{
		get{ return MemEnc.GetInt(m_Charge); }
	}
	public int FreeTime
	{
		get{ return MemEnc.GetInt(m_FreeTime); }
	}
	public int Price
	{
		get{ return MemEnc.GetInt(m_Price); }
	}
	public int Badge
	{
		get{ return MemEnc.GetInt(m_Badge); }
	}
	public string Icon
	{
		get{ return m_Icon ; }
	}

	public override string  ToString()
	{
		JSONClass jc = new JSONClass
		{
			["Seq"]		= Seq.ToString(),
			["ProductId"]	= ProductId.ToString(),
			["Version"]	= Version.ToString(),

		};
		 
		
		return jc.ToString();
	}
}
 
 
/// <summary>
/// An episode entry whose id and character are stored in BSON as enum member names.
/// </summary>
public class EpisodeStruct
{
	private EpisodeTypes	_id;
	private GuestItems	_charid;
	private string		_name;
	private string		_icon;

	/// <summary>
	/// Enum.Parse throws ArgumentException if either string does not name a member. The title key
	/// selects a list in the text table, and the first string in that list becomes the name.
	/// </summary>
	public EpisodeStruct( BSONObject bson , Dictionary<string, List<string>> text )
	{
		_id	  = (EpisodeTypes)System.Enum.Parse(typeof(EpisodeTypes) ,bson["id"].stringValue );
		_charid = (GuestItems)System.Enum.Parse(typeof(GuestItems) ,bson["charid"].stringValue );
		_name = text[bson["title"].stringValue][0];
		_icon = bson["icon"].stringValue;
	}
	public EpisodeTypes ID
	{
		get{ return _id; }
	}
	public GuestItems CharID
	{
		get{ return _charid; }
	}
	public string Name
	{
		get{ return _name; }
	}
	public string Icon
	{
		get {return _icon;}
	}
}
 
 

/// <summary>
/// Progress of one recipe as ingredients are added. Ingredients must arrive in group order, but any
/// order within a group is accepted.
/// </summary>
class GoodsMaking
{
	private GoodsStruct		m_Goods;
	private GoodsMakingStep		m_Step;
	private List<StuffItems>	m_Group1;
	private List<StuffItems>	m_Group2;
	private List<StuffItems>	m_Group3;
	private List<StuffItems>	m_Group4;
	private List<StuffItems>	m_Group5;
	private List<StuffInfo>		m_AddedStuff;

	public GoodsMaking( GoodsStruct goods )
	{
		IsFail		= false;
		m_Goods		= goods;
		m_Step		= GoodsMakingStep.STEP1;
		m_AddedStuff	= new List<StuffInfo>();
		// Copies every group so that removing matched ingredients never changes the lists owned by
		// the shared GoodsStruct.
		m_Group1	= new List<StuffItems>(goods.Group1);
		m_Group2	= new List<StuffItems>(goods.Group2);
		m_Group3	= new List<StuffItems>(goods.Group3);
		m_Group4	= new List<StuffItems>(goods.Group4);
		m_Group5	= new List<StuffItems>(goods.Group5);
	}
	public override string ToString ()
	{
		return m_Goods.ID.ToString();
	}

	public bool IsFail
	{
		get;set;
	}

	public GoodsStruct Goods
	{
		get{ return m_Goods; }
	}

	/// <summary>
	/// True only after Update has reached COMPLATE. A candidate set to FAIL is neither complete nor
	/// able to accept ingredients.
	/// </summary>
	public bool IsComplate
	{
		get
		{
			if( m_Step == GoodsMakingStep.COMPLATE ) return true;
			return false;
		}
	}
	public List<StuffInfo> AddedStuff
	{
		get{ return m_AddedStuff; }
	}

	/// <summary>
	/// After this call IsAdding returns false for every ingredient, because neither FAIL nor
	/// COMPLATE has a case in its switch.
	/// </summary>
	public void SetFail()
	{
		m_Step = GoodsMakingStep.FAIL;
	}

	/// <summary>
	/// Checks only the group of the current step, so an ingredient from a later group is refused
	/// until the earlier groups are used up. If Group1 starts empty, nothing is ever accepted.
	/// </summary>
	public bool IsAdding( StuffInfo stuff)
	{
		switch( m_Step )
		{
			case GoodsMakingStep.STEP1: if( m_Group1.Contains( stuff.ID )) return true; return false;
			case GoodsMakingStep.STEP2: if( m_Group2.Contains( stuff.ID )) return true; return false;
			case GoodsMakingStep.STEP3: if( m_Group3.Contains( stuff.ID )) return true; return false;
			case GoodsMakingStep.STEP4: if( m_Group4.Contains( stuff.ID )) return true; return false;
			case GoodsMakingStep.STEP5: if( m_Group5.Contains( stuff.ID )) return true; return false;
		}
		return false;
	}

	/// <summary>
	/// Removes one copy of the ingredient from the current group, records it, then advances the
	/// step. Returns false with no change if the current group does not contain it.
	/// </summary>
	public bool AddStuff( StuffInfo stuff)
	{
		if( !IsAdding(stuff) )
		{
			return false;
		}

		switch( m_Step )
		{
			// List.Remove drops only the first matching entry, so a group listing the same
			// ingredient twice needs it added twice.
			case GoodsMakingStep.STEP1: m_Group1.Remove( stuff.ID ); break;
			case GoodsMakingStep.STEP2: m_Group2.Remove( stuff.ID ); break;
			case GoodsMakingStep.STEP3: m_Group3.Remove( stuff.ID ); break;
			case GoodsMakingStep.STEP4: m_Group4.Remove( stuff.ID ); break;
			case GoodsMakingStep.STEP5: m_Group5.Remove( stuff.ID ); break;
		}
		m_AddedStuff.Add( stuff );
		Update();
		return true;
	}
	/// <summary>
	/// Runs after each accepted ingredient. When the current group becomes empty, the step moves
	/// on, or the recipe completes if the next group is also empty. Example: Group1 [A,B], Group2
	/// [C]. Adding A leaves [B] at STEP1, adding B moves to STEP2, and adding C completes, because
	/// Group3 is empty. An empty group ends the recipe even if later groups still hold items.
	/// </summary>
	private void Update()
	{
		switch( m_Step )
		{
			case GoodsMakingStep.STEP1:
			{
				if( m_Group1.Count == 0 && m_Group2.Count == 0 )
				{
					m_Step = GoodsMakingStep.COMPLATE;
				}
				else if( m_Group1.Count == 0 )
				{
					m_Step = GoodsMakingStep.STEP2;
				}
			}
			break;

			case GoodsMakingStep.STEP2:
			{
				if( m_Group2.Count == 0 && m_Group3.Count == 0 )
				{
					m_Step = GoodsMakingStep.COMPLATE;
				}
				else if( m_Group2.Count == 0 )
				{
					m_Step = GoodsMakingStep.STEP3;
				}
			}
			break;
			case GoodsMakingStep.STEP3:
			{
				if( m_Group3.Count == 0 && m_Group4.Count == 0 )
				{
					m_Step = GoodsMakingStep.COMPLATE;
				}
				else if( m_Group3.Count == 0 )
				{
					m_Step = GoodsMakingStep.STEP4;
				}
			}
			break;
			case GoodsMakingStep.STEP4:
			{
				if( m_Group4.Count == 0 && m_Group5.Count == 0 )
				{
					m_Step = GoodsMakingStep.COMPLATE;
				}
				else if( m_Group4.Count == 0 )
				{
					m_Step = GoodsMakingStep.STEP5;
				}
			}
			break;
			// The last group has no following group to check, so emptying it always completes the
			// recipe.
			case GoodsMakingStep.STEP5:
			{
				if( m_Group5.Count == 0 )
				{
					m_Step = GoodsMakingStep.COMPLATE;
				}
			}
			break;
		}
	}

}
/// <summary>
/// Combines one bowl with every candidate recipe and the bowl pictures. Each added ingredient
/// narrows the candidates, and the displayed image and effect follow the best match so far.
/// </summary>
public class GoodsRecipe
{
	private List<GoodsMaking>	m_AllGoods;
	private List<ProductStruct>	m_Bowlimages;
	private FX_Effect		m_effect;
	private BowlInfo		m_bowlinfo;
	private string			m_BowlImage;
	private GoodsMaking		m_ComplateGoods;
	/// <summary>
	/// Every ingredient accepted so far, in order and with repeats; FindBowl and CanStillMatch
	/// compare pictures against it.
	/// </summary>
	private List<StuffItems>	m_AddedItem = new List<StuffItems>();
	

	public GoodsRecipe( BowlInfo bowl , List<GoodsStruct> goods , List<ProductStruct> bowlimages )
	{
		m_bowlinfo = bowl;
		m_Bowlimages = new List<ProductStruct>(bowlimages);
		m_ComplateGoods = null;

		// Until a recipe completes or a picture matches, the image is the bowl's own id.
		m_BowlImage	= bowl.ID.ToString();
		m_effect = FX_Effect.None;

		m_AllGoods = new List<GoodsMaking>();
		foreach( var goodsInfo in goods)
		{
			m_AllGoods.Add( new GoodsMaking(goodsInfo) );
		}
	}

	/// <summary>
	/// Each read recomputes the price as the bowl price plus the price of every added ingredient,
	/// and writes it into the shared GoodsStruct. Example: bowl 100 with ingredients at 30 and 20
	/// gives 150. The candidate's AddedStuff matches every ingredient added to the recipe, because
	/// candidates that reject an ingredient are dropped.
	/// </summary>
	public GoodsStruct CompleteGoods
	{
		get 
		{
			if( m_ComplateGoods != null  )
			{
				int price = m_bowlinfo.Price;
				foreach( var item in m_ComplateGoods.AddedStuff )
				{
					price += item.Price;
				}
				m_ComplateGoods.Goods.SetPrice(price);
				return m_ComplateGoods.Goods;
			}
			return null;
		}
	}

	/// <summary>
	/// Returns GoodsItems.None while no recipe is complete.
	/// </summary>
	public GoodsItems CompleteGoodsID
	{
		get 
		{
			if( m_ComplateGoods != null  )
			{
				return m_ComplateGoods.Goods.ID;
			}
			return GoodsItems.None;
		}
	}

	public string BowlImage
	{
		get{ return m_BowlImage; }
	}

	public FX_Effect Effect
	{
		get{ return m_effect; }
	}

	/// <summary>
	/// True if at least one remaining candidate accepts the ingredient in its current step.
	/// </summary>
	public bool IsAdd( StuffInfo stuff )
	{
		foreach( GoodsMaking item in m_AllGoods)
		{
			if( item.IsAdding( stuff ) )
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// If no candidate accepts the ingredient, the method returns false before changing anything,
	/// so a completed result survives a rejected ingredient.
	/// </summary>
	public bool AddStuff( StuffInfo stuff )
	{
		if( !IsAdd(stuff) )
		{
			return false;
		}

		List<GoodsMaking> AllGoods = new List<GoodsMaking>();
		// Cleared before each pass. A candidate that was already complete refuses every further
		// ingredient, so it is marked failed and dropped, and the completion is lost once another
		// candidate accepts the ingredient.
		m_ComplateGoods = null;

		foreach( GoodsMaking item in m_AllGoods)
		{
			if( item.AddStuff(stuff) )
			{
				AllGoods.Add(item);
			}
			else
			{
				// Rejecting candidates are marked failed and left out of the new list, so they are
				// never checked again.
				item.SetFail();
			}
			// If several candidates complete on the same ingredient, the last one in the list sets
			// the result, image and effect.
			if( item.IsComplate )
			{
				m_ComplateGoods = item;
				m_BowlImage = m_ComplateGoods.Goods.ID.ToString();
				m_effect = m_ComplateGoods.Goods.Effect;
			}
		}

		m_AddedItem.Add( stuff.ID );
		m_AllGoods = AllGoods;

		// Runs after the completion check, so an exactly matching bowl picture replaces the image
		// and effect set by a completed recipe.
		FindBowl();
		return true;
	}
	/// <summary>
	/// True while every ingredient added so far is among the picture's own ingredients, counting
	/// duplicates.
	/// </summary>
	private bool CanStillMatch( ProductStruct item )
	{
		List<StuffItems> needed = new List<StuffItems>(item.Group1);
		needed.AddRange(item.Group2);
		needed.AddRange(item.Group3);
		needed.AddRange(item.Group4);
		needed.AddRange(item.Group5);
		foreach( StuffItems stuff in m_AddedItem )
		{
			// Remove fails when no copy is left. Example: with A added twice, a picture listing A
			// once is ruled out.
			if( !needed.Remove(stuff) ) return false;
		}
		return true;
	}
	/// <summary>
	/// Drops bowl pictures that the ingredients added so far rule out. A picture is dropped for
	/// good once it lacks one of its ingredients and an added ingredient is not among its own, and
	/// ingredients are only ever added, so the list shrinks with each call. The first picture whose groups use up the
	/// added ingredients exactly becomes the current image and effect. Example: with A and B added,
	/// a picture needing A, B takes over, one needing A, C is removed, and one needing only A stays
	/// but is not chosen, because B is left over.
	/// </summary>
	private void FindBowl()
	{
		List<ProductStruct> findbowlman = new List<ProductStruct>();
		foreach( ProductStruct item in m_Bowlimages)
		{
			bool add_bowl = true;
			// A fresh copy for each picture, so the ingredients consumed by one picture do not
			// affect the next.
			List<StuffItems> added = new List<StuffItems>(m_AddedItem);
			for( int i = 0 ; i < item.Group1.Count && add_bowl ; i ++ )
			{
				StuffItems group = item.Group1[i];
				if( added.Contains(group) )
				{
					added.Remove(group);
				}
				else
				{
					add_bowl = false;
					break;
				}
			}
			for( int i = 0 ; i < item.Group2.Count && add_bowl ; i ++ )
			{
				StuffItems group = item.Group2[i];
				if( added.Contains(group) )
				{
					added.Remove(group);
				}
				else
				{
					add_bowl = false;
					break;
				}
			}
			for( int i = 0 ; i < item.Group3.Count && add_bowl; i ++ )
			{
				StuffItems group = item.Group3[i];
				if( added.Contains(group) )
				{
					added.Remove(group);
				}
				else
				{
					add_bowl = false;
					break;
				}
			}
			for( int i = 0 ; i < item.Group4.Count && add_bowl ; i ++ )
			{
				StuffItems group = item.Group4[i];
				if( added.Contains(group) )
				{
					added.Remove(group);
				}
				else
				{
					add_bowl = false;
					break;
				}
			}
			for( int i = 0 ; i < item.Group5.Count && add_bowl ; i ++ )
			{
				StuffItems group = item.Group5[i];
				if( added.Contains(group) )
				{
					added.Remove(group);
				}
				else
				{
					add_bowl = false;
					break;
				}
			}

			// A picture that is missing an ingredient is kept only while every added ingredient
			// could still belong to it.
			if( !add_bowl && !CanStillMatch(item) )
			{
				findbowlman.Add( item );
			}
			else if( added.Count == 0 && add_bowl )
			{
				// Every group is satisfied and no added ingredient is left over. Breaking here
				// leaves the pictures after this one unchecked for removal in this call.
				m_BowlImage = item.ID.ToString();
				m_effect = item.Effect;
				break;
			}
		}

		// Removal waits until after the loop because changing m_Bowlimages during its own foreach
		// would throw.
		foreach( var item in findbowlman )
		{
			m_Bowlimages.Remove( item );
		}
	}
}

/// <summary>
/// A recipe read from BSON: the result id, an optional bowl, an effect, two timing values, five
/// ingredient groups and text. Its price stays 0 until GoodsRecipe sets it.
/// </summary>
public class GoodsStruct
{
	private GoodsItems	m_id;
	private BowlItems	m_bowl;
	private FX_Effect	m_effect;
	private byte[] 		m_wait_time;
	private byte[]		m_time_bonus;
	private string		m_name;
	private string		m_description1;
	private string		m_description2;
	private int		m_Price;
	private List<StuffItems>	m_group1 = new List<StuffItems>();
	private List<StuffItems>	m_group2 = new List<StuffItems>();
	private List<StuffItems>	m_group3 = new List<StuffItems>();
	private List<StuffItems>	m_group4 = new List<StuffItems>();
	private List<StuffItems>	m_group5 = new List<StuffItems>();

	
	public GoodsStruct( BSONObject node , Dictionary<string, Dictionary<string,string>> text )
	{
		m_id			= (GoodsItems)System.Enum.Parse(typeof(GoodsItems),node["id"].stringValue);
		m_effect		= (FX_Effect)node["effect"].int32Value;

		// Without a bowl key, m_bowl keeps the default value of BowlItems.
		if( node.ContainsKey("bowl") )
		{
			m_bowl	= (BowlItems)System.Enum.Parse(typeof(BowlItems),node["bowl"].stringValue);
		}
		m_wait_time	= MemEnc.SetInt( node["wait_time"].int32Value );
		m_time_bonus	= MemEnc.SetInt( node["time_bonus"].int32Value );

		// Each of group1 to group5 must hold an array, even an empty one, whose entries are
		// StuffItems member names; Enum.Parse throws on an unknown name.
		BSONArray group1 = node["group1"] as BSONArray;
		BSONArray group2 = node["group2"] as BSONArray;
		BSONArray group3 = node["group3"] as BSONArray;
		BSONArray group4 = node["group4"] as BSONArray;
		BSONArray group5 = node["group5"] as BSONArray;

		for( int i =0 ; i < group1.Count ; i ++)
		{
			m_group1.Add( (StuffItems)System.Enum.Parse(typeof(StuffItems),group1[i].stringValue));
		}
		for( int i =0 ; i < group2.Count ; i ++)
		{
			m_group2.Add( (StuffItems)System.Enum.Parse(typeof(StuffItems),group2[i].stringValue));
		}
		for( int i =0 ; i < group3.Count ; i ++)
		{
			m_group3.Add( (StuffItems)System.Enum.Parse(typeof(StuffItems),group3[i].stringValue));
		}
		for( int i =0 ; i < group4.Count ; i ++)
		{
			m_group4.Add( (StuffItems)System.Enum.Parse(typeof(StuffItems),group4[i].stringValue));
		}
		for( int i =0 ; i < group5.Count ; i ++)
		{
			m_group5.Add( (StuffItems)System.Enum.Parse(typeof(StuffItems),group5[i].stringValue));
		}
		

		// Missing text is allowed here, unlike the other records: all three strings become empty.
		if( text.ContainsKey(node["id"].stringValue) )
		{
			m_name = text[node["id"].stringValue]["name"];
			m_description1 = text[node["id"].stringValue]["description1"];
			m_description2 = text[node["id"].stringValue]["description2"];
		}
		else
		{
			m_name = string.Empty;
			m_description1 = string.Empty;
			m_description2 = string.Empty;
		}
		// The price is filled in later through SetPrice, by GoodsRecipe.CompleteGoods.
		m_Price = 0;
	}
	public GoodsItems ID
	{
		get{ return m_id; }
	}
	public BowlItems Bowl
	{
		get{ return m_bowl; }
	}
	public FX_Effect Effect
	{
		get{ return m_effect; }
	}
	public int WaitTime
	{
		get{ return MemEnc.GetInt(m_wait_time); }
	}
	public int TimeBonus
	{
		get {return MemEnc.GetInt(m_time_bonus);}
	}

	public string Name
	{
		get{ return m_name; }
	}
	public string Description1
	{
		get{ return m_description1; }
	}
	public string Description2
	{
		get{ return m_description2; }
	}
	/// <summary>
	/// These getters return the live lists, not copies; GoodsMaking copies them before removing
	/// entries.
	/// </summary>
	public List<StuffItems> Group1
	{
		get{ return m_group1; }
	}
	public List<StuffItems> Group2
	{
		get{ return m_group2; }
	}
	public List<StuffItems> Group3
	{
		get{ return m_group3; }
	}
	public List<StuffItems> Group4
	{
		get{ return m_group4; }
	}
	public List<StuffItems> Group5
	{
		get{ return m_group5; }
	}
	public int Price
	{
		get{ return m_Price; }
	}

	public void SetPrice( int price )
	{
		m_Price = price;
	}
	
	public override string  ToString()
	{
		
		JSONClass jc = new JSONClass();
		jc.Add("ID"			, m_id.ToString() );
		jc.Add("Bowl"		, this.Bowl.ToString() );
		jc.Add("WaitTime"		, WaitTime.ToString() );
		jc.Add("TimeBonus"		, this.TimeBonus.ToString() );
		jc.Add("Name"		, Name.ToString() );
		jc.Add("Description1"	, Description1.ToString() );
		jc.Add("Description2"	, Description2.ToString() );
		// Each group key is created only when its first item is appended, so a group with no items
		// produces no key in the output.
		foreach( StuffItems item in this.Group1)
		{
			jc["Group1"].Add(item.ToString() );
		}
		foreach( StuffItems item in this.Group2)
		{
			jc["Group2"].Add(item.ToString() );
		}
		foreach( StuffItems item in this.Group3)
		{
			jc["Group3"].Add(item.ToString() );
		}
		foreach( StuffItems item in this.Group4)
		{
			jc["Group4"].Add(item.ToString() );
		}
		foreach( StuffItems item in this.Group5)
		{
			jc["Group5"].Add(item.ToString() );
		}
		jc.Add("Price",Price.ToString() );
		
		return jc.ToString();
	}
}
