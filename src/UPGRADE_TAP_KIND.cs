/*
 * Upgrade tap kinds; Max equals 2, the number of members before it.
 */
using UnityEngine;

internal enum UPGRADE_TAP_KIND
{
	Kitchen,
	Interior,
	Max
}
