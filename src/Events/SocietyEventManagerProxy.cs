/*
 * Begin makes the society event manager try an event at once.
 */
using UnityEngine;

namespace Events
{
	public class SocietyEventManagerProxy : GameEvent
	{
		public override void Begin()
		{
			GC.Events["SocietyEventManager"].SafeCall("ExecuteRandomEvent");
		}
	}
}
