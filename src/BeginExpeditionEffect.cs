/*
 * Resolving this effect only makes the source cell recompute its productivity.
 */
using UnityEngine;
using Newtonsoft.Json;

public class BeginExpeditionEffect : Effect
{
	public BeginExpeditionEffect ()
	{
		
	}

	protected override void ResolveEffect()
	{
        Source.Cell.UpdateProductivity();
	}
}
