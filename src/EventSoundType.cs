/*
 * Sound categories for events, numbered from 1, so the default 0 matches no member.
 */
using UnityEngine;

public enum EventSoundType
{
	Positive = 1,
	Negative = 2,
	Neutral = 3,
	Popup = 4,
	TaskPositive = 5,
	TaskNegative = 6,
	BattleWin = 7,
	BattleStart = 8,
}
