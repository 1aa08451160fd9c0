/*
 * Defines a disease task with complexity 5 and infectiousness and lethality characteristics. It
 * can be placed only on explored cells that lack it and are not river or pure-water cells. Each
 * turn, two triggered abilities roll against those characteristics: one spreads the disease to
 * nearby populated cells, the other kills a worker unless a cure task is present. Cure and
 * quarantine both need a worker on the cell. The Egypt flag and the quarantine loss are read live
 * from the RandomEpidemic event, so there is nothing to save.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class DiseaseTaskTemplate : TaskTemplateSource {
	public const float QuarantineChance = 0.8f;
	/// <summary>
	/// Read from the event on every access rather than stored, and marked JsonIgnore so they stay
	/// out of serialization.
	/// </summary>
	[JsonIgnore] public int QuarantineWorkersLost => (GameContext.Current.Events["RandomEpidemic"] as Events.RandomEpidemic).QuarantineWorkersLost;
	[JsonIgnore] public bool EgyptEpidemic => (GameContext.Current.Events["RandomEpidemic"] as Events.RandomEpidemic).EgyptEpidemic;

	public override TaskTemplate CreateTemplate() {
		return Template.Name("task_disease_name")
				.Complexity(5)
				.Characteristics(CharacteristicType.Infectiousness, CharacteristicType.Lethality)
				.DynamicText((ctx, cell) => {

					var diseaseText = LocalizationManager.Get("task_disease_text",
							EgyptEpidemic
								? LocalizationManager.Get("task_disease_egypt_text", 5f)
								: string.Empty, ctx.GetCharacteristic(CharacteristicType.Lethality).ToString("0.#"),
							ctx.GetCharacteristic(CharacteristicType.Infectiousness).ToString("0.#"),
							ctx.Complexity - ctx.Progress);
					return diseaseText;
				})
				.AssignRule(p => {
					p.WorkerRequired = false;
					p.Condition = (task, cell) =>
						cell.IsExplored && !cell.HasTask("task_disease_name") && cell.CellLandscape.ID != "h_river" && cell.CellLandType.ID != "e_purewater";
				})
				.WithParameters(p => {
					p.CancelableWhenEmpty = false;
					p.TaskIconId = "icon_epidemic";
					p.TaskBackgroundId = "work_red";
					p.CalsatroId = "epidemic";
				})
				.TriggeredAbility(p => {
					p.Text = "Распространение болезни";
					p.Condition = context => {
						// This guard ensures FindTask below only runs on a cell that actually has
						// the disease.
						if(!context.HasTask("task_disease_name")) {
							return false;
						}
						// The roll must fall below infectiousness, so infectiousness 30 succeeds
						// only when the roll is under 30.
						return
							Global.Random(0, 101) <
							context.FindTask("task_disease_name")
								.GetCharacteristic(CharacteristicType.Infectiousness);
					};
					// Connected cells are resolved in the Egypt map or the city map depending on
					// the epidemic flag. Cells are kept only if they are uncontrolled-free (no
					// society, or a controlled one), explored, have workers, and are not river,
					// sea or pure water.
					p.TargetSelector.From(cell =>
						GameContext.Current.GetConnectedCells(cell.ID, 2)
							.Select(x => EgyptEpidemic ? GameContext.Current.Egypt.Cells[x.Key] : GameContext.Current.City.Cells[x.Key])
							.Where(x =>
								(!x.HasSociety || x.SocietyContext.ControlType == SocietyControlType.Controlled) &&
								(x.IsExplored && x.WorkersCount > 0 && x.CellLandscape.ID != "h_river" &&
								 x.CellLandscape.ID != "landscape_sea" && x.CellLandType.ID != "e_purewater") && x.CellLandType.ID != "land_sea")
							.Cast<ITarget>());
					// Skips targets that already carry the disease, so spreading never stacks a
					// second disease task on a cell.
					p.TargetSelector.ForEffect(trg => trg.Has.NoTask("task_disease_name"));
					p.Effect = () => new SpreadDiseaseEffect();
					p.AddTimingRule(new DefaultExpiredEveryTurn());
				})
				.TriggeredAbility(p => {
					p.Text = "Смерть рабочих от болезни";
					// The && order means FindTask only runs once the disease is known to be
					// present, and an active cure task blocks deaths entirely.
					p.Condition = context =>
						!context.HasTask("task_cure_disease_name") && context.HasTask("task_disease_name") && context.WorkersCount > 0 &&
						Global.Random(0, 101) <
						context.FindTask("task_disease_name")
							.GetCharacteristic(CharacteristicType.Lethality);
					p.Effect = () => new DestroyWorkerEffect(1, true, false, false,
						LocalizationManager.Get("kill_disease_effect"),
						"icon_egyptian_man", "menu_red");
					p.AddTimingRule(new DefaultExpiredEveryTurn());
				})
				.ActivatedAbility(p => {
					p.Name = "ability_cure_epidemic";
					p.Text = "Вылечить болезнь";
					p.DynamicText = context => {
						// The shown chance comes from CureDiseaseTaskTemplate.HealChance and is
						// colored by its value; the last argument is the remaining turns.
						var cure = CureDiseaseTaskTemplate.HealChance;
						var color = Global.GetColorByValue(cure, true);
						var diseaseStateEliminate = LocalizationManager.Get("ability_cure_disease_text",
							color, cure, context.Task.Complexity - context.Task.Progress);
						return diseaseStateEliminate;
					};
					p.Effect = () => new CureDiseaseEffect();
					p.Condition = context => context.WorkersCount > 0;
				})
				.ActivatedAbility(p => {
					p.Name = "ability_warrior_stand";
					p.Text = "Карантин";
					p.DynamicText =
						context => LocalizationManager.Get("ability_quarantine_disease_text", QuarantineChance * 100f, QuarantineWorkersLost);
					// The worker and the population loss are always paid. Only after that is the
					// 80% roll made, so a failed quarantine still costs them.
					p.Effect = () => new ActionOnResolveEffect(ctx => {
						ctx.InvokeKilled(null);
						ctx.RemoveWorker();
						GameContext.Current.Population -= QuarantineWorkersLost;
						if(UnityEngine.Random.value < QuarantineChance) {
							var diseaseTask = ctx.FindTask("task_disease_name");
							// The disease may already be gone by the time the effect resolves,
							// hence the null check before cancelling.
							if(diseaseTask != null) {
								ctx.CancelTask(diseaseTask, false, true);
								UserInterfaceProvider.AddNotification(ctx, "icon_epidemic",
									"menu_green", string.Empty,
									LocalizationManager.Get("cure_disease_effect"), 1, true);
							}
						}
					});
					p.Condition = context => context.WorkersCount > 0;
				});
	}

	/// <summary>
	/// Takes 30% of the society population, or of the region population when the cell has no
	/// society, rounded; e.g. 20 gives 6.
	/// </summary>
	private static int GetPopulationDebuff(CellContext cell) {
		if(cell.HasSociety) {
			return Mathf.RoundToInt(cell.SocietyContext.Population * 0.3f);
		}
		return Mathf.RoundToInt(Global.GetRegionPopulation(cell.ID) * 0.3f);
	}
	
	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this);
	}

	public override void SetState(TaskTemplateSourceState state) {}
}
