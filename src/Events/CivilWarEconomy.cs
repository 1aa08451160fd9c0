/*
 * Runs a fourteen-step economy phase of the civil war. Begin lowers army consumption to 0.5,
 * applies the building consumption change and raises the population limit by 3, and End reverses
 * these changes. The phase ends when Duration runs out, when CivilWarTrial ends, or when the
 * CivilWarSkipped global flag is set.
 */
namespace Events
{
    public class CivilWarEconomy : GameEvent
    {
        public const float EconomyArmyConsumption = 0.5f;
        public const int EconomyPopulationLimit = 3;
        public const float EconomyBuildingConsumption = 0.5f;

        public override void Begin()
        {
            Duration = 14;

            GC.EconomyArmyConsumption = EconomyArmyConsumption;
            GC.ChangeBuildingsConsumptions(true, EconomyBuildingConsumption);
            GC.PopulationLimit += EconomyPopulationLimit;

            UI.AddEffect(this, "icon_djed", "menu_green", nameof(ShowEconomyDialog),
                LM.Get("trial_civil_war_economy_header"));
        }

        public void ShowEconomyDialog()
        {
            // The text receives a literal 50 and the current army consumption times 100, which is
            // also 50 while this event's 0.5 is in force.
            UI.CreateDialog(this, LM.Get("trial_civil_war_economy_header"),
                LM.Get("trial_civil_war_economy_text", 50f, GC.EconomyArmyConsumption * 100f, Global.GetTurnsLeftString(Duration)),
                "village_egyptian", "top");

            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            // With Duration 14 and one decrement per Step, the time limit is reached after the
            // 14th Step.
            return Duration < 1 || GC.Events["CivilWarTrial"].IsEnd || GC.Events["Globals"].Get<bool>("CivilWarSkipped");
        }

        /// <summary>
        /// Undoes the building consumption and population changes and sets army consumption back
        /// to 1.
        /// </summary>
        public override void End()
        {
            GC.EconomyArmyConsumption = 1f;
            GC.ChangeBuildingsConsumptions(false, EconomyBuildingConsumption);
            GC.PopulationLimit -= EconomyPopulationLimit;
        }
    }
}
