/*
 * Draws one map cell and keeps it in step with its CellContext. Each UpdateState hides the canvas
 * for cells that are not shown and syncs fog. It then returns pooled icons, rebuilds icons for
 * resources, society, tasks and strategic improvements, and places the player and NPC worker cards
 * before laying the icons out in a centred row. Static fields are shared by every cell: which
 * resource or task tooltip is open, the selected cell for zooming, the icon spacing and the last
 * click time. A killed worker sets a flag that pauses redrawing until its queued fade-out
 * coroutine finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Also an ICardHolder, so worker cards can be put on or taken off the cell through AddWorker and
/// RemoveWorker.
/// </summary>
public class CellView : ContextView<CellContext>, ICardHolder
{
    #region Inspector Fields

    public Worker2DView workerView;
    /// <summary>
    /// When assigned, shows and hides the player worker card; otherwise the card's GameObject is
    /// switched on and off directly.
    /// </summary>
    public FadeController WorkerFadeController;
    public Worker2DView NpcWorkerView;

    public Transform IconsArea;
    public GameObject MapIconPrefab;

    public EffectTooltipView Tooltip;
    /// <summary>
    /// Shared by all cells, so only one resource tooltip is open on the map at a time; a second
    /// click on the same cell's icon closes it.
    /// </summary>
    public static EffectTooltipView ShownResTooltip;
    public EffectTooltipView TutorialTooltip;

    /// <summary>
    /// Turned off whenever the cell is not visible or is missing from the map's cell table. Its
    /// sorting order goes up while the cell is zoomed.
    /// </summary>
    public Canvas RootCanvas;
    #endregion

    #region Public Fields
    /// <summary>
    /// Must be set before InitState or UpdateState run, since both fog handling and the visibility
    /// check go through it.
    /// </summary>
    [HideInInspector] public MapViewController mapController;
    /// <summary>
    /// Recomputed at the start of every UpdateState, before PlaceNpcWorkerCard reads it.
    /// </summary>
    [HideInInspector] public bool NpcCardsHidden;
	public EffectIconAreaViewGui effectIconAreaViewGui;
	public ActiveEffectIconViewGui ActiveEffectIconView;
	/// <summary>
	/// Shared across cells so that opening one cell's active-task tooltip hides the one opened
	/// before on another cell.
	/// </summary>
	public static EffectTooltipView ActiveTaskTooltip;
    #endregion

    #region Private Fields
    /// <summary>
    /// Icons built during the last UpdateState. They go back to the PrefabFabrica pool at the start
    /// of the next one.
    /// </summary>
    private readonly List<MapIcon2DView> _resourceIcons = new List<MapIcon2DView>();
    /// <summary>
    /// Explored state last applied to the fog. A mismatch with the context means fog still has to
    /// be removed. CreateIconsForTask also reads it to gate task icons.
    /// </summary>
    private bool _explored;
    /// <summary>
    /// True from WorkerKilled until the fade-out ends; while set, UpdateState returns early and the
    /// worker card is not hidden.
    /// </summary>
    private bool _wasKilled;
    /// <summary>
    /// The running ScaleCoroutine, kept so a new Scale call can stop it first.
    /// </summary>
    private Coroutine _zoomCoroutine;
    /// <summary>
    /// Cached yields: 0.2 s before a zoom-in checks for touches, and 30 s before a zoomed cell
    /// scales back down.
    /// </summary>
    private WaitForSeconds _dragCheck = new WaitForSeconds(0.2f);
    private WaitForSeconds _waitAndScaleDown = new WaitForSeconds(30);
    private Transform _transform;

    private bool _lockedTooltipShown;
    /// <summary>
    /// Horizontal spacing between resource icons. It is computed once from the prefab width on
    /// first use; -1 marks it as not yet computed.
    /// </summary>
    private static float _iconStep = -1;
    #endregion

    #region Static Fields
    /// <summary>
    /// Local scale of a cell at rest, and the larger scale used while it is selected.
    /// </summary>
    public static readonly Vector3 DefaultScale = new Vector3(25, 25, 1);
    private static readonly Vector3 ZoomedScale = new Vector3(35, 35, 1);
    /// <summary>
    /// Shared empty list passed where a strategic improvement icon has no sub-improvements to
    /// offer.
    /// </summary>
    private static readonly List<StrategicImprovementContext> _emptyImprovements = new List<StrategicImprovementContext>();
    /// <summary>
    /// Tasks whose background colour is rewritten from their relationship value in
    /// UpdateTasksIcons.
    /// </summary>
    private static readonly string[] _tasksWithDynamicIcons = new[]
    {
        "task_crocodile_name",
        "task_hippo_name",
        "task_hyenas_name",
        "task_lion_name",
        "task_antelope_name",
        "task_birds_name",
        "task_fish_name",
        "task_urus_name"
    };
    /// <summary>
    /// Time.time of the last explore-icon click, shared by all cells, for double-click detection.
    /// </summary>
    private static float _firstClick = 0;
    #endregion

    public void OnExplored()
    {
        mapController.PlayExploreEffect(this);
    }

    /// <summary>
    /// Fades the worker card over 0.8 s. It then clears _wasKilled so UpdateState can redraw the
    /// cell, and marks the view dirty.
    /// </summary>
    private IEnumerator FadeOut()
    {
        WorkerFadeController.FadeOut(0.8f);
        workerView.FadeOutAnimation(0.8f);
        yield return new WaitForSeconds(0.8f);
        _wasKilled = false;
        MarkDirty();
        yield return new WaitForSeconds(0.1f);
    }

    /// <summary>
    /// Subscribed in InitState. Raising _wasKilled at once stops UpdateState from redrawing while
    /// the camera moves here and the fade waits in the EffectQueue behind the source event.
    /// </summary>
    public void WorkerKilled(GameEvent source)
    {
        _wasKilled = true;
        MapDragController.Instance.LookTo(null, GetContext(), 1, null);
        SoundController.Instance.Play("worker_disappear");
        EffectQueue.Add(source, () => FadeOut());
    }
    /// <summary>
    /// Runs before any UpdateState. The cached transform is used later by CreateMapIcon and
    /// ScaleCoroutine. On tablets the icon row is moved lower.
    /// </summary>
    protected override void InitState()
    {
        GetContext().WorkerKilled += WorkerKilled;
        IconsArea.gameObject.DeleteAllChildren(typeof(Canvas));
        IconsArea.localScale = Vector3.one;
        if (InfoWrapper.IsTablet)
        {
            ((RectTransform)IconsArea).anchoredPosition = new Vector2(0f, -104f);
        }
        effectIconAreaViewGui.InitState();
		workerView.cellView = this;
		NpcWorkerView.cellView = this;
        _transform = transform;
    }

	private static readonly List<EffectTooltipView> _childEffects = new List<EffectTooltipView>();

    /// <summary>
    /// Only acts for explored cells, removing their fog and asking the map to redraw.
    /// </summary>
    public void ActualizeFog()
    {
        if (GetContext().IsExplored)
        {
            mapController.RemoveFogForCell(this);
            mapController.MarkDirty();
        }
    }

    /// <summary>
    /// The order matters. Visibility and the kill flag are checked first. Fog is synced next, then
    /// old icons are released. Icons are rebuilt before the worker cards, because
    /// AddActiveEffectIcon sets ActiveEffectTask, which PlaceWorkerCards reads.
    /// </summary>
    protected override void UpdateState()
    {
        // A cell is drawn only if it is visible and the map context still lists it by ID.
        bool showCell = GetContext().IsVisible && mapController.GetContext().Cells.ContainsKey(GetContext().ID);
        RootCanvas.enabled = showCell;
        if (!showCell) return;

        // Returns before the icon release below, so the existing icons stay in place during the
        // worker fade-out.
        if (_wasKilled) return;

        // Fog is cleared here only when the explored state changed without an exploring animation;
        // with AnimateExploring set, _explored keeps its old value for now.
        if (_explored != GetContext().IsExplored && !GetContext().AnimateExploring)
        {
            mapController.RemoveFogForCell(this);
            mapController.MarkDirty();
            _explored = GetContext().IsExplored;
        }

        // An attacked cell is given at least one NPC so the NPC card can show the fight.
        if (IsCellAttacked() && GetContext().NpcAmount < 1)
        {
            GetContext().NpcAmount = 1;
        }

        NpcCardsHidden = IsNpcCardsHidden();

        // Null entries are skipped so icons destroyed elsewhere are not released twice.
        foreach (MapIcon2DView icon in _resourceIcons) {
            if (icon == null)
                continue;
            icon.gameObject.SetActive(false);
            PrefabFabrica.Release(icon, MapIconPrefab);
        }
        _resourceIcons.Clear();
        effectIconAreaViewGui.Release();
        ActiveEffectIconView.ShowIconTooltip(false);
        ActiveEffectIconView.Hide();

        if (!GetContext().IsVisible) return;

        // Example: a prefab width of 40 gives a step of 48, or 57.6 on tablets.
        if (_iconStep < 0) {
            _iconStep = MapIconPrefab.GetComponent<MapIcon2DView>().Width * 1.2f;
            if (InfoWrapper.IsTablet)
                _iconStep *= 1.2f;
        }

        if (!Global.DisableCellIcons && !Global.DisableCellWorkers)
        {
            // Unexplored cells get task icons only, and CreateIconsForTask keeps just task_explore
            // while _explored is false. CreateIconsForResources can remove every worker, so the
            // later WorkersCount checks on the explored path see the count after that removal.
            if (!GetContext().IsExplored)
            {
                CreateIconsForTask(_resourceIcons, GetContext().WorkersCount > 0 ? "OnFOW" : "MapGui");
            }
            else
            {
                CreateIconsForResources(_resourceIcons);
                CreateIconForSociety();
                CreateIconsForTask(_resourceIcons, GetContext().WorkersCount > 0 ? "OnFOW" : "MapGui");
                CreateIconsForStrategicImprovements(_resourceIcons, GetContext().WorkersCount > 0 ? "OnFOW" : "MapGui");
                CreateIconsForStrategicImprovementUpgrades(_resourceIcons, GetContext().WorkersCount > 0 ? "OnFOW" : "MapGui");
            }
        }
        // Worker cards are placed even when cell icons or workers are switched off globally;
        // PlaceWorkerCards checks the worker flag itself.
        UpdateWorkersCards();

        if (!Global.DisableCellIcons && !Global.DisableCellWorkers) {
            // Centres the row on zero with spacing s = _iconStep + 0.1. Example: three icons with
            // s = 50 start at -50 and sit at -50, 0 and 50.
            float startPos = -_resourceIcons.Count * (_iconStep + 0.1f) / 2 + (_iconStep + 0.1f) / 2;
            foreach (MapIcon2DView icon in _resourceIcons) {
                icon.transform.SetParent(IconsArea);
                icon.transform.localScale = Vector3.one;
                icon.transform.localPosition = new Vector3(startPos, 0, 0);
                icon.gameObject.SetActive(true);
                startPos += _iconStep + 0.1f;
            }

            bool npcVisible = GetContext().IsExplored && GetContext().NpcAmount > 0 && !NpcCardsHidden;
            // The worker counts as visible only together with a visible NPC card, which chooses
            // the column layout of the effect area.
            bool workerVisible = GetContext().WorkersCount > 0 && npcVisible;
            effectIconAreaViewGui.SetColumnsPositions(!workerVisible);
            UpdateIconPositions();

            TutorialTooltip.text = LocalizationManager.Get(GetContext().TooltipText);
            // _lockedTooltipShown makes the animated Show happen only on the first update after
            // the lock; later updates show the tooltip immediately.
            if (GetContext().IsTooltipLocked)
            {
                if (_lockedTooltipShown) TutorialTooltip.ShowImmediately();
                else
                {
                    _lockedTooltipShown = true;
                    TutorialTooltip.Show();
                }
            }
            else
            {
                _lockedTooltipShown = false;
                TutorialTooltip.HideImmediately();
            }
        }
    }

    /// <summary>
    /// When both cards are active they are placed side by side. Example: a card width of 100 gives
    /// anchors at -53.5 and 53.5. Otherwise both are centred at the same height.
    /// </summary>
    private void UpdateWorkersCards()
    {
        PlaceWorkerCards();
        PlaceNpcWorkerCard();
        float top = 40;

        if (workerView.gameObject.activeSelf && NpcWorkerView.gameObject.activeSelf)
        {
            float offset = 0.5f * workerView.Width + 3.5f;
            workerView.Rect.anchoredPosition = new Vector3(-offset, top, 0);
            NpcWorkerView.Rect.anchoredPosition = new Vector3(offset, top, 0);
        }
        else
        {
            workerView.Rect.anchoredPosition = new Vector3(0, top, 0);
            NpcWorkerView.Rect.anchoredPosition = new Vector3(0, top, 0);
        }
    }

    private void UpdateIconPositions()
    {
			effectIconAreaViewGui.CentralRowRect.anchoredPosition = new Vector2 (0, - 25);
    }

    /// <summary>
    /// Picks the worker animation and background from the first matching case: a society attack on
    /// the cell, then mummies without a mummy attack, then a society with no active effect, and
    /// finally the active effect or the wonder or last improvement. The background callback
    /// captures the backgroundId variable itself, so later reassignments in a branch are what the
    /// callback sees when it runs.
    /// </summary>
    private void PlaceWorkerCards()
    {
        if (GetContext().WorkersCount > 0 && !Global.DisableCellWorkers)
        {
            string backgroundId = GetContext().CellLandType.WorkerBackground;
            // The head is always chosen from the player's society, keyed by the cell ID, whichever
            // branch runs.
            SocietyContext society = GameContext.Current.Societies["player"];
            if (GetContext().FindTask("task_cell_under_society_attack_name") != null)
            {
                workerView.SetAnimation("work_man_attack",
                    society.GetRandomHeadId(GetContext().Cell.ID, true), () => workerView.SetBackground(backgroundId));
                // Pure-water cells borrow the swamp-hunting background, here assigned after
                // SetAnimation but still read by the captured callback.
                if (GetContext().CellLandType.ID == "e_purewater")
                    backgroundId = GameContext.Current.CellLandTypes["e_swamp_hunting"].WorkerBackground;
            }
            else if (GetContext().HasTask("task_mummy_name") && !GetContext().HasTask("task_mummy_attack_name"))
            {
                workerView.SetAnimation("work_man_exploring",
                    society.GetRandomHeadId(GetContext().Cell.ID, true), () => workerView.SetBackground(backgroundId));
                if (GetContext().CellLandType.ID == "e_purewater")
                    backgroundId = GameContext.Current.CellLandTypes["e_swamp_hunting"].WorkerBackground;
            }
            else if (GetContext().HasSociety && GetContext().ActiveEffectTask == null)
            {
                string animationId = "work_man_exploring";
                if (GetContext().CellLandType.ID == "e_purewater")
                    backgroundId = GameContext.Current.CellLandTypes["e_swamp_hunting"].WorkerBackground;
                if (!GetContext().CityCell)
                {
                    // Non-city cells whose society is controlled by the player use the player's
                    // worker animation for this cell instead of the exploring one.
                    if (!GetContext().HasSociety || GetContext().SocietyContext.ControlType == SocietyControlType.Controlled)
                    {
                        animationId = GameContext.Current.Societies["player"].WorkerAnimationId(GetContext(), false);
                    }
                }
                workerView.SetAnimation(animationId,
                    society.GetRandomHeadId(GetContext().Cell.ID, false), () => workerView.SetBackground(backgroundId));
            }
            else
            {
                string animationId = GetContext().CellLandType.WorkerAnimation;
                // A wonder task outranks the last improvement as the source of a fallback
                // background. The active effect task outranks both as the source of animation and
                // background.
                CellTaskContext tempBackground = GetContext().GetWonderTask() ?? GetContext().GetLastImprovement();
                string tempBackgroundId = tempBackground == null ? null : tempBackground.WorkerBackgroundId;
                var task = GetContext().ActiveEffectTask ?? tempBackground;
                
                if (task != null)
                {
                    if (!string.IsNullOrEmpty(task.WorkerAnimationId))
                        animationId = task.WorkerAnimationId;
                    // Background priority: the task's own background first. Then the wonder or
                    // improvement background, unless the worker attacks. An improvement in
                    // progress next to a wonder uses the land background.
                    if (!string.IsNullOrEmpty(task.WorkerBackgroundId))
                        backgroundId = task.WorkerBackgroundId;
                    else if (!string.IsNullOrEmpty(tempBackgroundId) && animationId != "work_man_attack")
                    {
                        backgroundId = tempBackgroundId;
                        if (GetContext().GetWonderTask() != null && task.Name == ImprovementProgressTaskTemplate.TaskName)
                        {
                            backgroundId = GetContext().CellLandType.WorkerBackground;
                        }
                    }
                    if (task.Name == ImproveRegionPopulation.TaskName)
                        backgroundId = GetContext().CellLandType.WorkerBackground;
                }
                // On pure water, any animation other than the land type's default switches to the
                // swamp-hunting background.
                if (GetContext().CellLandType.ID == "e_purewater" && animationId != GetContext().CellLandType.WorkerAnimation)
                    backgroundId = GameContext.Current.CellLandTypes["e_swamp_hunting"].WorkerBackground;
                // Sea cells with no task but with sea fishing or pearls show a fishing worker on a
                // river background.
                if (task == null && GetContext().CellLandType.ID == "land_sea") {
                    if (GetContext ().HasTask (SeaFishTaskTemplate.TaskName) || GetContext ().HasTask (PearlsTaskTemplate.TaskName)) {
                        animationId = "work_man_fishing";
                        backgroundId = "district_river";
                    }
                }
                // Attack and training animations ask for a military head.
                bool isMilitary = animationId == "work_man_attack" || animationId == "work_man_training";
                workerView.SetAnimation(animationId,
                    society.GetRandomHeadId(GetContext().Cell.ID, isMilitary), () => workerView.SetBackground(backgroundId));
            }

            ShowWorkerCard();

            workerView.SetBorderOutline(GetContext() == GameContext.Current.SelectedCell);
        }
        else
        {
            HideWorkerCard();
        }
    }

    /// <summary>
    /// Does nothing while a kill fade-out is running, so the fade is not cut short by a hide.
    /// </summary>
    private void HideWorkerCard()
    {
        if (_wasKilled) return;
        if (WorkerFadeController != null)
        {
            WorkerFadeController.Hide();
        }
        else
        {
            workerView.gameObject.SetActive(false);
        }
    }

    private void ShowWorkerCard()
    {
        if (WorkerFadeController != null)
        {
            WorkerFadeController.Show();
        }
        else
        {
            workerView.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// A mummy attack always shows the mummy card, even on cells whose NPC cards are hidden.
    /// Otherwise the card needs NPCs, an explored cell and workers enabled. A cell without a
    /// society shows it only when some society attacks the cell.
    /// </summary>
    private void PlaceNpcWorkerCard()
    {
        if (GetContext().HasTask("task_mummy_attack_name"))
        {
            NpcWorkerView.SetAnimation("mummy", string.Empty, null);
            NpcWorkerView.SetBackground(GetContext().CellLandType.WorkerBackground);
            ShowNpcWorkerCard();
            return;
        }

        if (NpcCardsHidden)
        {
            HideNpcWorkerCard();
            return;
        }
        string relationshipId = GetContext().HasSociety
            ? GetContext().SocietyContext.PlayerRelationship().RelationshipId
            : string.Empty;
        if (GetContext().NpcAmount > 0 && GetContext().IsExplored && !Global.DisableCellWorkers)
        {
            CellTaskContext lastImprovement = GetContext().GetLastImprovement();
            // The last improvement's worker background wins over the land type's when it has one.
            string background = lastImprovement != null && !string.IsNullOrEmpty(lastImprovement.WorkerBackgroundId)
                ? lastImprovement.WorkerBackgroundId
                : GetContext().CellLandType.WorkerBackground;
            NpcWorkerView.SetBackground(background);
            NpcWorkerView.UpdateBorder(relationshipId);
            if (GetContext().HasSociety)
            {
                SocietyContext society = GameContext.Current.Societies[GetContext().SocietyId];
                string workerAnimationId = lastImprovement != null && !string.IsNullOrEmpty(lastImprovement.WorkerAnimationId)
                    ? lastImprovement.WorkerAnimationId
                    : society.WorkerAnimationId(GetContext(), false);

                // Libyan societies map a few animations to Libyan ones and give any other
                // animation a _libyan suffix.
                if (society.RaceId == "libyan")
                {
                    if (workerAnimationId == "work_man_worshiping") workerAnimationId = "work_man_breeding_libyan";
                    else if (workerAnimationId == "work_man_training") workerAnimationId = "work_man_warrior_libyan";
                    else if (workerAnimationId == "work_man_clerk") workerAnimationId = "work_man_cook_libyan";
                    else if (workerAnimationId == "work_man_cabinet_maker") workerAnimationId = "work_man_breeding_libyan";
                    else if (!workerAnimationId.EndsWith("libyan", StringComparison.Ordinal)) workerAnimationId += "_libyan";

                    // A pulling worker of a farming Libyan society, or any gathering one, becomes
                    // a gatherer on a thickets background.
                    if ((society.ActivityId == "farming" && workerAnimationId == "work_man_pulling_libyan") || workerAnimationId == "work_man_gathering_libyan")
                    {
                        workerAnimationId = "work_man_gathering_libyan";
                        NpcWorkerView.SetBackground("district_thickets");
                    }
                }
                if (!GetContext().CityCell && IsCellAttacked())
                {
                    // For a player-controlled society the warrior shown is the attacking
                    // society's, and the border follows that society's relationship. For other
                    // societies their own warrior is shown.
                    SocietyContext societyCont = GetContext().SocietyContext.ControlType == SocietyControlType.Controlled
                        ? SocietyController.Instance.FindSocietyAttackedCell(GetContext())
                        : GetContext().SocietyContext;

                    if (societyCont == null)
                    {
                        workerAnimationId = society.WarrionAnimationId();
                    }
                    else
                    {
                        workerAnimationId = societyCont.WarrionAnimationId();
                        relationshipId = societyCont.PlayerRelationship().RelationshipId;
                        NpcWorkerView.UpdateBorder(relationshipId);
                    }
                }
                // A Libyan warrior on an improved cell goes back to the plain land background
                // instead of an improvement background.
                if (GetContext().HasAnyImprovement && workerAnimationId == "work_man_warrior_libyan")
                {
                    NpcWorkerView.SetBackground(GetContext().CellLandType.WorkerBackground);
                }

					NpcWorkerView.SetAnimation(workerAnimationId, society.GetRandomHeadId(GetContext().Cell.ID, false), null);
            }
            else
            {
                SocietyContext societyContext = SocietyController.Instance.FindSocietyAttackedCell(GetContext());
                if (societyContext == null)
                {
                    HideNpcWorkerCard();
                    return;
                }
                NpcWorkerView.SetBackground(GetContext().CellLandType.WorkerBackground);
                NpcWorkerView.SetAnimation(societyContext.WarrionAnimationId(), null, null);
            }

            ShowNpcWorkerCard();
        }
        else
        {
            HideNpcWorkerCard();
        }
    }

    private void ShowNpcWorkerCard()
    {
        NpcWorkerView.FadeController.Show();
    }

    private void HideNpcWorkerCard()
    {
        NpcWorkerView.FadeController.Hide();
    }

    /// <summary>
    /// Needs the society-creation task to draw the society icon. A missing task is ignored silently
    /// only while the RandomUnrest event runs with this cell's society as the rebel; any other case
    /// logs an error and draws nothing.
    /// </summary>
    private void CreateIconForSociety()
    {
        if (!GetContext().HasSociety)
            return;

        CellTaskContext task = GetContext().FindTask(CreateSocietyTaskTemplate.TaskName);
        if (task == null)
        {
            var e = GameContext.Current.Events["RandomUnrest"] as Events.RandomUnrest;
            if (e.IsRun && e.GetRebelSocietyId() == GetContext().SocietyId)
                return;
            Debug.LogErrorFormat("{0} cell with society: {1} and without CreateSocietyTask - error!", GetContext().Cell.ID,  GetContext().SocietyId);
            return;
        }
        // The task's icon and background are overwritten each update with the society's background
        // and cult icon.
        task.TaskBackgroundId = GetContext().SocietyContext.BackgroundId;
        task.TaskIconId = GetContext().SocietyContext.CultIconId;
        effectIconAreaViewGui.AddEffectWithAbilities(task, task.ActivatedAbilities, this, GetContext().WorkersCount > 0);
    }

    /// <summary>
    /// Builds one icon per unlocked resource, showing the cell's net per-turn amount. The amount
    /// sums base productivity, improvements, strategic resources, flat task bonuses and society
    /// tribute, each with its own modifiers. Zero amounts are skipped. The label colour and prefix
    /// tell whether the amount is actually earned.
    /// </summary>
    private void CreateIconsForResources(List<MapIcon2DView> icons)
    {
        var availableResources = new List<CellResourceContext>(GetContext().CellResources.Values).FindAll(cr => cr.Resource.IsUnlocked);

        var improvements = GetContext().AssignedTasks.Where(x => x.IsImprovement || x.IsWonder).ToArray();
        CellTaskContext[] strategics = GetContext().AssignedTasks.Where(x => x.IsStrategicResource && x.StrategicResourceExplored).ToArray();

        // Side effect on the model: a cell with no producing resource, no tasks, no explored
        // strategic resource and no society loses all its workers here.
        if (availableResources.Count == 0 || availableResources.TrueForAll(x => x.Productivity == 0f))
        {
            if (!GetContext().AssignedTasks.Any() &&
                strategics.Length == 0 &&
                !GetContext().HasSociety
                )
            {
                while (GetContext().WorkersCount > 0)
                {
                    GetContext().RemoveWorker();
                }
                workerView.FadeController.Hide();
            }
        }

        var progressTask = GetContext().FindTask("task_improvement_progress_name");
        var wonderProgressTask = GetContext().FindTask("task_wonder_progress_name");
        var developmentTask = GetContext().FindTask(DevelopmentResourceTaskTemplate.TaskName);
        var societyTask = GetContext().FindTask(CreateSocietyTaskTemplate.TaskName);
        var relationshipModifier = SocietyController.GetSocietyTaxesModifier(GetContext());
        // A society cell whose tax modifier is about zero falls back to 1, so its amounts are not
        // wiped out.
        if (GetContext().HasSociety && Mathf.Approximately(relationshipModifier, 0f))
            relationshipModifier = 1f;

        IList<CellTaskContext> cellTaskModifiers = GetContext().ModifierModifiersTasks;

        foreach (var cr in availableResources)
        {
            float p = 0f;
            // The add and multiply modifiers apply to the running total, including earlier
            // improvements. Example: p = 0 and a price of 2 at modifiers 1 gives 2; then add 1 and
            // multiply 1.5 gives 4.5.
            foreach (var t in improvements)
            {
                if (t.Prices.ContainsKey(cr.Resource.ID))
                {
                    float priceMod = 1f;
                    if (t.Name == "temple" || t.Name == "palace")
                        priceMod = GameContext.Current.TempleBonusModifier;

                    p += t.Prices[cr.Resource.ID] * priceMod * GetContext().ProductivityModifier;
                    var resourcePriceModifier = GameContext.Current.GetImprovementModifiers(t.Name).GetResourceModifierFor(cr.Resource.ID, ImprovementModifiersType.Bonus);
                    p = (p + resourcePriceModifier.AddModifier) * resourcePriceModifier.MultiplyModifier;
                    p = ModifierModifiers.ApplyModifyModifiers(p, cr.Resource.ID, "builds", cellTaskModifiers);
                }
            }
			// Percent debuffs and bonuses multiply together. Example: a dried-well debuff of 20
			// gives 0.8, and a swamp debuff of 10 on top gives 0.72. Only strategic-resource
			// output uses this factor.
			float resourcesMult = 1;
			if (GetContext ().HasTask (DriedWellTaskTemplate.TaskName)) {
				resourcesMult = 1f - 0.01f * DriedWellTaskTemplate.Debuff;
			}
			if (GetContext ().HasTask (SwampRegionTaskTemplate.TaskName)) {
				resourcesMult *= 1f - 0.01f * SwampRegionTaskTemplate.ResourceDebuff;
			}
			if (GetContext ().HasTask (SandRegionTaskTemplate.TaskName)) {
				resourcesMult *= 1f - 0.01f * SandRegionTaskTemplate.ResourceDebuff;
			}
			if (!GetContext().CityCell && GetContext ().HasTask (HapiTaskTemplate.TaskName)) {
				resourcesMult *= 1f + HapiTaskTemplate.Bonus;
			}
			// Sneferu houses are counted by name prefix with names under 20 characters, and their
			// bonus compounds. Example: two houses at a bonus of 10 give 1.1 squared = 1.21.
			int sneferuCount = GetContext ().AssignedTasks.ToArray ().
				Count (x => x.Name.StartsWith ("Sneferu_House_") && x.Name.Length < 20);
			if (sneferuCount > 0)
				resourcesMult *= Mathf.Pow (1f + 0.01f * Global.SneferuHouseBonus, sneferuCount);

			foreach (var t in strategics)
            {
                if (t.Prices.ContainsKey(cr.Resource.ID))
                {
                    float landBonus = GetContext().GetStrategicResourceBonusFromRegion();
                    float irrigation = GameContext.Current.Events["Globals"].Get<float>("InefficiencyModifier");
                    // Each strategic resource adds (price + region bonus) × development level ×
                    // passive bonus × the InefficiencyModifier global × resourcesMult.
                    p += (t.Prices[cr.Resource.ID] + landBonus) * t.DevelopmentLevel * t.PassiveBonusModifier * irrigation * resourcesMult;
                }
            }
            if (cr.Resource.ID == "luxury" && GetContext().HasTask(PearlsTaskTemplate.TaskName))
            {
                p += PearlsTaskTemplate.BasicAmount;
            }
            if (cr.Resource.ID == "luxury" && GetContext().HasTask(PearlsUpgradeTaskTemplate.TaskName))
            {
                p += PearlsUpgradeTaskTemplate.BonusAmount;
            }
            if (cr.Resource.ID == "food" && GetContext().HasTask(SeaFishTaskTemplate.TaskName))
            {
                p += SeaFishTaskTemplate.BasicAmount;
            }
            // Society tribute: above strategic improvement level 1, the price is scaled by the
            // source's ProdBuff, and temples and administration add their own production. The
            // whole running total p, including the improvement and strategic parts, is then
            // multiplied by the relationship modifier.
            if (GetContext().HasSociety && societyTask != null)
            {
                if (societyTask.Prices.ContainsKey(cr.Resource.ID))
                {
                    float modifier = 1f;
                    if (GetContext().GetStrategicImprovementsLevel() > 1)
                    {
						var wtfIsThat = GameContext.Current.ResourcesContext[cr.Resource.ID].GetSourceById(societyTask.ModelID());
                        modifier = wtfIsThat.ProdBuff;
                        var temples = GetContext().StrategicImprovements.FirstOrDefault(x => x.Id == "temples");
                        if (temples != null)
                        {
                            wtfIsThat = GameContext.Current.ResourcesContext[cr.Resource.ID].GetSourceById(temples.ModelID());
                            if (wtfIsThat != null)
                                p += wtfIsThat.Production;
                        }
                        var administration = GetContext().StrategicImprovements.FirstOrDefault(x => x.Id == "administration");
                        if (administration != null)
                        {
                            wtfIsThat = GameContext.Current.ResourcesContext[cr.Resource.ID].GetSourceById(administration.ModelID());
                            if (wtfIsThat != null)
                                p += wtfIsThat.Production;
                        }
                    }
                    // Army tribute is zeroed for independent non-city societies that have no trade
                    // task.
                    if (cr.ResourceId == "army" && !GetContext().CityCell && !GetContext().HasTask(TradeSocietyTaskTemplate.TaskName) && GetContext().SocietyContext.ControlType == SocietyControlType.Independent)
                    {
                        modifier = 0f;
                    }
                    p += societyTask.Prices[cr.Resource.ID] * modifier;
                }
                p *= relationshipModifier;
                p = ModifierModifiers.ApplyModifyModifiers(p, cr.Resource.ID, societyTask.SourceTypeId, cellTaskModifiers);
            }

            // Base productivity goes through the cell modifiers and is scaled by relationship only
            // when positive; negative base values are added unscaled.
            float c = ModifierModifiers.ApplyModifyModifiers(cr.Productivity, cr.Resource.ID, "cells", cellTaskModifiers);
            float v = cr.Productivity > 0
                ? c * relationshipModifier + p
                : c + p;

            // Resources that an improvement, wonder or development task consumes are hidden only
            // when their base productivity is zero. Every other resource is hidden when its net
            // amount v is zero.
            if (progressTask != null && progressTask.Prices.ContainsKey(cr.Resource.ID))
            {
                if (Mathf.Approximately(cr.Productivity, 0f))
                    continue;
            }
            else if (wonderProgressTask != null && wonderProgressTask.Prices.ContainsKey(cr.Resource.ID))
            {
                if (Mathf.Approximately(cr.Productivity, 0f))
                    continue;
            }
            else if (developmentTask != null && developmentTask.Prices.ContainsKey(cr.Resource.ID))
            {
                if (Mathf.Approximately(cr.Productivity, 0f))
                    continue;
            }
            else if (Mathf.Approximately(v, 0f))
                continue;

            float value = MathUtility.UnsignedToFloor(v, 10);
            string labelText = value.ToString("0.#");
            // The society counts as independent when it is independent and has no trade task. The
            // ED03 cell forces this, and clears the dependent flag, once the EgyptUnionTrialFailed
            // event has run.
            bool independedSociety = GetContext().HasSociety && !GetContext().HasTask(TradeSocietyTaskTemplate.TaskName) && GetContext().SocietyContext.ControlType == SocietyControlType.Independent;
			var snefertsuCase = GetContext().ID == "ED03" && GameContext.Current.Events["EgyptUnionTrialFailed"].IsRun;
			if (snefertsuCase)
				independedSociety = true;
			bool colonized = false;
			bool dependetSociety = GetContext().HasSociety && GetContext().SocietyContext.ControlType != SocietyControlType.Independent;
			if (snefertsuCase)
				dependetSociety = false;
            // A dependent society's city cell counts as having at least one worker, even with none
            // placed.
            int numWorkers = dependetSociety && GetContext().CityCell 
                ? Mathf.Max(GetContext().WorkersCount, 1) 
                : GetContext().WorkersCount;

            // With a strategic resource present, the single base-productivity share in v is
            // replaced by productivity × workers. Example: v = 5, productivity 2, relationship 1
            // and 3 workers give 5 - 2 + 6 = 9.
            if (strategics.Length > 0)
            {
                if (cr.Productivity > 0 && GetContext().WorkersCount > 0)
                {
                    value = v - cr.Productivity * relationshipModifier;
                    value += cr.Productivity * GetContext().WorkersCount * relationshipModifier;
                    value = MathUtility.UnsignedToFloor(value, 10);
                }
                string v2 = (value > 100 || value < -100 ? value.ToString("F0") : value.ToString("0.#"));
                // Green with a plus sign only when the resource is active, positive, not from an
                // independent society and has workers. White for independent societies, cells
                // without a society or cells with no workers. Red otherwise.
                string prodColor = (cr.Active && v > 0 && !independedSociety && numWorkers > 0) ? "green" : independedSociety || !GetContext().HasSociety || numWorkers == 0 ? "white" : "red";
                string prefix = (cr.Active && v > 0 && !independedSociety && numWorkers > 0) ? "+" : string.Empty;
                labelText = string.Format("<color={1}>{2}{0}</color>", v2, prodColor, prefix);
            }
            else if (numWorkers > 0)
            {
                // Without a strategic resource the label shows v × workers; with no workers it
                // keeps the plain unsigned value and no colour.
                value = MathUtility.UnsignedToFloor(v * numWorkers, 10);
                string prodColor = string.Empty;
                if (cr.Active)
                {
                    if (independedSociety)
                    {
                        prodColor = "white";
                        colonized = true;
                    }
                    else
                    {
                        prodColor = v > 0 ? "green" : "red";
                    }
                }
                else
                {
                    if (independedSociety || !GetContext().HasSociety)
                        prodColor = "white";
                    else
                        prodColor = "red";
                }
                // Values beyond ±100 drop the decimal place.
                string v2 = (value > 100 || value < -100 ? value.ToString("F0") : value.ToString("0.#"));
                string prefix = (cr.Active && v > 0 && !independedSociety) ? "+" : string.Empty;
                labelText = string.Format("<color={1}>{2}{0}</color>", v2, prodColor, prefix);
            }

            if (Mathf.Approximately(value, 0f) && value < 0.1f)
                continue;

            // Independent, inactive or colonized resources use the _disabled variant of their icon
            // background.
            string backgroundId = cr.Resource.IconBackgroundId + (independedSociety || !cr.Active || colonized ? "_disabled" : string.Empty);
            MapIcon2DView mapIcon = CreateMapIcon("icon_" + cr.Resource.IconId, backgroundId, labelText, GetContext().WorkersCount > 0 ? "OnFOW" : "MapGui");
	    bool isActive = cr.Active;
            // Clicking toggles the shared resource tooltip. A visible one is hidden first, and if
            // it was this cell's the click ends there. Otherwise the other tooltip kinds are
            // hidden and this cell's text is shown.
            mapIcon.OnPointerClick = () =>
            {
                if (ShownResTooltip != null && ShownResTooltip.Visible())
                {
                    ShownResTooltip.Hide();
                    if (ShownResTooltip == Tooltip)
                    {
                        ShownResTooltip = null;
                        return;
                    }
                }
                ShownResTooltip = Tooltip;
                EffectIconAreaViewGui.HideActiveCellTaskTooltip();
                EffectIconAreaViewGui.HideAbilitiesTooltips();
                EffectIconAreaViewGui.HideNotActiveCellTaskTooltip();
                // Text priority: no workers, then a blocked positive resource, then tribute from a
                // dependent society, then production. Mummies replace it on non-dependent cells,
                // independent societies get their own text, and a non-colonized society overrides
                // all.
                string prodText = GetContext().WorkersCount == 0 ? "cell_resource_tooltip_needWorder" : !isActive && v > 0 ? "cell_resource_tooltip_blocked" : dependetSociety ? "cell_resource_tooltip_tribute" : "cell_resource_tooltip_production";
                if (!dependetSociety && GetContext().HasTask("task_mummy_name"))
                {
                    prodText = "cell_resource_tooltip_blocked_mummies";
                }
                if (independedSociety)
                {
                    prodText = LocalizationManager.Get("ui_tooltip_society_resources", GetContext().SocietyContext.CultOnlyName);
                }
                else
                {
                    prodText = LocalizationManager.Get(prodText);
                }
                if (GetContext().HasSociety && GetContext().SocietyContext.NonColonized)
                {
                    prodText = LocalizationManager.Get("ui_tooltip_colonize_society_resources");
                }
                string tooltip = string.Format("{0}\n{1}", LocalizationManager.Get(cr.Resource.Name), prodText);
                Tooltip.text = tooltip;
                Tooltip.Show();
            };
            icons.Add(mapIcon);
        }
    }

    /// <summary>
    /// City cells get none. Others always get a land-type icon, with a nothing-to-build text for
    /// cells without improvements or on sea landscape. Only cells with the Egypt improvement group
    /// task go on to show either the built improvement or a group icon listing the options.
    /// </summary>
    private void CreateIconsForStrategicImprovements(List<MapIcon2DView> resourceIcons,  string layer_name = "MapGui")
    {
        if (GetContext().CityCell)
        {
            return;
        }
        var cellLandType = GetContext().CellLandType;
        string type = LocalizationManager.Get(cellLandType.Name);
        string description = LocalizationManager.Get(cellLandType.Description);
        if (GetContext().StrategicImprovements.Count == 0 || GetContext().CellLandscape.ID == "landscape_sea")
        {
            effectIconAreaViewGui.AddStrategicImprovements(
                this,
                cellLandType.IconId,
                "work_green",
                LocalizationManager.Get("ui_strategic_improvements_tooltip",
                    LocalizationManager.Get("task_improvements_nothing_to_build_or_demolish_text"), type, description),
                _emptyImprovements);
            return;
        }
        string landBonusText = GetContext().GetLandBonusText();
        effectIconAreaViewGui.AddStrategicImprovements(this, cellLandType.IconId, "work_green", LocalizationManager.Get("ui_strategic_improvements_tooltip", landBonusText, type, description), _emptyImprovements);

        if (!GetContext().HasTask(EgyptImprovementGroup.TaskName))
            return;

        List<StrategicImprovementContext> improvementContexts = new List<StrategicImprovementContext>(GetContext().StrategicImprovements);
        // Resource development is offered only when the cell has an explored strategic resource.
        if (improvementContexts.Any(x => x.Id == "resource_development"))
        {
            if (GetContext().AssignedTasks.Count(x => x.IsStrategicResource && x.StrategicResourceExplored) == 0)
                improvementContexts.RemoveAll(x => x.Id == "resource_development");
        }
        if (improvementContexts.Count == 0)
            return;
        var builded = improvementContexts.FirstOrDefault(x => x.Builded);
        if (builded != null)
        {
            effectIconAreaViewGui.AddStrategicImprovements(this, builded.IconId, "work_green", builded.BuildedTooltip, _emptyImprovements);
        }
        else
        {
            effectIconAreaViewGui.AddStrategicImprovements(this, "icon_building", "work_green", LocalizationManager.Get("task_egypt_improvements_group"), improvementContexts);
        }
    }

    private void CreateIconsForStrategicImprovementUpgrades(List<MapIcon2DView> resourceIcons,  string layer_name = "MapGui")
    {
        if (GetContext().CityCell)
        {
            return;
        }
        // Only active upgrades are passed on; city cells get no upgrade icons.
        List<StrategicImprovementUpgradeContext> improvementUpgradeContexts = new List<StrategicImprovementUpgradeContext>(GetContext().StrategicImprovementUpgrades.Where(x => x.Active));
        effectIconAreaViewGui.AddStrategicImprovementUpgrades(this, improvementUpgradeContexts);
    }

    /// <summary>
    /// With no tasks the active effect icon is hidden. Otherwise wonders are grouped under one
    /// icon, and the first improvement gets its own icon. Each remaining task becomes an
    /// effect-area icon, the single active effect icon, or resource price icons.
    /// </summary>
    private void CreateIconsForTask(List<MapIcon2DView> resourceIcons, string layer_name = "MapGui")
    {
        if (GetContext().TasksCount == 0)
        {
			ActiveEffectIconView.ShowIconTooltip(false);
			ActiveEffectIconView.Hide();
            return;
        }

        IEnumerable<CellTaskContext> tasks = GetContext().AssignedTasks;
        UpdateTasksIcons(tasks);
        var wonders = tasks.Where(x => x.IsWonder).ToArray();
        if (wonders.Length > 0 && _explored)
        {
            // Assumes the wonder group task is present whenever a wonder is assigned; First throws
            // if it is not.
            var wonder = tasks.First(x => x.Name == "task_wonder_group_name");
            List<ActivatedAbility> abilitiesw = new List<ActivatedAbility>();
            foreach (var task in wonders)
            {
                abilitiesw.AddRange(task.ActivatedAbilities);
                task.SubscribeView(this);
            }
            wonder.SubscribeView(this);
            effectIconAreaViewGui.AddEffectWithAbilities(wonder, abilitiesw, this);
        }

        var improvement = tasks.FirstOrDefault(x => x.IsImprovement);
        if (improvement != null && _explored)
        {
            improvement.SubscribeView(this);
            effectIconAreaViewGui.AddEffectWithAbilities(improvement, improvement.ActivatedAbilities.ToList(), this);
        }

        bool activeEffectSet = false;
        var noWonderTasks = tasks.Where(x => x.Name != "task_wonder_group_name");
        var processTasks = noWonderTasks.Where(x => !x.IsImprovement && !x.IsWonder && !x.IsStrategicResource);
        // Ordering by a bool puts tasks with a non-zero PrimaryPriority first and keeps the
        // assigned order within each group. Each task that reaches AddActiveEffectIcon overwrites
        // ActiveEffectTask, so the last one processed is kept.
        var sortedTasks = processTasks.OrderBy(x => x.PrimaryPriority == 0);
        foreach (var task in sortedTasks.ToArray())
        {
            if (!_explored && task.Name != "task_explore") continue;
            if (task.Name == CreateSocietyTaskTemplate.TaskName)
                continue;
            if (task.Name == EgyptImprovementGroup.TaskName)
                continue;
            List<ActivatedAbility> abilities = new List<ActivatedAbility>();
            abilities.AddRange(task.ActivatedAbilities);

            // The general improvements task is left out on thicket, wild grove and swamp land
            // types and when an improvement already exists.
            if (task.Name == "task_improvements_name")
            {
                if (GetContext().CellLandType.ID == "e_thicket" || GetContext().CellLandType.ID == "e_wildgrove" || GetContext().CellLandType.ID == "e_swamp_gathering" || GetContext ().CellLandType.ID == "e_swamp_hunting")
                {
                    continue;
                }
                if (tasks.Any(x => x.IsImprovement))
                {
                    continue;
                }
            }
            // The strategic-resource exploring task takes its icon and text from an already
            // explored strategic resource.
            if (task.Name == "explore_strategic_resource_task")
            {
                var strategicTask = tasks.FirstOrDefault(x => x.IsStrategicResource && x.StrategicResourceExplored);
                if (strategicTask != null)
                {
                    task.TaskIconId = strategicTask.TaskIconId;
                    task.Description = strategicTask.DynamicText;
                    strategicTask.SubscribeView(this);
                }
            }
            if (task.Name == "task_wildgrove_name" && !SocietyAllowedBuild())
                continue;
            task.SubscribeView(this);
            if (!string.IsNullOrEmpty(task.TaskIconId)) {
                // Passive tasks, and non-cancelable tasks that have abilities or never end, go to
                // the effect area without price icons. Other tasks with an icon become the active
                // effect and still get price icons. Tasks with no icon ID also get price icons.
                if (task.PassiveEffect || (!task.CancelableWhenEmpty && (abilities.Count > 0 || (task.Endless)))) 
                {
                    effectIconAreaViewGui.AddEffectWithAbilities(task, abilities, this);
                    continue;
                }
                else
                {
                    AddActiveEffectIcon(task);
                    activeEffectSet = true;
                }
            }
            // Expeditions and the pearl upgrade show no price icons.
            if (task.Name == ExpeditionTaskTemplate.TaskName || task.Name == PearlsUpgradeTaskTemplate.TaskName) continue;
            float taxesModifier = 1f;
            if (task.Name == TradeSocietyTaskTemplate.TaskName && GetContext().CityCell)
                taxesModifier = SocietyController.GetSocietyTaxesModifier(GetContext());
            foreach (var pair in task.Prices)
            {
                // Improvement and wonder progress prices are scaled by the game's cost discounts;
                // temples and palaces take the temple discount as well.
                float weirdModifier = 1;
                if (task.Name == "task_improvement_progress_name")
                {
                    weirdModifier = GameContext.Current.ImprovementCostDiscount;
                    if (task.TargetImprovementId == "temple" || task.TargetImprovementId == "palace")
                        weirdModifier *= GameContext.Current.TempleCostDiscount;
                }
                if (task.Name == "task_wonder_progress_name")
                {
                    weirdModifier = task.PriceModifier * GameContext.Current.WonderCostDiscount;
                }
                float tempValue = pair.Value;
                // Pearl prices include the upgrade's amount for the same resource, read by key
                // from the upgrade's prices.
                if (task.Name == PearlsTaskTemplate.TaskName)
                {
                    var upgrade = GetContext().FindTask(PearlsUpgradeTaskTemplate.TaskName);
                    if (upgrade != null)
                    {
                        tempValue += upgrade.Prices[pair.Key];
                    }
                }
                // With no workers the label is the discounted per-worker price without colour.
                // With workers it is multiplied by the tax modifier and the worker count and run
                // through the task's modifiers. Example: a price of -2 with 3 workers shows a red
                // -6.
                float value = MathUtility.UnsignedToFloor(tempValue * weirdModifier, 10);
                string labelText = value.ToString("0.#");
                if (GetContext().WorkersCount > 0)
                {
                    value *= taxesModifier;
                    value *= GetContext().WorkersCount;
                    if (task != null)
                    {
                        value = ModifierModifiers.ApplyModifyModifiers(value, pair.Key, task.SourceTypeId, GetContext().ModifierModifiersTasks);
                    }
                    string prefix = value > 0 ? "+" : string.Empty;
                    string prodColor = value > 0 ? "green" : "red";
                    labelText = string.Format("<color={0}>{1}{2}</color>", prodColor, prefix, value.ToString("0.#"));
                }
                ResourceContext resourceContext = ResourceContext.ContextForResource(pair.Key);
                MapIcon2DView mapIcon = CreateMapIcon("icon_" + resourceContext.IconId, resourceContext.IconBackgroundId, labelText, layer_name);
                // Same toggle as the resource icons. value is declared in the loop, so each icon's
                // tooltip reads its own final amount to choose between production and consumption
                // text.
                mapIcon.OnPointerClick = () =>
                {
                    if (ShownResTooltip != null && ShownResTooltip.Visible())
                    {
                        ShownResTooltip.Hide();
                        if (ShownResTooltip == Tooltip)
                        {
                            ShownResTooltip = null;
                            return;
                        }
                    }
                    ShownResTooltip = Tooltip;
                    EffectIconAreaViewGui.HideActiveCellTaskTooltip();
                    EffectIconAreaViewGui.HideAbilitiesTooltips();
                    EffectIconAreaViewGui.HideNotActiveCellTaskTooltip();
                    string prodString = value > 0 ? "cell_resource_tooltip_production" : "cell_resource_tooltip_consumption";
                    string prodText = LocalizationManager.Get(prodString);
                    string tooltip = string.Format("{0}\n{1}", LocalizationManager.Get(resourceContext.Name), prodText);
                    Tooltip.text = tooltip;
                    Tooltip.Show();
                };
                resourceIcons.Add(mapIcon);
            }
        }

        if (!activeEffectSet)
        {
            ActiveEffectIconView.ShowIconTooltip(false);
            ActiveEffectIconView.Hide();
        }
    }

    /// <summary>
    /// Mummy tasks take an icon chosen by the mummy count. The listed animal tasks colour their
    /// background by relationship: below 33 red, below 67 yellow, otherwise green. Example: a
    /// relationship of 50 gives yellow.
    /// </summary>
    private void UpdateTasksIcons(IEnumerable<CellTaskContext> tasks)
    {
        foreach (var task in tasks)
        {
		    if(task.Name == "task_mummy_name")
		    {
   			 task.TaskIconId = Global.GetMummyIcon(GetContext().MummiesCount);
                continue;
		    }
            if (!_tasksWithDynamicIcons.Contains(task.Name)) continue;

            float r = task.GetCharacteristic(CharacteristicType.Relationship);

            if(r < 33) task.TaskBackgroundId = "work_red";
            else if (r < 67) task.TaskBackgroundId = "work_yellow";
            else task.TaskBackgroundId = "work_green";
        }
    }

    /// <summary>
    /// Also stores the task as the cell's ActiveEffectTask, which PlaceWorkerCards reads later in
    /// the same update.
    /// </summary>
    private void AddActiveEffectIcon(CellTaskContext task)
    {
        GetContext().ActiveEffectTask = task;
        bool isExploreTask = task.Name.Equals("task_explore", StringComparison.Ordinal);
        ActiveEffectIconView.IconId = task.TaskIconId;
        if (isExploreTask)
        {
            // Explore tasks show a gold background only while workers are on the cell; every other
            // active task always shows gold.
            ActiveEffectIconView.BackgroundId = GetContext().WorkersCount > 0
                ? "work_gold"
                : task.TaskBackgroundId;
        }
        else
        {
            ActiveEffectIconView.BackgroundId = "work_gold";
        }
        if (task.Endless)
        {
            ActiveEffectIconView.LabelText = string.Empty;
        }
        else
        {
            // Shows the turns left, rounded up. Example: complexity 10, progress 3 and duration
            // modifier 2 give 3.5, shown as 4.
            ActiveEffectIconView.LabelText = Mathf.CeilToInt((task.Complexity - task.Progress) / task.DurationModifier)
                .ToString();
        }
        // Region population and explore tasks are never cancelled by clicking the icon.
        bool cancelWithClick = task.Name != ImproveRegionPopulation.TaskName && task.Name != ExploreTaskTemplate.TaskName;
        // The first click shows the task tooltip, with a cancel hint when the task can be
        // cancelled. A click while the tooltip is visible cancels the active task if it is still
        // assigned, or runs double-click detection for explore. The cancel branch reads the cell's
        // ActiveEffectTask at click time, not the captured task.
        ActiveEffectIconView.OnPointerClickAction = () =>
        {
            SoundController.Instance.ButtonClick();
            EffectIconAreaViewGui.HideAbilitiesTooltips();
            EffectIconAreaViewGui.HideCellResourceTooltip();
            EffectIconAreaViewGui.HideNotActiveCellTaskTooltip();

            if (ActiveTaskTooltip != null && ActiveTaskTooltip != ActiveEffectIconView.iconTooltip)
            {
                ActiveTaskTooltip.Hide();
            }
            ActiveTaskTooltip = ActiveEffectIconView.iconTooltip;

            if (!ActiveEffectIconView.iconTooltip.Visible())
            {
                string tempText = task.Description ?? task.DynamicText;
                string cancelText = LocalizationManager.Get("cell_active_effect_tooltip_cancel");
                if (task.Name == ImprovementProgressTaskTemplate.TaskName ||
                     task.Name == WonderInProgressTaskTemplate.TaskName)
                {
                    cancelText = LocalizationManager.Get("cell_active_effect_tooltip_cancel_improvements");
                }
                string tooltip = cancelWithClick
                    ? string.Format("{0}\n{1}", tempText, cancelText)
                    : tempText;
                ActiveEffectIconView.iconTooltip.text = tooltip;
                ActiveEffectIconView.ShowIconTooltip(true);
            }
            else
            {
                CellContext cell = GetContext();
                bool isExploreTask1 = cell.ActiveEffectTask.Name.Equals("task_explore", StringComparison.Ordinal);
                if (cell.HasTask(cell.ActiveEffectTask.Name) && !isExploreTask1 && cancelWithClick)
                {
                    cell.CancelTask(cell.ActiveEffectTask);
                    ActiveEffectIconView.ShowIconTooltip(false);
                    ActiveEffectIconView.Hide();
                }
                else if (isExploreTask1)
                {
                    OnExploreIconClick();
                }
            }
        };

        bool playBackAnimation = task.Name.Equals(ImprovementProgressTaskTemplate.TaskName, StringComparison.Ordinal) || task.Name.Equals(WonderInProgressTaskTemplate.TaskName, StringComparison.Ordinal);

        // The icon is deactivated first and shown again only for activated tasks.
        ActiveEffectIconView.gameObject.SetActive(false);
        RectTransform rt = ActiveEffectIconView.GetCachedRect();
        Vector2 ap = rt.anchoredPosition;
        // Explore sits at 12 with workers and at -165 without. Other tasks drop to -112 on a cell
        // with no workers and no NPCs when they play a build animation or no resource icon has
        // been made yet; otherwise they sit at 12.
        if (isExploreTask)
        {
            ap.y = GetContext().WorkersCount > 0 ? 12f : -165f;
        }
        else
        {
            if (GetContext().WorkersCount == 0 &&
                (
                    playBackAnimation ||
                    _resourceIcons.Count == 0
                ) && GetContext().NpcAmount == 0
            )
                ap.y = -112f;
            else
                ap.y = 12f;
        }
        rt.anchoredPosition = ap;
        if (task.Activated)
        {
            // The first show of a task marks it visible once the show finishes.
            if (!task.Visible)
                ActiveEffectIconView.Show(() => { task.Visible = true; });
            else
                ActiveEffectIconView.Show();
        }
    }

    /// <summary>
    /// A click within 0.3 s of the previous one, on any cell since the time is static, counts as a
    /// double click. Otherwise the click time is stored and nothing else happens.
    /// </summary>
    private void OnExploreIconClick()
    {
        if (Time.time - _firstClick > 0.3f)
        {
            _firstClick = Time.time;
            return;
        }
        CardController.Instance.OnDoubleClick();
    }

    #region Icon management
    /// <summary>
    /// Takes an icon from the pool, shows its label only when the text is non-empty, and aligns it
    /// with the cell's rotation.
    /// </summary>
    private MapIcon2DView CreateMapIcon(string iconId, string backgroundId, string labelText, string layer_name)
    {
        MapIcon2DView view = PrefabFabrica.Get<MapIcon2DView>(MapIconPrefab);
        view.IconId = iconId;
        view.BackgroundId = backgroundId;
        view.ShowLabel = !string.IsNullOrEmpty(labelText);
        view.LabelText = labelText;
        if (InfoWrapper.IsTablet)
            view.SetLabelHeight(-70f);
        view.transform.rotation = _transform.rotation;
        return view;
    }
    #endregion

    /// <summary>
    /// Building is refused on cells whose society is independent or dependent, or whose
    /// relationship level is exactly 100. Cells without a society allow it.
    /// </summary>
    private bool SocietyAllowedBuild()
    {
        CellContext cell = GetContext();
        if (!cell.HasSociety) return true;

        SocietyContext society = cell.SocietyContext;
        if (society.ControlType == SocietyControlType.Independent || society.ControlType == SocietyControlType.Dependent || society.PlayerRelationship().Level == 100f) return false;

        return true;
    }

    /// <summary>
    /// Same rule as SocietyAllowedBuild, but dependent societies are allowed.
    /// </summary>
    private bool SocietyAllowedExpedition()
    {
        CellContext cell = GetContext();
        if (!cell.HasSociety) return true;

        SocietyContext society = cell.SocietyContext;
        if (society.ControlType == SocietyControlType.Independent || society.PlayerRelationship().Level == 100f) return false;

        return true;
    }

    #region Worker management
    public bool AddWorker()
    {
        bool result = false;
        if (GetContext().CanPlaceWorker)
        {
            result = GetContext().AddWorker();
        }
        return result;
    }

    /// <summary>
    /// A successful removal on the selected cell also deselects it, which scales it back down.
    /// </summary>
    public bool RemoveWorker()
    {
        bool result = false;
        if (GetContext().WorkersCount > 0)
        {
            result = GetContext().RemoveWorker();
        }
        if (result && _selectedCell == this)
        {
            SetSelectedCell(null);
        }
        return result;
    }
    #endregion

    #region Public API
    public void SetSortingOrder(int i)
    {
        workerView.SetSortingOrder(i);
        NpcWorkerView.SetSortingOrder(i);
    }

    /// <summary>
    /// A mummy attack always keeps NPC cards visible. Otherwise they are hidden on non-city cells
    /// with a society that are not under attack.
    /// </summary>
    public bool IsNpcCardsHidden()
    {
        CellContext context = GetContext();

        if (context.HasTask("task_mummy_attack_name")) return false;

        bool isAttacked = IsCellAttacked();

        if (context.HasSociety && !context.CityCell && !isAttacked)
        {
            return true;
        }

        return false;
    }

    public bool IsCellAttacked()
    {
        return GetContext().IsCellAttacked();
    }

    #endregion

    #region Zooming stuff
    private static CellView _selectedCell;

    /// <summary>
    /// Selecting the already selected cell toggles it off. Selecting another cell scales the old
    /// one down and the new one up; passing null just deselects.
    /// </summary>
    public static void SetSelectedCell(CellView cell)
    {
        if (cell != null && _selectedCell == cell)
        {
            _selectedCell.Scale(false);
            _selectedCell = null;
            return;
        }
        if (_selectedCell != null)
        {
            _selectedCell.Scale(false);
        }
        _selectedCell = cell;
        if (_selectedCell != null)
        {
            _selectedCell.Scale(true);
        }
    }

    private Vector3 _defaultScale;

    /// <summary>
    /// Stops any running scale animation first, so each cell runs at most one at a time.
    /// </summary>
    public void Scale(bool up)
    {
        if (_zoomCoroutine != null) StopCoroutine(_zoomCoroutine);
        _zoomCoroutine = StartCoroutine(ScaleCoroutine(up));
        
    }

    /// <summary>
    /// Zoom-in waits 0.2 s and gives up if a touch is active. No animation runs when the scale
    /// already matches. Zoom-in also centres the camera and zooms it. The scale then lerps for
    /// about 0.5 s, since t grows by twice the frame time. A zoomed cell deselects itself after 30
    /// s if still selected.
    /// </summary>
    private IEnumerator ScaleCoroutine(bool up)
    {
        if (up)
        {
            yield return _dragCheck;
            if (Input.touchCount > 0) //Prevent zooming when dragging
            {
                _zoomCoroutine = null;
                yield break;
            }
        }

        Vector3 from = _transform.localScale;
        Vector3 to = up ? ZoomedScale : DefaultScale;

        if (from == to)
        {
            _zoomCoroutine = null;
            yield break;
        }

        if (up && _selectedCell != null)
        {
            
            MapDragController.Instance.LookTo(null, _selectedCell.GetContext(), 1);
            StartCoroutine(CameraScripts.Instance.Zoom(2f, true));
        }

        const float interpolationTime = 2f;
        float t = 0f;
        
        while (t < 1f)
        {
            _transform.localScale = Vector3.Lerp(from, to, t);
            yield return null;
            t += Time.deltaTime * interpolationTime;
        }
        // Zoomed cells draw above the others on 501; the rest stay at 500.
        RootCanvas.sortingOrder = up ? 501 : 500;
        _transform.localScale = to;
        yield return _waitAndScaleDown;
        
        if (up && _selectedCell == this)
        {
            EffectIconAreaViewGui.HideAllTooltips();
            SetSelectedCell(null);
        }

        _zoomCoroutine = null;
    }
    #endregion
}
