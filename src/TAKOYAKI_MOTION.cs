/*
 * Takoyaki motion states, numbered 0 (NONE) to 7 (FAIL).
 */
using UnityEngine;

public enum TAKOYAKI_MOTION
{
	NONE,
	START,
	PLAY_1,
	ACTION,
	PLAY_2,
	DANGER,
	FAIL_START,
	FAIL
}
