/*
 * Raid frequency levels, from None at 0 up to VeryOften at 4.
 */
using UnityEngine;

public enum RaidFrequencyType
{
	None = 0,
	VerySeldom = 1,
	Seldom = 2,
	Often = 3,
	VeryOften = 4
}
