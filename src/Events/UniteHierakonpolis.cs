/*
 * Sets the is_hierakonpolis_united global and marks cell ED03 as controlled if it has a society.
 * It then marks ED01 and ED02 as controlled and explores them before running LowerEgyptExplored.
 */
namespace Events
{
	public class UniteHierakonpolis : GameEvent
	{
		public UniteHierakonpolis()
		{
		}

		public override void Begin()
		{
			GC.Events["globals"].Set("is_hierakonpolis_united", true);
			
			var hierakonpolis = GC.Egypt.Cells["ED03"];
			if (hierakonpolis.HasSociety)
			{
				hierakonpolis.SocietyContext.ControlType = SocietyControlType.Controlled;
			}

			var al = GC.Egypt.Cells["ED01"];
			al.SocietyContext.ControlType = SocietyControlType.Controlled;
			al.Explore();

			var elkab = GC.Egypt.Cells["ED02"];
			elkab.SocietyContext.ControlType = SocietyControlType.Controlled;
			elkab.Explore();
			
			GC.RunEvent("LowerEgyptExplored");
		}
	}
}
