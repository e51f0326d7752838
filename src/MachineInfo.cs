/*
 * Tracks the ingredients placed in one production machine and the recipes they can still match.
 * m_machines starts as every MachineTable that JsonParse returns for the machine ID. AddStuff
 * narrows it to tables containing each added ingredient, and RemoveStuff rebuilds it from the
 * parser and reapplies every remaining ingredient. Making finds a table whose inputs are all
 * covered, then produces output and waste StuffInfo objects that inherit the summed price and the
 * ingredient levels. Clear resets the inputs, outputs and candidate tables for the next batch.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 生産機械の管理クラス
/// </summary>
public class MachineInfo
{
	// machine
	JsonParse m_Parser;										///< パーサー
	MachineItems m_ID;										///< ID

	// upgrade
	UpgradeStruct m_operation;								///< アップグレード情報
	UpgradeStruct m_slot;									///< アップグレード情報

	NamingRule m_rule;

	/// <summary>
	/// Candidate recipe tables still consistent with the current ingredients.
	/// </summary>
	List<MachineTable> m_machines;
	List<StuffInfo> m_input1;								///< 投入リスト
	List<StuffInfo> m_output;								///< 生成
	StuffInfo m_waste;										///< 残留

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public MachineInfo( MachineStruct obj )
	{
		m_ID			= obj.ID;
		m_operation		= obj.Operation;
		m_slot			= obj.Slot;
		m_rule			= obj.Rule;
		// The parser must be assigned before Clear, because Clear asks it for this machine's
		// tables.
		m_Parser		= JsonParse.Instance;

		this.Clear();
	}

	/// <summary>
	/// 機械のIDを取得する。
	/// </summary>
	public MachineItems ID
	{
		get { return m_ID; }
	}

	#region "operation"

	/// <summary>
	/// 操作Lvを取得する。
	/// </summary>
	public int OperationLv
	{
		get { return m_operation.Lv; }
	}

	/// <summary>
	/// 操作時間を取得する。
	/// </summary>
	public int OperationTime
	{
		get { return m_operation.Value; }
	}

	/// <summary>
	/// 操作に必要なコインを取得する。
	/// </summary>
	public int OperationCoin
	{
		get { return m_operation.Coin; }
	}

	/// <summary>
	/// 操作に必要なジェムを取得する。
	/// </summary>
	public int OperationGem
	{
		get { return m_operation.Gem; }
	}

	#endregion
	#region "slot"

	/// <summary>
	/// スロットのLvを取得する。
	/// </summary>
	public int SlotLv
	{
		get { return m_slot.Lv; }
	}

	/// <summary>
	/// スロット数を取得する。
	/// </summary>
	public int SlotCount
	{
		get { return m_slot.Value; }
	}

	/// <summary>
	/// スロット拡張に必要なコインを取得する。
	/// </summary>
	public int SlotCoin
	{
		get { return m_slot.Coin; }
	}

	/// <summary>
	/// スロット拡張に必要なジェムを取得する。
	/// </summary>
	public int SlotGem
	{
		get { return m_slot.Gem; }
	}

	#endregion

	public List<StuffInfo> Input1
	{
		get { return m_input1; }
	}

	public List<StuffInfo> Output
	{
		get { return m_output; }
	}

	public StuffInfo Waste
	{
		get { return m_waste; }
	}

	/// <summary>
	/// Strips the IDs already added from the list given by each table's Input1, then returns true
	/// as soon as a table still needs stuff.ID. Returns false if no table does or if there are no
	/// candidate tables.
	/// </summary>
	public bool IsAddStuff( StuffInfo stuff )
	{
		bool bIsAdd = false;
		foreach ( var line in m_machines )
		{
			var input = line.Input1;
			foreach ( var info in m_input1 )
			{
				if ( input.Contains(info.ID) )
				{
					input.Remove(info.ID);
				}
			}
			
			if ( input.Count == 0 )
			{
				bIsAdd = false;
			}
			if ( input.Contains(stuff.ID) )
			{
				bIsAdd = true;
				break;
			}
		}
		return bIsAdd;
	}

	/// <summary>
	/// Same check by item ID, except that an empty candidate list skips the loop and returns the
	/// initial true. A table with nothing left to add is treated as not accepting the item.
	/// </summary>
	public bool IsAddStuff( StuffItems stuff )
	{
		bool bIsAdd = true;
		foreach ( var line in m_machines )
		{
			bIsAdd = true;
			var input = line.Input1;
			foreach ( var info in m_input1 )
			{
				input.Remove(info.ID);
			}
			if ( input.Count == 0 )
			{
				bIsAdd = false;
			}
			if ( bIsAdd )
			{
				if ( input.Contains(stuff) )
				{
					bIsAdd = true;
					break;
				}
				else
				{
					bIsAdd = false;
				}
			}
		}

		return bIsAdd;
	}

	/// <summary>
	/// Returns the first candidate table whose inputs are all covered by the added ingredients, or
	/// null if none is complete.
	/// </summary>
	public MachineTable IsCompleteStuff()
	{
		foreach ( var line in m_machines )
		{
			var input = line.Input1;
			foreach ( var info in m_input1 )
			{
				if ( input.Contains(info.ID) )
				{
					input.Remove(info.ID);
				}
			}
			
			if ( input.Count == 0 )
			{
				return line;
			}
		}
		return null;
	}

	/// <summary>
	/// 素材を追加する。
	/// </summary>
	public bool AddStuff( StuffInfo stuff )
	{
		bool bIsAdd = IsAddStuff(stuff);
		if ( !bIsAdd ) { return bIsAdd; }

		m_input1.Add(stuff);

		// Drops every table that does not use the new ingredient, so later checks only see recipes
		// containing all added items.
		var remove = new List<MachineTable>();
		for ( int index=0 ; index<m_machines.Count ; ++index )
		{
			MachineTable line = m_machines[index];
			List<StuffItems> input = line.Input1;
			if ( !input.Contains(stuff.ID) )
			{
				remove.Add(line);
			}
		}
		foreach ( var line in remove )
		{
			m_machines.Remove(line);
		}
		remove.Clear();

		// The image name result is not kept here; GetImage asks the rule again when needed.
		if ( m_rule != null )
		{
			m_rule.GetImageName(m_input1);
		}
		return true;
	}

	/// <summary>
	/// 素材を削除する。
	/// </summary>
	public bool RemoveStuff( StuffItems item )
	{
		bool bIsRemove = false;
		for ( int index=0 ; index<m_input1.Count ; ++index )
		{
			if ( m_input1[index].ID == item )
			{
				// Only the first ingredient with this ID is removed.
				m_input1.RemoveAt(index);
				bIsRemove = true;
				break;
			}
		}

		if ( bIsRemove )
		{
			// Filtering cannot be undone, so the candidate list is rebuilt from the parser and
			// filtered again by every remaining ingredient.
			m_machines = new List<MachineTable>(m_Parser.GetMachineFunc(m_ID));
			var remove = new List<MachineTable>();
			foreach ( var material in m_input1 )
			{
				for ( int index=0 ; index<m_machines.Count ; ++index )
				{
					MachineTable line = m_machines[index];
					List<StuffItems> input = line.Input1;
					if ( !input.Contains(material.ID) )
					{
						remove.Add(line);
					}
				}
			}
			foreach ( var line in remove )
			{
				m_machines.Remove(line);
			}
			remove.Clear();

			if ( m_rule != null )
			{
				m_rule.GetImageName(m_input1);
			}
		}

		return bIsRemove;
	}

	/// <summary>
	/// 機械設置時の画像名
	/// </summary>
	public string GetImage()
	{
		// ルールなしの場合は空文字列
		if ( m_rule == null ) { return string.Empty; }

		// 画像名取得
		return m_rule.GetImageName( m_input1 );
	}

	/// <summary>
	/// 生産処理を行う。
	/// </summary>
	public bool Making( out int expire )
	{
		// Stays 0 when no recipe is complete; otherwise it becomes the matched table's Expire
		// value.
		expire = 0;
		var ret = this.IsCompleteStuff();
		if ( ret != null )
		{
			int price			= 0;
			// If two ingredients contribute the same sub-item ID, the later one replaces the earlier entry.
			var subLv			= new Dictionary<StuffItems,int>();
			foreach ( var material in m_input1 )
			{
				price			+= material.Price;
				// Lv is -1 for items built from sub-ingredients, so those contribute their own
				// SubLevel map instead of a level.
				if ( material.Lv > 0 )
				{
					subLv[material.ID] = material.Lv;
				}
				else
				{
					foreach ( var kv in material.SubLevel )
					{
						subLv[kv.Key] = kv.Value;
					}
				}
			}

			// 通常物作成
			foreach ( var outputID in ret.Output )
			{
				// Outputs are appended, so they build up over repeated Making calls until Clear
				// resets the list.
				m_output.Add(new StuffInfo(outputID, price, subLv, m_rule));
			}

			// 廃棄物作成
			if ( ret.Waste != StuffItems.None )
			{
				// Waste is replaced on every successful Making and set to null when the recipe has
				// none.
				m_waste	= new StuffInfo(ret.Waste, price, subLv, m_rule);
			}
			else
			{
				m_waste = null;
			}
			expire = ret.Expire;

			return true;
		}
		
		return false;
	}

	public void Clear()
	{
		m_input1			= null;
		m_output			= null;
		m_waste				= null;

		m_input1			= new List<StuffInfo>();
		m_output			= new List<StuffInfo>();
		// The parser's tables are copied into a new list, so later removals change only this list.
		m_machines			= new List<MachineTable>(m_Parser.GetMachineFunc(m_ID));
	}

	#region "Find <item>"

	/// <summary>
	/// 素材を持っているか調べます。
	/// </summary>
	public bool FindStuffItem( StuffItems item )
	{
		for ( int index=0 ; index<m_input1.Count ; ++index )
		{
			if ( item == m_input1[index].ID )
			{
				return true;
			}
		}
		return false;
	}

	#endregion
}
