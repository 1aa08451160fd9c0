/*
 * Raises the player's relationship with one randomly chosen society by a random bonus as soon as
 * the event begins, then shows a dialog about it. CanWeStart builds the candidate cell list that
 * Begin later draws from, so Begin needs CanWeStart to have run first and found at least one cell.
 * Only the cell and society identifiers are stored; the cell and society objects are looked up
 * again each time they are read.
 */
using UnityEngine;
using System.Linq;
using System;
using Random = UnityEngine.Random;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Events
{
    public class SocietyFavor : GameEvent
    {
        /// <summary>
        /// Only _cellId is serialized; each read resolves the cell through GC.GetCell, and
        /// assigning null clears the id.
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
                // A null or empty id returns null without a lookup in GC.Societies.
                if (string.IsNullOrEmpty(_targetId))
                    return null;

                return GC.Societies[_targetId];
            }
            set { _targetId = value != null ? value.SocietyId : null; }
        }

        private string[] _cells;
        private string _cellId;
        private string _targetId;
        private int _bonus;
        private string _region;

        /// <summary>
        /// Possible relationship bonuses; Begin picks one at random, so the gain is 30 to 50 in
        /// steps of 5.
        /// </summary>
        private int[] _values = new[]
        {
            30, 35, 40, 45, 50
        };

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // Candidates are explored societies that are not Controlled, not hostile to the
            // player, not NonColonized and not a unique cult.
            _cells = GC.Egypt.Cells.Values
                .Where(x =>
                    x.IsExplored
                    && x.HasSociety
                    && x.SocietyContext.ControlType != SocietyControlType.Controlled
                    && x.SocietyContext.PlayerRelationship().RelationshipId != "hostile"
                    && !x.SocietyContext.NonColonized
                    && !SocietyController.IsUniqueCult(x.SocietyContext.CultId)
                )
                .Select(c => c.ID)
                .ToArray();

            return _cells.Length > 0;
        }

        public override void Begin()
        {
            Duration = 1;

            _cellId = _cells.RandomElement();
            _target = _cell.SocietyContext;

            _bonus = _values.RandomElement();

            _region = LM.Get(GC.Regions[_cell.ID].Title);

            // The bonus is applied once here, not per Step; a drawn 40 adds 40 to the relationship
            // level.
            _target.PlayerRelationship().Level += _bonus;

            UI.AddEffect(this, _target.CultIconId, "menu_green", "ShowDialog", LM.Get("event_society_favor_title"));
            PlaySoundInQueue(EventSoundType.Positive, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this,
                LM.Get("event_society_favor_title"),
                LM.Get("event_society_favor_text", _target.CultOnlyName, _region, _bonus, Duration),
                _target.FrescoId);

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
