/*
 * Drives the turn-by-turn schedule of scripted events as a never-ending event. Its Step compares
 * the current turn against fixed turn numbers and starts events by ID through GC.RunEvent. Begin
 * stores the tutorial flag in the "globals" event, and RunHistoricalEvents later reads it to hold
 * back two early history events. Step first runs a demo guard that can stop the whole step. It
 * then runs historical events, project and tutorial events, the trial chain in RunTrials when
 * "company_full" is selected, and several mode- and map-specific events, and ends with an
 * achievement check over hill cells. CellSource is a small effect source that remembers a cell by
 * its ID.
 */
namespace Events
{
	using System;
	using System.Linq;
	using UnityEngine;

	public class Calendar : GameEvent
	{
		/// <summary>
		/// Turn on which RunTrials starts the civil war trial; the division event before it fires
		/// one turn earlier, on 188.
		/// </summary>
		public const int CivilWarTrialTurn = 189;

		public override void Begin()
		{
			// Stored once at the start, so later steps read the flag from the "globals" event
			// instead of GC.IsTutorialOn.
			GC.Events["globals"].Set("tutorial_mode", GC.IsTutorialOn);
		}

        /// <summary>
        /// Watches the "demo_turn" PlayerPrefs key; it is created lazily in Step and stays null
        /// until this instance's first step.
        /// </summary>
        private SafePlayerPrefs _guard;
        public override void Step()
		{
            // Either condition rebuilds the guard. The global flag covers the first step of the
            // process, and the null field covers a new Calendar instance after the flag is already
            // set. Both paths write "52" back to the key before the guard is made, so the guard
            // starts from that value.
            if (!Global.DemoGuardInitialized || _guard == null)
            {
				PlayerPrefs.SetString("demo_turn", "52");
				PlayerPrefs.Save();
				_guard = new SafePlayerPrefs("Demo", "demo_turn");
				Global.DemoGuardInitialized = true;
            }

			// When the guard reports that the stored key changed, the whole step is abandoned, so
			// no scripted event fires this turn.
			if (_guard.HasBeenEdited())
			{
				Debug.LogError("Demo turn has been edited outside!");
				return;
			}

			// int.Parse throws if the stored string is not an integer. With the value "52", a demo
			// build on turn 53 runs "GeneralDemo" and returns, skipping every later event;
			// non-demo builds ignore the limit.
			int demoTurn = int.Parse(PlayerPrefs.GetString("demo_turn"));
			if (GC.Turn > demoTurn && GlobalConfig.Instance.Demo)
			{
				GC.RunEvent("GeneralDemo");
				return;
			}

			// Historical events run before the tutorial and trial events, so on a turn shared by
			// both, such as 265, the history event starts first.
			RunHistoricalEvents();

			// The turn for this project comes from the "globals" event rather than a constant. The
			// IsEnd check keeps it from being restarted once it has finished.
			if (GC.Turn == GC.Events["globals"].Get<int>("MenesProjectsTurn") && !GC.Events["MenesProjects"].IsEnd)
			{
				GC.RunEvent("MenesProjects");
			}

			// No "tutorial_mode" check is made before the tutorial calls below, unlike the two
			// history events on turns 5 and 9.
			if (GC.Turn == 2)
			{
				GC.RunEvent("Tutorial2StartExploring");
				GC.RunEvent("TutorialMapCamera");
				GC.RunEvent("Tutorial2StartExploringNotification");
			}

			if (GC.Turn == 3)
			{
				GC.RunEvent("Tutorial3PlaceWorker");
				GC.RunEvent("Tutorial3PlaceWorkerNotification");
			}

			if (GC.Turn == 4)
			{
				GC.RunEvent("Tutorial4CreateWorker");
			}

			if (GC.Turn == 6)
			{
				GC.RunEvent("Tutorial6AnimalsNotification");
			}

			if (GC.Turn == 7)
			{
				GC.RunEvent("Tutorial7LearnTech");
			}

			if (GC.Turn == 8)
			{
				GC.RunEvent("Tutorial8Society");
			}

			if (GC.Turn == 9)
			{
				GC.RunEvent("Tutorial9WorshipCult");
			}

			if (GC.Turn == 10)
			{
				GC.RunEvent("Tutorial10Autosave");
				GC.RunEvent("Tutorial10SocietyTrade");
			}

			if (GC.Turn == 12)
			{
				GC.RunEvent("Tutorial12Gods");
			}

			if (GC.Turn == 15)
			{
				GC.RunEvent("Tutorial15Rot");
			}

			// The trial chain runs only when the "company_full" game parameter is selected.
			if(Global.GameParamSelected("company_full"))
				RunTrials();
			
			if (GC.Turn == 5 && Global.GameParamSelected("mode_ufo"))
			{
                GC.RunEvent("AlienYoke");
			}

            // Three arrivals of settlers, fifteen turns apart.
            if (GC.Turn == 58 || GC.Turn == 73 || GC.Turn == 88)
			{
				GC.RunEvent("NewSettlers");
			}

			// Each of these three turns starts the same event on a different Egypt-map cell,
			// looked up by its ID.
			if (GC.Turn == 268)
			{
				GC.RunEvent("BloomingRegion", GC.Egypt.Cells["ED08"]);
			}

			if (GC.Turn == 276)
			{
				GC.RunEvent("BloomingRegion", GC.Egypt.Cells["ED10"]);
			}

			if (GC.Turn == 296)
			{
				GC.RunEvent("BloomingRegion", GC.Egypt.Cells["ED04"]);
			}

			// Skipped when the "company_sandbox" parameter is selected.
			if (GC.Turn == 302 && !Global.GameParamSelected("company_sandbox"))
			{
				GC.RunEvent("SeaRaidersPrepare");
			}

			// All returns true on an empty sequence, so a city with no "h_hills" cells also
			// passes. The check repeats every step while the condition holds.
			var hill_all = GC.City.Cells.Values.Where(x => x.CellLandscape.ID == "h_hills");
			if (hill_all.All(x => x.HasTask("temple")))
			{
				RewardAchieve("BUILD_ONETYPE");
			}
		}

		/// <summary>
		/// An ordered chain of trial events keyed by turn. Several are guarded by CanWeStart or by
		/// skip flags. Because each test is a turn equality, a trial that is passed over on its
		/// turn is not tried again from here.
		/// </summary>
		private void RunTrials()
		{
			if (GC.Turn == 33)
			{
				GC.RunEvent("PrepareCultureUnion");
			}

			if (GC.Turn == 61)
			{
				GC.RunEvent("PrepareEgyptConquer");
			}

			if (GC.Turn == 62)
			{
				GC.RunEvent("RandomRaidsInDelta");
			}

            // CanWeStart lets the event decline; a refusal on turn 80 means this event is not
            // retried by the calendar.
            if (GC.Turn == 80 && GC.Events["LowerEgyptIndependency"].CanWeStart())
			{
				GC.RunEvent("LowerEgyptIndependency");
			}

            if (GC.Turn == 100 && GC.Events["LowerEgyptStrengthening"].CanWeStart())
			{
                GC.RunEvent("LowerEgyptStrengthening");
			}

			if (GC.Turn == 103)
			{
				// Warns ahead of the union trial on turn 108; the 5 is passed to LM.Get together
				// with the text key.
				UI.AddNotification(this, "icon_weapons", "menu_violet", string.Empty, LM.Get("trial_egypt_union_prepare_notification", 5));
			}

			if (GC.Turn == 106)
			{
				GC.RunEvent("RiseOfNarmer");
			}

			if (GC.Turn == 107)
			{
				GC.RunEvent("UltimatumOfNarmer");
			}

			if (GC.Turn == 108 && GC.Events["EgyptUnionTrial"].CanWeStart())
			{
				GC.RunEvent("EgyptUnionTrial");
			}

			// Weakening follows the union trial every three turns, and only while that trial is
			// reported as running.
			if (GC.Turn == 109 || GC.Turn == 112 || GC.Turn == 115)
			{
				if (GC.Events["EgyptUnionTrial"].IsRun)
				{
					GC.RunEvent("Weakening");
				}
			}
			
			if (GC.Turn == 148)
			{
				GC.RunEvent("RoyalCrisisPrepare");
			}

			if (GC.Turn == 179)
			{
				GC.RunEvent("CivilWarPrepare");
			}

			// Both civil war steps need the trial not to be skipped and the "CivilWarSkipped" flag
			// to be unset. That flag is read from the event keyed "Globals" through
			// GameContext.Current.
			if (GC.Turn == 188 && !GC.IsTrialSkipped() && !GameContext.Current.Events["Globals"].Get<bool>("CivilWarSkipped"))
			{
				GC.RunEvent("CivilWarEgyptDivision");
			}

			if (GC.Turn == CivilWarTrialTurn && !GC.IsTrialSkipped() && !GameContext.Current.Events["Globals"].Get<bool>("CivilWarSkipped"))
			{
				GC.RunEvent("CivilWarTrial");
			}

			if (GC.Turn == 253)
			{
				GC.RunEvent("RaChildrenReforms");
			}

			if (GC.Turn == 257)
			{
				GC.RunEvent("BadReforms");
			}

			if (GC.Turn == 260)
			{
				UI.AddNotification(this, "icon_regalia", "menu_violet", string.Empty, LM.Get("trial_reforms_prepare_notification", 5));
			}

			// When trials are skipped, SkipTrial is called with a key and a flag instead of
			// running the trial; turn 289 does the same for the intermediate period, with the flag
			// true.
			if (GC.Turn == 265)
			{
				if (GC.IsTrialSkipped())
				{
					GC.SkipTrial("score_dramatic_reforms", false);
				}
				else
				{
					GC.RunEvent("ReformsTrial");
				}
			}

			// RunOn gets no cell ID here, so the cell argument is whatever GC.FindCell returns for
			// null.
			RunOn(279, "RiseOfPepi");
			RunOn(283, "PrepareDrought");

			if (GC.Turn == 289)
			{
				if (GC.IsTrialSkipped())
				{
					GC.SkipTrial("trial_first_intermediate_period_title", true);
				}
				else
				{
					GC.RunEvent("FirstIntermediatePeriod");
				}
			}
		}

		/// <summary>
		/// History events fire on fixed turns in every game mode. Only those on turns 5 and 9 are
		/// held back while "tutorial_mode" is set, and the one on turn 215 needs the "zh_CN"
		/// language.
		/// </summary>
		private void RunHistoricalEvents()
		{
			if (GC.Turn == 5 && !GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				GC.RunEvent("HistoryFirstEgyptChiefdom");
			}

			if (GC.Turn == 9 && !GC.Events["globals"].Get<bool>("tutorial_mode"))
			{
				GC.RunEvent("HistoryFirstCannanContact");
			}

			if (GC.Turn == 12)
			{
				GC.RunEvent("HistoryFirstNationDivision");
			}

			if (GC.Turn == 20)
			{
				GC.RunEvent("HistoryHierakonpolisGoldenAge");
			}

			if (GC.Turn == 32)
			{
				GC.RunEvent("HistoryAbydos");
			}

			if (GC.Turn == 40)
			{
				GC.RunEvent("HistoryUpperEgyptWars");
			}

			if (GC.Turn == 52)
			{
				GC.RunEvent("HistoryLargeAnimalsExtintion");
			}

			if (GC.Turn == 60)
			{
				GC.RunEvent("HistoryHorusPath");
			}

			if (GC.Turn == 74)
			{
				GC.RunEvent("HistoryCuneiformInvention");
			}

			if (GC.Turn == 85)
			{
				GC.RunEvent("HistoryLowerNubiaGoldenAge");
			}

			if (GC.Turn == 104)
			{
				GC.RunEvent("HistoryLowerNubiaRaids");
			}

			if (GC.Turn == 110)
			{
				GC.RunEvent("HistoryCoptColossus");
			}

			if (GC.Turn == 120)
			{
				GC.RunEvent("HistoryHumanSacrifice");
			}

			if (GC.Turn == 133)
			{
				GC.RunEvent("HistoryAegeanSeaSettlements");
			}

			if (GC.Turn == 139)
			{
				GC.RunEvent("HistoryHorusAndSethMyth");
			}

			if (GC.Turn == 161)
			{
				GC.RunEvent("HistoryReligiousHolydays");
			}

			if (GC.Turn == 163)
			{
				GC.RunEvent("HistoryLevantCities");
			}

			if (GC.Turn == 168)
			{
				GC.RunEvent("HistoryNubiaDegradation");
			}

			if (GC.Turn == 202)
			{
				GC.RunEvent("HistoryMinoanPeriod");
			}

			// Shown only when the current localization language is "zh_CN".
			if (GC.Turn == 215 && LocalizationManager.CurrentLanguage == "zh_CN")
			{
				GC.RunEvent("HistoryYellowImperior");
			}

			if (GC.Turn == 224)
			{
				GC.RunEvent("HistoryPuntExpedition");
			}

			if (GC.Turn == 225)
			{
				GC.RunEvent("HistoryUrusCityBanner");
			}

			if (GC.Turn == 235)
			{
				GC.RunEvent("HistoryAncientPapyrus");
			}

			if (GC.Turn == 240)
			{
				GC.RunEvent("HistoryGreatIndusCity");
			}

			if (GC.Turn == 242)
			{
				GC.RunEvent("HistoryFirstSunCalendar");
			}

			if (GC.Turn == 246)
			{
				GC.RunEvent("HistoryMankaureAndHisWife");
			}

			if (GC.Turn == 250)
			{
				GC.RunEvent("HistoryStonehenge");
			}

			if (GC.Turn == 256)
			{
				GC.RunEvent("HistoryOldKingdomChronicle");
			}

			if (GC.Turn == 261)
			{
				GC.RunEvent("HistoryPharaohTitle");
			}

			if (GC.Turn == 263)
			{
				GC.RunEvent("HistoryTombTri");
			}

			if (GC.Turn == 264)
			{
				GC.RunEvent("HistoryCannanTribes");
			}

			if (GC.Turn == 265)
			{
				GC.RunEvent("HistoryLowerNubiaNewCulture");
			}

			if (GC.Turn == 266)
			{
				GC.RunEvent("HistoryCarelessRaur");
			}

			if (GC.Turn == 270)
			{
				GC.RunEvent("HistoryOsirisCultGrowth");
			}

			// These checks are not in turn order. Each is an independent equality test, so their
			// relative order matters only when two share a turn.
			if (GC.Turn == 268)
			{
				GC.RunEvent("HistoryMesopotamiaLaws");
			}

			if (GC.Turn == 276)
			{
				GC.RunEvent("HistorySeneb");
			}

			if (GC.Turn == 278)
			{
				GC.RunEvent("HistorySargon");
			}

			if (GC.Turn == 282)
			{
				GC.RunEvent("HistoryPepiPygmy");
			}

			if (GC.Turn == 284)
			{
				GC.RunEvent("HistoryAfricaCanal");
			}

			if (GC.Turn == 290)
			{
				GC.RunEvent("HistoryChinaMisery");
			}

			if (GC.Turn == 292)
			{
				GC.RunEvent("HistoryIndusExodus");
			}

			if (GC.Turn == 295)
			{
				GC.RunEvent("HistoryAkkadEmpire");
			}
		}

        /// <summary>
        /// Shorthand for the turn-equality pattern; the optional cell ID is resolved with
        /// GC.FindCell.
        /// </summary>
        private void RunOn(int turn, string eventId, string cellId = null)
        {
			if (GC.Turn == turn)
				GC.RunEvent(eventId, GC.FindCell(cellId));
        }

        /// <summary>
        /// Always false, so the calendar is never reported as finished.
        /// </summary>
        public override bool IsEnded()
		{
			return false;
		}

		/// <summary>
		/// Adds the "trading" productivity of five resources and stores the sum as an int in the
		/// "COUNTER_TRADE_TOTAL" stat.
		/// </summary>
		private void CalcTradeReses()
		{
			var trade = GC.ResourcesContext["food"].GetProductivityForSource("trading");
			trade += GC.ResourcesContext["production"].GetProductivityForSource("trading");
			trade += GC.ResourcesContext["luxury"].GetProductivityForSource("trading");
			trade += GC.ResourcesContext["culture"].GetProductivityForSource("trading");
			trade += GC.ResourcesContext["authority"].GetProductivityForSource("trading");
			SetStat("COUNTER_TRADE_TOTAL", (int)trade);
		}
	}

	/// <summary>
	/// Effect source that points at a cell by ID; the cheat methods build one to tell an effect
	/// which cell it acts on.
	/// </summary>
	public class CellSource : IEffectSource
	{
		public string Name { get; set; }

		private string _cellId;
		[Newtonsoft.Json.JsonIgnore]
		public CellContext Cell
		{
			// Looked up from the current game context on every get, so the source holds only the
			// cell's ID, never the cell object.
			get { return GameContext.Current.GetCell(_cellId); }
			// Assigning null clears the stored ID instead of reading a property from null.
			set { _cellId = value == null ? null : value.ID; }
		}

		public CellTask Task { get; set; }
	}
}
