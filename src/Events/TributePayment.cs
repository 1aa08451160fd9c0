/*
 * Makes the player pay a tribute of food, production and luxury for twenty turns. Begin registers
 * a tribute source under the event's ModelID on each of the three resources. Update keeps each
 * source's consumption at 10% of the current stock. End shows the closing dialog and then removes
 * the sources. The dialogs name the receiving society and pass 10 as the displayed percentage,
 * which must match the factor in Update.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class TributePayment : GameEvent
    {

        /// <summary>
        /// Set through PayToSociety, and it must be set before Begin, because
        /// ShowBeginTributePayment reads the society's name.
        /// </summary>
        private string _payToSocietyId;

        [JsonIgnore]
        public SocietyContext PayToSociety
        {
            get
            {
                if (string.IsNullOrEmpty(_payToSocietyId))
                {
                    return null;
                }

                // A society removed while the tribute still runs is found among the removed ones, so
                // the dialogs and End still work.
                return GC.Societies.ContainsKey(_payToSocietyId) ? GC.Societies[_payToSocietyId] : GC.RemovedSocieties[_payToSocietyId];
            }
            set
            {
                _payToSocietyId = value != null ? value.SocietyId : null;
            }
        }


        /// <summary>
        /// The three resources charged. Begin, Update and End loop over this same list, so each
        /// source that is added is later removed.
        /// </summary>
        private readonly string[] _resources = new[] {"food", "production", "luxury"};

        public override void Begin()
        {
            // Twenty turns, counted down by Step.
            Duration = 20;

            foreach (string resourceId in _resources)
            {
                // The source is keyed by ModelID, which Update uses to find it and End uses to
                // remove it.
                GC.ResourcesContext[resourceId].AddSource(new Source(ModelID, "tribute"));
            }

            PlaySoundInQueue(EventSoundType.Negative, forceStart: true);

            UI.AddEffect(this, "icon_weapons", "menu_red", "ShowTributePayment", LM.Get("event_tributePayment_notification"));
            ShowBeginTributePayment();
        }

        public override void Update()
        {
            for (int i = 0; i < _resources.Length; i++)
            {
                string resourceId = _resources[i];
                SourceContext currentResource = GC.ResourcesContext[resourceId].GetSourceById(ModelID);
                // Count * 10 * 0.01 is 10% of the current stock, recomputed on every update.
                // Example: 250 food gives a consumption of 25, and the charge shrinks as the stock
                // shrinks.
                currentResource.Consumption = (GC.ResourcesContext[resourceId].Count * 10f *0.01f);
            }
        }

        public override void Step()
        {
            Duration --;
        }

        public override void End()
        {
            // The ended dialog is shown before the sources are removed.
            ShowTributePaymentEnded();

            for (int i = 0; i < _resources.Length; i++)
            {
                string resourceId = _resources[i];
                GC.ResourcesContext[resourceId].RemoveSource(ModelID);
            }
        }


        public void ShowBeginTributePayment()
        {
            string header = LM.Get("event_tributePayment_started_dialog_header");
            // The value 10 is shown as the loss percentage and matches the factor used in Update.
            string body = LM.Get("event_tributePayment_started_dialog_description", 
                PayToSociety.CultOnlyName,
                LM.Get("event_tributePayment_started_dialog_description_losts", 10f),
                Duration);

            UI.CreateDialog(this, header, body, "unhappy-4", "top", string.Empty);

            UI.AddButton(LM.Get("event_war_dialog_button_find"), LM.Get("random_event_enemy_union_appear_button_tooltip", PayToSociety.CultOnlyName), "OnShowEnemyClick");

            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTributePayment()
        {
            string header = LM.Get("event_tributePayment_started_dialog_header");
            string body = LM.Get("event_tributePayment_dialog_description",
                PayToSociety.CultOnlyName,
                LM.Get("event_tributePayment_started_dialog_description_losts", 10f),
                Duration);

            UI.CreateDialog(this, header, body, "unhappy-4", "top", string.Empty);


            UI.AddButton(LM.Get("event_war_dialog_button_find"), LM.Get("random_event_enemy_union_appear_button_tooltip", PayToSociety.CultOnlyName), "OnShowEnemyClick");

            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTributePaymentEnded()
        {
            string header = LM.Get("event_tributePayment_ended_dialog_header");
            string body = LM.Get("event_tributePayment_ended_dialog_description",
                PayToSociety.CultOnlyName,
                10f);

            PlaySoundInQueue(EventSoundType.Positive, forceStart: true);

            UI.CreateDialog(this, header, body, "happy-4", "top", string.Empty);
            

            UI.AddButton(LM.Get("event_war_dialog_button_find"), LM.Get("random_event_enemy_union_appear_button_tooltip", PayToSociety.CultOnlyName), "OnShowEnemyClick");

            UI.AddCloseButton();
            UI.ShowDialog();
        }



        public void OnShowEnemyClick()
        {
            // Moves the camera to the receiving society's origin cell.
            UI.MoveCameraTo(PayToSociety.GetSocietyOriginCell());
        }
    }
}
