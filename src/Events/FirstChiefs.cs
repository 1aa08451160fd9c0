/*
 * Gives the opening chiefdom a food modifier of 0.01 × 10 + 1 = 1.1 until the tech_chiefdoms tech
 * is explored, which is what IsEnded checks. End then removes the modifier and effect and, unless
 * the sandbox game parameter is selected, starts ProtoDynasty.
 */
namespace Events
{
    public class FirstChiefs : GameEvent
    {
        private string _title;

        private int _bonus = 10;

        public override void Begin()
        {
            Global.EventModBonusSet(this, "food", 0.01f * _bonus + 1f);
            _title = LM.Get("dynasty_event_first_chiefs_title");

            UI.AddEffect(this, "icon_staff", "menu_green", "ShowDialog", LM.Get("dynasty_event_ruled", _title));
            // Unlike the dynasty effects, this effect is added with its tooltip hidden.
            UI.HideTooltipForEffect(this);
            GC.SocialIcon = "icon_staff";
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("dynasty_event_ruled", _title), LM.Get("dynasty_event_first_chiefs_text", _bonus), "dynasty_zerozero");
        }

        public override bool IsEnded()
        {
            return GC.Techs["tech_chiefdoms"].Explored;
        }

        public override void End()
        {
            UI.DeleteEffect(this);
            Global.EventModifierBonusRemove(this, "food");
            UI.AddNotification(this, "icon_staff", "menu_red", string.Empty, LM.Get("dynasty_event_completed", _title));
            
            if (!Global.GameParamSelected("company_sandbox"))
            {
                GC.RunEvent("ProtoDynasty");
            }
        }
    }
}
