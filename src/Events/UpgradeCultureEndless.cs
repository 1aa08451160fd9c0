/*
 * Holds a repeatable culture upgrade for endless mode. Begin registers a culture source for this
 * event. Each Activate spends 25 luxury, adds 0.01 to palace output and raises the production of
 * the culture source found by ModelID by 1.
 */
namespace Events
{
    public class UpgradeCultureEndless : GameEvent
    {
        private float _bonus;
        private int _culture;
        public int Cost;

        public UpgradeCultureEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _bonus = 0.01f;
            _culture = 1;

            Cost = 25;

            // Each Activate adds 1 to that source, so three upgrades give +3 culture production.
            GC.ResourcesContext["culture"].AddSource(new Source(this, "events"));
        }

        public void Activate()
        {
            GC.ResourcesContext["luxury"].Count -= Cost;
            GC.AddImprovementModifiers("palace", _bonus);
            GC.ResourcesContext["culture"].GetSourceById(ModelID).Production += _culture;

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["luxury"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            return LM.Get("event_upgrade_culture_tooltip", _bonus * 100f, _culture, Cost);
        }
    }
}
