using System;
using System.Linq;


using UnityEngine;




namespace Events
{
	/// <summary>
	/// Raises the player's relationship level by Bonus for each society that has at least one
	/// explored cell on the city or Egypt map. Grouping by SocietyId gives one raise per society,
	/// however many cells it has.
	/// </summary>
	public class CultActionBuffPharaoh : CultActionEvent
	{
		protected override void ApplyEffect()
		{
			var cells = GC.City.GetAllCells().Concat(GC.Egypt.GetAllCells()).Where(x => x.IsExplored && x.HasSociety);

			var societies = cells
				.GroupBy(x => x.SocietyId).ToArray();

			for (int i = 0; i < societies.Length; i++)
			{
				var society = GC.Societies[societies[i].Key];
				var relationship = society.PlayerRelationship();
				relationship.Level += Bonus;
			}
		}

		protected override void ShowEffect()
		{
			PlaySoundInQueue(EventSoundType.Positive);
			UI.ShowDialog(LM.Get("cult_action_buff_pharaoh_event_title"), LM.Get("cult_action_buff_pharaoh_event_text", Bonus), "cult_horus", "left");
		}
	}

	/// <summary>
	/// Pays the cult action cost itself, then cuts the armies of non-Horus societies and of
	/// sea_people and aliens fake societies by Bonus percent. With Duration 1, the sandstorm visual
	/// lasts until End after one Step.
	/// </summary>
	public class CultActionCallSandstorm : GameEvent
	{
		public string CultActionId;
		public float Bonus;

		public override void Begin()
		{
			Duration = 1;

			var action = GC.CultActions[CultActionId];
			foreach (var pair in action.Cost)
				GC.ResourcesContext[pair.Key].Count -= pair.Value;

			var societies = GC.City.GetAllCells().Concat(GC.Egypt.GetAllCells()).Where(x => x.IsExplored && x.HasSociety && x.SocietyContext.CultId != "horus")
				.GroupBy(x => x.SocietyId)
				.Select(s => s.Key)
				.ToList();

			// Society that run UpperEgypt Union trial must above the sandstorm
			var trial = GC.GetEvent<EgyptUnionTrial>();
			var hasTrial = trial.IsRun;
			// The UpperEgypt society of a running union trial is always hit, even if it is
			// unexplored or Horus. The Contains check keeps it from being cut twice.
			if (hasTrial && !societies.Contains(trial.UpperEgypt.SocietyId))
			{
				societies.Add(trial.UpperEgypt.SocietyId);
			}

			for (int i = 0; i < societies.Count; i++)
			{
				var society = GC.Societies[societies[i]];
				DebufArmy(society);
			}

			var armySocieties = GC.FakeSocieties.Values.Where(s => s.CultId == "sea_people" || s.CultId == "aliens").ToList();
			foreach (var society in armySocieties)
				DebufArmy(society);

			// Sandstorm also reduces mummies in mummy mode
			if (Global.GameParamSelected("mode_mummy"))
			{
				var mummies = GC.City.GetAllCells().Concat(GC.Egypt.GetAllCells()).Where(x => x.IsExplored && x.MummiesCount > 0).ToList();
				foreach (var mummy in mummies)
				{
					// In mummy mode, each explored cell loses Bonus percent, rounded down: 10
					// mummies at 15 percent become floor(8.5) = 8.
					mummy.MummiesCount = Mathf.FloorToInt((float)mummy.MummiesCount * (1f - 0.01f * Bonus));
				}
			}

			PlaySoundInQueue(EventSoundType.Positive);
			// RunEffect is queued by name, so the visual starts after earlier queued UI work.
			UI.ExecuteInQueue("RunEffect");
			UI.ShowDialog(LM.Get("cult_action_call_sandstorm_event_title"), LM.Get("cult_action_call_sandstorm_event_text", Bonus), "sandstorm", "left");
		}

		public void DebufArmy(SocietyContext society)
		{
			// Rounding is down: an army of 7 at 15 percent becomes floor(5.95) = 5.
			// NotifySocietyTasks is then called on the changed society.
			society.Army = Mathf.FloorToInt((float)society.Army * (1f - 0.01f * Bonus));
			society.NotifySocietyTasks();
		}

		public void RunEffect()
		{
			EF.SetSandstorm(1f);
		}

		public override void Step()
		{
			Duration--;
		}

		public override void End()
		{
			EF.SetSandstorm(0f);
		}
	}

	public class CultActionCreateMilitia : CultActionEvent
	{
		protected override void ApplyEffect()
		{
			GC.ResourcesContext["army"].Count += Bonus;

			// Society cells are refreshed after the army count changes.
			SocietyController.Instance.UpdateAllSocietiesCells();
		}

		protected override void ShowEffect()
		{
		}
	}

	public class CultActionDemandGold : CultActionEvent
	{
		protected override void ApplyEffect()
		{
			GC.ResourcesContext["luxury"].Count += Bonus;
		}

		protected override void ShowEffect()
		{
		}
	}

	public class CultActionGetMaterials : CultActionEvent
	{
		protected override void ApplyEffect()
		{
			GC.ResourcesContext["production"].Count += Bonus;

			// Every cell on both maps is notified after the resource change.
			foreach (var cell in GC.City.Cells.Values.Concat(GC.Egypt.Cells.Values))
				cell.NotifySubscribers();
		}

		protected override void ShowEffect()
		{
			var action = GC.CultActions[CultActionId];
		}
	}

	public class CultActionSpeedUpImprovements : CultActionEvent
	{
		protected override void ApplyEffect()
		{
			GC.ResourcesContext["luxury"].Count += Bonus;

			foreach (var cell in GC.City.Cells.Values.Concat(GC.Egypt.Cells.Values))
				cell.NotifySubscribers();
		}

		protected override void ShowEffect()
		{
		}
	}

	/// <summary>
	/// Base for cult actions. CultActionId and Bonus are filled from the action's params. Begin
	/// subtracts every cost entry, then calls ApplyEffect and then ShowEffect, both of which
	/// subclasses override.
	/// </summary>
	public class CultActionEvent : GameEvent
	{
		public string CultActionId;
		public float Bonus;

		public override void Begin()
		{
			var action = GC.CultActions[CultActionId];
			foreach (var pair in action.Cost)
				GC.ResourcesContext[pair.Key].Count -= pair.Value;

			ApplyEffect();
			ShowEffect();
		}

		protected virtual void ApplyEffect()
		{
		}

		protected virtual void ShowEffect()
		{
		}
	}
}
