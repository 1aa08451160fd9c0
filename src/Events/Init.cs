/*
 * Sets up a new game. It starts the core events by name through GC.RunEvent, locks UI buttons,
 * grants starting resources and tech bonuses, and adjusts globals for the chosen game parameters.
 * Sandbox mode skips Inefficiency, runs an endless wet season instead of the first drought, and
 * queues the first tutorial step in place of the new-society quest.
 */
using UnityEngine;
using System;

namespace Events
{
	public class Init : GameEvent
	{
		public override void Begin()
		{
			GC.RunEvent("MapGenerator");
			GC.RunEvent("RandomEventManager");
			GC.RunEvent("SocietyEventManager");
			GC.RunEvent("SocietyWarEventManager");
			// The map button is locked in every mode, while the other buttons are locked only when
			// the tutorial is on.
			UI.LockButton ("map");
			
			bool sandboxMode = Global.GameParamSelected("company_sandbox");
			if (GC.IsTutorialOn) {
				UI.LockButton("techs");
				UI.LockButton("buildings");
				UI.LockButton("cults");
				UI.LockButton("cult_actions");
				UI.LockButton("add_worker");
				UI.LockButton("del_worker");
			}
			
			GC.RunEvent("TechesInit");
			GC.RunEvent("InitCultActions");
			GC.RunEvent("GeneralGameoverAllDead");
			GC.RunEvent("consumption");
			GC.RunEvent("Rot");
			GC.RunEvent ("PopCulture");
			GC.RunEvent ("PrologConsumption");
			if (!sandboxMode)
			GC.RunEvent ("Inefficiency");
			GC.RunEvent ("Decentralization");
			GC.RunEvent ("PalaceCultureBuff");
			GC.RunEvent ("cheats");
			GC.RunEvent ("Calendar");
			AddStartBonuses ();
			// Adds fixed amounts tied to the TechTribe and TechAgriculture events, which are
			// looked up by name: 5 culture, 1.5 authority and 0.8 food.
			Global.AddAbsoluteBonusFromTech(GC.Events["TechTribe"], "culture", 5f);
			Global.AddAbsoluteBonusFromTech(GC.Events["TechTribe"], "authority", 1.5f);
			Global.AddAbsoluteBonusFromTech(GC.Events["TechAgriculture"], "food", 0.8f);
			GC.RunEvent("FirstChiefs");
			if (sandboxMode) {
				GC.RunEvent("WetSeasonEndless");
			}
			else
			{
				GC.RunEvent("FirstDroughtSeason");
			}
			
			if (!sandboxMode)
				GC.RunEvent("QuestNewSociety");
			else
				UI.ExecuteInQueue (new Action(()=>{GC.RunEvent("Tutorial1PlaceWorker");}));
			GC.RunEvent("Tutorial1EndTurnNotification");
			
			GC.RunEvent("TutorialUnlockWadi");
			GC.RunEvent("TutorialOverpopulation");
			GC.RunEvent("TutorialCityMapExplored");
			GC.RunEvent("GeneralStarving");
			GC.RunEvent("LackOfMaat");
			GC.RunEvent("LackOfProduction");
			GC.RunEvent("LackOfLuxury");
			GC.RunEvent("LackOfLuxuryWarning");
			GC.RunEvent("LackOfArmyWarning");
			GC.RunEvent("OverpopulationWarning");
			GC.RunEvent("PopulationRecord");
			GC.RunEvent("ExpeditionManager");
			GC.RunEvent("PopulationLimitFromRegions");
			GC.RunEvent("KillWorkerFromCursedLands");
			GC.RunEvent("FlatPlaceTracker");
			GC.RunEvent("StartChallenge");
			if (Global.GameParamSelected("mode_mummy")) {
				GC.RunEvent("FirstMummyContact");
				GC.RunEvent("MemphisClearedFromMummies");
				GC.RunEvent("MummyArmyConsumption");
				GC.RunEvent("MummiesSpawner");
			}
			// no_gods and almighty_gods move CultDurationBonus by one in opposite directions, so
			// selecting both leaves it unchanged.
			if (Global.GameParamSelected("no_gods"))
				Global.GlobalsEvent.CultDurationBonus--;
			
			if (Global.GameParamSelected("almighty_gods")) 
				Global.GlobalsEvent.CultDurationBonus++;
			
			// Resets the global killed-animals counter for the new game.
			Global.GlobalsEvent.KilledAnimals = 0;
		}
		
		/// <summary>
		/// Grants the package for the first selected resettlement bonus, checked in the order
		/// organized, involuntary, surviving. Each tier adds one population, and if none is
		/// selected nothing is added.
		/// </summary>
		void AddStartBonuses()
		{
			float bonusFood = 15;
			float bonusProduction = 15;
			float bonusLuxury = 12;
			int bonusArmy = 15;
			
			if (GC.Bonuses["start_resettlement_organized"].Selected)
			{
				GC.Population++;
				GC.ResourcesContext["food"].Count += bonusFood;
				GC.ResourcesContext["production"].Count += bonusProduction;
				GC.ResourcesContext["luxury"].Count += bonusLuxury;
				GC.ResourcesContext["army"].Count += bonusArmy;
			}
			else if (GC.Bonuses["start_resettlement_involuntary"].Selected)
			{
				GC.Population++;
				// Involuntary gives 75%: 11.25 food, 11.25 production, 9 luxury, and army floored
				// from 11.25 to 11.
				GC.ResourcesContext["food"].Count += 0.75f * bonusFood;
				GC.ResourcesContext["production"].Count += 0.75f * bonusProduction;
				GC.ResourcesContext["luxury"].Count += 0.75f * bonusLuxury;
				GC.ResourcesContext["army"].Count += Mathf.FloorToInt(0.75f * bonusArmy);
			}
			else if (GC.Bonuses["start_resettlement_surviving"].Selected)
			{
				GC.Population++;
				// Surviving gives 50%: 7.5 food, 7.5 production, 6 luxury, and army floored from
				// 7.5 to 7.
				GC.ResourcesContext["food"].Count += 0.50f * bonusFood;
				GC.ResourcesContext["production"].Count += 0.50f * bonusProduction;
				GC.ResourcesContext["luxury"].Count += 0.50f * bonusLuxury;
				GC.ResourcesContext["army"].Count += Mathf.FloorToInt(0.50f * bonusArmy);
			}
		}
	}
}
