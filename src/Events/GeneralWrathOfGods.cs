/*
 * Applies a temporary authority penalty. Begin adds an event source that consumes MaatDebuff
 * authority and shows an effect, Step counts Duration down from DebuffDuration, and End removes
 * the source and posts a completion notice.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
	public class GeneralWrathOfGods : GameEvent
	{
		public static readonly int DebuffDuration = 5;

		private string _frescoHappy;
		private float _maatDebuff;

		public float MaatDebuff;

		public static float GetMaatDebuff()
		{
			// A fifth of the highest Maat cult cost, rounded down; for example, a maximum of 37
			// gives 7.
			return Mathf.FloorToInt(0.2f * GameContext.Current.GetMaxMaatCultCost());
		}
		public override void Begin()
		{
			Duration = DebuffDuration;
			bool found = GC.City.Cells.Values.Any(x => x.HasTask("houses"));
			// The closing picture depends on whether any city cell has a houses task.
			_frescoHappy = found ? "happy-4" : "happy-5";
			// Keeps the value taken at the start, so both dialogs show the amount actually
			// applied.
			_maatDebuff = MaatDebuff;
			SourceContext source = SourceContext.Create(this, "events");
			source.Consumption = _maatDebuff;
			GameContext.Current.ResourcesContext["authority"].AddSource(source);
			source.NotifySubscribers();
			UI.AddEffect(this, "icon_maat", "menu_red", "ShowEffect", LM.Get("general_wrath_of_gods_title"));
		}
		public void ShowEffect()
		{
			UI.ShowDialog(LM.Get("general_wrath_of_gods_title"), LM.Get("general_wrath_of_gods_text", _maatDebuff.ToString("0.#"), Duration), Global.GetUnhappyFresco());
		}
		public override void Step()
		{
			Duration--;
		}
		public override void End()
		{
			GameContext.Current.ResourcesContext["authority"].RemoveSource(this);
			UI.AddNotification(this, "icon_maat", "menu_green", "ShowResult", LM.Get("general_wrath_of_gods_title"));
		}
		public void ShowResult()
		{
			UI.ShowDialog(LM.Get("general_wrath_of_gods_title"), LM.Get("general_wrath_of_gods_completed", _maatDebuff.ToString("0.#")), _frescoHappy);
		}
	}
}
