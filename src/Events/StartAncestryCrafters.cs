/*
 * Begin adds a start source to the production resource with a global production buff of 1.3,
 * derived from the 30 percent modifier.
 */
using UnityEngine;

namespace Events
{
	public class StartAncestryCrafters : GameEvent
	{
		public StartAncestryCrafters()
		{
			
		}
		
		public override void Begin()
		{
			var productionModifier = 30f;
			StartModBonusSet("production", productionModifier * 0.01f + 1f);
		}
		
		private void StartModBonusSet(string someResource, float someMod)
		{
			var src = SourceContext.Create(this, "start");
			GC.ResourcesContext[someResource].AddSource(src);
			src.GlobalProdBuff = someMod;
		}
	}
}
