/*
 * Offsets part of every resource's negative event productivity while FirstIntermediatePeriod runs.
 * Begin adds an events-tagged source under ModelID to each resource. Each Update recomputes that
 * source's production from the resource's current events productivity and the period's Seth bonus.
 * End removes the sources again.
 */
using System;

namespace Events
{
    /// <summary>
    /// The event provides an event result reduction for all resources. 
    /// </summary>
    public class ReduceNegativeEventEffect : GameEvent
    {
        public ReduceNegativeEventEffect() : base()
        {
        }

        public override void Begin()
        {
            foreach (ResourceContext r in GC.ResourcesContext.Resources)
            {
                GC.ResourcesContext[r.ID].AddSource(new Source(ModelID, "events"));
            }
        }

        public override bool IsEnded()
        {
            return GC.Events["FirstIntermediatePeriod"].IsEnd;
        }

        public override void Update()
        {
            float b = ((FirstIntermediatePeriod)GC.Events["FirstIntermediatePeriod"]).GetSethBonus();
            foreach (ResourceContext r in GC.ResourcesContext.Resources)
            {
                SourceContext c = GC.ResourcesContext[r.ID].GetSourceById(ModelID);
                // The source is reset before p is read, so a resource whose events productivity is
                // no longer negative keeps no compensation from an earlier Update.
                c.Production = 0.0f;
                float p = GC.ResourcesContext[r.ID].GetProductivityForSource("events");
                if (p < 0.0f)
                {
                    // The sign is flipped to give a positive offset. For example, p = -10 and b =
                    // 0.3 give a production of 3, which cancels 30% of the loss.
                    c.Production = p * -b;
                }
            }
        }

        public override void End()
        {
            foreach (ResourceContext r in GC.ResourcesContext.Resources)
            {
                GC.ResourcesContext[r.ID].RemoveSource(ModelID);
            }
        }
    }
}
