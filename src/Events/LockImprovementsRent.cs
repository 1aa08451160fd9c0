/*
 * Charges food, production and luxury for building upgrades for as long as the
 * FirstIntermediatePeriod event runs. Begin adds a build_upkeep source under this event's ModelID
 * to each resource. Update looks those sources up again and sets their consumption buff. Begin
 * must therefore run before any Update.
 */
using System;

namespace Events
{
    /// <summary>
    /// The event provides a resource penalty for the total cost of building upgrades.
    /// </summary>
    public class LockImprovementsRent : GameEvent
    {
        public LockImprovementsRent() : base()
        {
        }

        public override void Begin()
        {
            GC.ResourcesContext["food"].AddSource(new Source(ModelID, "build_upkeep"));
            GC.ResourcesContext["production"].AddSource(new Source(ModelID, "build_upkeep"));
            GC.ResourcesContext["luxury"].AddSource(new Source(ModelID, "build_upkeep"));
        }

        public override bool IsEnded()
        {
            return GC.Events["FirstIntermediatePeriod"].IsEnd;
        }
        
        public override void Update()
        {
            // The buff comes from the period event; the cast requires that the entry registered
            // under this key is a FirstIntermediatePeriod.
            float b = ((FirstIntermediatePeriod)GC.Events["FirstIntermediatePeriod"]).GetCloseBuildBuff();
            GC.ResourcesContext["food"].GetSourceById(this.ModelID).ConsBuff = b;
            GC.ResourcesContext["production"].GetSourceById(this.ModelID).ConsBuff = b;
            GC.ResourcesContext["luxury"].GetSourceById(this.ModelID).ConsBuff = b;
        }

        public override void End()
        {
            // Removal uses the same ModelID that Begin used, so all three upkeep sources are
            // undone.
            GC.ResourcesContext["food"].RemoveSource(ModelID);
            GC.ResourcesContext["production"].RemoveSource(ModelID);
            GC.ResourcesContext["luxury"].RemoveSource(ModelID);
        }
    }
}
