/*
 * Holds a repeatable farmland upgrade for endless mode. Each Activate spends 50 production and
 * adds 0.1 to grain, flax, pasture and garden output. It also gives every city cell of land type
 * e_purewater a productivity modifier of 10.
 */
using System.Linq;

namespace Events
{
    public class UpgradeFieldsEndless : GameEvent
    {
        private float _bonus;
        public int Cost;

        public UpgradeFieldsEndless()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        public override void Begin()
        {
            _bonus = 0.1f;

            Cost = 50;
        }

        public void Activate()
        {
            GC.ResourcesContext["production"].Count -= Cost;

            GC.AddImprovementModifiers("field_grain", _bonus);
            GC.AddImprovementModifiers("field_flax", _bonus);
            GC.AddImprovementModifiers("pasture", _bonus);
            GC.AddImprovementModifiers("garden", _bonus);

            // Cells are filtered by land type id, and ToArray takes a snapshot before any modifier
            // is added. The cell modifier is a percent, so 0.1 becomes 10.
            var cells = GC.City.Cells.Values.Where(x => x.CellLandType.ID == "e_purewater").ToArray();

            for (int i = 0; i < cells.Length; i++)
            {
                cells[i].AddProductivityModifier(_bonus * 100f);
            }

            Global.IncrementUpgradeEventCost(ID);
        }

        public bool CanActivate()
        {
            return GC.ResourcesContext["production"].Count >= Cost;
        }

        public string GetTooltipText()
        {
            return LM.Get("event_upgrade_fields_tooltip", _bonus * 100f, Cost);
        }
    }
}
