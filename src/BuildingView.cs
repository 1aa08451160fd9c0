/*
 * Draws one building slot and builds its hover tooltip from a BuildingContext. UpdateState sets
 * the icon, tints it by build state, shows the incoming arrows and shows the selection frame when
 * this context is the one the BuildController holds. Click hands the context to that controller
 * and marks the view dirty. The mouse enter and exit handlers fill and show the shared
 * TooltipView, or hide it, and toggle the hover frame. The controller is found in Start, so Click,
 * UpdateState and OnMouseEnter rely on Start having run first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingView : ContextView<BuildingContext>
{
    public Image OnHover;
    public Image Selected;
    public Image Image;
    /// <summary>
    /// Grayscale marks buildings that cannot be built yet and Semigrayscale those that can be built
    /// or are in progress. Built ones get a null material, which uses the Image's default.
    /// </summary>
    [SerializeField]
    private Material Grayscale;
    [SerializeField]
    private Material Semigrayscale;
    /// <summary>
    /// Arrow images. Each one is active only while the context's Arrows collection contains its
    /// key: "from_top", "from_left" or "from_down".
    /// </summary>
    [SerializeField]
    private Image fromTop;
    [SerializeField]
    private Image fromLeft;
    [SerializeField]
    private Image fromDown;

    /// <summary>
    /// Set once in Start by a scene-wide search; every other method here reads it without a null
    /// check.
    /// </summary>
    private BuildController buildController;

    public TooltipView Tooltip;

    void Start()
    {
        buildController = FindObjectOfType<BuildController>();
    }

    /// <summary>
    /// Selects this building on the shared controller, then marks the view dirty; the selection
    /// frame itself is only switched in UpdateState.
    /// </summary>
    public void Click()
    {
        buildController.Select(GetContext());
        MarkDirty();
    }

    protected override void UpdateState()
    {
        Image.sprite = CalsatroProvider.GetIcon(GetContext().ImageId);
        // Builded is checked first, so a built building is shown in full colour even if
        // CanBeBuilded or IsOnProgress is also true.
        if(GetContext().Builded)
        {
            Image.material = null;
        }
        else if(GetContext().CanBeBuilded || GetContext().IsOnProgress)
        {
            Image.material = Semigrayscale;
        }
        else
        {
            Image.material = Grayscale;
        }
        fromTop.gameObject.SetActive(GetContext().Arrows.Contains("from_top"));
        fromLeft.gameObject.SetActive(GetContext().Arrows.Contains("from_left"));
        fromDown.gameObject.SetActive(GetContext().Arrows.Contains("from_down"));
        // Reference comparison: the frame shows only when the controller holds this exact context
        // object.
        Selected.gameObject.SetActive(GetContext() == buildController.SelectedBuilding);
    }

    private void OnMouseEnter()
    {
        Tooltip.transform.position = transform.position;
        var sb = new StringBuilder();
        var building = GetContext();
        sb.AppendFormat("<color=blue>{0}", LocalizationManager.Get(building.Name));
        if (building.LevelsCount > 1)
        {
            // The counter shows LevelsCount once every level is built and CurrentLevel otherwise.
            // For example, a 3-level building at level 2 reads " 2/3".
            sb.AppendFormat(" {0}/{1}", building.AllLevelsBuilded ? building.LevelsCount : building.CurrentLevel, building.LevelsCount);
        }
        sb.AppendLine("</color>");
        if (!building.AllLevelsBuilded)
        {
            var canBuild = building.CanBeBuilded;
            if (building.IsOnProgress)
            {
                sb.AppendLine(LocalizationManager.Get("ui_build_on_progress"));
            }
            else if (!canBuild)
            {
                sb.AppendLine(LocalizationManager.Get("ui_build_cant_build"));
            }
            else
            {
                sb.AppendLine(LocalizationManager.Get("ui_build_can_be_build"));
            }
            // Price is rounded up for display, so 12.1 is shown as 13.
            sb.AppendLine(LocalizationManager.Get("ui_build_prices", Mathf.CeilToInt(building.Price), building.Complexity));
            // Only one kind of reason is listed, picked by the first branch that matches. The
            // order is: another building in progress, unexplored techs, unbuilt required
            // buildings, a required event, unexplored cells, and finally cells that have a
            // society.
            if (!canBuild && !building.IsOnProgress)
            {
                // Every branch appends items ending in ", " so that one trim after the chain can
                // remove the last separator.
                string required = string.Empty;
                // Another building's construction blocks this one. If the current construction is
                // this building, the check falls through to the other reasons.
                if (GameContext.Current.CurrentBuilding != null && GameContext.Current.CurrentBuilding.Building != GetContext())
                {
                    required += LocalizationManager.Get("ui_build_another_building_on_progress") + ", ";
                }
                else if (!building.AllTechsExplored)
                {
                    var techs = building.RequiredTechs;
                    foreach (var needed in techs)
                    {
                        // Techs are looked up by id in the game's tech table, and explored ones
                        // are skipped, so only the missing ones are named.
                        var tech = GameContext.Current.Techs[needed];
                        if (tech.Explored)
                        {
                            continue;
                        }
                        required += LocalizationManager.Get("ui_techs_in_requirements") + " ";
                        required += LocalizationManager.Get(tech.Name) + ", ";
                    }
                }
                else if (!building.AllBuildingsBuilded)
                {
                    var buildings = building.RequiredBuildings;
                    foreach (var requiredBuilding in buildings)
                    {
                        // A requirement counts as met when its level entry exists and is built.
                        // Otherwise the name comes from the building that owns that level, or from
                        // the raw id when no building is found.
                        var level = BuildingContext.GetLevel(requiredBuilding);
                        if (level != null && level.Builded)
                        {
                            continue;
                        }
                        var lastForRequired = BuildingContext.GetBuildingForLevel(requiredBuilding);
                        required += LocalizationManager.Get("ui_buildings_in_requirements") + " ";
                        required += LocalizationManager.Get(lastForRequired?.Name ?? requiredBuilding) + ", ";
                    }
                }
                else if (building.IsRequiredEvent)
                {
                    required = LocalizationManager.Get(building.RequiredText) + ", ";
                }
                else if (!building.AllCellsExplored)
                {
                    // Unexplored cells are grouped by direction, so each direction's explore
                    // message appears once even when several of its cells are unexplored. Cells
                    // not found by FindCell are ignored.
                    List<DirectionContext> directions = new List<DirectionContext>();
                    foreach (var cell in building.Cells)
                    {
                        var check = GameContext.Current.FindCell(cell);
                        if (check == null)
                        {
                            continue;
                        }
                        if (check.IsExplored)
                        {
                            continue;
                        }
                        var direction = GameContext.Current.Directions[check.Direction];
                        if (!directions.Contains(direction))
                        {
                            directions.Add(direction);
                        }
                    }
                    foreach (var direction in directions)
                    {
                        required += LocalizationManager.Get(direction.ExploreMessage) + ", ";
                    }
                }
                else
                {
                    // Last branch: for each direction with a cell that has a society, its control
                    // message is listed once.
                    List<DirectionContext> directions = new List<DirectionContext>();
                    foreach (var cell in building.Cells)
                    {
                        var check = GameContext.Current.FindCell(cell);
                        if (check == null)
                        {
                            continue;
                        }
                        if (!check.HasSociety)
                        {
                            continue;
                        }
                        var direction = GameContext.Current.Directions[check.Direction];
                        if (!directions.Contains(direction))
                        {
                            directions.Add(direction);
                        }
                    }
                    foreach (var direction in directions)
                    {
                        required += LocalizationManager.Get(direction.ControlMessage) + ", ";
                    }
                }
                // Strips the trailing ", ". This needs the branch above to have added at least one
                // item, because Remove fails on a string shorter than two characters.
                required = required.Remove(required.Length - 2, 2);
                sb.AppendLine(LocalizationManager.Get("ui_build_required", required));
            }
        }
        else
        {
            sb.AppendLine(LocalizationManager.Get("ui_build_builded_all"));
        }
        sb.AppendLine(LocalizationManager.Get(building.Description));
        // The cell count line is added only for buildings that span more than one cell.
        if (building.Cells.Count > 1)
        {
            sb.AppendLine(LocalizationManager.Get("ui_build_count", building.Cells.Count));
        }
        // BonusDescription is appended as is, with no localization lookup and no trailing newline.
        sb.Append(building.BonusDescription);
        Tooltip.text = sb.ToString();
        // Shown at once at this view's position; OnMouseExit hides it again and turns the hover
        // frame back off.
        Tooltip.ShowImmediately();
        OnHover.gameObject.SetActive(true);
    }

    private void OnMouseExit()
    {
        Tooltip.HideImmediately();
        OnHover.gameObject.SetActive(false);
    }
}
