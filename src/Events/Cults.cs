/*
 * Worship events for three cults. Each one changes a resource source identified by the event's
 * ModelID. Hapi sets a food production multiplier for a duration and resets it to 1 on End. Hathor
 * adds flat food production once and has no End or Step of its own. Bastet adds an "events" source
 * to every resource for a duration. Its Update uses those sources to offset part of the negative
 * "events" production.
 */
using System;
using Events;
using Newtonsoft.Json;
using UnityEngine;


namespace Events
{
	public class HapiCult : GameEvent
	{
		[JsonIgnore] private CultContext _cult => GC.Cults["hapi"];

		public override void Begin()
		{
			Duration = Global.HapiWorshipDuration;

			SourceContext source = GC.ResourcesContext["food"].GetSourceById(ModelID);
			// An existing source is reused, so re-running the event reassigns the multiplier
			// instead of adding a second source.
			if (source == null)
			{
				source = SourceContext.Create(this, "blessing");
				GameContext.Current.ResourcesContext["food"].AddSource(source);
			}

			// Assigned, not added: a bonus of 20 gives 1.2 whether or not the cult was worshipped
			// before.
			source.GlobalProdBuff = 1f + 0.01f * Global.HapiFoodBonus;

			UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_hapi_event_title"));
			GC.Events["globals"].Set("TutorialCultWorshipped", true);
		}

		public void ShowEffect()
		{
			string bonus = LM.Get("cult_hapi_bonus_event", Global.HapiFoodBonus);
			UI.ShowDialog(LM.Get("cult_hapi_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_hapi", "left");
		}

		public override void Step()
		{
			Duration--;
		}

		public override void End()
		{
			var source = GC.ResourcesContext["food"].GetSourceById(ModelID);
			if (source != null)
				source.GlobalProdBuff = 1f;

			// A positive Duration means the event ended early, so the effect is only removed. At
			// 0, the player is told that the worship ran out.
			if (Duration > 0)
				UI.DeleteEffect(this);
			else
				UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_hapi_event_title")));
		}
	}


	public class HathorCult : GameEvent
	{
		[JsonIgnore] private CultContext _cult => GC.Cults["hathor"];

		private string _bonus;

		public override void Begin()
		{
			SourceContext source = GC.ResourcesContext["food"].GetSourceById(ModelID);

			if (source == null)
			{
				source = SourceContext.Create(this, "blessing");
				GameContext.Current.ResourcesContext["food"].AddSource(source);
			}

			// Unlike Hapi, the bonus is added, so each run of the event raises food production
			// again.
			source.Production += Global.HathorFoodBonus;
			source.NotifySubscribers();

			// Stored for ShowDialog, which the notification calls by name.
			_bonus = LM.Get("cult_hathor_bonus_view", Global.HathorFoodBonus.ToString("0.#"));
			string notifyBonus = LM.Get("cult_hathor_bonus_view_notification", Global.HathorFoodBonus.ToString("0.#"));
			UI.AddNotification(this, _cult.IconId, "menu_green", "ShowDialog", LM.Get("cult_blessed_notification", LM.Get(_cult.Name), notifyBonus));
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("cult_hathor_event_title"), LM.Get(_cult.LongDescription) + "\n\n" + _bonus, "cult_hathor", "left");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
	}

	public class BastetCult : GameEvent
	{
		[JsonIgnore] private CultContext _cult => GC.Cults["bastet"];

		public override void Begin()
		{
			Duration = Global.BastetDuration;

			// One source per resource. Update and End rely on each one existing.
			foreach (ResourceContext res in GC.ResourcesContext.Resources)
				GC.ResourcesContext[res.ID].AddSource(new Source(ModelID, "events"));

			UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_bastet_event_title"));
		}

		public void ShowEffect()
		{
			string bonus = LM.Get("cult_bastet_bonus_view", Global.BastetBonus, Global.BastetDuration);
			UI.CreateDialog(this, LM.Get("cult_bastet_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_sekhmet", "left");
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		public override void Step()
		{
			Duration--;
		}

		public override void Update()
		{
			float coef = 0.01f * Global.BastetBonus;

			foreach (ResourceContext res in GC.ResourcesContext.Resources)
			{
				SourceContext source = GC.ResourcesContext[res.ID].GetSourceById(ModelID);
				// Reset on every Update, then rebuilt from the current negative "events"
				// production.
				source.Production = 0f;
				float cult_source_prod = GC.ResourcesContext[res.ID].GetProductivityForSource("events");

				// Add back negative source's production with coef
				if (cult_source_prod < 0)
					source.Production = cult_source_prod * -coef;
			}
		}

		public override void End()
		{
			foreach (ResourceContext res in GC.ResourcesContext.Resources)
				GC.ResourcesContext[res.ID].RemoveSource(ModelID);

			if (Duration > 0)
				UI.DeleteEffect(this);
			else
				UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_bastet_event_title")));
		}
	}
}
