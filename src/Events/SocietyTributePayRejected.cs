/*
 * Makes a dependent society stop paying tribute by turning it Independent, and may spread the
 * revolt to more dependents over time. Begin picks the first rebel and sets a longer Duration when
 * other dependents remain. Each Step checks again whether untouched dependents exist and grows an
 * accumulated chance; a successful roll frees another dependent and resets the chance. The event
 * ends when time runs out or when no cell in _targets is still Independent.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using JsonIgnoreAttribute = Newtonsoft.Json.JsonIgnoreAttribute;
using System;

namespace Events
{
    public class SocietyTributePayRejected : GameEvent
    {
        [JsonIgnore]
        protected CellContext _cell
        {
            get { return GC.GetCell(_cellId); }
            set { _cellId = value != null ? value.ID : null; }
        }

        /// <summary>
        /// _targets holds the IDs of the cells this event has turned Independent; FindDependents
        /// skips them.
        /// </summary>
        string _cellId;
        List<string> _targets = new List<string>();
        private bool _hasManyTargets;
        private int _extendedChances;

        private int _extendedMin = 5;
        private int _extendedMax = 20;

        public override bool CanWeStart()
        {
            if (GC.Events["SocietyTributePayRejected"].IsRun)
                return false;

            return FindDependents().Length > 0;
        }

        private CellContext[] FindDependents()
        {
            return GC.Egypt.Cells.Values.Where(x =>
                x.IsExplored
                && x.HasSociety
                && x.SocietyContext.ControlType == SocietyControlType.Dependent
                && _targets.All(y => y != x.ID)
            ).ToArray();
        }

        public override void Begin()
        {
            var cells = FindDependents();

            _cell = cells.RandomElement();

            _targets.Clear();
            _targets.Add(_cell.ID);
            _cell.SocietyContext.ControlType = SocietyControlType.Independent;

            // True when more dependents existed than the one just freed; with three dependents,
            // Duration is 10 instead of 6.
            _hasManyTargets = _targets.Count < cells.Length;

            Duration = _hasManyTargets ? 10 : 6;
            _extendedChances = 0;

            UpdateExtendedChances();

            UI.AddEffect(this, _cell.SocietyContext.CultIconId, "menu_red", "ShowDialog", LM.Get("event_society_tribute_pay_rejected_title"));
            PlaySoundInQueue(EventSoundType.Negative, true);
            
            ShowDialog();
        }

        private void UpdateTargets()
        {
            CellContext[] cells = FindDependents();
            // Unlike the check in Begin, this counts only dependents that are not yet in _targets.
            _hasManyTargets = cells.Length > 0;
        }

        private void UpdateExtendedChances()
        {
            // The chance grows only while spreading is possible, by a random amount drawn with
            // bounds 5 and 21 on each call.
            if (_hasManyTargets)
                _extendedChances += Global.Random(_extendedMin, _extendedMax + 1);
        }

        public void ShowDialog()
        {
            var dialogText = LM.Get("event_society_tribute_pay_rejected_text", _cell.SocietyContext.CultName, LM.Get(GC.Regions[_cell.ID].Title), Duration);

            if (_hasManyTargets)
                dialogText = LM.Get("event_society_tribute_pay_rejected_many_text", _cell.SocietyContext.CultName, LM.Get(GC.Regions[_cell.ID].Title), _extendedChances, Duration);

            UI.CreateDialog(this, LM.Get("event_society_tribute_pay_rejected_title"), dialogText, _cell.SocietyContext.FrescoId);
            UI.AddCloseButton();

            UI.ShowDialog();
        }

        public override bool IsEnded()
        {
            // Ends early once every listed cell has left Independent status, for example by
            // becoming Dependent or Controlled.
            return Duration <= 0 || _targets.All(x => GC.GetCell(x).SocietyContext.ControlType != SocietyControlType.Independent);
        }

        public override void Step()
        {
            Duration--;
            UpdateTargets();
            UpdateExtendedChances();

            // A roll below the accumulated chance frees one more dependent; the chance restarts at
            // 0, and _hasManyTargets is recomputed so it reflects the cells still left.
            if (_hasManyTargets && Global.Random(0, 100) < _extendedChances)
            {
                var next = FindDependents().RandomElement();
                _targets.Add(next.ID);
                next.SocietyContext.ControlType = SocietyControlType.Independent;
                _extendedChances = 0;
                UpdateTargets();
            }
        }
    }
}
