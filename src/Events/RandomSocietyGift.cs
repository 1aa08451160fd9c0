/*
 * Offers a gift from a friendly independent society, which the player wins by spending luxury (or
 * authority, when a start bonus is selected) to raise relations. CanWeStart picks the target cell
 * and society, and Begin rolls the gift and the costs and opens the dialog. Favor or PtahFavor
 * record the choice, which makes IsEnded true at once. End grants food, production and luxury only
 * if a choice was made, then shows one result dialog per choice taken. Otherwise the offer runs
 * out after three Steps.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events {
    public class RandomSocietyGift : GameEvent {
        /// <summary>
        /// Both properties are JsonIgnore and store only ids in _cellId and _targetId. The getters
        /// resolve those ids through GC on every read, and _target yields null for a null or empty
        /// id.
        /// </summary>
        [JsonIgnore]
        protected CellContext _cell {
            get { return GC.GetCell(_cellId); }
            set { _cellId = value == null ? null : value.ID; }
        }
        
        [JsonIgnore]
        private SocietyContext _target {
            get { return string.IsNullOrEmpty(_targetId) ? null : GC.Societies[_targetId]; }
            set { _targetId = value == null ? null : value.SocietyId; }
        }

        private string _cellId;
        private string _targetId;
        private int _foodGift;
        private int _productionGift;
        private int _luxuryGift;
        private string _region;
        
        /// <summary>
        /// _giftBonus and _ptahBonus keep their initial values, while _giftCost and _ptahCost are
        /// recomputed in Begin.
        /// </summary>
        private int _giftBonus = 10;
        private int _giftCost = 5;
        private bool _gifted;
        
        private int _ptahBonus = 20;
        private int _ptahCost = 10;
        private bool _giftedPtah;

        public RandomSocietyGift() {
        }
        
        public override bool Good() {
            return true;
        }

        public override bool CanWeStart() {
            // The event refuses to start while the RandomSocietyGift entry in GC.Events is
            // running.
            if (GC.Events["RandomSocietyGift"].IsRun) return false;
            // A candidate cell is explored and holds a society that is not a unique cult, is
            // Independent, is not NonColonized and is friendly to the player.
            CellContext[] cells = GC.Egypt.Cells.Values
                .Where(x => x.IsExplored && x.HasSociety &&
                    ! SocietyController.IsUniqueCult(x.SocietyContext.CultId) &&
                    x.SocietyContext.ControlType == SocietyControlType.Independent &&
                    ! x.SocietyContext.NonColonized &&
                    x.SocietyContext.PlayerRelationship().RelationshipId == "friendly")
                .ToArray();
            if (cells.Length == 0) {
                return false;
            }
            // CanWeStart stores the chosen cell and society as a side effect, and Begin relies on
            // that choice.
            _cell = cells.RandomElement();
            _target = _cell.SocietyContext;

            return true;
        }

        public override void Begin() {
            Duration = 3;
            _gifted = false;
            _giftedPtah = false;
            // Each amount is a roll times a unit equal to one tenth of GC.WorkerFoodCost, rounded
            // up. Example: WorkerFoodCost 25 gives a unit of 3, so a food roll of 15 gives 45, and
            // _giftCost becomes 5 × 3 = 15.
            _foodGift = Global.Random(10, 21) * Mathf.CeilToInt(0.1f * GC.WorkerFoodCost);
            _productionGift = Global.Random(10, 21) * Mathf.CeilToInt(0.1f * GC.WorkerFoodCost);
            _luxuryGift = Global.Random(4, 11) * Mathf.CeilToInt(0.1f * GC.WorkerFoodCost);
            _giftCost = 5 * Mathf.CeilToInt(0.1f * GC.WorkerFoodCost);
            // The Ptah cost uses the same rounded-up tenth, but of GetMaxMaatCultCost, and
            // multiplies it by ten.
            _ptahCost = 10 * Mathf.CeilToInt(0.1f * GC.GetMaxMaatCultCost());
            _region = LM.Get(GC.Regions[_cell.ID].Title);

            UI.AddEffect(this, _target.CultIconId, "menu_green", "ShowDialog",
                         LM.Get("random_society_gift_title"));
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
            ShowDialog();
        }
    
        public void ShowDialog() {
            // Duration goes into the text, so reopening the dialog shows the turns that remain.
            UI.CreateDialog(this, 
                            LM.Get("random_society_gift_title"),
                            LM.Get("random_society_gift_text", _target.CultOnlyName, _region, _foodGift, _productionGift, _luxuryGift, Duration), _target.FrescoId);
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () => UI.MoveCameraTo(_cell), true);
            // The last argument is true while stored luxury is below _giftCost.
            UI.AddButton2(LM.Get("random_society_gift_button_text"), LM.Get("random_society_gift_button_tooltip", _giftBonus, _giftCost), "Favor", true, () => GC.ResourcesContext["luxury"].Count < _giftCost);
            // The Ptah option appears only when the start_spirits_neutral bonus is selected, and
            // its check compares authority with _ptahCost.
            if (GC.Bonuses["start_spirits_neutral"].Selected) {
                UI.AddButton2(LM.Get("random_society_gift_button_ptah_text"), LM.Get("random_society_gift_button_ptah_tooltip", _ptahBonus, _ptahCost), "PtahFavor", true, () => GC.ResourcesContext["authority"].Count < _ptahCost);
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    
        /// <summary>
        /// The relationship bonus and the luxury charge apply immediately, while the gift itself
        /// waits for End.
        /// </summary>
        public void Favor() {
            _gifted = true;
            _target.PlayerRelationship().Level += _giftBonus;
            GC.ResourcesContext["luxury"].Count -= _giftCost;
        }

        public void PtahFavor() {
            _giftedPtah = true;
            _target.PlayerRelationship().Level += _ptahBonus;
            GC.ResourcesContext["authority"].Count -= _ptahCost;
        }

        public override void Step() {
            Duration--;
        }

        public override bool IsEnded() {
            // Either choice ends the event before Duration reaches zero.
            return Duration <= 0 || _gifted || _giftedPtah;
        }

        public override void End() {
            // Either choice grants the same three resources once, and with no choice nothing is
            // granted.
            if (_giftedPtah || _gifted) {
                GC.ResourcesContext["food"].Count += _foodGift;
                GC.ResourcesContext["production"].Count += _productionGift;
                GC.ResourcesContext["luxury"].Count += _luxuryGift;
            }
            
            // If both choices were taken, both notifications and both dialogs are shown.
            if (_gifted) {
                UI.AddNotification(this, _target.CultIconId, "menu_gray", "ShowGifted", LM.Get("random_society_gift_accepted_title"), true);
                PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
                ShowGifted();
            }

            if (_giftedPtah) {
                UI.AddNotification(this, _target.CultIconId, "menu_gray", "ShowPtahGifted", LM.Get("random_society_gift_ptah_accepted_title"), true);
                PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
                ShowPtahGifted();
            }
        }

        public void ShowGifted() {
            UI.CreateDialog(this,
                            LM.Get("random_society_gift_accepted_title"),
                            LM.Get("random_society_gift_accepted_text", _target.CultOnlyName, _giftBonus, _giftCost), _target.FrescoId);
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () => UI.MoveCameraTo(_cell), true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowPtahGifted() {
            UI.CreateDialog(this,
                            LM.Get("random_society_gift_ptah_accepted_title"),
                            LM.Get("random_society_gift_ptah_accepted_text", _ptahBonus, _ptahCost), "workshop_jewelry");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () => UI.MoveCameraTo(_cell), true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
