/*
 * A cheat that explores the whole map at once, then queues ordered UI steps. The steps are: mark
 * chiefdoms explored, unite Hierakonpolis, run NewKingdomCheat, start MenesProjects, and complete
 * two wonders. Each step runs through UI.ExecuteInQueue, after earlier queued work.
 */
using Events;
using System.Linq;
using System.Collections.Generic;





namespace Events
{
	public class NewKingdomCompletedCheat : GameEvent
	{
		public override void Begin()
		{
			// Explore all map cells
			GC.Events["Cheats"].SafeCall("ExploreAll");

			//Chiefdoms are explored
			UI.ExecuteInQueue(() =>
			{
				GC.Techs["tech_chiefdoms"].Explored = true;
			});

			// Unite Non-Egypt settlements under one kingdom 
			UI.ExecuteInQueue(() =>
			{
				GC.RunEvent("UniteHierakonpolis");
			});

			UI.ExecuteInQueue(() =>
			{
				GC.RunEvent("NewKingdomCheat");
				GC.NotifySubscribers();
			});

			UI.ExecuteInQueue(() =>
			{
				// Set before RunEvent, so MenesProjects can already see it when it begins.
				GC.Events["MenesProjects"].Set("StartedByCheat", true);
				GC.RunEvent("MenesProjects");
			});

			// Build some extra stuff
			UI.ExecuteInQueue(() =>
			{
				// Silent building mode is on only around the two wonder completions and is
				// switched off at the end of the same step.
				Global.SilentBuildingMode = true;

				var pairs = new List<Tuple<string, Wonder>>
				{
					new Tuple<string, Wonder>("MH03", GC.DefaultWonders["white_wall"]),
					new Tuple<string, Wonder>("MH04", GC.DefaultWonders["main_temple"])
				};

				foreach (var pair in pairs)
				{
					// White wall at cell MH03 and main temple at MH04, each completed with factor
					// 1 from that cell.
					var e = new CompleteWonderEffect(pair.Second, 1f);
					e.Initialize(new EffectParameters {
						Source = new CellSource {
							Cell = GC.FindCell(pair.First)
						}
					});
					e.Resolve();
				}

				Global.SilentBuildingMode = false;
			});
		}
	}
}
