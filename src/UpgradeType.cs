/*
 * Serializable upgrade categories; None is 0, so it is the default.
 */
using System;

[Serializable]
public enum UpgradeType
{
	None,
	Kitchen,
	Interior
}
