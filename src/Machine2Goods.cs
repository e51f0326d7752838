/*
 * Tracks the ingredients placed in one machine and works out what it produces. The constructor and
 * Clear load the machine's recipe tables. AddStuff accepts an ingredient only when some remaining
 * table can still use it, then drops the tables that cannot. RemoveStuff rebuilds the table list
 * from the inputs that are left. Making picks the first table whose inputs are all present, builds
 * the output and waste ingredients, and passes the first output to the recipe that SetBowl chose,
 * so SetBowl must be called before Making.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Machine2Goods
{
	JsonParse m_Parser;

	MachineItems m_ID;

	UpgradeStruct m_operation;
	UpgradeStruct m_slot;
	NamingRule m_rule;

	/// <summary>
	/// Recipe tables still possible with the current inputs; AddStuff and RemoveStuff narrow them
	/// and Clear resets them.
	/// </summary>
	List<MachineTable> m_machines;

	List<StuffInfo> m_input1;
	List<StuffInfo> m_output;
	StuffInfo m_waste;

	GoodsRecipe m_MakeRecipe;

	//=======================================
	public Machine2Goods( MachineStruct obj )
	{
		m_ID = obj.ID;
		m_operation =  obj.Operation;
		m_slot = obj.Slot;
		m_rule = obj.Rule;

		m_Parser = JsonParse.Instance;

		Clear();
	}

	/// <summary>
	/// Returns true as soon as one remaining table still lists the ingredient among its inputs not
	/// yet matched by m_input1.
	/// </summary>
	public bool IsAddStuff( StuffInfo stuff )
	{
		bool b = false;

		foreach( MachineTable m in m_machines )
		{
			List<StuffItems> list = m.Input1;

			foreach( StuffInfo s in m_input1 )
			{
				if( list.Contains( s.ID ) )
				{
					list.Remove( s.ID );
				}
			}

			if( list.Count == 0 )
			{
				b = false;
			}

			if( list.Contains( stuff.ID ) ){
				b = true;
				break;
			}
		}

		return b;
	}

	public void SetBowl( BowlItems bowl, int lv )
	{
		BowlInfo bowlInfo = new BowlInfo( JsonParse.Instance.GetItemInfo( bowl, lv ) );
		m_MakeRecipe = JsonParse.Instance.GetRecipe( bowlInfo );
	}

	/// <summary>
	/// Stops at the first rejected ingredient and returns false; ingredients added before it stay
	/// in place.
	/// </summary>
	public bool AddStuffs( BowlItems bowl, List<StuffInfo> stuffs )
	{
		bool result = true;
		foreach( StuffInfo stuff in stuffs )
		{
			result = AddStuff( stuff );
			if( !result ) return result;
		}

		return result;
	}

	public void RemoveStuff( StuffInfo stuff )
	{
		m_input1.Remove( stuff );

		// Starts again from the full table list and keeps only tables that contain every remaining
		// input, because removing an input can make tables valid that AddStuff dropped earlier.
		m_machines = new List<MachineTable>(m_Parser.GetMachineFunc( m_ID ));
		foreach( StuffInfo s in m_input1 )
		{
			m_machines.RemoveAll( t => !t.Input1.Contains( s.ID ) );
		}
	}

	public bool AddStuff( StuffInfo stuff )
	{
		bool b = IsAddStuff( stuff );
		if( !b ) return b;

		m_input1.Add( stuff );

		List<MachineTable> delete_list = new List<MachineTable>();
		for( int i=0; i < m_machines.Count; ++i )
		{
			MachineTable m = m_machines[i];

			List<StuffItems> list = m.Input1;
			if( !list.Contains( stuff.ID ) )
			{
				delete_list.Add( m );
			}
		}

		foreach( MachineTable m in delete_list )
		{
			m_machines.Remove( m );
		}

		delete_list.Clear();

		return true;
	}

	public string GetAnimation()
	{
		if( m_rule == null )
		{
			return string.Empty;
		}
		// Without a naming rule the animation name is empty.
		return m_rule.GetImageName( m_input1 );
	}

	public string GetGoods()
	{
		GoodsItems goods = m_MakeRecipe.CompleteGoodsID;

		//======================================================================
		m_input1.Sort( (x, y) => ( x.ID.CompareTo(y.ID) ) );
		string s_key = string.Empty;
		foreach(StuffInfo m in m_input1)
		{
			s_key += "_" + m.Lv;
		}
		return s_key;
	}

	public GoodsItems CompleteGoodsID
	{
		get {
			// The recipe's product is reported only once Making has produced output.
			if( m_output.Count > 0 )
			{
				return m_MakeRecipe.CompleteGoodsID;
			}
			return GoodsItems.None;
		}
	}

	public GoodsStruct GetGoodsInfo()
	{
		return m_MakeRecipe.CompleteGoods;
	}

	public List<StuffInfo> GetInPut()
	{
		return m_input1;
	}

	public List<StuffInfo> GetOutput()
	{
		return m_output;
	}

	public StuffInfo GetWaste()
	{
		return m_waste;
	}

	/// <summary>
	/// Returns false unless every input of some table is present. The price is the sum of input
	/// prices. An input with a level above zero contributes its own level to the ingredient map,
	/// and any other input contributes its SubLevel entries. False is also returned when the recipe
	/// rejects the first output, and the outputs then stay in m_output.
	/// </summary>
	public bool Making( out int expire )
	{
		expire = 0;
		//================================
		// 作成する商品を作成
		MachineTable table = IsCompleteStuff();
		if( table != null )
		{
			int price = 0;
			Dictionary<StuffItems, int> ingrediants = new Dictionary<StuffItems, int>();

			// 入力を参照して、出力情報を作成
			foreach( StuffInfo m in m_input1 )
			{
				price += m.Price;
				if( m.Lv > 0 ){
					ingrediants[ m.ID ] = m.Lv;
				}else{
					foreach(KeyValuePair<StuffItems, int> data in m.SubLevel)
					{
						ingrediants[ data.Key ] = data.Value;
					}
				}
			}

			foreach( StuffItems m in table.Output )
			{
				m_output.Add( new StuffInfo( m, price, ingrediants, m_rule ) );
			}

			if( !m_MakeRecipe.AddStuff( m_output[0]  )  ){
				return false;
			}

			if( table.Waste != StuffItems.None )
			{
				m_waste = new StuffInfo( table.Waste, price, ingrediants, m_rule );
			}
			else
			{
				m_waste = null;
			}

			// expire stays 0 on every path that returns false.
			expire = table.Expire;

			return true;
		}

		return false;
	}

	private MachineTable IsCompleteStuff()
	{
		foreach( MachineTable m in m_machines )
		{
			List<StuffItems> list = m.Input1;

			foreach( StuffInfo s in m_input1 )
			{
				if( list.Contains( s.ID ) )
				{
					list.Remove( s.ID );
				}
			}

			if( list.Count == 0 )
			{
				return m;
			}
		}

		return null;
	}

	/// <summary>
	/// Empties inputs and outputs, drops the waste and reloads all recipe tables; the recipe chosen
	/// by SetBowl is kept.
	/// </summary>
	public void Clear()
	{

		m_input1 = null;
		m_output = null;
		m_waste = null;
		
		m_input1 = new List<StuffInfo>();
		m_output = new List<StuffInfo>();
		
		m_machines = new List<MachineTable>(m_Parser.GetMachineFunc( m_ID ));
	}

}
