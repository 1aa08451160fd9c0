/*
 * Runs a story event that shows a bow-icon effect until the 'tech_badarian_culture' tech is
 * explored, then names 'social_farming_society' as the event that follows. Begin stores the tech
 * title and adds the effect, and clicking the effect calls ShowEffect by name to open the dialog.
 */
using System.Collections.Generic;

namespace Events
{
    public class SocialPrimitiveTribe : GameEvent
    {
        private string targetTech;

        public override void Begin()
        {
            // Resolved once here and passed into the description text each time ShowEffect opens
            // the dialog.
            targetTech = LM.Get("tech_badarian_culture_title");
            UI.AddEffect(this, "icon_bow", "menu_gold", "ShowEffect", LM.Get("social_primitive_tribe_title"));
            GC.SocialIcon = "icon_bow";
        }

        public override void Step()
        {
            // Runs every step, so the effect's tooltip does not stay visible.
            UI.HideTooltipForEffect(this);
        }

        public void ShowEffect()
        {
            UI.ShowDialog(LM.Get("social_primitive_tribe_title"), LM.Get("social_primitive_tribe_descr", targetTech), "village-egypt-1");
        }

        public override bool IsEnded()
        {
            return GC.Techs["tech_badarian_culture"].Explored;
        }

        public override List<string> Next()
        {
            return new List<string> {"social_farming_society"};
        }
    }
}
