/*
 * Grants Seth protection by passing Global.SethProtectBonus to Global.AddSethProtects. It ends
 * when GC.SethProtectAmount reaches 0, as IsEnded checks, so its length depends on that count
 * rather than on a Duration.
 */
using Newtonsoft.Json;

namespace Events
{
    public class SethCult : GameEvent
    {
        public const string Name = nameof(SethCult);
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["seth"]; } }

        public override void Begin()
        {
            Global.AddSethProtects(Global.SethProtectBonus);

            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_seth_event_title"));

            GC.Events["globals"].Set("TutorialCultWorshipped", true);
        }

        public void ShowEffect()
        {
            var bonus = LM.Get("cult_seth_bonus_view_2", Global.SethProtectBonus);

            // The dialog shows the current GC.SethProtectAmount, not the bonus granted at Begin.
            UI.ShowDialog(LM.Get("cult_seth_event_title"), LM.Get("cult_seth_event_text", LM.Get(_cult.LongDescription), bonus, GC.SethProtectAmount), "cult_seth");
        }

        public override bool IsEnded()
        {
            return GC.SethProtectAmount == 0;
        }
    }
}
