/*
 * Start event that adds nothing beyond the base game event.
 */
namespace Events
{
	public class StartSpiritsFrendly : GameEvent
	{
		public StartSpiritsFrendly()
		{
			
		}
	}
}
