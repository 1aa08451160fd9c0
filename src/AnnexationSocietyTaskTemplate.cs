/*
 * Defines a worker task that attacks the society on a cell to annex it. The task lasts a number of
 * turns set by start bonuses. It starts an AttackSocietyEffect while the cell still has a society,
 * and removes itself once the society is gone or already controlled. The combat callback decides
 * the outcome: a lost fight costs relationship, while a win grants population, workers and
 * resources, ruins some improvements, and either removes the society or makes it controlled.
 * CaptureWholeSociety decides whether the whole society or only the cell's land is taken, and both
 * the description and the outcome depend on it.
 */
using System.Collections.Generic;using System.Linq;
using UnityEngine;

public class AnnexationSocietyTaskTemplate : TaskTemplateSource
{
    public static readonly string TaskName = "task_annexation_society_name";
    /// <summary>
    /// Only produced resources whose id is in this list are multiplied into the player's stock
    /// after a whole-society annexation.
    /// </summary>
    private static readonly string[] _resourcesBonus = new[]{"food", "luxury", "production"};
    
    private SocietyContext _society;
    private CellContext _cell;

    public AnnexationSocietyTaskTemplate(SocietyContext societyContext, CellContext cell)
    {
        _society = societyContext;
        _cell = cell;
        // Non-city cells get one NPC for the task's lifetime; the removal effect sets it back to 0
        // for the same kind of cell.
        if (!_cell.CityCell)
        {
            _cell.NpcAmount = 1;
        }
    }

    public static int AnnexationDuration
    {
        // Later checks override earlier ones, so the Ptah cult gives 5 turns even when the
        // neutral-spirits bonus is selected; with none of these, it is 3.
        get
        {
            var duration = 3;
            if (GameContext.Current.Bonuses["start_spirits_neutral"].Selected)
            {
                duration = 4;
            }

            if (Global.SelectedStartBonusCult == "Ptah")
            {
                duration = 5;
            }

            if (Global.SelectedStartBonusCult == "Horus")
            {
                duration = 4;
            }

            return duration;
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(TaskName)
            .DynamicText((ctx, cell) => GetTaskDescription(cell, true, ctx.Complexity - ctx.Progress))
            .Complexity(AnnexationDuration)
            .WithParameters(p =>
            {
                p.TaskEffect = true;
                p.CancelableWhenEmpty = true;
                p.TaskBackgroundId = "work_gold";
                p.TaskIconId = "icon_fist";
                p.WorkerAnimationId = "work_man_attack";
            })
            .AssignRule(p => { p.WorkerRequired = true; })
            .RemovedRule(p =>
            {
                // Undoes the constructor's NPC count on non-city cells and clears the
                // player-attacked flag.
                p.Effect = () => new ActionOnResolveEffect(() =>
                {
                    if (!_cell.CityCell)
                    {
                        _cell.NpcAmount = 0;
                    }

                    GameContext.Current.IsPlayerAttackedSociety = false;

                });
            })
            .TriggeredAbility(p =>
            {
                // Ends the task once the cell has lost its society or the society is already under
                // player control.
                p.Condition = ctx => !ctx.HasSociety || ctx.SocietyContext.ControlType == SocietyControlType.Controlled;
                p.Effect = () => new RemoveTaskEffect(TaskName);

                p.AddTimingRule(new DefaultExpiredOnSourceChanged());
            })
            .TriggeredAbility(p =>
            {
                p.Condition = cell => cell.HasSociety;
                // The callback is the instance overload, which uses the society and cell captured
                // at construction or restored by SetState.
                p.Effect = () => new AttackSocietyEffect("annexation", OnCombatComplete);
            });
    }

    public static string GetTaskDescription(CellContext cell, bool active, int turnsLeft)
    {
        if (!cell.HasSociety)
        {
            return string.Empty;
        }
        
        var enemyContext = cell.SocietyContext;
        var wholeSociety = CaptureWholeSociety(cell, true);
        // The key is built from two optional parts, e.g. a whole, active capture gives
        // ability_annexation_society_active_name, and a partial, inactive one gives
        // ability_annexation_society_land_name.
        var activeText = active ? "active_" : string.Empty;
        var nameText = string.Format("ability_annexation_society_{0}{1}name", wholeSociety ? string.Empty : "land_",
            activeText);
        var profit = wholeSociety
            ? LocalizationManager.Get("ability_annexation_society_profit",
                enemyContext.GetCultName(true, CultNameContext.Map))
            : LocalizationManager.Get("ability_annexation_society_land_profit");

        var questAssimilation = string.Empty;
        var questAssimilationEvent = GameContext.Current.Events["QuestAssimilation"];
        // The extra 100 in the text matches the assimilation amount OnCombatComplete adds while
        // this quest runs.
        if (questAssimilationEvent.IsRun)
        {
            questAssimilation = LocalizationManager.Get("quest_assimilation_subjugation_bonus", 100);
        }

        var notResearch = string.Empty;
        if (!GameContext.Current.Techs["tech_chiefdoms"].Explored)
        {
            notResearch = LocalizationManager.Get("ui_wonder_technology_required_text", GameContext.Current.Techs["tech_chiefdoms"].Name);
        }

        // Arguments are positional: cult name, battle sides, profit plus quest bonus, relationship
        // result, tech requirement (empty once tech_chiefdoms is explored), and turns, shown as
        // turns left when active or as a yellow turns-over string otherwise.
        return LocalizationManager.Get(nameText, enemyContext.GetCultName(true, CultNameContext.Map),
            AttackSocietyEffect.GetBattleSidesAmountText(enemyContext, "annexation", cell),
            profit + questAssimilation,
            LocalizationManager.Get("ability_raid_subjugation_result_relationship"),
            notResearch,
            active ? Global.GetTurnsLeftString(turnsLeft) : Global.GetTurnsOverString(turnsLeft, "yellow"));
    }

    public static bool CaptureWholeSociety(CellContext cell, bool playerAttacker)
    {
        if (cell == null)
        {
            return false;
        }

        // For the player, a city cell counts as a whole capture only at the society's origin; any
        // other cell counts when the society holds at most one cell, e.g. 1 cell gives true and 3
        // give false.
        if (playerAttacker)
        {
            if (cell.CityCell)
            {
                return cell.IsSocietyOrigin;
            }

            return cell.HasSociety && cell.SocietyContext.GetSocietyCellsCount() <= 1;
        }

        // For any other attacker on a city cell, the capture is whole when at most one explored
        // cell without a society remains in the city.
        if (cell.CityCell)
        {
            return GameContext.Current.City.Cells.Values.Count(c => !c.HasSociety && c.IsExplored) <= 1;
        }

        return cell.ID == "ED03";
    }

    private void OnCombatComplete(CombatResult result)
    {
        OnCombatComplete(result, _society, _cell);
    }

    public static void OnCombatComplete(CombatResult result, SocietyContext society, CellContext annexatedCell)
    {
        if (society == null)
        {
            Debug.LogWarning("Enemy is null: annexation combat completed");
            return;
        }

        // Any result other than Recieved ends here; relationship drops by 50 unless the player
        // retreated before battle or the cell no longer has a society.
        if (result != CombatResult.Recieved)
        {
            if (result != CombatResult.PlayerRetreatBeforeBattle && annexatedCell.HasSociety)
            {
                society.PlayerRelationship().Level -= 50f;
            }
            return;
        }

        if (annexatedCell.ID == "EV01")
        {
            SteamWrapper.SetAchievement("STNDRT_LIVAN");
        }

        // The cells and the whole-capture flag are read before the society is removed or its
        // control changes below, and the same flag later picks the removal branch.
        var enemyBonusCells = society.GetSocietyCells();
        var wholeSociety = CaptureWholeSociety(annexatedCell, true);
        if (wholeSociety && society.IsOnCityMap)
        {
            // A quarter of the pre-annexation population is added, rounded, e.g. 12 gives 3.
            GameContext.Current.Population += UnityEngine.Mathf.RoundToInt(AttackSocietyEffect.SocietyPopulationBeforeAnnexation * 0.25f);
            foreach (var enemyBonusCell in enemyBonusCells)
            {
                if (enemyBonusCell.NpcAmount > 0)
                {
                    enemyBonusCell.AddWorker();
                }
            }

            var resourceBonus = society.GetAllProductedResoures();
            // Integer Random.Range excludes the upper bound, so the multiplier is 2 or 3; e.g. 4
            // food produced times 3 gives 12 food.
            var bonusMultiplier = Random.Range(2, 4);
            foreach (var gain in resourceBonus)
            {
                if (!_resourcesBonus.Contains(gain.Key))
                {
                    continue;
                }

                GameContext.Current.ResourcesContext[gain.Key].Count += gain.Value * bonusMultiplier;
            }

            var underChangeCells = enemyBonusCells.Where(c => c.HasAnyImprovement).ToList();
            // With two or more improved cells, about a fifth are picked at random, but at least
            // one: 7 cells give round(1.4)=1 and 13 give round(2.6)=3. A single improved cell is
            // always ruined.
            if (underChangeCells.Count > 1)
            {
                underChangeCells = underChangeCells.OrderBy(o => System.Guid.NewGuid()).Take(Mathf.Max(1, Mathf.RoundToInt(underChangeCells.Count * 0.2f))).ToList();
            }

            foreach (var cell in underChangeCells)
            {
                var taskContext = cell.GetLastImprovement();
                var ruinedTaskTemplate = new ImprovementRuinedTaskTemplate(GameContext.Current.Improvements[taskContext.Name]);
                TaskTemplate.CreateTaskFrom(ruinedTaskTemplate, cell);
            }

            if (underChangeCells.Any())
            {
                UserInterfaceProvider.AddNotification(underChangeCells.FirstOrDefault(), "icon_house_destructed", "menu_red",
                    string.Empty, LocalizationManager.Get("ability_annexation_society_building_ruined_notification"));
            }
        }

        if (society.EnemyUnion)
        {
            SocietyController.Instance.RemoveSocietyFromUnion(society);
        }

        society.ExploreAllCells(false);

        // On the city map the society is removed entirely or only from the annexed cell; off the
        // map, either case just makes it controlled.
        if (wholeSociety)
        {
            if (society.IsOnCityMap)
            {
                SocietyController.Instance.RemoveSociety(society.SocietyId);
            }
            else
            {
                society.ControlType = SocietyControlType.Controlled;
            }
        }
        else
        {
            if (society.IsOnCityMap)
            {
                SocietyController.Instance.RemoveSociety(annexatedCell);
            }
            else
            {
                society.ControlType = SocietyControlType.Controlled;
            }
        }

        society.PlayerRelationship().Level -= 50f;

        var assimilationQuest = GameContext.Current.Events["QuestAssimilation"];
        if (assimilationQuest.IsRun)
        {
            // Adds 100 assimilation, sourced from the annexed cell.
            var assimilationEffect = new ChangeAssimilationAmount(() => 100, false);
            assimilationEffect.Initialize(new EffectParameters
                {Source = new Events.CellSource {Cell = annexatedCell}});
            assimilationEffect.Resolve();
        }
    }

    public override TaskTemplateSourceState GetState()
    {
        var societySource = new TaskTemplateSourceState(this);
        societySource.Variables["_societyId"] = _society.SocietyId;
        societySource.Variables["_cellId"] = _cell.ID;
        return societySource;
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        // Restores references only; the constructor's NPC adjustment is not re-run on load.
        _society = GameContext.Current.Societies[(string) state.Variables["_societyId"]];
        _cell = GameContext.Current.GetCell((string) state.Variables["_cellId"]);
    }
}
