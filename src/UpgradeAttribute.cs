/*
 * Serializable upgrade attributes; None is -1, putting OperationTime at 0 and Bonus at 5.
 */
using System;

[Serializable]
public enum UpgradeAttribute
{
	None = -1,
	OperationTime,
	Slot,
	Price,
	PlayTime,
	WaitTime,
	Bonus
}
