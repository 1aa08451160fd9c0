/*
 * Serializable difficulty levels valued Easy 0, Normal 1, Hard 2.
 */
using System;

[Serializable]
public enum QuestionDifficulty
{
	Easy,
	Normal,
	Hard
}
