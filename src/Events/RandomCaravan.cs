/*
 * Runs a one-turn trading caravan. Begin picks two offers from the _goods table, scales them by
 * turn and opens a dialog whose first two buttons run Choice1 and Choice2. Each trade adds the
 * gained resource, adds the negative cost to the paid resource, uses up one of twelve operations
 * and calls UpdateProgress to refresh the dialog. Players with the Seth start cult also get a raid
 * button, Choice3. The raid pays a larger one-off amount of both goods and pushes
 * Global.LimitTurnCaravan 50 turns ahead, which CanWeStart checks.
 */
using System;
using Newtonsoft.Json;

namespace Events
{
    public class RandomCaravan : GameEvent
    {
        private float _productOneAmount;
        private float _productTwoAmount;
        /// <summary>
        /// Negative, because each row's cost field is "-1" times the turn multiplier; adding it to
        /// the paid resource lowers that count.
        /// </summary>
        private float _productOneCost;
        private float _productTwoCost;
        /// <summary>
        /// Raid payouts are fixed when ShowDialog builds the Seth button, so Choice3 pays the same
        /// numbers the button text showed.
        /// </summary>
        private float _sethBonusOne;
        private float _sethBonusTwo;
        /// <summary>
        /// Trades left this turn: Begin sets 12 and each Choice1 or Choice2 takes one; both trade
        /// buttons lock once it drops below 1.
        /// </summary>
        private int _currentOperations;
        /// <summary>
        /// Each row holds: name localization key, colour, icon of the resource received, amount per
        /// trade as text, icon of the resource paid and cost as text. Icons go through
        /// Resource.IconToResource and number fields through MathUtility.Parse.
        /// </summary>
        private readonly string[][] _goods = 
        {
            new[] {"caravan_resource_name_laden", "green", "maat", "2", "luxury", "-1"},
            new[] {"caravan_resource_name_laden", "green", "maat", "2", "spike", "-1"},
            new[] {"caravan_resource_name_myrrh", "green", "maat", "2", "luxury", "-1"},
            new[] {"caravan_resource_name_myrrh", "green", "maat", "2", "spike", "-1"},
            new[] {"caravan_resource_name_wine", "green", "spike", "2", "luxury", "-1"},
            new[] {"caravan_resource_name_oliveoil", "green", "spike", "2", "hammer", "-1"},
            new[] {"caravan_resource_name_copper", "green", "hammer", "2", "luxury", "-1"},
            new[] {"caravan_resource_name_cedar", "green", "hammer", "3", "luxury", "-1"},
            new[] {"caravan_resource_name_ivory", "green", "luxury", "1", "hammer", "-1"},
            new[] {"caravan_resource_name_ebony", "green", "luxury", "1.5", "hammer", "-1"},
            new[] {"caravan_resource_name_decoration", "green", "luxury", "1.2", "hammer", "-1"}
        };
        
        /// <summary>
        /// Placeholders; Begin replaces both with whole rows of _goods before any dialog reads
        /// them.
        /// </summary>
        private string[] _productOne = new string[4];
        private string[] _productTwo = new string[4];

        public RandomCaravan()
        {
        }
        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // A raid sets the limit 50 turns ahead, and no caravan starts until GC.Turn reaches
            // it; after that the limit is reset to 0 so later checks pass.
            if (Global.LimitTurnCaravan > GC.Turn)
            {
                return false;
            }
            Global.LimitTurnCaravan = 0;
            return true;
        }

        public override void Begin()
        {
            Duration = 1;
            // The two Random calls split the table around row 6, so the first offer comes from the
            // earlier goods and the second from the later ones.
            _productOne = _goods[Global.Random(0, 6)];
            _productTwo = _goods[Global.Random(6, _goods.Length)];
            // Scaled by 1 + GC.Turn/100; if GC.Turn is an integer this is integer division, so on
            // turn 150 a row with amount "2" and cost "-1" gives 4 and -2.
            _productOneAmount = MathUtility.Parse(_productOne[3]) * (1 + GC.Turn/100);
            _productTwoAmount = MathUtility.Parse(_productTwo[3]) * (1 + GC.Turn/100);
            _productOneCost = MathUtility.Parse(_productOne[5]) * (1 + GC.Turn/100);
            _productTwoCost = MathUtility.Parse(_productTwo[5]) * (1 + GC.Turn/100);
            _currentOperations = 12;
            UI.AddEffect(this, "icon_hands_colored", "menu_green", "ShowDialog", LM.Get("random_event_caravan_title"), null);
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_hands_colored", "menu_gray", string.Empty,
                LM.Get("random_event_caravan_result_text_tooltip"), true);
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("random_event_caravan_title"),
                LM.Get("random_event_caravan_text", Duration, GetOperationsText()), "caravan_faraway_lands", "top");
            // Each trade button is locked while the player cannot cover its cost or no operations
            // are left.
            UI.AddButton2(LM.Get(_productOne[0]), GetButtonTooltip(0), "Choice1", false, () => IsButtonLocked(0) || _currentOperations < 1);
            UI.AddButton2(LM.Get(_productTwo[0]), GetButtonTooltip(1), "Choice2", false, () => IsButtonLocked(1) || _currentOperations < 1);
            if (Global.SelectedStartBonusCult == "Seth")
            {
                // The raid payout is the midpoint of 3x and 7x the truncated trade amount, which
                // is 5x: an amount of 2 gives lower 6, upper 14 and a payout of 10.
                var lower = 3 * (int)_productOneAmount;
                var upper = 7 * (int)_productOneAmount;
                var amountOne = (lower + upper) / 2;
                _sethBonusOne = amountOne;

                lower = 3 * (int)_productTwoAmount;
                upper = 7 * (int)_productTwoAmount;
                var amountTwo = (lower + upper) / 2;
                _sethBonusTwo = amountTwo;
                
                UI.AddButton(LM.Get("random_caravan_attack_button_name"),
                    LM.Get("random_caravan_attack_button_text", amountOne, _productOne[2], amountTwo, _productTwo[2], 200, 50), "Choice3");
            }
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
        
        public void Choice1()
        {
            // Adds the gain to the resource named by column 2 and the negative cost to the one
            // named by column 4, then refreshes the open dialog.
            GC.ResourcesContext[Resource.IconToResource[_productOne[2]]].Count += _productOneAmount;
            GC.ResourcesContext[Resource.IconToResource[_productOne[4]]].Count += _productOneCost;
            _currentOperations--;
            UpdateProgress();
        }
        
        public void Choice2()
        {
            // Same trade as Choice1, for the second offer.
            GC.ResourcesContext[Resource.IconToResource[_productTwo[2]]].Count += _productTwoAmount;
            GC.ResourcesContext[Resource.IconToResource[_productTwo[4]]].Count += _productTwoCost;
            _currentOperations--;
            UpdateProgress();
        }

        private bool IsButtonLocked(int index)
        {
            if (index == 0)
            {
                // Locked when the paid resource holds less than the payment: with a cost of -2, a
                // count of 1.5 is below 2 and locks the button.
                return GC.ResourcesContext[Resource.IconToResource[_productOne[4]]].Count < -_productOneCost;
            }

            return GC.ResourcesContext[Resource.IconToResource[_productTwo[4]]].Count < -_productTwoCost;
        }

        private string GetButtonTooltip(int index)
        {
            if (index == 0)
            {
                var lockReason = IsButtonLocked(0)
                    ? LM.Get("random_event_caravan_button_tooltip_locked")
                    : string.Empty;

                // "0.#" prints at most one decimal, so 2 shows as "2" and 1.5 as "1.5". The lock
                // reason is empty when the trade is affordable.
                return LM.Get("random_event_caravan_button_tooltip", _productOneAmount.ToString("0.#"), _productOne[2], _productOneCost.ToString("0.#"),
                    _productOne[4], lockReason, 1);
            }
            
            var lockReasonTwo = IsButtonLocked(1)
                    ? LM.Get("random_event_caravan_button_tooltip_locked")
                    : string.Empty;

            return LM.Get("random_event_caravan_button_tooltip", _productTwoAmount.ToString("0.#"), _productTwo[2], _productTwoCost.ToString("0.#"),
                _productTwo[4], lockReasonTwo, 1);
        }

        public void Choice3()
        {
            // Pays the bonuses stored by ShowDialog; that dialog is the only place this button is
            // added.
            RewardAchieve("EVENT_CARAVAN");
            Global.LimitTurnCaravan = GC.Turn + 50;
            GC.ResourcesContext[Resource.IconToResource[_productOne[2]]].Count += _sethBonusOne;
            GC.ResourcesContext[Resource.IconToResource[_productTwo[2]]].Count += _sethBonusTwo;
            PlaySoundInQueue(EventSoundType.Positive);
            UI.DeleteEffect(this);
            UI.ShowDialog(LM.Get("random_caravan_attack_result_title"),
                LM.Get("random_caravan_attack_result_text", _sethBonusOne, _productOne[2], _sethBonusTwo, _productTwo[2], 200, 50),
                "happy-4", "top");
        }

        private void UpdateProgress()
        {
            // Runs after each trade so the operations count, tooltips and locks match the new
            // resource totals.
            UI.SetTextForShownDialog(LM.Get("random_event_caravan_text", Duration, GetOperationsText()));
            UI.SetButtonTooltip(0, GetButtonTooltip(0), true);
            UI.SetButtonTooltip(1, GetButtonTooltip(1), true);
            UI.SetButtonLocked(0, IsButtonLocked(0) || _currentOperations < 1);
            UI.SetButtonLocked(1, IsButtonLocked(1) || _currentOperations < 1);
        }

        private string GetOperationsText()
        {
            // The counter shows red once no operations remain and green otherwise.
            return LM.Get("random_event_caravan_operations", _currentOperations < 1 ? "red" : "green", _currentOperations);
        }
    }
}
