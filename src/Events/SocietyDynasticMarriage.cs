/*
 * Offers the player a bride from one of up to four eligible societies. The relationship bonus is
 * random, and the resource amount depends on the bride type. CanWeStart collects candidate cell
 * ids, Begin draws the shortlist into _targets, and UpdatePretender picks and removes one
 * pretender and rerolls its terms. NextPretender repeats that pick. The offer lasts one Step. End
 * accepts the current pretender if the player has not, then shows the result.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Events {
    public class SocietyDynasticMarriage : GameEvent {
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

        private List<string> _cells;
        private List<string> _targets;
        private string _cellId;
        private string _targetId;
        /// <summary>
        /// This is the upper limit on the shortlist size drawn in Begin.
        /// </summary>
        private int count = 4;
        private string _region;
        private int _bonus;
        /// <summary>
        /// The relationship bonus is drawn from these values.
        /// </summary>
        private int[] _values = {20, 25, 30, 35, 40, 45, 50};
        private int _cost;
        private int _key;
        /// <summary>
        /// Each entry holds a text key, a resource key, then the minimum and maximum percent for
        /// the amount. Entry 1 ignores its percents.
        /// </summary>
        private readonly Dictionary<int,string[]> _brides = new Dictionary<int, string[]> {
            {0, new[] {"event_society_dynastic_marriage_bride_rich", "luxury", "10", "30"}},
            {1, new[] {"event_society_dynastic_marriage_bride_clever", "culture", "30", "90"}},
            {2, new[] {"event_society_dynastic_marriage_bride_religious", "authority", "10", "20"}}
        };
        private bool _accepted;

        public SocietyDynasticMarriage() {
        }
        
        public override bool Good() {
            return true;
        }

        public override bool CanWeStart() {
            // A candidate is explored, not a unique cult, not Controlled, not NonColonized and not
            // hostile, with relationship Level at most 90. The ids are kept for Begin.
            _cells = GC.Egypt.Cells.Values
                .Where(x => x.IsExplored && x.HasSociety &&
                    ! SocietyController.IsUniqueCult(x.SocietyContext.CultId) &&
                    x.SocietyContext.ControlType != SocietyControlType.Controlled &&
                    ! x.SocietyContext.NonColonized &&
                    x.SocietyContext.PlayerRelationship().RelationshipId != "hostile" &&
                    x.SocietyContext.PlayerRelationship().Level <= 90)
                .Select(c => c.ID).ToList();

            // At least two candidates are required.
            return _cells.Count > 1;
        }

        public override void Begin() {
            _accepted = false;
            Duration = 1;
            _targets = new List<string>();
            // Draws distinct ids without replacement until four are taken or _cells is empty, so
            // with two to four candidates all of them are used.
            while (_targets.Count < count && _cells.Count > 0) {
                var random = _cells.RandomElement();
                _targets.Add(random);
                _cells.Remove(random);
            }
            UpdatePretender();
            
            UI.AddEffect(this, "icon_regalia", "menu_green", "ShowDialog", LM.Get("event_society_dynastic_marriage_title"));
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
            ShowDialog();
        }

        private void UpdatePretender() {
            // The cell id is set directly, and the _cell getter then resolves it.
            _cellId = _targets.RandomElement();
            _target = _cell.SocietyContext;
            _region = LM.Get(GC.Regions[_cell.ID].Title);
            _bonus = _values.RandomElement();
            // UnityEngine.Random.Range with ints excludes its upper bound, so _key is 0, 1 or 2.
            _key = UnityEngine.Random.Range(0, _brides.Count);
            if (_key == 1) {
                // Key 1 uses Global.GetCultureBonusByTurn instead of the percent pair.
                _cost = Global.GetCultureBonusByTurn();
            } else {
                // The +1 makes the maximum percent reachable. Example: for key 0 a roll of 20
                // gives mult 0.2, and with WorkerFoodCost 25 the amount is CeilToInt(5.0) = 5.
                float mult = UnityEngine.Random.Range(int.Parse(_brides[_key][2]), int.Parse(_brides[_key][3]) + 1) * 0.01f;
                if (_key == 0) {
                    _cost = UnityEngine.Mathf.CeilToInt(mult * GC.WorkerFoodCost);
                } else {
                    _cost = UnityEngine.Mathf.CeilToInt(mult * GC.GetMaxMaatCultCost());
                }
            }
            // Removing the chosen id means each pretender is offered at most once. The remaining
            // count feeds the text and the Next button's zero check.
            _targets.Remove(_cellId);
        }

        public void ShowDialog() {
            UI.CreateDialog(this, 
                            LM.Get("event_society_dynastic_marriage_title"),
                            LM.Get("event_society_dynastic_marriage_text",
                                   LM.Get(_brides[_key][0]), _target.CultOnlyName, _region, _targets.Count, Duration), "pharaoh_speak_2");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName),
                         () => UI.MoveCameraTo(_cell), true);
            // The Accept button refers to the Accept method by the string "Accept".
            UI.AddButton(LM.Get("event_society_dynastic_marriage_accept_text"), LM.Get("event_society_dynastic_marriage_accept_tooltip", _cost, Consts.Resource.ResourceToIcon[_brides[_key][1]], _bonus), "Accept");
            UI.AddButton2(LM.Get("event_society_dynastic_marriage_next_text"), 
                          LM.Get("event_society_dynastic_marriage_next_tooltip", 1), "NextPretender", true, () => _targets.Count == 0);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step() {
            Duration--;
        }

        public override bool IsEnded() {
            return Duration <= 0 || _accepted;
        }

        public override void End() {
            // When Duration runs out without a choice, the current pretender is accepted anyway,
            // so End always applies the terms.
            if (!_accepted) {
                Accept();
            }
            UI.AddNotification(this, "icon_regalia", "menu_gray", "ShowResult", LM.Get("event_society_dynastic_marriage_title"), true);
            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);
            ShowResult();
        }

        public void ShowResult() {
            UI.CreateDialog(this,
                            LM.Get("event_society_dynastic_marriage_title"),
                            LM.Get("event_society_dynastic_marriage_result_text", _target.CultOnlyName,
                                   _region, _cost, Consts.Resource.ResourceToIcon[_brides[_key][1]], _bonus), "king_praise");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName),
                         () => UI.MoveCameraTo(_cell), true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        /// <summary>
        /// Adds _cost to the bride's resource and _bonus to the relationship. Only the key 0 bride
        /// rewards EVENT_MARRIAGE.
        /// </summary>
        public void Accept() {
            _accepted = true;
            if (_key == 0) {
                RewardAchieve("EVENT_MARRIAGE");
            }
            GC.ResourcesContext[_brides[_key][1]].Count += _cost;
            _target.PlayerRelationship().Level += _bonus;
        }

        /// <summary>
        /// Rerolls the bonus, the bride type and the amount along with the society.
        /// </summary>
        public void NextPretender() {
            UpdatePretender();
            ShowDialog();
        }
    }
}
