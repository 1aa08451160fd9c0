/*
 * Holds a repeatable workshop upgrade for endless mode. Each Activate spends 50 food and adds 0.1
 * to workshop and jewellery workshop output. It also multiplies the global expedition bonus and
 * cost modifiers by 1.1 and refreshes any strategic resource expeditions already running.
 */
using System.Linq;

namespace Events
{
    public class UpgradeWorkshopsEndless : GameEvent
    {
        private float _bonus;
        private float _expeditionCostDebuff;
        public int Cost;

        public UpgradeWorkshopsEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _bonus = 0.1f;
            _expeditionCostDebuff = 0.1f;

            Cost = 50;
        }

        public void Activate()
        {
            GC.ResourcesContext["food"].Count -= Cost;

            GC.AddImprovementModifiers("workshop", _bonus);
            GC.AddImprovementModifiers("jewellery_workshop", _bonus);
            // These factors compound: two upgrades give 1.1 × 1.1 = 1.21 for both the bonus and
            // the cost.
            Global.GlobalsEvent.ExpeditionBonusModifier *= 1f + _bonus;
            Global.GlobalsEvent.ExpeditionCostModifier *= 1f + _expeditionCostDebuff;

            // Expeditions already running on Egypt cells get their food price reset from FoodCost,
            // stored as a negative value, and then their cell productivity is recalculated.
            var expeditions = GC.Egypt.Cells.Values.Select(x => x.FindTask("StrategicResourcesExpedition")).Where(x => x != null).ToArray();

            for (int i = 0; i < expeditions.Length; i++)
            {
                expeditions[i].Prices["food"] = -StrategicResourcesExpedition.FoodCost;
                expeditions[i].UpdateProductivityForCell();
            }

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["food"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            return LM.Get("event_upgrade_workshops_tooltip", _bonus * 100f, _expeditionCostDebuff * 100f, Cost);
        }
    }
}
