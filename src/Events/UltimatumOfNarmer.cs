/*
 * Presents Narmer's ultimatum for one turn and stores the answer in the shared Globals flag that
 * EgyptUnionTrial checks before it starts. Begin sets the flag to accepted, so pressing Accept and
 * letting the turn pass both lead to EgyptUnionTrialFailed in End. Only Reject clears the flag and
 * cancels the player's attacks on Egypt cells.
 */
using System;
using Newtonsoft.Json;

namespace Events
{
    public class UltimatumOfNarmer : GameEvent
    {
        private bool _hasAlly;
        private string _text;
        private string _tooltip;
        private bool _rejected;
        private bool _accepted;

        /// <summary>
        /// Proxies the Globals flag instead of keeping its own copy, so the answer is shared with
        /// the other events.
        /// </summary>
        [JsonIgnore]
        public bool UltimatumAccepted
        {
            get { return GC.GetEvent<Globals>().UltimatumAccepted; }
            set { GC.GetEvent<Globals>().UltimatumAccepted = value; }
        }

        public override void Begin()
        {
            Duration = 1;
            // Defaults to accepted until the player rejects.
            UltimatumAccepted = true;

            var cell = GC.Egypt.Cells["ED01"];
            // An independent society on ED01 counts as an ally and switches the texts and buttons.
            _hasAlly = cell.HasSociety && cell.SocietyContext.ControlType == SocietyControlType.Independent;
            _text = _hasAlly ? LM.Get("trial_egypt_union_ultimatum_text_ally", Duration) : LM.Get("trial_egypt_union_ultimatum_text", Duration);
            // Formatted once in Begin with the current turn, so it is not refreshed while the
            // effect stays open.
            _tooltip = LM.Get("trial_egypt_union_ultimatum_ally_accept_tooltip", 10, 123 - GC.Turn);

            UI.AddEffect(this, "icon_weapons", "menu_violet", "ShowDialog", LM.Get("trial_egypt_union_ultimatum_title"));
            PlaySoundInQueue(EventSoundType.BattleStart, true);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("trial_egypt_union_ultimatum_title"), _text, "king_narmer", "left");
            if (_hasAlly)
            {
                UI.AddButton(LM.Get("trial_egypt_union_ultimatum_ally_reject_text"),
                    LM.Get("trial_egypt_union_ultimatum_ally_reject_tooltip"), "Reject");
                UI.AddButton(LM.Get("trial_egypt_union_ultimatum_ally_accept_text"),
                    _tooltip, "Accept");
            }
            else
            {
                UI.AddButton(LM.Get("trial_egypt_union_ultimatum_reject_text"), LM.Get("trial_egypt_union_ultimatum_reject_tooltip"), "Reject");
                UI.AddButton(LM.Get("trial_egypt_union_ultimatum_accept_text"), _tooltip, "Accept");
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void Reject()
        {
            CancelAllPlayerAttacks();
            _rejected = true;
            UltimatumAccepted = false;
            // Subscribers are notified after the flag has changed.
            GC.NotifySubscribers();
        }

        public void Accept()
        {
            UltimatumAccepted = true;
            _accepted = true;
            GC.NotifySubscribers();
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            return Duration <= 0 || _rejected || _accepted;
        }

        public override void End()
        {
            if (!_rejected)
                GC.RunEvent("EgyptUnionTrialFailed");
        }

        private void CancelAllPlayerAttacks()
        {
            // Cancels only attacks on cells whose id starts with ED, compared ordinally.
            SocietyController.Instance.CancelAllPlayerAttacks(cellId => cellId.StartsWith("ED", StringComparison.Ordinal));
        }
    }
}
