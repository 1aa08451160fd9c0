/*
 * Runs the fourth dynasty with a Duration of 29 that Step lowers by one per call. It applies equal
 * 5% modifiers to production, luxury, culture and authority, and sets the
 * SmallSizeForWondersLocked flag that the fifth dynasty clears. Begin hands Begin2 by name to
 * UI.ExecuteInQueue; Begin2 starts PyramidsAgeSnofruRise only in the full campaign with the trial
 * not skipped. End removes all four modifiers, may grant an achievement, and starts FifthDynasty.
 */
using UnityEngine;

namespace Events
{
    public class ForthDynasty : GameEvent
    {
        private int _cultureBonus;
        private string _title;

        private int _buff = 5;

        public override void Begin()
        {
            Duration = 29;
            _title = LM.Get("dynasty_event_forth_dynasty_title");
            _cultureBonus = Global.GetCultureBonusByTurn();
            GC.ResourcesContext["culture"].Count += _cultureBonus;

            GC.Events["globals"].Set("SmallSizeForWondersLocked", true);

            UI.AddEffect(this, "icon_number_fourth", "menu_green", "ShowDialog", LM.Get("dynasty_event_ruled", _title));
            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("dynasty_event_started", _title), LM.Get("dynasty_event_forth_dynasty_started_text", _cultureBonus), "dynasty_fourth");
            // Each modifier is 1 + 0.01 × 5 = 1.05, and End removes these same four keys.
            Global.EventModBonusSet(this, "production", 1f + 0.01f * _buff);
            Global.EventModBonusSet(this, "luxury", 1f + 0.01f * _buff);
            Global.EventModBonusSet(this, "culture", 1f + 0.01f * _buff);
            Global.EventModBonusSet(this, "authority", 1f + 0.01f * _buff);

            UI.ExecuteInQueue("Begin2");
            GC.SocialIcon = "icon_number_fourth";
        }

        public void Begin2()
        {
            if (!GC.IsTrialSkipped() && Global.GameParamSelected("company_full"))
            {
               GC.RunEvent("PyramidsAgeSnofruRise");
            } 
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("dynasty_event_ruled", _title), LM.Get("dynasty_event_forth_dynasty_ruled_text", LM.Get("dynasty_event_forth_dynasty_rulers"), _buff, Duration), "dynasty_fourth");
        }


        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "production");
            Global.EventModifierBonusRemove(this, "luxury");
            Global.EventModifierBonusRemove(this, "culture");
            Global.EventModifierBonusRemove(this, "authority");

            // The achievement depends only on the GreatMastabasFailed flag as it stands when End
            // runs.
            if (!Global.GlobalsEvent.GreatMastabasFailed)
                RewardAchieve("BUILD_GIZA_MASTABA");

            UI.AddNotification(this, "icon_number_fourth", "menu_red", string.Empty, LM.Get("dynasty_event_completed", _title));

            GC.RunEvent("FifthDynasty");
        }
    }
}
