
/*
 * Raises decentralization by one and adds 0.2 to the food, luxury and production consumption buffs
 * of the "Rot" event, then shows a negative dialog. RotDebuff is only passed to the dialog text
 * and is not used in any calculation.
 */
namespace Events
{
    public class BadReforms : GameEvent
    {
        public const int RotDebuff = 20;
        private const int _decentralization = 1;
        public override void Begin()
        {
            GC.AddToDecentralization(_decentralization);

            var rot = (Rot) GC.Events["Rot"];
            rot.FoodConsumption.ConsBuff += 0.2f;
            rot.LuxuryConsumption.ConsBuff += 0.2f;
            rot.ProductionConsumption.ConsBuff += 0.2f;

            PlaySoundInQueue(EventSoundType.Negative, true);

            UI.CreateDialog(this, LM.Get("event_bad_reforms_title"),
                            LM.Get("event_bad_reforms_text", _decentralization, RotDebuff), "pasture");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
