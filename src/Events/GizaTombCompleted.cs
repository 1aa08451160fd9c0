/*
 * Runs when the Giza tomb group finishes. Begin grants 3 authority on every run. If Tomb_Cheops,
 * Tomb_Khafra and Tomb_Menkaure are all found in ForthDynastyPyramids, finished and built with
 * their default FormId, it also unlocks the Tomb_Menkaure gallery concept and shows the
 * concept_tomb_giza image full-screen. A completion dialog follows, and ShowSelectionDialog is
 * queued to begin the quest's next wonder.
 */
using UnityEngine;

namespace Events
{
	public class GizaTombCompleted : GameEvent
	{
		public GizaTombCompleted()
		{
		}

		public override void Begin()
		{
			var wonderName = LM.Get("wonder_giza_tombs_title");
			var text = LM.Get("wonder_giza_tombs_text", 3f);
			
			// The bonus is applied before any check, so it is given even when some of the three
			// tombs are missing or built differently.
			Global.AbsolutBonusSet(this, "authority", 3f, "events");

			var forthDynastyQuest = (WonderQuest) GC.Events["ForthDynastyPyramids"];
			var cheopsCompletedWonder = forthDynastyQuest.FindCompletedWonder("Tomb_Cheops");
			var khafraCompletedWonder = forthDynastyQuest.FindCompletedWonder("Tomb_Khafra");
			var menkaureCompletedWonder = forthDynastyQuest.FindCompletedWonder("Tomb_Menkaure");

			if (cheopsCompletedWonder != null && !cheopsCompletedWonder.Incompleted && GC.DefaultWonders["Tomb_Cheops"].FormId == cheopsCompletedWonder.FormId &&
			    khafraCompletedWonder != null && !khafraCompletedWonder.Incompleted && GC.DefaultWonders["Tomb_Khafra"].FormId == khafraCompletedWonder.FormId &&
			    menkaureCompletedWonder != null && !menkaureCompletedWonder.Incompleted && GC.DefaultWonders["Tomb_Menkaure"].FormId == menkaureCompletedWonder.FormId)
			{
				var galleryConcept = GC.GalleryConcepts["Tomb_Menkaure"];
				galleryConcept.Unlocked = true;
    			galleryConcept.Year = GC.Year;

				var hierakonpolis = GC.Regions["ED03"];
				var concept_title = LM.Get("wonder_concept_title", wonderName, LM.Get(hierakonpolis.Title), LM.Get("wonder_year", GC.Year));
				UI.ShowFullScreen("concept_tomb_giza", concept_title, 0, 0.8f, 50, "f29c71FF");
			}
			
			PlaySoundInQueue(EventSoundType.Positive, true);
			UI.CreateDialog(this, LM.Get("wonder_completed_notification", wonderName), text, "priests_offering_dead", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
			
			UI.ExecuteInQueue("ShowSelectionDialog");
		}

		public void ShowSelectionDialog()
		{
			((WonderQuest) GC.Events["ForthDynastyPyramids"]).BeginNextWonder();
		}
	}
}
