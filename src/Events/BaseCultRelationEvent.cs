/*
 * Shared base for cult-relation events. Subclasses build their dialogs through the three Show...
 * helpers, roll random bonuses and success chances, and pick target societies from explored cells.
 * They also ask whether to stop when the target is in a culture union or no longer exists.
 * ShowStartDialog lays out approve, refuse and pray in that order, and DisablePrayButton depends
 * on that layout. The society cell is kept only as an ID and is looked up again on every read.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace Events {
    public abstract class BaseCultRelationEvent : GameEvent {
        /// <summary>
        /// Authority cost of the pray choice, set by subclasses. It is shown in the pray tooltip
        /// and checked by IsAuthorityEnough.
        /// </summary>
        protected float PrayCost;
        public const float PrayBonus = 10f;
        private string _societyCellId;

        protected BaseCultRelationEvent() {
        }

        /// <summary>
        /// Not serialized itself. Reads resolve _societyCellId through GC.GetCell, and assigning
        /// null clears the ID.
        /// </summary>
        [JsonIgnore]
        protected CellContext _societyCell { 
            get { return GC.GetCell(_societyCellId); }
            set { _societyCellId = (value != null) ? value.ID : null; } 
        }

        protected void ShowStartDialog(string header, StringBuilder message, string calsatroId,
                                       string cultName, CellContext moveCameraTo,
                                       Action onApprove, Action onRefuse, Action onPray) {
            // Appends the turns-left text to the caller's builder, so the builder must not already
            // carry it.
            message.Append(Global.GetTurnsLeftString(Duration));
            UI.CreateDialog(this, header, message.ToString(), calsatroId, "top", string.Empty);
            
            UI.AddButton(LocalizationManager.Get("random_event_cultrelation_button_approve"), 
                LocalizationManager.Get("random_event_cultrelation_button_approve_tooltip"), onApprove);
            UI.AddButton(LocalizationManager.Get("random_event_cultrelation_button_refuse"), 
                LocalizationManager.Get("random_event_cultrelation_button_refuse_tooltip"), onRefuse);
            // The pray button must stay third (index 2), because DisablePrayButton locks button 2.
            UI.AddButton(LocalizationManager.Get("random_event_cultrelation_button_pray"), 
                LocalizationManager.Get("random_event_cultrelation_button_pray_tooltip", PrayBonus, PrayCost), onPray, false, false);
            UI.AddButton(LocalizationManager.Get("ui_find"), 
                LocalizationManager.Get("ui_find_cult_tooltip", cultName), () => MoveCameraTo(moveCameraTo));
            
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        protected void ShowResultDialog(string header, string message, string calsatroId,
                                        string cultName, CellContext moveCameraTo) {
            UI.CreateDialog(this, header, message, calsatroId, "top", string.Empty);
            UI.AddButton(LocalizationManager.Get("ui_find"), 
                         LocalizationManager.Get("ui_find_cult_tooltip", cultName), () => MoveCameraTo(moveCameraTo));
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        protected void ShowSimpleDialog(string header, StringBuilder message, string calsatroId, string cultName,
                                        CellContext moveCameraTo) {
            message.Append(Global.GetTurnsLeftString(Duration));
            UI.CreateDialog(this, header, message.ToString(), calsatroId, "top", string.Empty);
            UI.AddButton(LocalizationManager.Get("ui_find"), LocalizationManager.Get("ui_find_cult_tooltip", cultName),
                () => MoveCameraTo(moveCameraTo));
            UI.AddCloseButton();
            UI.ShowDialog();
        }


        /// <summary>
        /// Moves the camera only when the cell is explored; otherwise the click does nothing.
        /// </summary>
        protected void MoveCameraTo(CellContext cell) {
            if (cell.IsExplored) MapDragController.Instance.LookTo(null, cell);
        }

        protected void MoveCameraToOrigin() {
            MoveCameraTo(_societyCell);
        }

        /// <summary>
        /// Below 50 gives red, 50 up to under 75 gives yellow, and 75 or more gives green. For
        /// example, 60 gives yellow.
        /// </summary>
        protected string GetColorByValue(float eventSuccessProbability) {
            return eventSuccessProbability < 50f
                ? "red"
                : eventSuccessProbability < 75f
                    ? "yellow"
                    : "green";
        }

        /// <summary>
        /// Unity's float Range includes both ends, so the bonus lies between PrayBonus (10) and 30.
        /// </summary>
        protected float GetRelationshipBonus() {
            return UnityEngine.Random.Range(PrayBonus, 30f);
        }

        /// <summary>
        /// The integer Range excludes its upper bound, giving a value from 20 to 50.
        /// </summary>
        protected int GetAssimilationBonus() {
            return UnityEngine.Random.Range(20, 51);
        }
        
        protected float GetEventSuccessProbability() {
            return UnityEngine.Random.Range(30f, 100f);
        }

        /// <summary>
        /// Only explored city cells holding a society with a relationship level above 33 count.
        /// Each cell is a separate entry, so a society holding more cells is more likely to be
        /// chosen. Returns null when none qualify.
        /// </summary>
        protected string PickRandomNotEnemySociety() {
            var societyCells = GameContext.Current.City.Cells.Values
                .Where(c => c.HasSociety && c.IsExplored && c.SocietyContext.PlayerRelationship().Level > 33).ToArray();
            if (societyCells.Length == 0) return null;
            return societyCells[UnityEngine.Random.Range(0, societyCells.Length)].SocietyId;
        }

        protected string PickRandomSociety() {
            var societyCells = GameContext.Current.City.Cells.Values
                .Where(c => c.HasSociety && c.IsExplored).ToArray();
            if (societyCells.Length == 0) return null;
            return societyCells[UnityEngine.Random.Range(0, societyCells.Length)].SocietyId;
        }

        /// <summary>
        /// Prefers the society's explored origin cell, otherwise a random explored cell of that
        /// society, and returns null when none of its cells is explored.
        /// </summary>
        protected CellContext PickSocietyCell(SocietyContext society) {
            CellContext origin = society.GetSocietyOriginCell();
            if (origin != null && origin.IsExplored) return origin;

            var societyCells = society.GetSocietyCells().Where(c => c.IsExplored).ToList();

            if (!societyCells.Any()) return null;
            return societyCells.RandomElement();
        }

        /// <summary>
        /// Adds the bonus to the assimilation quest's AssimilatedAmount, then calls Update on that
        /// event so it reacts to the new total.
        /// </summary>
        protected void AddAssimilation(int bonus) {
            var assimilationEvent = GameContext.Current.Events["QuestAssimilation"];
            var amountBeforeEvent = assimilationEvent.Get<int>("AssimilatedAmount");
            assimilationEvent.Set("AssimilatedAmount", amountBeforeEvent+bonus);
            assimilationEvent.Update();
        }

        /// <summary>
        /// Like ShowStartDialog, this appends the turns-left text to the given builder, then
        /// replaces the text of the dialog already on screen.
        /// </summary>
        protected void UpdateDialogText(StringBuilder message) {
            message.Append(Global.GetTurnsLeftString(Duration));
            UI.SetTextForShownDialog(message.ToString());
        }
        
        protected void DisablePrayButton(bool disable) {
            UI.SetButtonLocked(2, disable);
        }

        protected bool AssimilationTaskActive() {
            return GameContext.Current.Events["QuestAssimilation"].IsRun;
        }

        protected string GetRelationBonusString(float relationValue) {
            return Mathf.RoundToInt(relationValue).ToString();
        }

        /// <summary>
        /// Returns an empty string when the assimilation quest is not running. Otherwise it returns
        /// a comma followed by the localized bonus with a + or - sign.
        /// </summary>
        protected string GetAssimilationBonusString(bool positive, int assimilationValue) {
            if (!AssimilationTaskActive()) {
                return String.Empty;
            }

            var positiveString = positive ? "+" : "-";
            return String.Format(",{0}", LocalizationManager.Get("random_event_cultrelation_assimilation_bonus",
                positiveString, assimilationValue.ToString()));
        }

        /// <summary>
        /// Every listed resource gets the amount of the first dictionary value. Resources must not
        /// be empty, since First throws on an empty collection.
        /// </summary>
        protected string GetResourceBonusString(Dictionary<string, float> resources) {
            var bonusString = new StringBuilder();
            bonusString.Append(", ");
            var rewardAmount = resources.Values.First();
            bonusString.Append(LocalizationManager.Get("random_event_cultrelation_resources_one_time",
                Global.GetResourcesBonus(rewardAmount, resources.Keys.ToArray())));

            return bonusString.ToString();
        }

        protected bool IsAuthorityEnough() {
            var authority = GC.ResourcesContext["authority"].Count;
            // Approximately lets an authority equal to PrayCost pass despite float error; for
            // example, 20 authority with a cost of 20 is enough.
            return (authority - PrayCost > 0) || (Mathf.Approximately(authority - PrayCost, 0));
        }

        protected bool IsSocietyInCultureUnion(string society) {
            // First checks a CultureUnion still waiting in the queue by asking which society it
            // would choose. Then it checks the current target of a running union.
            CultureUnion cultureUnion = GameContext.Current.GetEvent<CultureUnion>();
            if (GameEventController.Instance.IsEventInQueue("CultureUnion")) {
                SocietyContext targetSociety = cultureUnion.ChooseSociety();
                if (targetSociety.SocietyId == society) {
                    return true;
                }
            }
            if (!cultureUnion.IsRun) return false;
            SocietyContext society1 = cultureUnion.GetTargetSociety();
            if (society1 == null) return false;
            string societyId = society1.SocietyId;
            return society == societyId;
        }

        /// <summary>
        /// True when the society is, or is about to be, in a culture union, or when its ID is no
        /// longer in GC.Societies.
        /// </summary>
        protected bool IsEventShouldBeStopped(string society) {
            return IsSocietyInCultureUnion(society) || !GC.Societies.ContainsKey(society);
        }
    }
}
