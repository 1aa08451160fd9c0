/*
 * Picks a random available cult other than "seth", makes its price zero, and shows a dialog naming
 * it with a button that opens the cult screen. CanWeStart returns false, so the start check never
 * passes for this event.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomPharaohTravel : GameEvent
    {
        string _targetCultId;

        public RandomPharaohTravel() { }

        public override bool CanWeStart()
        {
            return false;
        }

        public override bool Good()
        {
            return true;
        }

        public override void Begin()
        {
            // "seth" is excluded by ID before the random pick.
            var cult = GC.Cults.Values.Where(x => x.Available && x.ID != "seth").ToArray().RandomElement();
            _targetCultId = cult.ID;

            cult.IsZeroPriceEnabled = true;

            // sound
            PlaySoundInQueue(EventSoundType.Positive);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this,
                LM.Get("random_pharaoh_travel_title"),
                LM.Get("random_pharaoh_travel_text", LocalizationManager.Get(GC.Cults[_targetCultId].Name)),
                "pharaoh_travel", "top");
            UI.AddButton(LM.Get("random_pharaoh_travel_button_text"), LM.Get("random_pharaoh_travel_button_tooltip"),
                "OpenCult");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void OpenCult()
        {
            UI.HideDialog();
            // Hides this dialog first so the cult dialog replaces it.
            UI.ShowCultDialog();
        }
    }
}
