/*
 * Lays out a map cell's effect icons in a left column, a right column or a central row, and
 * attaches ability or upgrade icons that the player taps twice to use. Icons are reused: effect
 * icons come from two static stacks shared by every instance, ability icons go through
 * PrefabFabrica, and Release gives back everything taken since the last fill. Each Add method sets
 * the current cell and picks the row. It then asks CreateEffectGuiIcon for a slot, builds the
 * tooltip, and decides clickability from worker count, society control and mummy mode. Static
 * fields track the tapped effect icon and ability icon across all instances, and the static Hide
 * methods close whatever tooltips are open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public class EffectIconAreaViewGui : MonoBehaviour
{
    public Transform LeftColumn;
    public Transform RightColumn;
    public Transform CentralRow;
    public RectTransform CentralRowRect;
    public Canvas Canvas;
    public EffectIconViewGui LeftEffectIconViewGuiPrefab;
    public GameObject AbilityIconViewPrefab;
    public EffectIconViewGui RightEffectIconViewGuiPrefab;
    /// <summary>
    /// Setting a different icon first hides the tooltips and ability icons of the one set before.
    /// Assigning the same icon again does nothing.
    /// </summary>
    public static EffectIconViewGui ClickedEffectIcon
    {
        get
        {
            return _clickedEffectIcon;
        }
        set
        {
            if (_clickedEffectIcon == value)
            {
                return;
            }

            if (_clickedEffectIcon != null)
            {
                _clickedEffectIcon.HideTooltipsAndAbilities();
            }

            _clickedEffectIcon = value;
        }
    }
    /// <summary>
    /// The ability icon tapped once and waiting for a second tap. It is static, so it is shared by
    /// every area, and a tap on any other ability icon replaces it.
    /// </summary>
    private static AbilityIconView _clickedAbilityIcon = null;

	/// <summary>
	/// Free, deactivated effect icons shared by all instances. Release pushes icons onto these
	/// stacks, and GetIcon pops from them before instantiating new ones.
	/// </summary>
	public static Stack<EffectIconViewGui> LeftIconsPool = new Stack<EffectIconViewGui>();
    public static Stack<EffectIconViewGui> RightIconsPool = new Stack<EffectIconViewGui>();
    private static EffectIconViewGui _clickedEffectIcon = null;
    /// <summary>
    /// Cell currently shown. Each Add method sets it, the tooltip helpers and ability click
    /// handlers read it, and Release clears it.
    /// </summary>
    private CellContext _cell;
    private static Transform _iconsPoolRoot;

    /// <summary>
    /// Every ability icon handed out since the last Release, kept so each can be given back to
    /// PrefabFabrica.
    /// </summary>
    private List<AbilityIconView> _allAbilitiesIcons = new List<AbilityIconView>();

    /// <summary>
    /// Effect icons taken in the current fill, one list per column. Their counts decide where
    /// CreateEffectGuiIcon places the next icon.
    /// </summary>
    private List<EffectIconViewGui> _usedLeftIconsPool = new List<EffectIconViewGui>();
    private List<EffectIconViewGui> _usedRightIconsPool = new List<EffectIconViewGui>();

    /// <summary>
    /// Column positions for one worker card versus two. With two cards each column moves 85 units
    /// outward, from -82 to -167 and from 150 to 235.
    /// </summary>
    private Vector3 _defaultLeftColumnPosition = new Vector3(-82, -99.7f, 0);
    private Vector3 _defaultRightColumnPosition = new Vector3(150, -99.7f, 0);
    private Vector3 _twoCardsLeftColumnPosition = new Vector3(-167, -99.7f, 0);
    private Vector3 _twoCardsRightColumnPosition = new Vector3(235, -99.7f, 0);

    /// <summary>
    /// Assigns the clicked icon directly, skipping the property setter's hiding of the previous
    /// icon.
    /// </summary>
    public static void SetClickedEffectIcon(EffectIconViewGui value)
    {
        _clickedEffectIcon = value;
    }

    /// <summary>
    /// Created lazily under the name IconsPool, and created again if Unity has destroyed it.
    /// </summary>
    private static Transform IconsPoolRoot
    {
        get
        {
            if (_iconsPoolRoot == null)
            {
                _iconsPoolRoot = new GameObject("IconsPool").transform;
            }

            return _iconsPoolRoot;
        }
    }

    /// <summary>
    /// On tablets the columns get fixed anchored positions at height 144, and the central row gets
    /// 15 units of spacing.
    /// </summary>
    protected void Awake()
    {
        if (InfoWrapper.IsTablet)
        {
            RectTransform RectLeftColumn = LeftColumn as RectTransform;
            RectLeftColumn.anchoredPosition = new Vector2(-82, 144);

            RectTransform RectRightColumn = RightColumn as RectTransform;
            RectRightColumn.anchoredPosition = new Vector2(150, 144);

            CentralRow.GetComponent<HorizontalLayoutGroup>().spacing = 15f;
        }
    }

    public void InitializeCamera(Camera hudCamera)
    {
        Canvas.worldCamera = hudCamera;
    }

    public void InitState()
    { }

    /// <summary>
    /// Returns every icon of the current fill. Ability icons are deactivated and handed to
    /// PrefabFabrica. Effect icons are deactivated and pushed onto the static stack that matches
    /// the list they came from. The lists and the cell are then cleared, so the next fill starts
    /// with empty columns.
    /// </summary>
    public void Release()
    {
        if (ClickedEffectIcon == this)
        {
            ClickedEffectIcon.HideTooltipsAndAbilities();
            ClickedEffectIcon = null;
        }

        foreach (var usedAbilityIcon in _allAbilitiesIcons)
        {
			usedAbilityIcon.gameObject.SetActive(false);
            PrefabFabrica.Release(usedAbilityIcon, AbilityIconViewPrefab);
        }
        _allAbilitiesIcons.Clear();

        foreach (var usedIcon in _usedLeftIconsPool)
        {
            ReleaseIcon(usedIcon, LeftIconsPool);
        }
        _usedLeftIconsPool.Clear();

        foreach (var usedIcon in _usedRightIconsPool)
        {
            ReleaseIcon(usedIcon, RightIconsPool);
        }
        _usedRightIconsPool.Clear();

        _cell = null;
    }

    /// <summary>
    /// Adds one effect icon for a task, with its ability icons under it. The icon goes in the
    /// central row when the cell has no workers and no NPCs, or when NPC cards are hidden and there
    /// are no workers. Its label shows the remaining work: complexity 10 and progress 3 give 7, and
    /// endless tasks get no label. When no slot is free, nothing is added.
    /// </summary>
    public void AddEffectWithAbilities(CellTaskContext task, List<ActivatedAbility> abilities, CellView cellView, bool iconAlwaysClickable = false)
    {
        _cell = cellView.GetContext();

        bool isCentralRow = _cell.WorkersCount == 0 && _cell.NpcAmount == 0;
        if (cellView.NpcCardsHidden && _cell.WorkersCount == 0)
        {
            isCentralRow = true;
        }

        bool enoughSpace;
        EffectIconViewGui taskIcon = CreateEffectGuiIcon(task.TaskIconId, task.TaskBackgroundId, task.Endless ? string.Empty : (task.Complexity - task.Progress).ToString(), isCentralRow, out enoughSpace);
        if (!enoughSpace)
        {
            return;
        }
        string additionalTooltipText = GetAdditionalTooltipText(abilities.Count, _cell, task);
        // The extra hint goes on its own line, and only when there is one.
        string tooltip = string.IsNullOrEmpty(additionalTooltipText)  ? task.DynamicText: $"{task.DynamicText}\n{additionalTooltipText}";
        taskIcon.InitializeTooltip(tooltip, task.TutorialTooltipText);

		bool societyDeniedClick = IsSocietyDeniedToClick(_cell, task);
        bool mummyDeniedClick = IsMummyDeniedToClick(_cell, task);

		// This reads as alwaysClickable OR (workers present AND no society denial), since && binds
		// tighter than ||. The mummy check below overrides even the always-clickable case.
		taskIcon.CanBeClicked( iconAlwaysClickable ||  _cell.WorkersCount > 0  && !societyDeniedClick );
		if (mummyDeniedClick)
		{
			taskIcon.CanBeClicked(false);
		}

		// Ability icons are built whenever workers are present or the caller forces clickability,
		// even if a society or mummy denial left the effect icon itself unclickable.
		if ( iconAlwaysClickable || _cell.WorkersCount > 0)
		{
			InitAbilitiesIcons(abilities, taskIcon, GetAbilitiesAdditionalTooltipText(task));
        }

		// Inactive tasks stay hidden. An icon not yet seen fades in once, and the fade callback
		// marks the task Visible, so later fills show it at once.
		if (task.Activated)
        {
			if (task.Visible)
				taskIcon.Show();
			else 
				taskIcon.Show(() => { task.Visible = true; });
        }
    }

    /// <summary>
    /// Builds the hint line under an effect tooltip, and returns empty when there are no abilities.
    /// Without workers it asks the player to assign them. With workers the term starts as the plain
    /// click hint. A society denial turns it into annex (city map or improvements task) or conquer,
    /// and the strategic resource task uses its own conquer term. Mummy denial replaces any of
    /// these. Worker count is read from the _cell field, so callers must set that field first.
    /// </summary>
    private string GetAdditionalTooltipText(int abilitiesCount, CellContext cell, CellTaskContext task = null)
    {
        StringBuilder tooltip = new StringBuilder();
        if (abilitiesCount > 0)
        {
            if (_cell.WorkersCount > 0)
            {
                string termKey = "cell_effect_tooltip_click";
                if (IsSocietyDeniedToClick(cell, task)) {
                    if (cell.SocietyContext.IsOnCityMap || (task != null && task.Name == "task_improvements_name"))
                        termKey = "cell_effect_tooltip_annexate_click";
                    else
						termKey = "cell_effect_tooltip_conquer_click";
					if (task != null && task.Name == "explore_strategic_resource_task") {
						termKey = "cell_effect_tooltip_conquer_click_2";
					}
				}
				if (IsMummyDeniedToClick(_cell, task))
				{
					termKey = "mummy_tooltip_click";
				}
				tooltip.Append(LocalizationManager.Get(
                    termKey
                    ));
            }
            else
            {
                tooltip.Append(LocalizationManager.Get(
                    "task_set_workers_text"
                    ));
            }
        }

        return tooltip.ToString();
    }

    /// <summary>
    /// Decides whether a society on the cell blocks clicking. For the strategic resource task, only
    /// an independent society whose relationship to the player is not friendly blocks it. Listed
    /// tasks are exempt. Any other task, or a null task, is blocked when the cell has a society
    /// that is not Controlled.
    /// </summary>
    private bool IsSocietyDeniedToClick(CellContext cell, CellTaskContext task = null)
    {
        bool isSocietyTask = task != null && (
            task.Name == CreateSocietyTaskTemplate.TaskName ||
            task.Name == BlockadeTaskTemplate.TaskName ||
            task.Name == "task_land_type_name" ||
            task.Name == "task_travels_name" ||
            task.Name == "task_abandonedvillage_name" ||
            task.Name == CursedLandsTaskTemplate.TaskName ||
            task.Name == PetroglyphTaskTemplate.TaskName ||
			task.Name == "task_mummy_name");
		if (task != null && task.Name == "explore_strategic_resource_task") {
			return cell.HasSociety && cell.SocietyContext.ControlType == SocietyControlType.Independent && cell.SocietyContext.PlayerRelationship().RelationshipId != "friendly";
		}
		return !isSocietyTask && cell.HasSociety && !(cell.SocietyContext.ControlType == SocietyControlType.Controlled);
    }

	/// <summary>
	/// Applies only in the mummy game mode. When the cell has a mummy task, every other task on the
	/// cell is blocked. A null task is never blocked.
	/// </summary>
	private bool IsMummyDeniedToClick(CellContext cell, CellTaskContext task = null)
	{
		if (!Global.GameParamSelected("mode_mummy"))
		{
			return false;
		}
		if (task != null && cell.HasTask("task_mummy_name"))
		{
			return task.Name!= "task_mummy_name";
		}
		return false;
	}

	/// <summary>
	/// For the improvements task, lists warnings for assigned tasks that an improvement would
	/// cancel. Tasks are grouped by warning term and their parameters are joined. For example, two
	/// tasks sharing term W with params a and b give one line, W formatted with the localized "a,
	/// b". Each line starts with a newline so it can be appended straight after the ability text.
	/// If any such task has no TaskAssets entry, an error is logged and no warning text is returned
	/// at all.
	/// </summary>
	private string GetAbilitiesAdditionalTooltipText(CellTaskContext task)
    {
        StringBuilder tooltip = new StringBuilder();
        if (task.Name == "task_improvements_name")
        {
            if (_cell.AssignedTasks.Any(t => t.CancelableByImprovement))
            {
                List<CellTaskContext> assignedCancelableTasks = _cell.AssignedTasks.Where(t => t.CancelableByImprovement).ToList();
                CellTaskContext cancelableTaskWithNoAssets = assignedCancelableTasks.FirstOrDefault(c => !GameContext.Current.TaskAssets.ContainsKey(c.Name));

                if (cancelableTaskWithNoAssets != null)
                {
                    Debug.LogErrorFormat("Add cancelable warning to 'task_assets' for task '{0}'", cancelableTaskWithNoAssets.Name);
                    return string.Empty;
                }

                Dictionary<string, List<string>> warnings = new Dictionary<string, List<string>>();
                foreach (var cancelableTask in assignedCancelableTasks)
                {
                    TaskAssets assets = GameContext.Current.TaskAssets[cancelableTask.Name];
                    if (!warnings.ContainsKey(assets.ImprovementCancelableWarning))
                    {
                        warnings.Add(assets.ImprovementCancelableWarning, assets.ImprovementCancelableWarningParams.ToList());
                    }
                    else
                    {
                        warnings[assets.ImprovementCancelableWarning].AddRange(assets.ImprovementCancelableWarningParams);
                    }
                }

                foreach (var cancelableTask in warnings)
                {
                    string[] cancelableTaskParams = cancelableTask.Value.Select(p => LocalizationManager.Get(p)).ToArray();

                    StringBuilder paramsBuilder = new StringBuilder();
                    for (int i = 0; i < cancelableTaskParams.Length; i++)
                    {
                        paramsBuilder.Append(cancelableTaskParams[i]);
                        if (i + 1 != cancelableTaskParams.Length)
                        {
                            paramsBuilder.Append(", ");
                        }
                    }
                    tooltip.AppendLine();
                    tooltip.Append(LocalizationManager.Get(cancelableTask.Key, 
						paramsBuilder.ToString()));
                }
            }
        }

        return tooltip.ToString();
    }

    private void InitAbilitiesIcons(List<ActivatedAbility> abilities, EffectIconViewGui taskIcon, string tooltipAdditionalText)
    {
        // Counts only the showable abilities, and this count sets the tooltip height below.
        int activeAbilities = abilities.Count(a => a.CanShow());
        List<AbilityIconView> abilitiesIcons = new List<AbilityIconView>();
        // Right-column icons are told apart by the prefix of their object name.
        bool rightCard = taskIcon.name.StartsWith("EffectIcon_gui_right", StringComparison.Ordinal);
        for (int i = 0; i < abilities.Count; i++)
        {
            ActivatedAbility action = abilities[i];
            if (!action.CanShow())
            {
                continue;
            }

            AbilityAssets assets = null;
            // This ability reuses the icon and background of its own task.
            if (action.Name == "use_asset_from_source_task")
            {
                assets = new AbilityAssets()
                {
                    IconId = action.Task.TaskIconId,
                    BackgroundId = action.Task.TaskBackgroundId
                };
            }
            else
            {
                bool missingAsset = !GameContext.Current.AbilityAssets.ContainsKey(action.Name);
                if (missingAsset)
                {
                    Debug.LogErrorFormat("Missing asset: {0}", action.Name);
                }
                // A missing asset is logged and replaced by the first registered ability asset, so
                // an icon still appears.
                assets = missingAsset ? GameContext.Current.AbilityAssets.Values.First() : GameContext.Current.AbilityAssets[action.Name];
            }
            AbilityIconView abilityIcon = CreateAbilityIcon(assets.IconId, assets.BackgroundId, string.Empty);
            abilitiesIcons.Add(abilityIcon);

            abilityIcon.transform.SetParent(taskIcon.abilitiesRoot);
            abilityIcon.transform.localScale = Vector3.one;
            abilityIcon.transform.rotation = this.transform.rotation;
            // On the right card each new icon is moved first, so the abilities appear in reverse
            // order.
            if (rightCard)
            {
                abilityIcon.transform.SetAsFirstSibling();
            }

            // Two-tap use. The first tap, or any tap on a non-interactable icon, shows the ability
            // tooltip and remembers the icon. A second tap on the same interactable icon cancels
            // the active effect task when allowed, hides the tooltips, activates the ability,
            // selects the cell and plays the click sound.
            abilityIcon.OnPointerClickAction = () =>
            {
                EffectIconAreaViewGui.HideCellResourceTooltip();
                if (_clickedAbilityIcon != abilityIcon || !abilityIcon.EffectButton.interactable)
                {
                    // Cancel warnings are appended only when the ability can currently be
                    // activated.
                    taskIcon.abilityTooltip.text = string.IsNullOrEmpty(tooltipAdditionalText) || !action.CanActivate()
                        ? action.DynamicText
                            : string.Format("{0}{1}", action.DynamicText, tooltipAdditionalText);

                    taskIcon.abilityTooltip.Show();
                    _clickedAbilityIcon = abilityIcon;
                }
                else
                {
                    _clickedAbilityIcon = null;
                    if (_cell.ActiveEffectTask != null 
                        && CanAbilityCancelActiveTask(action)
                        )
                    {
                        _cell.CancelTask(_cell.ActiveEffectTask, false, true);
                    }

                    taskIcon.HideTooltipsAndAbilities();
                    action.Activate();
                    GameContext.Current.SelectedCell = _cell;
                    SoundController.Instance.ButtonClick();
                }
            };

            // Interactable state follows CanActivate, but unusable abilities still show their
            // tooltip on tap.
            abilityIcon.CanBeClicked(action.CanActivate());
        }
        _allAbilitiesIcons.AddRange(abilitiesIcons);

        taskIcon.SetAbilitiesIcons(abilitiesIcons);

        // The ability tooltip moves lower, to -160 instead of -80 on tablets or -60 elsewhere,
        // when more than five abilities are shown. On tablets, tempVector is reused for three
        // rects, so each step sets both x and y by side.
        if (InfoWrapper.IsTablet)
        {
            RectTransform RectangleTransformForTooltip = taskIcon.abilityTooltip.transform.parent as RectTransform;
            Vector2 tempVector = RectangleTransformForTooltip.anchoredPosition;
            tempVector.y = activeAbilities > 5 ? -160 : -80;
            tempVector.x = rightCard ? 86 : -18;
            RectangleTransformForTooltip.anchoredPosition = tempVector;

            RectTransform RectangleTooltip = taskIcon.iconTooltip.transform.parent as RectTransform;
            tempVector.y = 15;
            tempVector.x = rightCard ? 86 : -18;
            RectangleTooltip.anchoredPosition = tempVector;

            RectTransform RectangleIconsRoot = taskIcon.abilitiesRoot as RectTransform;
            tempVector.x = rightCard ? 17.5f : -87.5f;
            tempVector.y = 37.5f;
            RectangleIconsRoot.anchoredPosition = tempVector;
        }
        else
        {
            Vector3 pos = taskIcon.abilityTooltip.transform.parent.localPosition;
            pos.y = activeAbilities > 5 ? -160 : -60;
            taskIcon.abilityTooltip.transform.parent.localPosition = pos;
        }
    }
    /// <summary>
    /// The listed abilities, and any ability tied to a strategic resource or wonder task, must not
    /// cancel the cell's running effect task. Every other ability returns true.
    /// </summary>
    private bool CanAbilityCancelActiveTask(ActivatedAbility ability)
    {
        if (ability.Name == "ability_explore_society_name" ||
            ability.Name == "ability_wonder_modify" ||
            ability.Name == "ability_wonder_customize" ||
            ability.Name == "ability_wonder_go_all_out" ||
            ability.Name == "ability_society_region_info_name" ||
            ability.Name == "ability_domesticate_animal_name" ||
            ability.Name == "ability_feed_animal_name" ||
			ability.Task != null && (ability.Task.IsStrategicResource || ability.Task.IsWonder))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Adds one unclickable, tooltip-only icon per strategic improvement upgrade. Here the central
    /// row also requires that the cell has no society. Once no slot is free, every remaining
    /// upgrade is skipped too, since nothing frees a slot during the loop.
    /// </summary>
    public void AddStrategicImprovementUpgrades(CellView cellView, List<StrategicImprovementUpgradeContext> improvements)
    {
        _cell = cellView.GetContext();
        bool isCentralRow = _cell.WorkersCount == 0 && !_cell.HasSociety && _cell.NpcAmount == 0;
        if (cellView.NpcCardsHidden && _cell.WorkersCount == 0)
        {
            isCentralRow = true;
        }
        bool enoughSpace;
        foreach (var improvement in improvements)
        {
            EffectIconViewGui taskIcon = CreateEffectGuiIcon(improvement.IconId, "work_green", string.Empty, isCentralRow, out enoughSpace);
            if (!enoughSpace)
            {
                continue;
            }

            taskIcon.InitializeTooltip(improvement.Tooltip, null);
            taskIcon.CanBeClicked(false);

            taskIcon.Show();
        }
    }

    /// <summary>
    /// Adds one effect icon whose ability icons are level-up buttons for the given improvements.
    /// With no task given, society denial applies whenever an uncontrolled society holds the cell.
    /// Upgrade icons are built only when workers are present, and each improvement subscribes to
    /// the cell view.
    /// </summary>
    public void AddStrategicImprovements(CellView cellView, string iconId, string backgroundId,
        string tooltip, List<StrategicImprovementContext> improvements)
    {
        _cell = cellView.GetContext();
        bool isCentralRow = _cell.WorkersCount == 0 && !_cell.HasSociety && _cell.NpcAmount == 0;
        if (cellView.NpcCardsHidden && _cell.WorkersCount == 0)
        {
            isCentralRow = true;
        }


        bool enoughSpace;
        EffectIconViewGui taskIcon = CreateEffectGuiIcon(iconId, backgroundId, string.Empty, isCentralRow, out enoughSpace);
        if (!enoughSpace)
        {
            return;
        }
        string additionalTooltipText = this.GetAdditionalTooltipText(improvements.Count, _cell, null);
        string dynamicTooltip = additionalTooltipText == String.Empty ? tooltip : $"{tooltip}\n{additionalTooltipText}";

        bool societyDeniedClick = this.IsSocietyDeniedToClick(_cell, null);
        bool mummyDeniedClick = this.IsMummyDeniedToClick(_cell, null);

        taskIcon.InitializeTooltip(dynamicTooltip, null);

        taskIcon.CanBeClicked(_cell.WorkersCount > 0  && !societyDeniedClick);
        if (mummyDeniedClick)
        {
            taskIcon.CanBeClicked(false);
        }

        if (_cell.WorkersCount > 0)
        {
            List<AbilityIconView> abilitiesIcons = new List<AbilityIconView>();
            for (int i = 0; i < improvements.Count; i++)
            {
                StrategicImprovementContext action = improvements[i];
                action.SubscribeView(cellView);
                AbilityIconView abilityIcon = CreateAbilityIcon(action.IconId, "work_blue", string.Empty);
                abilitiesIcons.Add(abilityIcon);

                abilityIcon.transform.SetParent(taskIcon.abilitiesRoot);
                abilityIcon.transform.localScale = Vector3.one;
                abilityIcon.transform.rotation = this.transform.rotation;

                // Same two-tap pattern as task abilities: the first tap shows the improvement's
                // tooltip, and a second tap on the same interactable icon upgrades it.
                abilityIcon.OnPointerClickAction = () =>
                {
                    EffectIconAreaViewGui.HideCellResourceTooltip();
                    if (_clickedAbilityIcon != abilityIcon || !abilityIcon.EffectButton.interactable)
                    {
                        taskIcon.abilityTooltip.text = action.Tooltip;
                        taskIcon.abilityTooltip.Show();
                        _clickedAbilityIcon = abilityIcon;
                    }
                    else
                    {
                        _clickedAbilityIcon = null;
                        taskIcon.HideTooltipsAndAbilities();
                        action.UpgradeLevel();
                        GameContext.Current.SelectedCell = _cell;
                        SoundController.Instance.ButtonClick();
                    }
                };

                abilityIcon.CanBeClicked(action.CanBeUpgraded);
            }
            _allAbilitiesIcons.AddRange(abilitiesIcons);

            taskIcon.SetAbilitiesIcons(abilitiesIcons);

            Vector3 pos = taskIcon.abilityTooltip.transform.parent.localPosition;
            // Here every upgrade icon counts toward the tooltip height, since no showability
            // filter is applied.
            pos.y = abilitiesIcons.Count > 5 ? -160 : -60;
            taskIcon.abilityTooltip.transform.parent.localPosition = pos;
        }

        taskIcon.Show();
    }

    /// <summary>
    /// Picks a slot and a pooled icon. Non-central icons fill the left column up to three, then the
    /// right column. When the left has three and the right exactly three, enoughSpace is false and
    /// null is returned. For example, left at 2 gives a left slot, and left at 3 with right at 1
    /// gives a right slot. Central-row icons skip this check and use the right prefab and right
    /// lists.
    /// </summary>
    public EffectIconViewGui CreateEffectGuiIcon(string iconId, string backgroundId, string taskComplexity, bool centralRow, out bool enoughSpace)
    {
        bool usedLeftForNonCentralIcon = _usedLeftIconsPool.Count < 3;
        bool mustBeUsedRight = !centralRow && !usedLeftForNonCentralIcon;
        if (mustBeUsedRight && _usedRightIconsPool.Count == 3)
        {
            enoughSpace = false;
            return null;
        }
        enoughSpace = true;

        Transform parent = centralRow ? CentralRow : (usedLeftForNonCentralIcon ? LeftColumn : RightColumn);
        EffectIconViewGui taskIcon = centralRow ? GetIcon(RightEffectIconViewGuiPrefab, RightIconsPool, _usedRightIconsPool) : (usedLeftForNonCentralIcon ? GetIcon(LeftEffectIconViewGuiPrefab, LeftIconsPool, _usedLeftIconsPool) : GetIcon(RightEffectIconViewGuiPrefab, RightIconsPool, _usedRightIconsPool));

        taskIcon.IconId = iconId;
        taskIcon.BackgroundId = backgroundId;
        // An empty complexity string hides the label.
        taskIcon.ShowLabel = !string.IsNullOrEmpty(taskComplexity);
        taskIcon.LabelText = taskComplexity;
        taskIcon.transform.SetParent(parent);
        // The reused icon is reset: placed last at the parent's origin with this area's rotation,
        // then hidden with its old abilities cleared.
        taskIcon.transform.SetAsLastSibling();
        taskIcon.transform.rotation = this.transform.rotation;
        taskIcon.transform.localScale = Vector3.one;
        taskIcon.transform.localPosition = Vector3.zero;
        taskIcon.Hide();
        taskIcon.ClearAbilities();

        return taskIcon;
    }

    private void ReleaseIcon(EffectIconViewGui icon, Stack<EffectIconViewGui> iconsPool)
    {
		icon.gameObject.SetActive(false);
        iconsPool.Push(icon);
    }

    /// <summary>
    /// Pops a free icon from the given pool, or instantiates the prefab when the pool is empty. The
    /// icon is recorded as used so Release can return it.
    /// </summary>
    private EffectIconViewGui GetIcon(EffectIconViewGui icon, Stack<EffectIconViewGui> iconsPool, List<EffectIconViewGui> usedIcons)
    {
        EffectIconViewGui result;
        if (iconsPool.Count == 0)
        {
            result = Instantiate(icon);
        }
        else
        {
            result = iconsPool.Pop();
        }

        usedIcons.Add(result);

        return result;
    }

    private AbilityIconView CreateAbilityIcon(string iconId, string backgroundId, string labelText)
    {
        // The ability icon is returned hidden.
        AbilityIconView abilityIcon = PrefabFabrica.Get<AbilityIconView>(AbilityIconViewPrefab);
        abilityIcon.IconId = iconId;
        abilityIcon.BackgroundId = backgroundId;

        abilityIcon.Hide();
        return abilityIcon;
    }

    /// <summary>
    /// True places the columns for one worker card and false spreads them for two, using the
    /// position fields above.
    /// </summary>
    public void SetColumnsPositions(bool oneWorkerCard)
    {
        LeftColumn.localPosition = oneWorkerCard ? _defaultLeftColumnPosition : _twoCardsLeftColumnPosition;
        RightColumn.localPosition = oneWorkerCard ? _defaultRightColumnPosition : _twoCardsRightColumnPosition;
    }

    /// <summary>
    /// Closes the clicked icon's tooltips and abilities, the cell resource tooltip, the active task
    /// tooltip, the clicked icon's own tooltip, and any ButtonWithTooltip tooltip.
    /// </summary>
    public static void HideAllTooltips()
    {
        HideAbilitiesTooltips();
        HideCellResourceTooltip();
        HideActiveCellTaskTooltip();
        HideNotActiveCellTaskTooltip();

        ButtonWithTooltip.HideTooltip();
    }

    public static void HideCellResourceTooltip()
    {
        if (CellView.ShownResTooltip != null)
        {
            CellView.ShownResTooltip.Hide();
        }
    }

    public static void HideActiveCellTaskTooltip()
    {
        if (CellView.ActiveTaskTooltip != null)
        {
            CellView.ActiveTaskTooltip.Hide();
        }
    }

    public static void HideAbilitiesTooltips()
    {
        if (ClickedEffectIcon != null)
        {
            ClickedEffectIcon.HideTooltipsAndAbilities();
        }
    }

    /// <summary>
    /// Hides only the clicked effect icon's icon tooltip, through ShowIconTooltip(false).
    /// </summary>
    public static void HideNotActiveCellTaskTooltip()
    {
        if (ClickedEffectIcon != null)
        {
            ClickedEffectIcon.ShowIconTooltip(false);
        }
    }
}
