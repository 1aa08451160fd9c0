/*
 * Adds a population modifier to the society that owns the source cell. Cells without a society id
 * are skipped, and a null society entry is logged as an error.
 */
using System.Linq;
using UnityEngine;

public class ModifySocietyPopulatonGrowEffect : Effect
{
	float _modificationValue;

	public ModifySocietyPopulatonGrowEffect (float modificationValue)
	{
		_modificationValue = modificationValue;
	}

	protected override void ResolveEffect ()
	{
		if (string.IsNullOrEmpty (Source.Cell.SocietyId))
			return;

		var society = GameContext.Current.Societies [Source.Cell.SocietyId];
		if (society == null)
		{
			UnityEngine.Debug.LogError ("Apply bonus from society but it was removed: " + Source.Cell.ID);
			return;
		}

		society.AddPopulationModifier (_modificationValue);
	}
}
