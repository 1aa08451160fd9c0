/*
 * Marks main_temple as done. It adds 1 authority under the builds category, shows a completion
 * dialog titled through Global.GetWonderTitleId, and reports main_temple to the MenesProjects
 * quest through CompeteWonder.
 */
namespace Events
{
	public class MainTempleCompleted : GameEvent
	{
		public MainTempleCompleted()
		{
		}

		public override void Begin()
		{
			var templeId = "main_temple";
			var title = Global.GetWonderTitleId(templeId);
			var text = LM.Get("wonder_completed_text_" + templeId, 1);
			
			Global.AbsolutBonusSet(this, "authority", 1f, "builds");
			
			PlaySoundInQueue(EventSoundType.Popup, true);
			UI.ShowDialog(LM.Get("wonder_completed_notification", LM.Get(title)), text, "priests_offering_dead", "top");
			
			var menesProjectsQuest = (MenesProjects) GC.Events["MenesProjects"];
			((MenesProjects) GC.Events["MenesProjects"]).CompeteWonder("main_temple");
		}
	}
}
