/*
 * Tracks a luxury shortage from the first dynasty on. Each Update works out again whether the
 * shortage applies. It then compares that result with _activated from the previous call to run
 * RunBegin, RunUpdate or RunEnd. While the shortage is active, Global's extra corruption chance is
 * kept at GetEventDebuff, and it is reset to 0 when the shortage ends. The dialog methods are
 * passed to UI by name.
 */
namespace Events
{
	using System;
	using System.Linq;
	using UnityEngine;
	
	public class LackOfLuxury : GameEvent
	{
		private string _target;
		private bool _activated;
		private int _dialogShowCounter;
		
		public LackOfLuxury()
		{
		}
		
		public override bool IsEnded()
		{
			return false;
		}
		
		public override void Update()
		{
			// Needs luxury to be falling and the count plus production to be at or below zero. For
			// example, Count 3 with Production -5 gives -2 and activates the event, while Count 6
			// gives 1 and does not.
			var canRun = GC.CurrentDynasty >= 1 &&
				GC.ResourcesContext["luxury"].Production < 0 &&
				GC.ResourcesContext["luxury"].Count + GC.ResourcesContext["luxury"].Production <= 0;

			if (_activated)
			{
				if (canRun)
				{
					RunUpdate();
				}
				else
				{
					RunEnd();
				}
			}
			else if (canRun)
			{
				RunBegin();
			}

			_activated = canRun;
		}
		
		private void RunBegin()
		{
			UI.AddEffect(this, "icon_luxury", "menu_red", "ShowEffect",
				LM.Get("lack_of_luxury_title"));

			// The dialog opens by itself only in tutorial mode, and only before ShowEffect has
			// ever run, because ShowEffect raises _dialogShowCounter.
			if (GC.IsTutorialOn && _dialogShowCounter == 0)
			{
				PlaySoundInQueue(EventSoundType.Negative);
				ShowEffect();
			}
			
			if (GC.Events["Tutorial5Luxury"].CanWeStart())
			{
				GC.RunEvent("Tutorial5Luxury");
			}
			
			if (GC.Events["Tutorial5LuxuryNotification"].CanWeStart())
			{
				GC.RunEvent("Tutorial5LuxuryNotification");
			}

			// The chance is set, not added, so RunUpdate can repeat this every call without the
			// value stacking.
			Global.SetExtraChanceToRunCorruption(GetEventDebuff());
		}
		
		private void RunUpdate()
		{
			Global.SetExtraChanceToRunCorruption(GetEventDebuff());
		}
		
		private void RunEnd()
		{
			UI.DeleteEffect(this);
			Global.SetExtraChanceToRunCorruption(0);
		}
		
		public void ShowEffect()
		{
			_dialogShowCounter++;
			UI.CreateDialog(this, LM.Get("lack_of_luxury_title"),
				LM.Get("lack_of_luxury_text", GetEventDebuff() * 100, string.Empty), "workshop_jewelry");
			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"),
				"ShowHelp");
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
			UI.CreateDialog(this, LM.Get("lack_of_luxury_warning_help_title"),
				LM.Get("lack_of_luxury_warning_help_text"), "workshop_jewelry");
			
			var lockTarget = !FindTarget();
			var tooltipTarget = lockTarget ? LM.Get("lack_of_luxury_warning_help_target_locked") : LM.Get("lack_of_luxury_warning_help_target_tooltip");
			UI.AddButton(LM.Get("lack_of_luxury_warning_help_target_text"), tooltipTarget, "ShowTarget", true, lockTarget);
			
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"),
				"ShowEffect");
			UI.AddCloseButton();
			UI.ShowDialog();
		}
		
		private bool FindTarget()
		{
			var effectTarget = GC.City.Cells.Values.FirstOrDefault(
				x => x.IsExplored && 
					!x.HasSociety && 
					x.HasTask("task_improvements_name") && 
					x.FindTask("task_improvements_name").ActivatedAbilities.Any(y => y.Name == "ability_workshop_name")
			);
			// Kept for ShowTarget, which moves the camera only to the cell found by the latest
			// ShowHelp.
			_target = effectTarget != null ? effectTarget.ID : null;
			return _target != null;
		}
		
		public void ShowTarget()
		{
			if (_target != null)
			{
				UI.MoveCameraTo(GC.GetCell(_target));
			}
		}
		
		private float GetEventDebuff()
		{
			var effect = 0.01f * -GC.ResourcesContext["luxury"].Production / GC.Population;
			// Production -50 with Population 100 gives 0.1 + 0.01 * 50 / 100 = 0.105. The clamp
			// keeps the result between 0.1 and 1.0.
			return Mathf.Clamp(0.1f + effect, 0.1f, 1.0f);
		}
	}
}
