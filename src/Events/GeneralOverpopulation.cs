/*
 * Runs while population exceeds its limit. Begin attaches one overpopulation source to every
 * resource, Update sets each source's consumption to a share of that resource's positive
 * production, and End removes the sources and the effect. The overpopulation global flag keeps a
 * second copy from starting while one is active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
	public class GeneralOverpopulation : GameEventWithUtils
	{
		private Dictionary<string, Source> sources;

		public override bool CanWeStart()
		{
			return GC.Population > GC.PopulationLimit && !GC.Events["globals"].Get<bool>("overpopulation");
		}
		public override void Begin()
		{
			sources = new Dictionary<string, Source>();

			UI.AddEffect(this, "icon_hut", "menu_red", "ShowEffect", LM.Get("general_overpopulation_title"));
			for (int i = 0; i < GC.ResourcesContext.Resources.Count; i++)
			{
				Source source = new Source(this, "overpopulation");

				GC.ResourcesContext.Resources[i].AddSource(source);
				sources[GC.ResourcesContext.Resources[i].ID] = source;
			}
			GC.Events["globals"].Set("overpopulation", true);
		}
		public void ShowEffect()
		{
			int percent = Mathf.FloorToInt((GetEffect() * 100));

			UI.ShowDialog(LM.Get("general_overpopulation_title"), LM.Get("general_overpopulation_descr", percent), "village_egyptian");
		}
		public float GetEffect()
		{
			// The share grows with the excess population and is clamped to between 0.1 and 0.5;
			// for example, a population of 110 with a limit of 100 gives 0.1 + 10/100 = 0.2.
			return Mathf.Clamp(0.1f + (float)(GC.Population - GC.PopulationLimit) / GC.PopulationLimit, 0.1f, 0.5f);
		}
		public override void Update()
		{
			float value = GetEffect();

			foreach (var kvp in sources)
			{
				sources[kvp.Key].Consumption = GC.ResourcesContext[kvp.Key].PositiveProduction * value;
			}
		}
		public override bool IsEnded()
		{
			return GC.Population <= GC.PopulationLimit;
		}
		public override void End()
		{
			GC.Events["globals"].Set("overpopulation", false);
			foreach (var kvp in sources)
			{
				GC.ResourcesContext[kvp.Key].RemoveSource(kvp.Value.SourceID);
			}
			sources.Clear();
			UI.DeleteEffect(this);
		}
	}
}
