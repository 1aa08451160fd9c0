/*
 * Builds a repair task for an item damaged by a robbery event. The constructor picks a worker
 * animation from the item type: improvements and strategic resources look it up in the current
 * game context, tombs use a fixed id, and any other type falls back to a default. The dynamic text
 * shows the repair costs, the turns left and a locked label when the stockpile cannot cover the
 * costs. Its ability notifies, applies a productivity modifier derived from
 * DespoiledTaskTemplate.ProductuonDebuff and removes "task_despoile_name". All five fields are
 * saved and restored.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RepairRobberedHouseTaskTemplate: TaskTemplateSource
{
	  public RepairRobberedHouseTaskTemplate(string improvementId, string localizedBuildingName,
	                                         Dictionary<string, float> repairCosts, int robberedItemType)
	  {
	    _improvementId = improvementId;
	    _robberedItemType = robberedItemType;
	    _robberedItemLocalizedName = localizedBuildingName;
	    _repairCosts = repairCosts;

	    // The stored int is cast to the enum, so a value with no named case takes the default
	    // animation.
	    switch ((Events.RandomCriminals.RobberedItemType)_robberedItemType) {
			case Events.RandomCriminals.RobberedItemType.Improvement:
				// Both lookups happen at construction, so the improvement id must already exist in
				// the matching game-context table.
				_workerAnimation = GameContext.Current.Improvements [_improvementId].ProgressAnimationId;
				break;
			case Events.RandomCriminals.RobberedItemType.Tomb:
				_workerAnimation = "work_man_tomb_builder";
				break;
			case Events.RandomCriminals.RobberedItemType.StrategicResource:
				_workerAnimation = GameContext.Current.StrategicImprovements [_improvementId].WorkerAnimationId;
				break;
			default:
				_workerAnimation = "work_man_building";
				break;
	    }
  	}

	  public override TaskTemplate CreateTemplate()
	  {
	    return Template
	      .Name("ability_despoiled_repair_inprogress_name")
	      .DynamicText((ctx, cell) => LocalizationManager.Get("ability_despoiled_repair_inprogress_text",
	                                                          _robberedItemLocalizedName,
	                                                          Events.RandomCriminals.IsEgyptMapEvent ?
	                                                            LocalizationManager.Get("ability_despoiled_repair_inprogress_description_egypt_text") :
	                                                            LocalizationManager.Get("ability_despoiled_repair_inprogress_description_city_text"),
	                                                          DespoiledTaskTemplate.GetRepairCostText(_repairCosts),
	                                                          Global.GetTurnsLeftString(ctx),
	                                                          HasResources() ? string.Empty : LocalizationManager.Get("random_pharaoh_button_text_locked")
                  ))
	      .WithParameters(p =>
	        {
	          p.TaskEffect = true;
	          p.CancelableWhenEmpty = true;
	          p.TaskIconId = "icon_building";
	          p.TaskBackgroundId = "work_gold";
	          p.WorkerAnimationId = _workerAnimation;
	        })
	      .TriggeredAbility(t => {
	        t.Effect = () => new CompoundEffect(
	                            new SendNotificationEffect(
	                            LocalizationManager.Get("notification_despoiled_repaired_text", _robberedItemLocalizedName),
	                            "icon_building", "menu_green"
	                            ),
	                            new ChangeCellProductivityModifier(Mathf.RoundToInt(DespoiledTaskTemplate.ProductuonDebuff * 100)),
	                            new RemoveTaskEffect("task_despoile_name")
	                            );
	        }
	      );
	  }

	  public override TaskTemplateSourceState GetState()
	  {
	    return new TaskTemplateSourceState(this)
	    {
	      Variables =
	        {
	          {"_improvementId", _improvementId},
	          {"_isImprovement", _robberedItemType},
	          {"_robberedItemLocalizedName", _robberedItemLocalizedName},
	          {"_repairCosts", _repairCosts},
	          {"_workerAnimation",_workerAnimation}
	        }
	      };
	  }

	  public override void SetState(TaskTemplateSourceState state)
	  {
	    _improvementId = (string)state.Variables["_improvementId"];
	    _robberedItemType = Convert.ToInt32(state.Variables["_isImprovement"]);
	    _robberedItemLocalizedName = (string)state.Variables["_robberedItemLocalizedName"];
	    _repairCosts = (Dictionary<string, float>)state.Variables["_repairCosts"];
	    // The animation is restored directly rather than recomputed, so SetState does no
	    // game-context lookup.
	    _workerAnimation = (string)state.Variables ["_workerAnimation"];
	  }

		/// <summary>
		/// Returns false as soon as any cost exceeds the current stock of its resource. For
		/// example, 5 in stock against a cost of 8 gives -3, so the result is false. Equal amounts
		/// pass, and an empty cost dictionary returns true.
		/// </summary>
		private bool HasResources()
	  {
			foreach (KeyValuePair<string, float> pair in _repairCosts)
			{
					if (GameContext.Current.ResourcesContext[pair.Key].Count - pair.Value < 0)
					{
						return false;
					}
			}
			return true;
	  }

	  private string _improvementId;
	  private string _robberedItemLocalizedName;
	  private string _workerAnimation;
	  private int _robberedItemType;
	  private Dictionary<string, float> _repairCosts;
	}
