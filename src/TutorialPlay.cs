/*
 * Tutorial character side and step types; Left and Ment are each 0.
 */
using System;

public enum TutorialCharPos
{
	Left,
	Right
}

public enum TutorialTypes
{
	Ment,
	Action,
	CamaraMove
}
