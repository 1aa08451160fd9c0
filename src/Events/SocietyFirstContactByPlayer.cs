/*
 * Announces a society that the player has found by entering its cell, and lasts for one step.
 * CanWeStart declines if the SocietyFirstContact event is already running for the same cell.
 * Otherwise it records the contact itself, so the society is marked even before Begin runs. Begin
 * explores the society's origin cell and builds the message. It then shows the dialog half a
 * second later through a queued coroutine. Step removes the effect again.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

//первый контак
namespace Events
{
    public class SocietyFirstContactByPlayer : GameEvent
    {
        private string _cellWithSocietyId;
        private string _originCellId;
        private string _message;
        private string _cultOnlyName;

        [JsonIgnore]
        public CellContext _cellWithSociety
        {
            // Both cells are looked up again from their stored ids each time, and JsonIgnore keeps
            // these properties out of JSON.
            get { return GC.GetCell(_cellWithSocietyId); }
            set { _cellWithSocietyId = value?.ID; }
        }

        [JsonIgnore]
        public CellContext _originCell
        {
            get { return GC.GetCell(_originCellId); }
            set { _originCellId = value?.ID; }
        }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            if (CurrentCell == null || !CurrentCell.HasSociety)
                return false;

            var firstContactWithUnknownSociety = GC.Events["SocietyFirstContact"] as SocietyFirstContact;
            // Leaves the announcement to SocietyFirstContact when that event is running for this
            // same cell, so the player does not get two dialogs.
            if (firstContactWithUnknownSociety.IsRun)
                if (firstContactWithUnknownSociety.GetFoundSocietyCell() == CurrentCell)
                    return false;

            if (GC.SocietyFirstContacted.Contains(CurrentCell.SocietyId))
                return false;
            // The contact is recorded during the check, not in Begin. The first contact ever also
            // sets the turn that delays annexation attacks.
            GC.SocietyFirstContacted.Add(CurrentCell.SocietyId);
            if (GC.SocietyFirstContacted.Count == 1)
                GC.SocietyFirstContactedTurn = GC.Turn;
            return true;
        }

        public override void Begin()
        {
            _cellWithSociety = CurrentCell;
            if (_cellWithSociety == null || !_cellWithSociety.HasSociety)
                return;
            Duration = 1;
            var societyRelationship = _cellWithSociety.SocietyContext.PlayerRelationship();
            // Same tutorial adjustment as in SocietyFirstContact, and it is guarded by the same
            // globals flag, so only one of the two events applies it.
            if (GC.Events["globals"].Get<bool>("tutorial_mode") &&
                !GC.Events["globals"].Get<bool>("TutorialSocietyAsctivated"))
            {
                    if (societyRelationship.RelationshipId != "neutral")
                        societyRelationship.Level = 50;
                GC.Events["globals"].Set("TutorialSocietyAsctivated", true);
            }
            // The origin cell is explored so that MoveCameraTo can aim at it.
            _originCell = _cellWithSociety.SocietyContext.GetSocietyOriginCell();
            if (_originCell != null && !_originCell.IsExplored)
                _originCell.Explore();

            var society = _cellWithSociety.SocietyContext;
            if (society.CultId == "cattle"
                && Mathf.Approximately(society.PlayerRelationship().Level, 100))
            {
                SteamWrapper.SetAchievement("STNDRT_WRITING_BULL");
            }

            var societyDescription = SocietyFirstContact.GetSocietyDescription(_cellWithSociety);
            _cultOnlyName = _cellWithSociety.SocietyContext.CultOnlyName;
            _message = LocalizationManager.Get("event_society_first_contact_description_we_discovered",
                _cultOnlyName, societyDescription);
            UI.AddEffect(this, _cellWithSociety.SocietyContext.CultIconId,
                _cellWithSociety.SocietyContext.EffectBackgroundId,
                "ShowDialog", LM.Get("event_society_first_contact_title", _cellWithSociety.SocietyContext.CultOnlyName),
                _cellWithSociety.ID);
            // Queued and delayed by half a second in Run, so the popup sound and dialog come after
            // the other queued UI.
            UI.ExecuteInQueue(() => { CoroutineHelper.Instance.StartCoroutine(Run()); });
        }

        private IEnumerator Run()
        {
            yield return new WaitForSeconds(.5f);
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
            yield return null;
        }

        public override void Step()
        {
            Duration--;
            // Removes the effect after the first step, so the notice cannot be reopened after
            // that.
            UI.DeleteEffect(this);
        }

        public void ShowDialog()
        {
            CreateDialog(this, _message, _cultOnlyName);
        }

        public void CreateDialog(GameEvent gameEvent, string message, string cultName)
        {
            UI.CreateDialog(gameEvent,
                LocalizationManager.Get("event_society_first_contact_title", cultName),
                string.Format("{0}{1}", message, Global.GetTurnsLeftString(1)),
                "egyptian_and_libyan_1", "top", string.Empty);
            UI.AddButton(LocalizationManager.Get("ui_find"), LocalizationManager.Get("button_move_tooltip"),
                "MoveCameraTo", true, false);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void MoveCameraTo()
        {
            // Prefers the society's origin cell if it is explored and falls back to the contacted
            // cell. It moves only if the chosen cell is explored.
            var cameraTarget = _originCell != null && _originCell.IsExplored ? _originCell : _cellWithSociety;
            if (cameraTarget != null && cameraTarget.IsExplored)
            {
                UI.MoveCameraTo(cameraTarget);
            }
        }
    }
}
