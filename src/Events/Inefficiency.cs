/*
 * Update counts regions held by non-independent societies and shows an effect while there are two
 * or more. It also writes the resulting modifier to the Globals event and refreshes those regions'
 * resources whenever the modifier changes. The event ends when MenesProjects ends, at which point
 * it resets the modifier to 1 and refreshes the resources again.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
	public class Inefficiency : GameEvent
	{
		private int _controlledRegionCount;
		private bool _inRun;

		public override void Update()
		{
			var controlledCells = GC.Egypt.Cells.Values.Where(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent).ToArray();

			_controlledRegionCount = controlledCells.Length;
			bool run = _controlledRegionCount > 1;

			if (_inRun)
			{
				if (!run)
				{
					RunEnd();
				}
			}
			else
			{
				if (run)
				{
					RunBegin();
				}
			}
			_inRun = run;

			Globals globals = GC.Events["Globals"] as Globals;
			float newModifier = GetDebuffModifier();
			// The approximate comparison keeps every controlled cell from being refreshed on
			// updates where the modifier has not changed.
			if (!Mathf.Approximately(globals.InefficiencyModifier, newModifier))
			{
				globals.InefficiencyModifier = newModifier;

				for (int i = 0; i < controlledCells.Length; i++)
				{
					controlledCells[i].SocietyContext.UpdateCellResources(controlledCells[i]);
				}
			}
		}
		private void RunBegin()
		{
			UI.AddEffect(this, "icon_djed", "menu_red", "ShowEffect", LM.Get("event_inefficiency_title"));
		}
		public void ShowEffect()
		{
			// Shown as the percentage lost; for example, a modifier of 0.4 becomes 60.
			float value = 100 * (1f - GetDebuffModifier());
			UI.CreateDialog(this, LM.Get("event_inefficiency_title"), LM.Get("event_inefficiency_text", value), "unhappy-4", "top", string.Empty);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
		private void RunEnd()
		{
			UI.DeleteEffect(this);
		}
		/// <summary>
		/// additionalRegions lets a caller preview the modifier with extra regions added to the
		/// current count.
		/// </summary>
		public float GetDebuffModifier(int additionalRegions = 0)
		{
			int realRegionCount = _controlledRegionCount + additionalRegions;
			if (realRegionCount < 2)
			{
				return 1f;
			}
			
			// The integer division happens before scaling: 2 regions give 60, so 0.6; 3 give 0.4;
			// 7 give 120/7 = 17, so 0.17.
			return (120 / realRegionCount) * 0.01f;
		}
		public override bool IsEnded()
		{
			return GC.Events["MenesProjects"].IsEnd;
		}
		public override void End()
		{
			GC.Events["Globals"].Set("InefficiencyModifier", 1f);

			var controlledCells = GC.Egypt.Cells.Values.Where(x => x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent).ToArray();

			_controlledRegionCount = controlledCells.Length;
			for (int i = 0; i < controlledCells.Length; i++)
			{
				controlledCells[i].SocietyContext.UpdateCellResources(controlledCells[i]);
			}
		}
		public void OnMenesProjectsEnded()
		{
			RunEnd();
			DoEnd();
		}
	}
}
