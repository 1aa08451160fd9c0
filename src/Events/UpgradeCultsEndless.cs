/*
 * Holds a repeatable cults upgrade for endless mode. Each Activate spends 200 luxury and raises
 * the output and rent of cemeteries and temples by 0.1. It also raises wonder bonus and wonder
 * rent by 10 and Osiris power by 0.2.
 */
namespace Events
{
    public class UpgradeCultsEndless : GameEvent
    {
        private float _bonus;
        private float _rentBonus;
        private float _osirisBonus;
        public int Cost;

        public UpgradeCultsEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _osirisBonus = 0.2f;
            _bonus = 0.1f;
            _rentBonus = 0.1f;

            Cost = 200;
        }

        public void Activate()
        {
            GC.ResourcesContext["luxury"].Count -= Cost;
            GC.AddImprovementModifiers("cemetery", _bonus);
            GC.AddImprovementModifiers("temple", _bonus);

            GC.AddImprovementRentModifier("cemetery", _rentBonus);
            GC.AddImprovementRentModifier("temple", _rentBonus);

            // The improvement calls take fractions while these wonder calls take percents, hence
            // the factor of 100: 0.1 becomes 10.
            Global.AddWonderBonusModifier(_bonus * 100f);
            Global.AddWondersRentIncrease(_rentBonus * 100f);
            Global.AddOsirisPowerBonus(_osirisBonus);

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["luxury"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            // The format 0.# prints 0.2 as 0.2 and drops a zero fraction, so 1.0 would print as 1.
            return LM.Get("event_upgrade_cults_tooltip", _bonus * 100f, _rentBonus * 100f, Cost, _osirisBonus.ToString("0.#"));
        }
    }
}
