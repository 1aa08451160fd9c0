/*
 * Defines an endless, workerless task tied to one cult, whose id picks the localized wording and
 * the icons. While assigned, the task lowers cell productivity by 20. The refuse ability gives
 * those 20 back, notifies the player and removes the task. The removal callback then raises the
 * cult's worship discount multiplier and runs the general wrath-of-gods event. The cult id is the
 * only state.
 */
using Facebook.Unity;

public class TempleLandsTaskTemplate : TaskTemplateSource {
	/// <summary>
	/// Must be a key of GameContext.Current.Cults, since the icon lookups index that collection
	/// with it.
	/// </summary>
	private string _cultId;

	public TempleLandsTaskTemplate(string cultId) {
		_cultId = cultId;
	}

	public override TaskTemplate CreateTemplate(){

		return TaskTemplateSource.Template.Name("task_temple_lands_name")
			.DynamicText((ctx, cell) => LocalizationManager.Get("task_temple_lands_text", LocalizationManager.Get("temple_lands_of_" + _cultId), LocalizationManager.Get("temple_lands_to_" + _cultId), 5, 20))
			.WithParameters((TaskParameters p) => {
				p.Endless = true;
                p.TaskIconId = GameContext.Current.Cults[_cultId].IconId;
                p.TaskBackgroundId = "work_green";
			})
			.AssignRule((TaskAssignRule.Parameters p) => p.WorkerRequired = false)
			.TriggeredAbility((TriggeredAbilityParameters p) => {
				// Paired with ChangeCellProductivityModifier(20) in the refuse effect; change both
				// together or the cell keeps a net shift.
				p.Effect = () => new ChangeCellProductivityModifier(-20);
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility((ActivatedAbilityParameters p) => {
				p.Name = "ability_temple_lands_refuse_name";
				p.DynamicText = source => {
					var maatDebuff = Events.GeneralWrathOfGods.GetMaatDebuff().ToString("0.#");
					var debuffDuration = Events.GeneralWrathOfGods.DebuffDuration;
					return LocalizationManager.Get("ability_temple_lands_refuse_text", 
						LocalizationManager.Get("temple_lands_of_" + _cultId),
						maatDebuff, 5, 20, debuffDuration
					);
				};
				p.Effect = () => new CompoundEffect(
					new ChangeCellProductivityModifier(20), 
					new SendNotificationEffect(LocalizationManager.Get("task_temple_lands_removed_notification", LocalizationManager.Get(GameContext.Current.Cults["horus"].Name)), GameContext.Current.Cults[_cultId].IconId, "menu_red"),
					new RemoveTaskEffect("task_temple_lands_name", (context, taskContext) => {
						// Multiplies rather than sets, so each removal compounds on the factor
						// left by earlier ones.
						GameContext.Current.Cults[_cultId].WorshipDiscount.MultiplyModifier *= 1.0526316f;
						GameContext.Current.RunEvent(typeof(Events.GeneralWrathOfGods).Name);
					})
				);
			});
	}

	public override TaskTemplateSourceState GetState(){
		return new TaskTemplateSourceState(this) {
			Variables = {
				["_cultId"] = _cultId
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state){
		// Reads the same "_cultId" key that GetState writes, so the two names must match.
		_cultId = (string) state.Variables["_cultId"];
	}
}
