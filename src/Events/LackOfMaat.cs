/*
 * Applies resource consumption and a higher evil-event chance while authority's count plus
 * production is at or below zero. RunBegin attaches a Source to every other resource and records
 * their IDs in _sources. UpdateResult then sets each source's consumption from _ancestryTypeCount,
 * adjusts Global's evil-event chance, and sets production on the authority source owned by the
 * Consumption event. RunEnd removes all of this. Discard and Recall move _ancestryTypeCount and
 * call Update, so an active shortage picks up the change at once, and then refresh the open
 * dialog.
 */
namespace Events
{
	using Newtonsoft.Json;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class LackOfMaat : GameEvent
	{
		private List<string> _sources;
		private int _dialogShowCounter;
		private int _ancestryTypeCount;
		private float _prevDebuff;
		private string _templeTarget;
		private string _cemeteryTarget;
		/// <summary>
		/// Only its Length is read, and that sets the upper bound of _ancestryTypeCount through
		/// IsButtonLocked.
		/// </summary>
		private readonly string[] _ancestryTypes =
		{
			"lack_of_maat_ancestry_type_1",
			"lack_of_maat_ancestry_type_2",
			"lack_of_maat_ancestry_type_3",
			"lack_of_maat_ancestry_type_4"
		};

		/// <summary>
		/// Share of each resource's positive production that is consumed per ancestry type; the
		/// tooltips show it as 5.
		/// </summary>
		private readonly float _resourcesModifier = 0.05f;
		/// <summary>
		/// Share of the authority source's consumption that is returned as production per ancestry
		/// type; the tooltips show it as 25.
		/// </summary>
		private readonly float _maatModifier = 0.25f;
		[JsonIgnore]
		private SourceContext _maatGlobalSource { get { return GC.ResourcesContext["authority"].GetSourceById(GC.Events["Consumption"].ModelID); } }
		private bool _active;

		public override void Update()
		{
			// run is true when there is no shortage, so _active holds its negation. RunBegin fires
			// on the first call where authority is at or below zero, and UpdateResult only runs
			// from the next call on.
			bool run = GC.ResourcesContext["authority"].Count + GC.ResourcesContext["authority"].Production > 0;

			if (_active)
			{
				if (run)
					RunEnd();
				else
					UpdateResult();
			}
			else if (!run)
				RunBegin();

			_active = !run;
		}

		private void UpdateResult()
		{
			var effect = GetEffect();

			foreach (var item in _sources)
			{
				var source = GC.ResourcesContext[item].GetSourceById(ModelID);
				// With three types discarded the effect is 0.15, so a resource with
				// PositiveProduction 40 gets Consumption 6 from this event.
				source.Consumption = GC.ResourcesContext[item].PositiveProduction * effect;
			}

			var debuf = GetEventsDebuff();
			// The chance is added rather than set, so the previous contribution is taken back
			// before the new one is added. This keeps this event's share equal to the latest
			// debuff.
			if (_prevDebuff > 0)
				Global.AddExtraChanceToRunEvilEvents(-_prevDebuff);
			Global.AddExtraChanceToRunEvilEvents(debuf);
			_prevDebuff = debuf;

			// With _ancestryTypeCount 2, the authority source gets production equal to half its
			// own consumption (2 * 0.25). With a count of 0 it gets none.
			_maatGlobalSource.Production = _maatGlobalSource.Consumption * _ancestryTypeCount * _maatModifier;
		}

		public override bool IsEnded()
		{
			return false;
		}

		private void RunEnd()
		{
			UI.DeleteEffect(this);

			foreach (var item in _sources)
			{
				GC.ResourcesContext[item].RemoveSource(this);
			}

			_sources.Clear();
			// Subtracts the last value that was added and resets _prevDebuff, so UpdateResult
			// does not subtract it again on the next active update.
			Global.AddExtraChanceToRunEvilEvents(-_prevDebuff);
			_prevDebuff = 0;

			_maatGlobalSource.Production = 0;
			_ancestryTypeCount = 0;
		}
		
		private void RunBegin()
		{
			UI.AddEffect(this, "icon_maat", "menu_red", "ShowEffect", LM.Get("lack_of_maat_title"));
			
			if (GC.IsTutorialOn && _dialogShowCounter == 0)
			{
				PlaySoundInQueue(EventSoundType.Negative);
				ShowEffect();
			}
			
			// Rebuilt on every start. Authority is skipped, so the resource whose shortage
			// triggers the event gets no Source from it.
			_sources = new List<string>();
			
			for (var i = 0; i < GC.ResourcesContext.Resources.Count; i++)
			{
				if (GC.ResourcesContext.Resources[i].ID == "authority")
					continue;
					
				var source = new Source(this, "events");
				GC.ResourcesContext.Resources[i].AddSource(source);
				_sources.Add(GC.ResourcesContext.Resources[i].ID);
			}
		}
		
		public void ShowEffect()
		{
			_dialogShowCounter++;
			var isCemetery = GC.City.Cells.Values.Any(x => x.HasTask("cemetery"));
			var wonder = GC.City.Cells.Values.Any(x => x.AssignedTasks.Any(y => y.IsWonder)) ||
				GC.Egypt.Cells.Values.Any(x => x.AssignedTasks.Any(y => y.IsWonder));
			// Uses unhappy-4 if any city cell has a cemetery task, or any city or Egypt cell holds
			// a wonder task; otherwise unhappy-5.
			var picture = isCemetery || wonder ? "unhappy-4" : "unhappy-5";
			// Created with empty text because SetDialogText fills it next; Discard and Recall call
			// the same method to refresh the text.
			UI.CreateDialog(this, LM.Get("lack_of_maat_title"), string.Empty, picture);

			SetDialogText();

			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
			AncestorsOblivion startPreparationModel = (AncestorsOblivion)GC.Events["AncestorsOblivion"];
			UI.AddButton(LM.Get("event_ancestors_oblivion_button_start_text"), startPreparationModel.GetButtonTooltipText(), "RunAncestorsOblivion", true, !startPreparationModel.CanWeStart());

			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		public void RunAncestorsOblivion()
		{
			GC.RunEvent("AncestorsOblivion");
		}
		
		public void ShowHelp()
		{
			UI.CreateDialog(this, LM.Get("lack_of_maat_warning_help_title"),
				LM.Get("lack_of_maat_warning_help_text"), "priests_offering_dead");
			
			var lockTarget = !FindCemeteryTarget();
			var tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_maat_warning_help_cemetery_tooltip");
			UI.AddButton(LM.Get("lack_of_maat_warning_help_cemetery_text"), tooltipTarget, "ShowCemetery", true, lockTarget);
			
			lockTarget = !FindTempleTarget();
			tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_maat_warning_help_temple_tooltip");
			UI.AddButton(LM.Get("lack_of_maat_warning_help_temple_text"), tooltipTarget, "ShowTemple", true, lockTarget);

			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
				"ShowEffect");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		private bool FindTempleTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_houses_name")
			);
			_templeTarget = effectTarget != null ? effectTarget.ID : null;
			return _templeTarget != null;
		}
		
		public void ShowTemple()
		{
			if (_templeTarget != null)
			{
				UI.MoveCameraTo(GC.GetCell(_templeTarget));
			}
		}
		
		private bool FindCemeteryTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_cemetery_name")
			);
			_cemeteryTarget = effectTarget != null ? effectTarget.ID : null;
			return _cemeteryTarget != null;
		}
		
		public void ShowCemetery()
		{
			if (_cemeteryTarget != null)
			{
				UI.MoveCameraTo(GC.GetCell(_cemeteryTarget));
			}
		}
		
		public void Discard()
		{
			_ancestryTypeCount++;
			// While the shortage is active, Update runs UpdateResult, so the new count changes
			// consumption and authority production before the texts and locks are refreshed.
			Update();
			SetDialogText();
			SetButtonTooltip(0);
			UI.SetButtonLocked(0, IsButtonLocked(0));
			SetButtonTooltip(1);
			UI.SetButtonLocked(1, IsButtonLocked(1));
		}
		
		public void Recall()
		{
			_ancestryTypeCount--;
			Update();
			SetDialogText();
			SetButtonTooltip(0);
			UI.SetButtonLocked(0, IsButtonLocked(0));
			SetButtonTooltip(1);
			UI.SetButtonLocked(1, IsButtonLocked(1));
		}
		
		private void SetButtonTooltip(int index)
		{
			if (index == 0)
			{
				if (IsButtonLocked(0))
				{
					UI.SetButtonTooltip(0, LM.Get("lack_of_maat_button_discard_tooltip_locked"));
				}
				else
				{
					// The cost shows as minus 100 * 0.25 and the resource change as minus 5.
					// Recall below shows the same figures with the opposite sign.
					var maatCost = LM.Get("ancestry_cost", "-" + (100 * _maatModifier));
					var allResourcesModifier = _resourcesModifier * 100;
					var globalDebuff = LM.Get("lack_of_maat_resources_debuff", -allResourcesModifier);
					UI.SetButtonTooltip(0, LM.Get("lack_of_maat_button_discard_tooltip", maatCost, globalDebuff));
				}
			}
			else
			{
				if (IsButtonLocked(1))
				{
					UI.SetButtonTooltip(1, LM.Get("lack_of_maat_button_recall_tooltip_locked"));
				}
				else
				{
					var maatCost = LM.Get("ancestry_cost", "+" + (100 * _maatModifier));
					var allResourcesModifier = _resourcesModifier * 100;
					var globalDebuff = LM.Get("lack_of_maat_resources_buff", allResourcesModifier);
					UI.SetButtonTooltip(1, LM.Get("lack_of_maat_button_recall_tooltip", maatCost, globalDebuff));
				}
			}
		}
		
		private bool IsButtonLocked(int index)
		{
			// Discard locks at 4, the length of _ancestryTypes, and Recall locks at 0, which holds
			// the count within 0 to 4 from the dialog.
			if (index == 0)
				return _ancestryTypeCount == _ancestryTypes.Length;
			else
				return _ancestryTypeCount == 0;
		}
		
		private void SetDialogText()
		{
			// The percentage is floored, so the clamped minimum of 0.1 shows as +10.
			var epidemicMultiplier = Mathf.FloorToInt(GetEventsDebuff() * 100);
			
			var chance = LM.Get("bad_events_chance", "+" + epidemicMultiplier);
			var playerScore = string.Empty;
			UI.SetDialogText(LM.Get("lack_of_maat_text", chance, playerScore));
		}
		
		private float GetEventsDebuff()
		{
			// Clamped to the range 0.1 to 1.0, so even a zero or positive authority production
			// still yields 0.1.
			var effect = -GC.ResourcesContext["authority"].Production / GC.Population / 3;
			return Mathf.Clamp(effect, 0.1f, 1.0f);
		}

		private float GetEffect()
		{
			// Rises by 0.05 per type. With the count capped at 4 it reaches at most 0.2, below the
			// clamp's upper bound of 1.
			return Mathf.Clamp(_resourcesModifier * _ancestryTypeCount, 0, 1f);
		}
	}
}
