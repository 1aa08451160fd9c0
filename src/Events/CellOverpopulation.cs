/*
 * While a cell has more workers than its capacity, this attaches an overpopulation source to every
 * resource of the cell and drains a share of each resource's productivity. Begin records the
 * resource IDs, and Update and End later use that list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class CellOverpopulation : GameEvent
    {
        private List<string> _resources;

        public CellOverpopulation()
        {
        }

        public override bool CanWeStart()
        {
            return CurrentCell.WorkersCount > CurrentCell.Capacity;
        }

        public override void Begin()
        {
            _resources = new List<string>();
            // ToArray takes a snapshot of the values, so resources added to the cell after Begin
            // get no overpopulation source.
            foreach (CellResourceContext cellResourceContext in CurrentCell.CellResources.Values.ToArray<CellResourceContext>())
            {
                SourceContext source = SourceContext.Create(this, "overpopulation");
                cellResourceContext.Resource.AddSource(source);
                _resources.Add(cellResourceContext.Resource.ID);
            }
        }

        public override void Update()
        {
            float effect = GetEffect();
            foreach (string resource in _resources)
            {
                SourceContext sourceById = GC.ResourcesContext[resource].GetSourceById(ModelID);
                // The drain follows productivity on every update: a productivity of 8 with an
                // effect of 0.5 sets consumption to 4.
                sourceById.Consumption = CurrentCell.CellResources[resource].Productivity * effect;
            }
        }

        private float GetEffect()
        {
            // The effect is the excess workers as a fraction of capacity. Capacity 10 with 15
            // workers gives 0.5, and 25 workers gives 1.5, which is clamped to 1.
            float value = (CurrentCell.WorkersCount - CurrentCell.Capacity) / (float) CurrentCell.Capacity;
            return Mathf.Clamp01(value);
        }

        public override bool IsEnded()
        {
            return CurrentCell.WorkersCount <= CurrentCell.Capacity;
        }

        public override void End()
        {
            // This removes the event's source from every recorded resource and empties the list so
            // a later Begin starts fresh.
            foreach (string resource in _resources)
                GC.ResourcesContext[resource].RemoveSource((Model) this);

            _resources.Clear();
        }
    }
}
