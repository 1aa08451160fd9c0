/*
 * Announces population milestones for the explored, non-independent societies in GC.Egypt, showing
 * one dialog per threshold and working through _limits in order until all are passed.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class PopulationRecord : GameEvent
    {
        [JsonIgnore]
		static readonly int[] _limits = new int[] { 1000, 1500, 2000, 2500, 3000, 4000, 5000, 6000, 7000, 8000, 9000, 10000 };

        int _population;
        int _index;

        public override void Begin()
        {
            _index = 0;
            _population = GetPopulation();
        }

        int GetPopulation()
        {
            return GC.Egypt.Cells.Values.Where(x => x.IsExplored && x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent).Sum(x => x.Population);
        }

        public override bool IsEnded()
        {
            return _index == _limits.Length;
        }

        public override void Step()
        {
            _population = GetPopulation();
            // Thresholds are scaled by 1000: at _index 0 the population must exceed 1,000,000. A
            // jump past several thresholds is announced one per Step.
            if (_population > _limits[_index] * 1000)
            {
				PlaySoundInQueue(EventSoundType.Positive, true);
                UI.ShowDialog(LM.Get("event_population_record_title"), LM.Get("event_population_record_text", 1000 * _limits[_index]), "village_egyptian", "top", null);
                _index++;
            }
        }
    }
}
