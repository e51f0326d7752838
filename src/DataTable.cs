/*
 * Declares TimeControlCallBack, a void delegate taking a TimeControl and a live flag.
 */
using UnityEngine;

public delegate void TimeControlCallBack(TimeControl control, bool live);
