/*
 * Runs the buildings dialog: a horizontal list of building views, a Build/Cancel button and a
 * button that pans the map to the selected building. Start creates one view per building, placed
 * by each building's Index, and subscribes the views and the controller to all resources, techs
 * and buildings so they refresh on changes. Show clears the selection and smoothly scrolls toward
 * the first building that can be built; Select updates the buttons. UpdateState keeps a badge
 * counting the buildable buildings.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;

public class BuildController : ContextView, IDialog
{
	public BuildingContext SelectedBuilding;
	
	[SerializeField] private Canvas buildingCanvas;
	
	[SerializeField] private Button BuildButton;
	[SerializeField] private Button LookToButton;
	
	[SerializeField] private TooltipView Tooltip;
	
	[SerializeField] private GameObject Content;
	[SerializeField] private BuildingView buildPrefab;
	
	public TextWithBg AvailableBuildLabel;
	public ScrollRect scrollRect;

	/// <summary>
	/// Horizontal step in list units between two slots, used to turn a column into a scroll offset.
	/// </summary>
	int ElementWidth = 326;
	List<BuildingContext> buildings;
	
	void Start()
	{
		Content.DeleteAllChildren();
		
		buildings = new List<BuildingContext>(GameContext.Current.Buildings.Values);
		// Sorting is required before padding: the loop assumes Index values arrive in ascending
		// order.
		buildings.Sort();
		int index = 0;
		foreach(BuildingContext building in buildings)
		{
			// Fills gaps with invisible slots so each building sits at the position of its Index,
			// e.g. indices 0 and 3 give building, dummy, dummy, building.
			while(building.Index > index)
			{
				AddDummy();
				index++;
			}
			
			var view = Instantiate(buildPrefab);
			view.BindWith(building);
			building.SubscribeView(this);
			
			foreach(ResourceContext res in GameContext.Current.ResourcesContext.Resources)
				res.SubscribeView(view);
			foreach(TechContext tech in GameContext.Current.Techs.Values)
				tech.SubscribeView(view);
			foreach(BuildingContext b in GameContext.Current.Buildings.Values)
				b.SubscribeView(view);
			
			view.transform.SetParent(Content.transform);
			view.transform.localScale = Vector3.one;
			
			view.Tooltip = Tooltip;
			index++;
		}
		
		foreach(ResourceContext res in GameContext.Current.ResourcesContext.Resources)
			res.SubscribeView (this);
		foreach(TechContext tech in GameContext.Current.Techs.Values)
			tech.SubscribeView(this);
		foreach(BuildingContext building in GameContext.Current.Buildings.Values)
			building.SubscribeView(this);
		
		Tooltip.HideImmediately();
		UpdateButtons();
		MarkDirty();
	}
	
	void AddDummy()
	{
		var dummy = new GameObject("dummy");
		var image = dummy.AddComponent<Image>();
		// Fully transparent, so the slot takes up space but shows nothing.
		image.color = new Color(0, 0, 0, 0);
		
		dummy.transform.SetParent(Content.transform);
		dummy.transform.localScale = Vector3.one;
	}
	
	public void LookTo()
	{
		if(SelectedBuilding == null)
			return;

		// Pans to the building's first cell.
		var cell = GameContext.Current.FindCell(SelectedBuilding.Cells[0]);
		MapDragController.Instance.LookToAsync(cell, 1.0f);
		
		Hide();
	}

	internal void Hide()
	{
		buildingCanvas.gameObject.SetActive(false);
	}
	
	void UpdateButtons()
	{
		if(SelectedBuilding == null)
		{
			BuildButton.interactable = false;
			LookToButton.interactable = false;
			return;
		}

		// Disabled when the map button is locked and that cell belongs to the Egypt cell set.
		if(GameContext.Current.UIState.MapButtonLocked && GameContext.Current.Egypt.Cells.ContainsKey(SelectedBuilding.Cells[0]))
		{
			LookToButton.interactable = false;
		}
		else
		{
			LookToButton.interactable = true;
		}
		
		// Buildable shows "build"; under construction keeps the button active but turns it into
		// "cancel"; anything else disables it.
		if(SelectedBuilding.CanBeBuilded)
		{
			BuildButton.interactable = true;
			BuildButton.GetComponentInChildren<LocalizeText>().Key = "ui_build_button";
		}
		else if (SelectedBuilding.IsOnProgress)
		{
			BuildButton.interactable = true;
			BuildButton.GetComponentInChildren<LocalizeText>().Key = "ui_build_cancel";
		}
		else
		{
			BuildButton.interactable = false;
			BuildButton.GetComponentInChildren<LocalizeText>().Key = "ui_build_button";
		}
	}
	
	public void Show()
	{
		// Lets the previously selected building's subscribers refresh before the selection is
		// dropped.
		if(SelectedBuilding != null)
			SelectedBuilding.NotifySubscribers();
		
		SelectedBuilding = null;
		buildingCanvas.gameObject.SetActive(true);
		
		ScrollToActual();
		
		UpdateButtons();
	}
	
	void ScrollToActual()
	{
		// The badge is active only when at least one building can be built, so there is then
		// nothing to scroll to.
		if(!AvailableBuildLabel.gameObject.activeSelf)
			return;
		
		var building = buildings.Find(c=>!c.Builded && c.CanBeBuilded);
		if(building == null)
			return;
		
		// Puts the target two columns from the left edge: X = 5 gives 3 * -326 = -978, and X = 1
		// gives +326, which the clamp below turns into 0.
		var index = building.X - 2;
		
		float pos = index * -ElementWidth;
		
		var width = Content.transform.parent.parent.GetComponent<RectTransform>().rect.width;
		var fullWidth = Content.GetComponent<RectTransform>().rect.width;
		// The offset is kept between 0 and minus the overflow, e.g. content 3000 wide in a 1200
		// view allows down to -1800.
		var max = Mathf.Max(0, fullWidth - width);
		pos = Mathf.Max(Mathf.Min(pos, 0), -max);
		
		StartCoroutine(ScrollToActualCoroutine(pos));
	}
	
	private IEnumerator ScrollToActualCoroutine(float position)
	{
		float scroll_speed = GlobalConfig.Instance.DialogScrollSpeed;
		var rt = Content.GetComponent<RectTransform>();
		// Each frame moves at most scroll_speed * deltaTime toward the target; the last step is
		// clamped to the exact remaining distance, so the loop ends.
		while(rt.localPosition.x != position)
		{
			var delta = rt.localPosition.x - position;
			if(rt.localPosition.x - position < 0)
			{
				delta = Mathf.Max(-scroll_speed * Time.deltaTime, delta);
			}
			else
			{
				delta = Mathf.Min(scroll_speed * Time.deltaTime, delta);
			}
			rt.localPosition = new Vector3(rt.localPosition.x - delta, 0);
			yield return null;
		}
	}
	
	public void Build()
	{
		// A second press while under construction cancels instead and leaves the dialog open.
		if(SelectedBuilding.IsOnProgress)
		{
			SelectedBuilding.Cancel();
			UpdateButtons();
			return;
		}
		// A failed Build keeps the dialog open; success closes it.
		if(!SelectedBuilding.Build())
			return;

		buildingCanvas.gameObject.SetActive(false);
	}

	protected override void UpdateState ()
	{
		if(GameContext.Current.UIState.BuildingsButtonLocked)
		{
			AvailableBuildLabel.gameObject.SetActive(false);
		}
		else
		{
			var itemsCount = 0;
			foreach(BuildingContext building in GameContext.Current.Buildings.Values)
				if(building.CanBeBuilded)
					itemsCount ++;
			
			AvailableBuildLabel.gameObject.SetActive(itemsCount > 0);
			AvailableBuildLabel.text = itemsCount.ToString();
		}
	}

	internal void Select(BuildingContext buildingContext)
	{
		if(SelectedBuilding != null)
			SelectedBuilding.NotifySubscribers();

		SelectedBuilding = buildingContext;
		UpdateButtons();
	}

	public void ShowInQueue()
	{
		// Queued through DialogCoroutine, which can use IsActive to know when the dialog has
		// closed.
		DialogCoroutine.Run(this);
	}

	public bool IsActive()
	{
		return buildingCanvas.gameObject.activeSelf;
	}
}
