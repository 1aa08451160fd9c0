/*
 * Short tutorial tips, each a GameEvent whose Begin puts a notification with the same Thoth icon
 * and green menu on screen; the notification names the event's ShowDialog method by the string
 * "ShowDialog", so that method must keep its name and stay public. ShowDialog shows the localized
 * text under the same title key the notification used, with the chief_teaches picture. The tips
 * that override CanWeStart hide themselves while the tutorial is on, reading the flag from
 * GC.Events["globals"]; the rest keep the base rule. Tutorial5LuxuryNotification also writes a
 * flag to the globals, so it runs once.
 */
namespace Events
{
	// Tips shown as a notification that opens the tip. The *Notification ones give the tip of the
	// guided step of the same name to players without tutorial mode; the step gives it otherwise.
	public class Tutorial1EndTurnNotification: GameEvent
	{
		// Init runs it before Calendar.Begin copies the tutorial flag into the globals.
		public override bool CanWeStart() { return !GC.IsTutorialOn; }
		/// <summary>
		/// The title key serves twice, as the notification label here and as the dialog title in
		/// ShowDialog; change both together.
		/// </summary>
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_food_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_food_title"), LM.Get("tutorial_food_text"), "chief_teaches"); }
	}

	public class Tutorial2StartExploringNotification: GameEvent
	{
		/// <summary>
		/// Unlike Tutorial1, this reads the tutorial flag from the globals, which holds it only
		/// after Calendar.Begin has copied it.
		/// </summary>
		public override bool CanWeStart() { return !GC.Events["globals"].Get<bool>("tutorial_mode"); }
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_exploring_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_exploring_title"), LM.Get("tutorial_exploring_text"), "chief_teaches"); }
	}

	public class Tutorial3PlaceWorkerNotification: GameEvent
	{
		public override bool CanWeStart() { return !GC.Events["globals"].Get<bool>("tutorial_mode"); }
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_population_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_population_title"), LM.Get("tutorial_population_text"), "chief_teaches"); }
	}

	/// <summary>
	/// LackOfLuxury tries it on every update; the flag of Tutorial5Luxury keeps it to one showing.
	/// </summary>
	public class Tutorial5LuxuryNotification: GameEvent
	{
		public override bool CanWeStart()
		{
			return !GC.Events["globals"].Get<bool>("tutorial_mode") && !GC.Events["globals"].Get<bool>("IsLuxuryTutorialCompleted");
		}

		public override void Begin()
		{
			// Set before the notification and not in ShowDialog, so the tip counts as shown even
			// if the player never opens it; CanWeStart then refuses every later try.
			GC.Events["globals"].Set("IsLuxuryTutorialCompleted", true);
			UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_luxury_title"));
		}

		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_luxury_title"), LM.Get("tutorial_luxury_text"), "chief_teaches"); }
	}

	public class Tutorial6AnimalsNotification: GameEvent
	{
		public override bool CanWeStart() { return !GC.Events["globals"].Get<bool>("tutorial_mode"); }
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_animals_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_animals_title"), LM.Get("tutorial_animals_text"), "chief_teaches"); }
	}

	public class Tutorial10Autosave: GameEvent
	{
		/// <summary>
		/// No CanWeStart override: the base GameEvent rule decides, so this tip does not check
		/// tutorial mode.
		/// </summary>
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_autosave_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_autosave_title"), LM.Get("tutorial_autosave_text"), "chief_teaches"); }
	}

	public class Tutorial10SocietyTrade: GameEvent
	{
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_society_trade_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_society_trade_title"), LM.Get("tutorial_society_trade_text"), "chief_teaches"); }
	}

	public class Tutorial12Gods: GameEvent
	{
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_gods_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_gods_title"), LM.Get("tutorial_gods_text"), "chief_teaches"); }
	}

	public class Tutorial15Rot: GameEvent
	{
		public override void Begin() { UI.AddNotification(this, "icon_thoth", "menu_green", "ShowDialog", LM.Get("tutorial_rot_title")); }
		public void ShowDialog() { UI.ShowDialog(LM.Get("tutorial_rot_title"), LM.Get("tutorial_rot_text"), "chief_teaches"); }
	}
}
