/*
 * Marks the chiefdoms tech explored, sets the conquest, union-trial and cheat flags on the
 * NewKingdom event, then runs it.
 */
namespace Events
{
	public class NewKingdomCheat : GameEvent
	{
		public override void Begin()
		{
			GC.Techs["tech_chiefdoms"].Explored = true;

			var newKingdom = GC.Events["NewKingdom"] as NewKingdom;

			newKingdom.EgyptConquered = true;

			newKingdom.EgyptUnionTrialEnded = true;

			newKingdom.ByCheat = true;

			GC.RunEvent("NewKingdom");
		}
	}
}
