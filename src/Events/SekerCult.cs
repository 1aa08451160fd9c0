/*
 * Applies Seker worship for Global.SekerWorshipDuration by scaling wonder rent and cemetery
 * building consumption by 1 - 0.01 × bonus. The bonus is kept in _rentBonus at Begin, so End
 * reverses with that same value even if Global.SekerWonderRentBonus changes.
 */
using Newtonsoft.Json;

namespace Events
{
    public class SekerCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["sokar"]; } }

        private float _rentBonus;

        public override void Begin()
        {
            Duration = Global.SekerWorshipDuration;
            _rentBonus = Global.SekerWonderRentBonus;
            Global.ModifyWonderRent(1f - 0.01f * _rentBonus);
            GC.ChangeBuildingsConsumptions(true, 1f - _rentBonus * 0.01f, OnlyCemetery);

            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_seker_event_title"));
        }

        public void ShowEffect()
        {
            var bonus = LM.Get("cult_seker_bonus_view", Global.SekerWonderRentBonus.ToString("0.#"), Duration);

            UI.ShowDialog(LM.Get("cult_seker_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), bonus, Duration), "cult_seker");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            // This passes the reciprocal of Begin's factor: with a bonus of 20, Begin passes 0.8
            // and End passes 1 / 0.8 = 1.25. The consumption call gets the same factor with false
            // instead of true.
            Global.ModifyWonderRent(1f / (1f - 0.01f * _rentBonus));
            GC.ChangeBuildingsConsumptions(false, 1f - _rentBonus * 0.01f, OnlyCemetery);

            if (Duration > 0)
            {
                UI.DeleteEffect(this);
            }
            else
            {
                UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_seker_event_title")));
            }
        }

        /// <summary>
        /// This filter is handed to ChangeBuildingsConsumptions so that only improvements with Id
        /// cemetery are affected.
        /// </summary>
        private bool OnlyCemetery(Improvement improvement)
        {
            return improvement.Id == "cemetery";
        }
    }
}
