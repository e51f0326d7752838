/*
 * Table item codes; None is 0, so each T_ member's integer value is its position, not the number
 * in its name: T_1001 is 2.
 */
using UnityEngine;

public enum TableItems
{
	None,
	T_0000,
	T_1001,
	T_2001,
	T_3001,
	T_5001,
	T_6001,
	T_7001,
	T_7002,
	T_8001,
	T_8002,
	T_9001,
	T_9002,
	T_10001,
	T_10002,
	T_11001,
	T_11002,
	T_12001,
	T_13001,
	T_14001,
	T_14002,
	T_15001,
	T_15002,
	T_16001,
	T_17001,
	T_18001,
	T_18002,
	T_18003,
	T_19001,
	T_20001,
	T_20002,
	T_20003,
	T_21001
}
