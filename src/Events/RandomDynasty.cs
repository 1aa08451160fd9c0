/*
 * Runs the endless rotation of random dynasties. Begin sets a duration of 8 to 20 turns, picks a
 * dynasty other than the previous one, adds its effect icon and applies its income multipliers.
 * Step counts Duration down. End removes the same multipliers, posts a notice and queues
 * StartNextDynasty, which runs this event again. The previous pick is stored in the shared Globals
 * event, so it carries over from one run to the next.
 */
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomDynasty : GameEvent
    {
        private int _dynastyIndex;

        /// <summary>
        /// The table is marked JsonIgnore and rebuilt with each instance. _dynastyIndex points into
        /// it, so reordering or inserting entries changes which dynasty an existing index selects.
        /// </summary>
        [JsonIgnore]
        private readonly Dynasty[] _dynasties =
            {
                new Dynasty("dynasty_seventh_eight", "icon_crown", "menu_red",
                    0f, null,
                    5, Consts.Resource.IconToResource.Values.ToArray()),
                new Dynasty("dynasty_heretics", "icon_maat", "menu_red",
                    0f, null,
                    20, "authority"),
                new Dynasty("dynasty_eight", "icon_sword", "menu_green",
                    30f, new[] { "army" },
                    10, new[] { "culture" }),
                new Dynasty("dynasty_sages", "icon_ankh", "menu_green",
                    30, new[] { "culture" },
                    0f, null),
                new Dynasty("dynasty_priests", "icon_maat", "menu_green",
                    20, new[] { "authority" },
                    20, new[] { "culture" }),
                new Dynasty("dynasty_great", "icon_crown", "menu_green",
                    5f, Consts.Resource.IconToResource.Values.ToArray(),
                    0f, null),
                new Dynasty("dynasty_builders", "icon_building", "menu_green",
                    20, new[] { "production", "luxury" },
                    0f, null),
                new Dynasty("dynasty_lazy", "icon_offering", "menu_red",
                    0, null,
                    10, new[] { "food", "production", "luxury" }),
            };

        /// <summary>
        /// Looks up the table on every read, so it always reflects the index that PickRandomDynasty
        /// last stored.
        /// </summary>
        [JsonIgnore]
        private Dynasty _currentDynasty
        {
            get { return _dynasties[_dynastyIndex]; }
        }

        public RandomDynasty()
        {
        }

        public override void Begin()
        {
            // Integer Random.Range excludes the upper bound, so Duration is 8 to 20.
            Duration = Random.Range(8, 21);

            PickRandomDynasty();

            UI.AddEffect(
                this,
                _currentDynasty.Icon,
                _currentDynasty.IconBackground,
                nameof(ShowDialog),
                LM.Get("random_event_dynasty_new_rulers", LM.Get(_currentDynasty.NameId)));

            if (_currentDynasty.ResourcesBonus != null)
            {
                // Example: a 30 percent bonus gives a multiplier of 1.3, set for every resource in
                // the list.
                float bonus = 1f + 0.01f * _currentDynasty.ResourcesBonusValue;
                foreach (var res in _currentDynasty.ResourcesBonus)
                {
                    Global.EventModBonusSet(this, res, bonus, "events");
                }
            }

            if (_currentDynasty.ResourcesLost != null)
            {
                // Example: a 10 percent loss gives 0.9. For the dynasty_seventh_eight entry, this
                // applies to every resource in IconToResource.
                float bonus = 1f - 0.01f * _currentDynasty.ResourcesLostValue;
                foreach (var res in _currentDynasty.ResourcesLost)
                {
                    Global.EventModBonusSet(this, res, bonus, "events");
                }
            }
        }

        private void PickRandomDynasty()
        {
            // The loop rerolls until the index differs from the one stored in Globals, so the same
            // dynasty never follows itself; the table needs at least two entries for the loop to
            // finish. Example: if the previous index was 3 and the roll is 3, it rolls again.
            var globals = GC.GetEvent<Globals>();
            do
            {
                _dynastyIndex = Random.Range(0, _dynasties.Length);
            } while (_dynastyIndex == globals.PrevRandomDynastyIndex);
            globals.PrevRandomDynastyIndex = _dynastyIndex;
        }

        public void ShowDialog()
        {
            // The text is built from the dynasty description, then the income and expense lines
            // when those lists exist, then the turns still left.
            var description = new StringBuilder();
            description.Append(LM.Get(_currentDynasty.DescriptionId));
            description.AppendLine();
            if (_currentDynasty.ResourcesBonus != null)
            {
                description.Append(Global.GetIncomePercentPerTurnString(_currentDynasty.ResourcesBonusValue, _currentDynasty.ResourcesBonus));
            }
            if (_currentDynasty.ResourcesLost != null)
            {
                description.Append(Global.GetExpensesPerTurnString(_currentDynasty.ResourcesLostValue, _currentDynasty.ResourcesLost, true));
            }
            description.Append(Global.GetTurnsLeftString((Duration)));

            UI.ShowDialog(LM.Get(_currentDynasty.NameId), description.ToString(), _currentDynasty.Calsatro);
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            if (_currentDynasty.ResourcesBonus != null)
            {
                foreach (var res in _currentDynasty.ResourcesBonus)
                {
                    Global.EventModifierBonusRemove(this, res);
                }
            }
            if (_currentDynasty.ResourcesLost != null)
            {
                foreach (var res in _currentDynasty.ResourcesLost)
                {
                    Global.EventModifierBonusRemove(this, res);
                }
            }

            UI.AddNotification(
                this,
                _currentDynasty.Icon,
                _currentDynasty.IconBackgroundEnded,
                string.Empty,
                LM.Get("random_event_dynasty_new_rulers_ended", LM.Get(_currentDynasty.NameId)));

            // The next dynasty is started through the UI queue rather than directly inside End.
            UI.ExecuteInQueue(nameof(StartNextDynasty));
        }

        public void StartNextDynasty()
        {
            GC.RunEvent("RandomDynasty");
        }

        protected class Dynasty
        {
            public string NameId;
            public string Calsatro;
            public string Icon;
            public string IconBackground;
            public string IconBackgroundEnded;
            public string DescriptionId;

            public string[] ResourcesLost;
            public float ResourcesLostValue;

            public string[] ResourcesBonus;
            public float ResourcesBonusValue;

            /// <summary>
            /// Derives the text keys from the short name: dynasty_sages gives
            /// random_event_dynasty_sages and random_event_dynasty_sages_description. The end
            /// notice gets the opposite background colour. A null last argument leaves
            /// ResourcesLost null, while a single string becomes a one-element array through
            /// params.
            /// </summary>
            public Dynasty(string calsatro, string icon, string iconBackground, float resourcesBonusValue, string[] resourcesBonus, float resourcesLostValue, params string[] resourcesLost)
            {
                NameId = "random_event_" + calsatro;
                DescriptionId = NameId + "_description";
                Calsatro = calsatro;
                Icon = icon;
                IconBackground = iconBackground;
                IconBackgroundEnded = iconBackground == "menu_green" ? "menu_red" : "menu_green";

                ResourcesLostValue = resourcesLostValue;
                ResourcesLost = resourcesLost;

                ResourcesBonusValue = resourcesBonusValue;
                ResourcesBonus = resourcesBonus;
            }
        }
    }
}
