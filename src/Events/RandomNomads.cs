/*
 * Offers the player a group of nomads to settle, in exchange for a temporary culture penalty.
 * Begin uses the MenesProjects event to decide whether the group counts as cell population or as
 * plain population units. SelectEvent then rolls the group's size and cultural distance, and Begin
 * shows a dialog with Accept, Refuse and, for a Seth start with slavery researched, Captivate.
 * _callRandomChoice marks an unanswered offer, which the first Step refuses on the player's
 * behalf. Accept cuts culture and extends the event, and End then resets the culture multiplier to
 * 1 and posts a notification.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomNomads : GameEvent
    {
        int _acceptDuration = 5;

        string _groupText;
        int _groupAmount;
        string _groupCultText;
        float _groupCultDebuff;

        /// <summary>
        /// Holds 1 while the offer awaits an answer. Each choice clears it, so Step won't refuse
        /// after the player has decided.
        /// </summary>
        int _callRandomChoice;

        bool _accept;
        string _acceptBonus;

        bool _usePopulation;

        public RandomNomads() { }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // Needs an explored city cell that has an improvement but no society.
            return GC.City.Cells.Values.Any(x => x.IsExplored && !x.HasSociety && x.HasAnyImprovement);
        }

        public override void Begin()
        {
            _callRandomChoice = 1;

            Duration = 1;

            // Once MenesProjects has ended, the group joins cell ED03 as thousands of people
            // rather than as 1 to 3 units of GC.Population.
            _usePopulation = GC.Events["MenesProjects"].IsEnd;

			SelectEvent();

			UI.AddEffect(this, "icon_egyptian_survived", "menu_green", "ShowEvent", LM.Get("random_event_nomads_title"));
			PlaySoundInQueue(EventSoundType.Popup);
            ShowEvent();
        }

        bool CanSlavery()
        {
            return (Global.SelectedStartBonusCult == "Seth") && GC.Techs["tech_slavery"].Explored;
        }

        public override void Step()
        {
			Duration--;

            if (_callRandomChoice > 0)
            {
                // Cleared before Refuse, so the automatic refusal fires only once.
                _callRandomChoice = 0;

                _accept = false;
				Refuse();
			}
        }

        public override void End()
        {
            // Only an accepted group set the culture penalty, so only then is the "culture"
            // modifier reset to 1 and the result notification added.
            if (_accept)
			{
                Global.EventModBonusSet(this, "culture", 1f, "events");

                UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowResultAccepted", LM.Get("random_event_nomads_result1_1_header"));
            }
		}

		public void ShowResultAccepted()
		{
            PlaySoundInQueue(EventSoundType.Positive);
            // The debuff is stored as a fraction, and times 100 gives the shown percent: 0.35
            // shows as 35.
            UI.ShowDialog(LM.Get("random_event_nomads_result1_1_header"), LM.Get("random_event_nomads_result1_1_message", _groupCultDebuff * 100f), "happy-4");
		}

        void AddPopulation()
        {
            if (_usePopulation)
            {
                // After ED03's population changes, the society recalculates per-cell population
                // and subscribers are notified.
                GC.Egypt.Cells["ED03"].Population += _groupAmount;
                GC.Egypt.Cells["ED03"].SocietyContext.RecalculatePopulationPerCell("ED03");
                GC.Egypt.Cells["ED03"].NotifySubscribers();
            }
            else
                GC.Population += _groupAmount;
        }

        public void Accept()
        {
			UI.DeleteEffect(this);
			AddPopulation();

			// The multiplier is 1 minus the debuff, so 0.35 gives 0.65, meaning culture at 65
			// percent until End sets it back to 1.
			Global.EventModBonusSet(this, "culture", -_groupCultDebuff + 1f, "events");

			_accept = true;
			// Accepting keeps the event alive for _acceptDuration turns, which is how long the
			// penalty lasts.
			Duration = _acceptDuration;
			_callRandomChoice = 0;

			UI.ExecuteInQueue(() =>
			{
                CoroutineHelper.Instance.StartCoroutine(Run());
			});
		}
        IEnumerator Run()
		{
			// After a short delay, a red effect is added that lets the player reopen the penalty
			// summary.
			yield return new WaitForSeconds(0.1f);
			UI.AddEffect(this, "icon_ankh", "menu_red", "ShowEventResult", LM.Get("random_event_nomads_result1_header"));
            PlaySoundInQueue(EventSoundType.Popup);
			ShowEventResult();

			yield return null;
		}

		public void Refuse()
        {
            PlaySoundInQueue(EventSoundType.Popup);
            _callRandomChoice = 0;
            UI.DeleteEffect(this);
            UI.ShowDialog(LM.Get("random_event_nomads_result2_header"), LM.Get("random_event_nomads_result2_message"), "hungry_nomads");
		}

        public void Captivate()
        {
            // Captivate adds the same group but sets no culture modifier and leaves Duration
            // unchanged, so no penalty follows.
            UI.DeleteEffect(this);

            _callRandomChoice = 0;

            AddPopulation();

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("random_event_nomads_result3_header"), LM.Get("random_event_nomads_result3_message", _acceptBonus), "happy-4");
		}

        public void ShowEventResult()
        {
            UI.ShowDialog(LM.Get("random_event_nomads_result1_header"), LM.Get("random_event_nomads_result1_message", _groupCultDebuff * 100f, Duration), "hungry_nomads");
        }

        public void ShowEvent()
		{
            UI.CreateDialog(this, LM.Get("random_event_nomads_title"), LM.Get("random_event_nomads_text", _groupText, _groupCultText, Duration), "hungry_nomads", "top");

            UI.AddButton(LM.Get("random_event_nomads_name_accept"), LM.Get("random_event_nomads_tooltip_accept", _acceptBonus, _groupCultDebuff * 100f, _acceptDuration), "Accept");
            UI.AddButton(LM.Get("random_event_nomads_name_refuse"), LM.Get("random_event_nomads_tooltip_refuse"), "Refuse");
            // The Captivate button appears only when CanSlavery holds.
            if (CanSlavery())
                UI.AddButton(LM.Get("random_event_nomads_name_captivate"), LM.Get("random_event_nomads_tooltip_captivate", _acceptBonus), "Captivate");
            UI.AddCloseButton();

            UI.ShowDialog(false);
		}

		void SelectEvent()
		{
			// The branches cover the values 1 to 3; any other value keeps the earlier group text
			// and amount.
			var index = Global.Random(1, 4);
			if (index == 1)
			{
				_groupText = LM.Get("group_amount_text_small");
				// UnityEngine.Random.Range with ints excludes the upper bound, so this yields 2000
				// to 3000 in steps of 100. Without cell population, the small group is 1.
				_groupAmount = _usePopulation ? UnityEngine.Random.Range(20, 31) * 100 : _groupAmount = 1;
			}
			if (index == 2)
			{
				_groupText = LM.Get("group_amount_text_big");
				_groupAmount = _usePopulation ? UnityEngine.Random.Range(40, 51) * 100 : _groupAmount = 2;
			}
			if (index == 3)
			{
				_groupText = LM.Get("group_amount_text_verybig");
				_groupAmount = _usePopulation ? UnityEngine.Random.Range(60, 71) * 100 : _groupAmount = 3;
			}

            // The bonus text key differs by mode, because the amount means people in ED03 in one
            // case and population units in the other.
            _acceptBonus = _usePopulation ?
                LM.Get("random_event_nomads_tooltip_accept_bonus_2", _groupAmount) : LM.Get("random_event_nomads_tooltip_accept_bonus_1", _groupAmount);

            // Cultural distance is rolled separately from size, giving a debuff of 0.2, 0.35 or
            // 0.5.
            index = Global.Random(1, 4);
			if (index == 1)
			{
				_groupCultText = LM.Get("culture_differences_small");
				_groupCultDebuff = 0.2f;
			}
			if (index == 2)
			{
				_groupCultText = LM.Get("culture_differences_big");
				_groupCultDebuff = 0.35f;
			}
			if (index == 3)
			{
				_groupCultText = LM.Get("culture_differences_verybig");
				_groupCultDebuff = 0.5f;
			}
		}
	}
}
