/*
 * Marks a cell whose building was robbed. While the task is present it halves productivity. It
 * offers a repair ability that can be used only when every repair cost is affordable, and that
 * ability starts a RepairRobberedHouseEffect with the stored costs, names, item type and time.
 * GetRepairCostText turns the cost dictionary into the cost line shown in the ability text. The
 * five fields are the state persisted through GetState and SetState.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class DespoiledTaskTemplate: TaskTemplateSource {
	private Dictionary<string, float> _repairCosts;

	private string _robberedItemNameKey;
	private string _robberedItemName;
	private int _robberedItemType;
	private int _repairTime;
	public static readonly float ProductuonDebuff = 0.5f;

	public DespoiledTaskTemplate(Dictionary<string, float> repairCosts, string improvementId, string localizedBuildingName,
		int robberedItemType, int repairTime) {
		_repairCosts = repairCosts;
		_robberedItemNameKey = improvementId;
		_robberedItemName = localizedBuildingName;
		_robberedItemType = robberedItemType;
		_repairTime = repairTime;
	}

	/// <summary>
	/// Appends one "-amount &lt;icon=…/&gt;" chunk for each cost, in dictionary order, with the
	/// icon looked up by resource key. An empty dictionary passes an empty string to the localized
	/// template.
	/// </summary>
	public static string GetRepairCostText(Dictionary<string, float> repairCosts) {
		var resources = new StringBuilder();
		foreach(var cost in repairCosts) {
			resources.Append(String.Format("-{0} <icon={1}/> ", MathUtility.UnsignedToFloor(cost.Value, 10f), Consts.Resource.ResourceToIcon[cost.Key]));
		}
		return LocalizationManager.Get("ability_despoiled_repair_cost_text", resources.ToString());
	}

	public override TaskTemplate CreateTemplate() {
		return Template.Name("task_despoile_name")
			.Text(LocalizationManager.Get("task_despoiled_text", _robberedItemName, ProductuonDebuff * 100f))
			.WithParameters(p => {
				p.CancelableWhenEmpty = false;
				p.Endless = true;
				p.TaskIconId = "icon_despoiled";
				p.TaskBackgroundId = "work_red";
			})
			.AssignRule(p => {
				p.WorkerRequired = false;
			})
			.TriggeredAbility(p => {
				// ProductuonDebuff 0.5 × 100 = 50 rounds to 50, giving a -50 modifier, which
				// matches the 50 shown in the task text.
				p.Effect = () => new ChangeCellProductivityModifier(-Mathf.RoundToInt(ProductuonDebuff * 100f));
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility(p => {
				p.Name = "ability_despoiled_repair_name";
				// The condition and the locked suffix in the text both call HasResources, so the
				// button state and its text agree each time they are evaluated.
				p.Condition = ctx => HasResources();
				// The text is rebuilt on every request, so the Egypt or city description and the
				// locked suffix follow the current event and stock.
				p.DynamicText = source => LocalizationManager.Get("ability_despoiled_repair_start_text", _robberedItemName,
					Events.RandomCriminals.IsEgyptMapEvent
						? LocalizationManager.Get("ability_despoiled_repair_start_description_egypt_text")
						: LocalizationManager.Get("ability_despoiled_repair_start_description_city_text"), GetRepairCostText(_repairCosts),
					_repairTime, HasResources() ? String.Empty : LocalizationManager.Get("random_pharaoh_button_text_locked"));
				p.Effect = () => new RepairRobberedHouseEffect(_robberedItemNameKey, _robberedItemName, _repairCosts, _robberedItemType,
					_repairTime);
			});
	}

	/// <summary>
	/// Only checks affordability and spends nothing. It returns false at the first resource whose
	/// count minus cost is negative. Holding 10 with a cost of 10 gives 0 and passes, and an empty
	/// cost dictionary returns true.
	/// </summary>
	private bool HasResources() {
		foreach(var cost in _repairCosts) {
			if(GameContext.Current.ResourcesContext[cost.Key].Count - cost.Value < 0) {
				return false;
			}
		}
		return true;
	}

	public override TaskTemplateSourceState GetState() {
		return new TaskTemplateSourceState(this) {
			Variables = {
				["_repairCosts"] = _repairCosts,
				["_robberedItemNameKey"] = _robberedItemNameKey,
				["_robberedItemName"] = _robberedItemName,
				["_isImprovement"] = _robberedItemType,
				["_repairTime"] = _repairTime
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state) {
		// The direct cast requires the stored object to be a Dictionary<string, float>; anything
		// else throws InvalidCastException.
		_repairCosts = (Dictionary<string, float>)state.Variables["_repairCosts"];
		_robberedItemNameKey = (string)state.Variables["_robberedItemNameKey"];
		_robberedItemName = (string)state.Variables["_robberedItemName"];
		_robberedItemType = Convert.ToInt32(state.Variables["_isImprovement"]);
		_repairTime = Convert.ToInt32(state.Variables["_repairTime"]);
	}
}
