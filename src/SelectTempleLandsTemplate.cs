/// <summary>
/// Builds a one-step task in which the player picks one of eight cults (horus, neith, ptah, sokar,
/// seshat, hathor, ra, thoth) to receive temple lands. Each cult has its own activated ability, and
/// all eight follow one pattern. Its text fills a shared localized format with the cult's shrine
/// and lands phrases plus the two constants. Its condition reads the cult's Available flag. Its
/// effect creates the temple lands, sends a notification and removes this task, setting "Selected"
/// on the "RandomTempleLands" event.
/// </summary>
public class SelectTempleLandsTemplate : TaskTemplateSource
{
	/// <summary>
	/// Both values are only formatted into ability text here. Every one of the eight abilities
	/// passes the same two constants, so changing either one changes all the tooltips.
	/// </summary>
	public const int WorshipDiscount = 5;
	public const int ResourceDebuff = 20;

	public SelectTempleLandsTemplate()
	{
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template
			.Name("task_select_temple_lands_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_select_temple_lands_text", ctx.Complexity - ctx.Progress))
			.Complexity(1)
			.WithParameters(
				p =>
				{
					p.TaskIconId = "icons_cult";
					p.TaskBackgroundId = "work_green";
				})
			.AssignRule(
				p =>
				{
					p.WorkerRequired = false;
				})
			.ActivatedAbility(
				p =>
				{
					p.Name = "ability_temple_lands_horus_name";
					// The parameter is unused; the text depends only on the cult's key, so it is
					// the same in every context.
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_horus");
						var name = LocalizationManager.Get("temple_lands_of_horus");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					// The lowercase key "horus" must match across the ability name, both text
					// keys, this Cults lookup and the effect's lookups. A typo in any one of them
					// points that part at a different entry.
					p.Condition = context => GameContext.Current.Cults["horus"].Available;
					// The factory builds a fresh effect each time it is invoked, so the cult's
					// Name and IconId are read at that moment, not when the template is created.
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("horus"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["horus"].Name)),
							GameContext.Current.Cults["horus"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// Same pattern as horus, keyed by "neith". Adding or renaming a cult means
					// changing all of its key uses together.
					p.Name = "ability_temple_lands_neith_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_neith");
						var name = LocalizationManager.Get("temple_lands_of_neith");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["neith"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("neith"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["neith"].Name)),
							GameContext.Current.Cults["neith"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// The ptah ability repeats the pattern; only the key differs.
					p.Name = "ability_temple_lands_ptah_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_ptah");
						var name = LocalizationManager.Get("temple_lands_of_ptah");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["ptah"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("ptah"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["ptah"].Name)),
							GameContext.Current.Cults["ptah"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// Sokar, like every cult here, is gated only by its own Available flag, so
					// several abilities can be available at once.
					p.Name = "ability_temple_lands_sokar_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_sokar");
						var name = LocalizationManager.Get("temple_lands_of_sokar");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["sokar"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("sokar"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["sokar"].Name)),
							GameContext.Current.Cults["sokar"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// The seshat ability uses the same notification colour and removal callback as
					// the others.
					p.Name = "ability_temple_lands_seshat_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_seshat");
						var name = LocalizationManager.Get("temple_lands_of_seshat");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["seshat"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("seshat"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["seshat"].Name)),
							GameContext.Current.Cults["seshat"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// Hathor's lands phrases come from "temple_lands_to_hathor" and
					// "temple_lands_of_hathor", following the same key scheme.
					p.Name = "ability_temple_lands_hathor_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_hathor");
						var name = LocalizationManager.Get("temple_lands_of_hathor");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["hathor"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("hathor"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["hathor"].Name)),
							GameContext.Current.Cults["hathor"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					p.Name = "ability_temple_lands_ra_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_ra");
						var name = LocalizationManager.Get("temple_lands_of_ra");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["ra"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("ra"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["ra"].Name)), GameContext.Current.Cults["ra"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				})
			.ActivatedAbility(
				p =>
				{
					// Thoth is the last ability; the chain returns the finished template after it.
					p.Name = "ability_temple_lands_thoth_name";
					p.DynamicText = source =>
					{
						var shrine = LocalizationManager.Get("temple_lands_to_thoth");
						var name = LocalizationManager.Get("temple_lands_of_thoth");
						return LocalizationManager.Get("ability_temple_lands_text", shrine, name, WorshipDiscount, ResourceDebuff);
					};
					p.Condition = context => GameContext.Current.Cults["thoth"].Available;
					p.Effect = () => new CompoundEffect(
						new CreateTempleLandsEffect("thoth"),
						new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_selected_notification", LocalizationManager.Get(GameContext.Current.Cults["thoth"].Name)),
							GameContext.Current.Cults["thoth"].IconId, "menu_green"),
						new RemoveTaskEffect("task_select_temple_lands_name", (context, task) => GameContext.Current.Events["RandomTempleLands"].Set("Selected", true)));
				});
	}

	public override TaskTemplateSourceState GetState()
	{
		// The cult choice is recorded in GameContext's events and cults, not in this state object.
		return new TaskTemplateSourceState(this);
	}

	/// <summary>
	/// The state passed in is ignored, so this source restores nothing itself.
	/// </summary>
	public override void SetState(TaskTemplateSourceState state)
	{
	}
}
