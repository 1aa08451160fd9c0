/*
 * Threatens the player's relationship with a randomly chosen society next to a qualifying cell,
 * unless a success roll passes when the event ends. CanWeStart both filters the candidates and
 * picks the target, so Begin depends on it having run; Begin then draws a reason that sets the
 * range of the success chance. While the event runs, the player can Bribe with luxury to raise the
 * chance or Agree to end the event early. End calls Agree if needed, rolls against the chance, and
 * either shows success or applies the relationship penalty.
 */
using UnityEngine;
using System.Linq;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;

namespace Events
{
    public class SocietyRelationsDeterioration : GameEvent
    {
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

        int _successChance;
        private string _reasonText;
        private string _region;

        private bool _completed;

        private int _relationsDebuff = 40;

        private int _bribeBonus = 5;
        private int _bribeCost = 3;

        public override bool CanWeStart()
        {
            // Only one instance may run at a time: the event's own registry entry is checked
            // before any candidate search.
            var run = GC.Events["SocietyRelationsDeterioration"].IsRun;
            if (run)
                return false;

            var cells = GC.Egypt.Cells.Values.Where(x =>
                x.IsExplored
                && x.HasSociety
                && !SocietyController.IsUniqueCult(x.SocietyContext.CultId)
                && x.SocietyContext.ControlType != SocietyControlType.Controlled
                && !x.SocietyContext.NonColonized
                && x.SocietyContext.PlayerRelationship().RelationshipId != "hostile"
            ).ToArray();

            var variants = new List<CellContext>();
            for (var i = 0; i < cells.Length; i++)
            {
                // A candidate qualifies when some cell returned by GC.GetConnectedCells(..., 1) is
                // ED03, has no society, or holds a Controlled society.
                var connectedCells = GC.GetConnectedCells(cells[i].ID, 1)
                                       .Select(x => GC.Egypt.Cells[x.Key])
                                       .ToArray();

                var hasEgyptCell = connectedCells.Any(x => x.ID == "ED03" || !x.HasSociety || x.SocietyContext.ControlType == SocietyControlType.Controlled);
                if (hasEgyptCell)
                    variants.Add(cells[i]);
            }

            if (variants.Count == 0)
                return false;

            // The target is chosen here rather than in Begin, so a true result leaves _cellId and
            // _targetId set for Begin.
            _cell = variants.RandomElement();
            _target = _cell.SocietyContext;
            return true;
        }

        public override void Begin()
        {
            Duration = 3;
            _completed = false;

            // The bribe cost is 30% of the worker food cost rounded up, replacing the field
            // default: a food cost of 7 gives ceil(2.1) = 3.
            _bribeCost = Mathf.CeilToInt(0.30f * GC.WorkerFoodCost);

            var reason = 0;
            // Dependent societies draw with a lower bound of 1 instead of 0, which keeps them out
            // of reason 0 (borders) and its highest success chances.
            if (_target.ControlType == SocietyControlType.Dependent)
                reason = Global.Random(1, 3);
            else
                reason = Global.Random(0, 3);


            // Each reason fixes a success range in steps of 5: borders 70–90, unhappy 50–70, totem
            // 30–50.
            if (reason == 0)
            {
                _successChance = new[] { 70, 75, 80, 85, 90 }.RandomElement();
                _reasonText = LM.Get("event_society_relations_deterioration_borders");
            }

            if (reason == 1)
            {
                _successChance = new[] { 50, 55, 60, 65, 70 }.RandomElement();
                _reasonText = LM.Get("event_society_relations_deterioration_unhappy");
            }

            if (reason == 2)
            {
                _successChance = new[] { 30, 35, 40, 45, 50 }.RandomElement();

                // The totem text depends on whether the cult is one of the five plant cults
                // listed; every other cult gets the animal text.
                var isPlantCult = _target.CultId == "flowers" || _target.CultId == "palm" || _target.CultId == "wheat" || _target.CultId == "fig" || _target.CultId == "papyrus";
                _reasonText = isPlantCult ? LM.Get("event_society_relations_deterioration_totem_plant") : LM.Get("event_society_relations_deterioration_totem_animal");
            }

            _region = LM.Get(GC.Regions[_cell.ID].Title);

            UI.AddEffect(this, _target.CultIconId, "menu_red", "ShowDialog", LM.Get("event_society_relations_deterioration_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);

            ShowDialog();
        }

        public void ShowDialog()
        {
            // Colour bands: above 66 is green, above 33 is yellow, anything else is red; 45 shows
            // yellow and 70 shows green.
            var chanceColor = "red";
            if (_successChance > 33) chanceColor = "yellow";
            if (_successChance > 66) chanceColor = "green";

            UI.CreateDialog(this,
                LM.Get("event_society_relations_deterioration_title"),
                LM.Get("event_society_relations_deterioration_text", _target.CultOnlyName, _region, _reasonText, _successChance, _relationsDebuff, Duration, chanceColor),
                _target.RelationsCalsatroId);

            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_cell);
            });

            UI.AddButton(LM.Get("event_society_relations_deterioration_button_agree_text"), LM.Get("event_society_relations_deterioration_button_agree_tooltip"), "Agree", true);
            // The predicate is true while luxury is below _bribeCost or another bribe would push
            // the chance above 100: starting from 90, two bribes reach 100, and a third would give
            // 105.
            UI.AddButton2(LM.Get("event_society_relations_deterioration_button_bribe_text"), LM.Get("event_society_relations_deterioration_button_bribe_tooltip", _bribeBonus, _bribeCost), "Bribe", false, () => (GC.ResourcesContext["luxury"].Count < _bribeCost || _successChance + _bribeBonus > 100));

            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// Setting _completed makes IsEnded return true, so agreeing ends the event before Duration
        /// runs out.
        /// </summary>
        public void Agree()
        {
            _completed = true;
            GC.NotifySubscribers();
        }

        /// <summary>
        /// Pays the luxury cost and adds _bribeBonus, then refreshes the open dialog so that its
        /// text, tooltip and bribe button match the new chance.
        /// </summary>
        public void Bribe()
        {
            GC.ResourcesContext["luxury"].Count -= _bribeCost;
            _successChance += _bribeBonus;

            UpdateProgress();
        }

        private void UpdateProgress()
        {
            var chanceColor = "red";
            if (_successChance > 33) chanceColor = "yellow";
            if (_successChance > 66) chanceColor = "green";

            //UpdateDialog
            UI.SetTextForShownDialog(LM.Get("event_society_relations_deterioration_text", _target.CultOnlyName, _region, _reasonText, _successChance, _relationsDebuff, Duration, chanceColor));
            UI.SetButtonTooltip(2, LM.Get("event_society_relations_deterioration_button_bribe_tooltip", _bribeBonus, _bribeCost), false);
            // Uses the same condition as the predicate given to the bribe button in ShowDialog, so
            // both places agree on when the button is locked.
            UI.SetButtonLocked(2, GC.ResourcesContext["luxury"].Count < _bribeCost || _successChance + _bribeBonus > 100, true);
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || _completed;
        }

        public override void End()
        {
            // Agree also runs here when time ran out, so GC.NotifySubscribers is called on every
            // End.
            if (!_completed)
                Agree();

            // Success means the chance exceeds a fresh draw from Global.Random(0, 100); only
            // failure lowers the relationship by _relationsDebuff.
            if (_successChance > Global.Random(0, 100))
            {
                UI.AddNotification(this, _target.CultIconId, "menu_gray", "ShowSuccess", LM.Get("event_society_relations_deterioration_success_title"), true);
                PlaySoundInQueue(EventSoundType.Positive, true);

                ShowSuccess();
            }
            else
            {
                _target.PlayerRelationship().Level -= _relationsDebuff;

                UI.AddNotification(this, _target.CultIconId, "menu_gray", "ShowFailed", LM.Get("event_society_relations_deterioration_failed_title"), true);
                PlaySoundInQueue(EventSoundType.Negative, true);

                ShowFailed();
            }
        }

        public void ShowSuccess()
        {
            UI.CreateDialog(this,
                LM.Get("event_society_relations_deterioration_success_title"),
                LM.Get("event_society_relations_deterioration_success_text", _target.CultOnlyName),
                _target.RelationsCalsatroId);

            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_cell);
            });

            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowFailed()
        {
            UI.CreateDialog(this,
                LM.Get("event_society_relations_deterioration_failed_title"),
                LM.Get("event_society_relations_deterioration_failed_text", _target.CultOnlyName, _relationsDebuff),
                _target.RelationsCalsatroId);

            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () =>
            {
                UI.MoveCameraTo(_cell);
            });

            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
