/*
 * Runs a two-turn pharaoh festival whose success depends on a percentage chance that the player
 * can raise by paying food or production. Begin rolls a starting chance of 30 to 70 in steps of 5,
 * fixes the base cost and the maat debuff, and shows the dialog. Each Sacrifice or Train payment
 * adds 5 to the chance and 1 to the cost, then refreshes both buttons and the text. End rolls
 * against the chance. Success adds authority, and failure shows a dialog and queues the general
 * wrath-of-gods event with the stored debuff.
 */
using UnityEngine;

using System.Linq;
using System;

namespace Events
{
    public class RandomPharaohBirthday : GameEvent
    {
        /// <summary>
        /// Authority added on success.
        /// </summary>
        int _reward = 20;

        int _chance;
        int _costModifier;
        float _maatDebuff;

        int _cost;

        public RandomPharaohBirthday() { }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // Blocks the event from starting on turns 300 through 310 inclusive.
            return GC.Turn < 300 || GC.Turn > 310;
        }

        public override void Begin()
        {
            Duration = 2;

            _chance = new[] { 30, 35, 40, 45, 50, 55, 60, 65, 70 }.RandomElement();

            // The debuff is fixed here so that the text, the failure dialog and the applied debuff
            // all agree.
            _maatDebuff = GeneralWrathOfGods.GetMaatDebuff();
            // Half of WorkerFoodCost rounded down, so a cost of 25 gives 12.
            _cost = Mathf.FloorToInt(0.5f * GC.WorkerFoodCost);
            _costModifier = 0;

            UI.AddEffect(this, "icon_crown", "menu_green", "ShowDialog", LM.Get("random_pharaoh_birthday_title"));
			PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("random_pharaoh_birthday_title"), string.Empty, "sed_festival", "left");
            SetDialogText();

            UI.AddButton2(LM.Get("random_pharaoh_button_title_1"), GetButtonTooltip(0), "Sacrifice", false, () => IsButtonLocked(0));            
            UI.AddButton2(LM.Get("random_pharaoh_button_title_2"), GetButtonTooltip(1), "Train", false, () => IsButtonLocked(1));
            
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        bool IsButtonLocked(int index)
        {
            // The chance starts at a multiple of 5 and grows by 5, so it reaches 100 exactly. At
            // 100 both buttons lock, which keeps the chance at most 100. Below that, each button
            // locks when its own resource is below the current cost.
            if (index == 0)
                return _chance == 100 || GC.ResourcesContext["food"].Count < GetCost();

            return _chance == 100 || GC.ResourcesContext["production"].Count < GetCost();
        }

        string GetButtonTooltip(int index)
        {
            if (index == 0)
            {
                var lock_text = GC.ResourcesContext["food"].Count < GetCost() ? LM.Get("random_pharaoh_button_text_locked") : string.Empty;
                // The 5 shown is the chance gained per payment.
                return LM.Get("random_pharaoh_button_text_1", lock_text, 5, GetCost());
            }
            
            var lock_text2 = GC.ResourcesContext["production"].Count < GetCost() ? LM.Get("random_pharaoh_button_text_locked") : string.Empty;
            return LM.Get("random_pharaoh_button_text_2", lock_text2, 5, GetCost());
        }

        int GetCost()
        {
            // The cost rises by one per payment, for example 12, then 13, then 14.
            return _cost + _costModifier;
        }

        public void Sacrifice()
        {
            GC.ResourcesContext["food"].Count -= GetCost();
            _chance += 5;
            _costModifier++;
            
            // Both buttons are refreshed because a payment changes the shared cost and chance that
            // decide each one's lock and tooltip.
            UI.SetButtonLocked(0, IsButtonLocked(0), true);
            UI.SetButtonLocked(1, IsButtonLocked(1), true);
            
            UI.SetButtonTooltip(0, GetButtonTooltip(0), true);
            UI.SetButtonTooltip(1, GetButtonTooltip(1), true);

            SetDialogText(true);
        }

        public void Train()
        {
            GC.ResourcesContext["production"].Count -= GetCost();
            _chance += 5;
            _costModifier++;

            UI.SetButtonLocked(0, IsButtonLocked(0), true);
            UI.SetButtonLocked(1, IsButtonLocked(1), true);
            
            UI.SetButtonTooltip(0, GetButtonTooltip(0), true);
            UI.SetButtonTooltip(1, GetButtonTooltip(1), true);

            SetDialogText(true);
        }

        void SetDialogText(bool forShowedLayout = false)
        {
            string color = "red";
            // A chance of at most 30 is red, 31 to 65 is yellow, and over 65 is green; 65 stays
            // yellow and 70 is green.
            if (_chance > 30)
                color = "yellow";
            if (_chance > 65)
                color = "green";

            string maat = _maatDebuff.ToString("0.#");
            int debuffDuration = GeneralWrathOfGods.DebuffDuration;
            
            UI.SetDialogText(LM.Get("random_pharaoh_birthday_text", color, _chance, Duration, maat, debuffDuration), forShowedLayout);
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            // The festival succeeds when the roll does not exceed _chance.
            if (_chance >= Global.Random(1, 101))
            {
                // The achievement is granted only for a success at a chance of 50 or less.
                if (_chance <= 50f)
                    RewardAchieve("EVENT_ANNIVERS");

                GC.ResourcesContext["authority"].Count += _reward;
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(LM.Get("random_pharaoh_birthday_title_success"), LM.Get("random_pharaoh_birthday_text_success", _reward), "sed_festival", "left");
            }
            else
                RunWrathOfGods();                
        }

        public void RunWrathOfGods()
        {
            string maat = _maatDebuff.ToString("0.#");
            int debuffDuration = GeneralWrathOfGods.DebuffDuration;

            PlaySoundInQueue(EventSoundType.Negative);
            UI.ShowDialog(LM.Get("random_pharaoh_birthday_title_fail"), LM.Get("random_pharaoh_birthday_text_fail", maat, debuffDuration), "sed_festival", "left");
            
            // Queued by name so that the debuff applies after the failure dialog.
            UI.ExecuteInQueue("WrathOfGod");
        }

        public void WrathOfGod()
        {
            // The debuff is set on the shared event before running it, so it uses this event's
            // value.
            GC.Events["GeneralWrathOfGods"].Set("MaatDebuff", _maatDebuff);
            GC.RunEvent("GeneralWrathOfGods");
        }
    }
}
