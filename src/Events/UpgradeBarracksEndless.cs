/*
 * Holds a repeatable barracks upgrade for endless mode, and it never ends. Begin sets a 10 percent
 * bonus, a 5 percent rent bonus and a cost of 100. Each Activate spends production and stacks both
 * modifiers on barracks.
 */
namespace Events
{
    public class UpgradeBarracksEndless : GameEvent
    {
        private float _bonus;
        private float _rentBonus;
        public int Cost;

        public UpgradeBarracksEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _bonus = 0.1f;
            _rentBonus = 0.05f;

            Cost = 100;
        }

        public void Activate()
        {
            // Activate does not check whether the player can pay; CanActivate performs that check
            // against the same production amount.
            GC.ResourcesContext["production"].Count -= Cost;
            GC.AddImprovementModifiers("barraks", _bonus);
            GC.AddImprovementRentModifier("barraks", _rentBonus);

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["production"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            return LM.Get("event_upgrade_barracks_tooltip", _bonus * 100f, _rentBonus * 100f, Cost);
        }
    }
}
