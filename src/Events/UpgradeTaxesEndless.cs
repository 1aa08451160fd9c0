/*
 * Holds a repeatable tax upgrade for endless mode. Each Activate spends 100 food, adds 1 to the
 * taxes modifier and adds 0.1 to decentralization.
 */
namespace Events
{
    public class UpgradeTaxesEndless : GameEvent
    {
        private int _taxesBonus;
        private float _decentralizationBonus;
        public int Cost;

        public UpgradeTaxesEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _taxesBonus = 1;
            _decentralizationBonus = 0.1f;

            Cost = 100;
        }

        public void Activate()
        {
            GC.ResourcesContext["food"].Count -= Cost;
            
            Global.AddTaxesModifier(_taxesBonus);
            GC.AddToDecentralization(_decentralizationBonus);

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["food"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            var requirement = string.Empty;

            // While decentralization is still locked, a requirement line is appended after the
            // main tooltip text; Activate itself does not look at the lock.
            if (!GC.ResourcesContext["decentralization"].IsUnlocked)
            {
                requirement = LM.Get("ability_travel_requirement", LM.Get("quiz_decentralization"));
            }

            // The text arguments are, in order, the taxes bonus, the decentralization bonus
            // formatted by 0.# as 0.1, and the cost.
            return LM.Get("event_upgrade_taxes_tooltip", _taxesBonus, _decentralizationBonus.ToString("0.#"), Cost) + requirement;
        }
    }
}
