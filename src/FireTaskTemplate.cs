/*
 * Defines an endless fire task whose triggered ability runs the RandomFireExecute event on the
 * burning cell. The chance constants appear in the task text. An activated ability starts an
 * ExtinguishFireEffect with ChanceFightFire, and it is offered only while no extinguishing task is
 * assigned. No state is kept.
 */
using System.Linq;

public class FireTaskTemplate : TaskTemplateSource {
	public const string TaskName = "task_fire_name";
	/// <summary>
	/// These values feed the displayed text, and ChanceFightFire also feeds the extinguish effect,
	/// so changing one changes both.
	/// </summary>
	public static readonly int ChancePropagation = 25;
	public static readonly int ChanceDamage = 25;
	public static readonly int ChanceKillWorker = 10;
	public static readonly int ChanceDamping = 15;
	public static readonly int ChanceFightFire = 25;

	public override TaskTemplate CreateTemplate() {
		return Template.Name(TaskName)
			.DynamicText((ctx, cell) =>
				LocalizationManager.Get("task_fire_text", ChancePropagation, ChanceDamage, ChanceKillWorker,
					ChanceDamping))
			.WithParameters(p => {
				p.TaskIconId = "icon_fire";
				p.TaskBackgroundId = "work_red";
				p.Endless = true;
			})
			.AssignRule(p => {
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p => {
				p.Text = "Событияе разрушения и пр.";
				// The resolved cell is passed to the event as its argument.
				p.Effect = () => new ActionOnResolveEffect(cell =>
					GameContext.Current.RunEvent("RandomFireExecute", cell));
				p.AddTimingRule(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility(p => {
				p.Name = "ability_fire_fight_name";
				p.Text = LocalizationManager.Get("task_fire_fight_text", ChanceFightFire);
				// All() is true on an empty list, so the ability is available when nothing is
				// assigned and hidden while an extinguish task is running.
				p.Condition = context => context.AssignedTasks.All(x => x.Name != "task_extinguish_fire_name");
				p.Effect = () => new ExtinguishFireEffect(ChanceFightFire);
			});
	}
	
	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state) {}
}
