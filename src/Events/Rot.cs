/*
 * Spoilage that never ends. Begin adds a "rot" source to food, luxury and production. Each Update
 * then sets that source's consumption to 5% of the resource's current stock.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;

namespace Events
{
    public class Rot : GameEvent
    {
        public const float RotValue = 0.05f;

        public Rot()
        {
        }

        /// <summary>
        /// Looks up the source added in Begin by this event's ModelID. Update skips the source when
        /// this returns null.
        /// </summary>
        [JsonIgnore]
        public SourceContext FoodConsumption
        {
            get { return GC.ResourcesContext["food"].GetSourceById(ModelID); }
        }

        [JsonIgnore]
        public SourceContext LuxuryConsumption
        {
            get { return GC.ResourcesContext["luxury"].GetSourceById(ModelID); }
        }

        [JsonIgnore]
        public SourceContext ProductionConsumption
        {
            get { return GC.ResourcesContext["production"].GetSourceById(ModelID); }
        }

        public override void Begin()
        {
            GC.ResourcesContext["food"].AddSource(new Source(this, "rot"));
            GC.ResourcesContext["luxury"].AddSource(new Source(this, "rot"));
            GC.ResourcesContext["production"].AddSource(new Source(this, "rot"));
        }

        public override void Update()
        {
            var food = FoodConsumption;
            if (food != null) 
                food.Consumption = RotValue * GC.ResourcesContext["food"].Count;

            var luxury = LuxuryConsumption;
            if (luxury != null) 
                luxury.Consumption = RotValue * GC.ResourcesContext["luxury"].Count;

            var production = ProductionConsumption;
            if (production != null) 
                production.Consumption = RotValue * GC.ResourcesContext["production"].Count;
        }

        /// <summary>
        /// Always returns false, so the event keeps running.
        /// </summary>
        public override bool IsEnded()
        {
            return false;
        }
    }
}
