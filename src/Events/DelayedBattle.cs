/*
 * Keeps a one-turn battle notice whose button, ContinueBattle, resumes the combat stack. IsEnded
 * reports done when Duration hits 0 or no battles remain, and End calls PlayerIgnoredBattles in
 * either case.
 */
namespace Events
{
	public class DelayedBattle : GameEvent
	{
		public override void Begin()
		{
			Duration = 1;
			UI.AddEffect(this, "icon_weapons", "menu_red", "ContinueBattle", LocalizationManager.Get("task_cell_under_society_attack_dialog_header"));
		}

		public void ContinueBattle()
		{
			CombatController.Instance.ContinueBattle();
			if (!CombatController.Instance.IsAnyBattleInStack())
			{
				End();
			}
		}

		public override void Step()
		{
			Duration--;
		}

		public override bool IsEnded()
		{
			if (Duration != 0)
			{
				return CombatController.Instance.IsAnyBattleInStack() == false;
			}
			return true;
		}

		public override void End()
		{
			CombatController.Instance.PlayerIgnoredBattles();
		}
	}
}
