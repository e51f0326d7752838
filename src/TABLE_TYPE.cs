/*
 * Table slots; NONE is -1, so FIRST through FIFTH are 0 to 4.
 */
using UnityEngine;

public enum TABLE_TYPE
{
	NONE = -1,
	FIRST,
	SECOND,
	THIRD,
	FOURTH,
	FIFTH
}
