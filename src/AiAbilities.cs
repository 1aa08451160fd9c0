/*
 * Static entry points by which an AI society attacks a player cell and by which the result of that
 * fight is applied. Each public method queues a deferred effect in EffectQueue, keyed by a fresh
 * GameEvent locker. When that effect runs, it moves the camera to the cell and starts
 * CombatController with a named combat id. The combat's callback calls the matching private
 * completion method. Completion methods clear the cell from society.AttackedCells and apply
 * penalties when the result is anything but PlayerWin: population modifiers, resource losses, rob
 * tasks through the RandomCriminals event, or notices to trial and war events.
 */
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class AiAbilities
{
	/// <summary>
	/// Keys into both ResourcesContext and Consts.Resource.ResourceToIcon. The same array drives
	/// the actual loss in OnAiSuccessRaid and the icons in GetRaidResourcesLost, so the two stay in
	/// step.
	/// </summary>
	public static readonly string[] RaidResources = new string[] { "food", "production" };
	/// <summary>
	/// Same as RaidResources plus luxury, used by the ruinous raid for both the loss and its
	/// description text.
	/// </summary>
	public static readonly string[] RuinousRaidResources = new string[] { "food", "production", "luxury" };

	/// <summary>
	/// Fraction of each listed resource removed on a lost raid. A Count of 120 drops by 120 × 0.5 =
	/// 60, and the text shows it as "-50%".
	/// </summary>
	public const float RaidRandomDebuff = .5f;

	/// <summary>
	/// Starts a plain raid on a player cell; the cell must be non-null and not held by another AI
	/// society.
	/// </summary>
	public static void SocietyRaidPlayer(SocietyContext society, CellContext cell)
	{
		if (cell == null)
		{
			Debug.LogError("SocietyRaidPlayer: cell is null");
			return;
		}

		// Rejects targets already held by an AI: a city cell with any society, or a non-city cell
		// whose society is Independent.
		if ((cell.CityCell && cell.HasSociety) || (!cell.CityCell && cell.HasSociety && cell.SocietyContext.ControlType == SocietyControlType.Independent))
		{
			Debug.LogWarning("Wrong cell: AI can't raid AI, probably society become independent");
			return;
		}
		// The cell ID is recorded before the effect is queued, so the pending attack is visible
		// while the effect waits; the completion method removes it.
		society.AttackedCells.Add(cell.ID);
		
		// The same locker object goes to EffectQueue, LookTo and Initialize.
		GameEvent locker = new GameEvent();
		EffectQueue.Add(locker, () =>
		{
			// The effect runs later than the call, so control type is checked again here; a
			// society that stopped being Independent in the meantime starts no combat.
			if (society.ControlType != SocietyControlType.Independent) return;
			
            MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "raid", (res =>
            {
                OnAiRaidCombatComplete(res, society, cell);
            }), true);
		});
    }

    /// <summary>
    /// Applies a plain raid's result; NpcAmount is reset whatever the outcome.
    /// </summary>
    private static void OnAiRaidCombatComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        cell.NpcAmount = 0;
        // Every result other than PlayerWin counts as a successful raid for the AI.
        if (result != CombatResult.PlayerWin)
        {
            OnAiSuccessRaid(society, cell, RaidRandomDebuff);
        }
    }
	
    /// <summary>
    /// Weakening raid variant: it refuses any cell with a society, and has no null check, so cell
    /// must be non-null.
    /// </summary>
    public static void SocietyRaidWeakeningPlayer(SocietyContext society, CellContext cell)
    {
        if (cell.HasSociety)
        {
            Debug.LogError("Wrong cell: AI can't raid AI");
            return;
        }

	    society.AttackedCells.Add(cell.ID);

	    GameEvent locker = new GameEvent();
	    EffectQueue.Add(locker, () =>
	    {
		    if (society.ControlType != SocietyControlType.Independent) return;

		    MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "NarmerWeakening", (res =>
            {
                OnAiRaidWeakeningCombatComplete(res, society, cell);
            }), true);
	    });
    }

    /// <summary>
    /// On an AI success, adds a population modifier of 20 and places rob tasks on the raided cell
    /// and on up to two neighbours, instead of taking resources.
    /// </summary>
    private static void OnAiRaidWeakeningCombatComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        cell.NpcAmount = 0;
        if (result != CombatResult.PlayerWin)
        {
            society.AddPopulationModifier(20);
            var worker = GameContext.Current.GetEvent<Events.RandomCriminals>();
            worker.AddRobTask(cell, false, true, false, false);
            // GetConnectedCells with radius 1 yields pairs whose Key is a cell ID. Take(2) keeps
            // the first two matching entries in enumeration order.
            var arround = GameContext.Current.GetConnectedCells(cell.ID, 1);
            var closest = arround.Where(c => CellMatchForRobTask(c.Key)).Take(2);
            foreach (var id in closest)
            {
                // Neighbours get true as the first flag, while the raided cell itself gets false.
                worker.AddRobTask(GameContext.Current.City.Cells[id.Key], true, true, false, false);
            }
        }
    }

    /// <summary>
    /// A neighbour qualifies only if it has no society, is explored, is neither river nor sea
    /// landscape, and has no despoil task yet.
    /// </summary>
    private static bool CellMatchForRobTask(string cellId)
    {
        var mapCell = GameContext.Current.City.Cells[cellId];
        return !mapCell.HasSociety && mapCell.IsExplored && (mapCell.CellLandscape.ID != "h_river") && (mapCell.CellLandscape.ID != "landscape_sea") && !mapCell.HasTask("task_despoile_name");
    }

    /// <summary>
    /// Civil-war raid: no null or owner check on the cell before it is recorded.
    /// </summary>
    public static void CivilWarRaidPlayer(SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Add(cell.ID);

	    GameEvent locker = new GameEvent();
	    EffectQueue.Add(locker, () =>
	    {
		    if (society.ControlType != SocietyControlType.Independent)
			    return;

            MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "civilWarRaid", (res =>
            {
                OnCivilWarRaidCombatComplete(res, society, cell);
            }), true);
	    }
	    );
    }

    /// <summary>
    /// The trial is told the result on every outcome. The "CivilWarTrial" entry must be a
    /// CivilWarTrial, because the as-cast result is used directly.
    /// </summary>
    private static void OnCivilWarRaidCombatComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        cell.NpcAmount = 0;
        if (result != CombatResult.PlayerWin)
        {
            society.AddPopulationModifier(20);
            var worker = GameContext.Current.GetEvent<Events.RandomCriminals>();
            worker.AddRobTask(cell, false, true, false, false);
        }
        ((GameContext.Current.Events["CivilWarTrial"] as Events.CivilWarTrial)).OnRaidCompleted(result);
    }

    /// <summary>
    /// Penalty for a lost plain raid. In an enemy union every member gains 10; otherwise only the
    /// attacker gains 20.
    /// </summary>
    private static void OnAiSuccessRaid(SocietyContext society, CellContext cell, float randomResourceDebuff)
    {
        if (society.EnemyUnion)
        {
            var list = SocietyController.Instance.GetEnemyUnion();
            foreach (var soc in list)
            {
                soc.AddPopulationModifier(10);
            }
        }
        else
        {
            society.AddPopulationModifier(20);
        }
        
        foreach (var resource in RaidResources)
        {
            // The loss is proportional to the current amount, so food 80 becomes 40, and a second
            // raid takes it to 20.
            GameContext.Current.ResourcesContext[resource].Count -= GameContext.Current.ResourcesContext[resource].Count * RaidRandomDebuff;

        }
        var worker = GameContext.Current.GetEvent<Events.RandomCriminals>();
        worker.AddRobTask(cell, false, true, false, false);
    }

    /// <summary>
    /// Builds an event dialog: a title; a description with the cult name, the loss text and a
    /// one-turn string; and an image keyed "raid_" plus RaceId. It adds watch, find and close
    /// buttons, then displays the dialog.
    /// </summary>
    private static void ShowAiRaidSuccessDialog(SocietyContext attacker, CellContext cell, int randomResourceDebuff)
    {
        var resourcesLost = GetRaidResourcesLost();
        // Union attackers get a separate description key.
        var descriptionLocalization = attacker.EnemyUnion ? "dialogue_ai_union_raid_player_description" : "dialogue_ai_raid_player_description";
        EventDialogController.CreateDialog(null, LocalizationManager.Get("event_ai_raid_society_success_title"),
            LocalizationManager.Get(descriptionLocalization, attacker.CultName, resourcesLost, Global.GetTurnsLeftString(1)),
            string.Format("raid_{0}", attacker.RaceId));

        EventDialogController.AddButton(LocalizationManager.Get("ability_raid_society_success_button_watch"), 
            LocalizationManager.Get("ability_raid_society_success_button_watch_tooltip"), 
            () => MoveCameraToSourceCell(cell), true);

        EventDialogController.AddButton(LocalizationManager.Get("ability_raid_society_success_button_find"),
            LocalizationManager.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", attacker.CultOnlyName),
            () => MoveCameraToSocietyOriginCell(attacker), true);

        EventDialogController.AddCloseButton(null);
        EventDialogController.DisplayCurrent(null, false);
    }

    /// <summary>
    /// Loss text for a plain raid, e.g. " -50% " followed by food and production icon tags.
    /// </summary>
    public static string GetRaidResourcesLost()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendFormat(" -{0}% ", RaidRandomDebuff * 100);
        foreach (var resource in RaidResources)
        {
            sb.Append(string.Format("<icon={0}/>", Consts.Resource.ResourceToIcon[resource]));
        }
        return sb.ToString();
    }
	
	
	/// <summary>
	/// Ruinous raid: same null check as SocietyRaidPlayer, but no check on who holds the target.
	/// </summary>
	public static void SocietyRuinousRaidPlayer(SocietyContext society, CellContext cell)
	{
		if (cell == null)
		{
			Debug.LogError("SocietyRaidPlayer: cell is null");
			return;
		}

		society.AttackedCells.Add(cell.ID);
		
		GameEvent locker = new GameEvent();
		EffectQueue.Add(locker, () =>
		{
			if (society.ControlType != SocietyControlType.Independent) return;

			MapDragController.Instance.LookTo(locker, cell, 1f);
			CombatController.Instance.Initialize(locker, society, cell, "ruinousRaid", (res =>
			{
                OnRuinousRaidCombatComplete(res, society, cell);
			}), true);
		});
    }

    /// <summary>
    /// Like OnAiSuccessRaid, but it also takes luxury, plays a kill-worker effect on 5 random cells
    /// and removes 5 population.
    /// </summary>
    private static void OnRuinousRaidCombatComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        cell.NpcAmount = 0;
        if (result != CombatResult.PlayerWin)
        {
            if (society.EnemyUnion)
            {
                var list = SocietyController.Instance.GetEnemyUnion();
                foreach (var soc in list)
                {
                    soc.AddPopulationModifier(10);
                }
            }
            else
            {
                society.AddPopulationModifier(20);
            }
            
            foreach (var resource in RuinousRaidResources)
            {
                GameContext.Current.ResourcesContext[resource].Count -= GameContext.Current.ResourcesContext[resource].Count * RaidRandomDebuff;
            }
            GameContext.Current.PlayKillWorkerEffectAtRandomCells(5);
            // This 5 matches the " -5" shown by GetRuinousRaidResourcesLost.
            GameContext.Current.Population -= 5;

            var worker = GameContext.Current.GetEvent<Events.RandomCriminals>();
            worker.AddRobTask(cell, false, true, false, false);
        }
    }

    /// <summary>
    /// Example output: " -50% " with three resource icons, then " -5 &lt;icon=egyptian/&gt;".
    /// </summary>
    public static string GetRuinousRaidResourcesLost()
    {
        var sb = new System.Text.StringBuilder();
        sb.AppendFormat(" -{0}% ", RaidRandomDebuff * 100);
        foreach (var resource in RuinousRaidResources)
        {
            sb.Append(string.Format("<icon={0}/>", Consts.Resource.ResourceToIcon[resource]));
        }
        sb.Append(string.Format(" -{0} <icon=egyptian/>", 5));
        return sb.ToString();
    }

    /// <summary>
    /// Used by the dialog's watch button; a null locker means this camera move is not tied to a
    /// queued effect.
    /// </summary>
    private static void MoveCameraToSourceCell(CellContext cell)
    {
        MapDragController.Instance.LookTo(null, cell, 1f);
    }
    
    /// <summary>
    /// The camera only moves when the society has an origin cell and that cell is explored.
    /// </summary>
    private static void MoveCameraToSocietyOriginCell(SocietyContext society)
    {
        var originCell = society.GetSocietyOriginCell();
        if (originCell == null) return;
        if (!originCell.IsExplored) return;
        MapDragController.Instance.LookTo(null, originCell, 1f);
    }
	


    /// <summary>
    /// Annexation attempt. A non-city cell held by an Independent society cancels the attack with a
    /// weapons icon instead of fighting.
    /// </summary>
    public static void AnnexationAiVsPlayer(SocietyContext society, CellContext cell)
    {
        if (cell == null)
        {
            Debug.LogError("AnnexationAiVsPlayer: cell is null");
            return;
        }

        if (!cell.CityCell && cell.HasSociety && cell.SocietyContext.ControlType == SocietyControlType.Independent)
        {
            if (society != null) 
                society.CancelAttack(cell, "icon_weapons");
            return;
        }

        GameEvent locker = new GameEvent();
        EffectQueue.Add(locker, () =>
        {
	        if (society.ControlType != SocietyControlType.Independent)
		        return;

            MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "annexation", (res =>
            {
                OnAnnexationAiVsPlayerComplete(res, society, cell);
            }), true);
        });
    }


    /// <summary>
    /// On an AI success the worker is removed, the cell joins the society, and society.Turn runs at
    /// once. Full capture, checked by CaptureWholeSociety, runs the game-over event. WarEvent is
    /// notified only while it is running. On a player win only NpcAmount is reset.
    /// </summary>
    private static void OnAnnexationAiVsPlayerComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        if (result != CombatResult.PlayerWin)
        {
            cell.RemoveWorker();
            society.AddPopulationModifier(2);
            SocietyController.Instance.AddCellToSociety(cell, society);
            society.Turn();
            var captured = AnnexationSocietyTaskTemplate.CaptureWholeSociety(cell, false);
            if (captured)
                GameContext.Current.RunEvent("GeneralGameoverEnd");
            var annexationEvent = (GameContext.Current.Events["WarEvent"] as Events.WarEvent);
            if (annexationEvent.IsRun)
                annexationEvent.OnAnnexationSucceed(society, cell);
        }
        else
        {
            cell.NpcAmount = 0;
        }
    }

    /// <summary>
    /// Final battle: no Independent check. The camera moves only if the cell is explored and every
    /// city cell is explored.
    /// </summary>
    public static void AnnexationNarmerVsPlayer(SocietyContext society, CellContext cell)
    {
        GameEvent locker = new GameEvent();
        EffectQueue.Add(locker, () =>
        {
            if (cell.IsExplored)
            {
                if (GameContext.Current.City.GetAllCells().TrueForAll(x => x.IsExplored))
                {
                    MapDragController.Instance.LookTo(locker, cell, 1f);
                }
            }
            CombatController.Instance.Initialize(locker, society, cell, "NarmerFinalBattle", (res =>
            {
                OnAnnexationNarmerVsPlayerComplete(res, society, cell);
            }), true);
        });
    }

    /// <summary>
    /// EgyptUnionTrial receives true only for PlayerWin; a loss adds a population modifier of 2 to
    /// the society.
    /// </summary>
    private static void OnAnnexationNarmerVsPlayerComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);
        if (result != CombatResult.PlayerWin)
        {
            society.AddPopulationModifier(2);
        }
        else
        {
            cell.NpcAmount = 0;
        }
        (GameContext.Current.Events["EgyptUnionTrial"] as Events.EgyptUnionTrial).OnGeneralBattleCompleted(result == CombatResult.PlayerWin);
    }

    /// <summary>
    /// Civil-war annexation: moves the camera and starts combat with no checks.
    /// </summary>
    public static void CivilWarAnnexationAiVsPlayer(SocietyContext society, CellContext cell)
    {
	    GameEvent locker = new GameEvent();
	    EffectQueue.Add(locker, () =>
	    {
            MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "civilWarAnnexation", (res =>
            {
                OnCivilWarAnnexationAiVsPlayerComplete(res, society, cell);
            }), true);
	    }
	    );
    }

    /// <summary>
    /// Resets NpcAmount and reports to CivilWarTrial on every outcome.
    /// </summary>
    private static void OnCivilWarAnnexationAiVsPlayerComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        cell.NpcAmount = 0;
        (GameContext.Current.Events["CivilWarTrial"] as Events.CivilWarTrial).OnGeneralBattleCompleted(result == CombatResult.PlayerWin);
    }

    /// <summary>
    /// Exile attempt; skipped when the society is no longer Independent by the time the effect
    /// runs.
    /// </summary>
    public static void ExileAiVsPlayer(SocietyContext society, CellContext cell)
    {
        GameEvent locker = new GameEvent();
        EffectQueue.Add(locker, () =>
        {
	        if (society.ControlType != SocietyControlType.Independent)
		        return;
			
            MapDragController.Instance.LookTo(locker, cell, 1f);
            CombatController.Instance.Initialize(locker, society, cell, "exile", (res =>
            {
                OnExileAiVsPlayerComplete(res, society, cell);
            }), true);
        });

    }

    /// <summary>
    /// A loss removes the worker, fires the killed event and takes 1 population. A win with
    /// CultureUnion running and ExileCount exactly 2 gives the society 10 army.
    /// </summary>
    private static void OnExileAiVsPlayerComplete(CombatResult result, SocietyContext society, CellContext cell)
    {
	    society.AttackedCells.Remove(cell.ID);

        if (result != CombatResult.PlayerWin)
        {
            cell.RemoveWorker();
            cell.InvokeKilled(null);
            GameContext.Current.Population -= 1;
        }
        else
        {
            Events.CultureUnion union = (GameContext.Current.Events["CultureUnion"] as Events.CultureUnion);
            if (union.IsRun && union.ExileCount == 2)
            {
                society.Army += 10;
            }
        }

        // NPCs are cleared only if no other society attack task remains on the cell.
        if (!cell.HasTask(CellUnderSocietyAttack.TaskName))
        {
            cell.NpcAmount = 0;
        }
    }
}
