/*
 * Grows one random independent society that is not a unique cult by a quarter of its population
 * and army, and reports the change in a one-step dialog. CanWeStart only checks that a candidate
 * exists, while Begin repeats the same filter to pick one, returning early with no effect if the
 * list is empty by then. The colour of the dialog icon follows the society's relationship with the
 * player.
 */
using UnityEngine;
using System.Linq;
using System;
using Random = UnityEngine.Random;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Events
{
    public class SocietyStrengthening : GameEvent
    {
        /// <summary>
        /// Only _cellId is serialized; the cell is looked up again on each read.
        /// </summary>
        [JsonIgnore]
        protected CellContext _cell
        {
            get { return GC.GetCell(_cellId); }
            set { _cellId = value != null ? value.ID : null; }
        }

        [JsonIgnore]
        private SocietyContext _target
        {
            get
            {
                if (string.IsNullOrEmpty(_targetId))
                    return null;

                return GC.Societies[_targetId];
            }
            set { _targetId = value != null ? value.SocietyId : null; }
        }

        private string _cellId;
        private string _targetId;
        private int _population;
        private int _army;
        private string _society;
        private string _region;

        public override bool CanWeStart()
        {
            // This filter must match the one in Begin; otherwise CanWeStart could approve an event
            // that Begin then cannot start.
            return GC.Egypt.Cells.Values.Any(x =>
                x.IsExplored
                && x.HasSociety
                && x.SocietyContext.ControlType == SocietyControlType.Independent
                && !x.SocietyContext.NonColonized
                && !SocietyController.IsUniqueCult(x.SocietyContext.CultId)
            );
        }

        public override void Begin()
        {
            CellContext[] cells = GC.Egypt.Cells.Values.Where(x =>
                x.IsExplored
                && x.HasSociety
                && x.SocietyContext.ControlType == SocietyControlType.Independent
                && !x.SocietyContext.NonColonized
                && !SocietyController.IsUniqueCult(x.SocietyContext.CultId)
            ).ToArray();

            // Returning here leaves Duration and the target unset and shows nothing.
            if (cells.Length == 0)
                return;

            Duration = 1;

            _cell = cells.RandomElement();
            _target = _cell.SocietyContext;

            var relationId = _target.PlayerRelationship().RelationshipId;

            var icon = "menu_green";

            // Hostile gives red, neutral gives orange, and every other relationship keeps green.
            if (relationId == "hostile")
                icon = "menu_red";
            if (relationId == "neutral")
                icon = "menu_orange";

            // The int cast truncates the quarter: a population of 130 gives 32.5, so 32 is added;
            // the stored amounts are the ones the dialog reports.
            _population = (int)(_target.Population * 0.25f);
            _army = (int)(_target.Army * 0.25f);

            _target.Population += _population;
            _target.Army += _army;

            _region = LM.Get(GC.Regions[_cell.ID].Title);

            UI.AddEffect(this, _target.CultIconId, icon, "ShowDialog", LM.Get("event_society_strengthening_title"));
            PlaySoundInQueue(EventSoundType.Popup, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("event_society_strengthening_title"), LM.Get("event_society_strengthening_text", _target.CultOnlyName, _region, _population, _army, Duration), _target.FrescoId);

            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_cell);
            });

            UI.AddCloseButton();

            UI.ShowDialog();
        }

        public override void Step()
        {
            Duration--;
        }
    }
}
