/*
 * Drives the technology tree dialog, showing a grid of techs through a pool of fifteen recycled
 * card views and handling selection, research and the dialog buttons. Start puts the sorted techs
 * into a column-by-row map, creates and binds the pool, and links each column's head card to its
 * two lower cards. OnScroll and the scroll coroutine then call UpdateVisible, which moves columns
 * that have gone off screen to the opposite end and rebinds them to the next map column. Select
 * stores SelectedTech and SelectedTechView, which ExploreSelected and ShowInfoSelected act on.
 * Researching deducts prices and raises cost modifiers. UpdateState keeps a label counting the
 * techs that can be researched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class TechController : ContextView, IDialog
{
	[SerializeField]
	private Camera					GuiCamera;
	[SerializeField]
	private Canvas					techCanvas;
	[SerializeField]
	private GameObject				Content;
	private Transform				ContentTrans;
	private RectTransform			ContentRectTrans;
	[SerializeField]
	private TechView				TechViewPrefab;
	[SerializeField]
	private Sprite					Dummy;	
	[SerializeField]
	private TooltipView				Tooltip;
	private RectTransform			_tooltipRectTransform;
	[SerializeField]
	private CanvasScaler			TooltipCanvasScaler;
	public TechContext				SelectedTech;
	public TechView					SelectedTechView;
	public TextWithBg				AvailableTechLabel;
	public ButtonWithTooltip		ResearchButton;
	public ButtonWithTooltip		DetailsButton;
	public ButtonWithTooltip		CloseButton;
	public ScrollRect				TechScrollRect;
	private RectTransform			_techScrollRectTransf;
	/// <summary>
	/// Kept in sorted order, which sets the initial card binding and which tech ScrollToActual
	/// finds first.
	/// </summary>
	private List<TechContext>		techs;
	/// <summary>
	/// Width of one column in content units; the content width and every column position are
	/// multiples of it.
	/// </summary>
	private const int				ElementWidth = 512;
	private const int				ElementHeight = 256;
	private const float				TechCostModifierSelf = 1.3f;
	private const float				TechCostModifierOthers = 1.1f;
	/// <summary>
	/// Size of the card pool: fifteen cards make five columns of three rows.
	/// </summary>
	private const int				TechViewCount = 15;

	/// <summary>
	/// Keyed by the card GameObject's instance ID, so a child found by sibling index can be mapped
	/// back to its TechView.
	/// </summary>
	private Dictionary<int, TechView> _techViews = new Dictionary<int, TechView>(TechViewCount);
	public static TechController Instance;
	/// <summary>
	/// Indexed [X - 1, Y - 1], because tech X and Y start at 1, with three rows per column.
	/// </summary>
	private TechContext[,]			_techCtxMap;
	private string					_maxTechId;
	private string					_minTechId;
	/// <summary>
	/// Head cards of the leftmost and rightmost pooled columns; each head carries the other two
	/// cards of its column in Neighbors.
	/// </summary>
	private TechView				_firstTech;
	private TechView				_lastTech;
	private int						_maxTechX;
	private Vector3[]				_corners = new Vector3[4];
	private float					_lastScrollValue;
	private bool					_scrollingToRight;
	private TechView[]				_techesToSwap = new TechView[3];

	private void Awake()
	{
		Instance = this;
		_tooltipRectTransform = Tooltip.GetComponent<RectTransform>();
		ContentTrans = Content.transform;
		ContentRectTrans = Content.GetComponent<RectTransform>();
		_techScrollRectTransf = TechScrollRect.GetComponent<RectTransform>();
	}

	private void Start()
	{
		Content.DeleteAllChildren();
		TechScrollRect.onValueChanged.AddListener(OnScroll);
		_lastScrollValue = TechScrollRect.horizontalNormalizedPosition;

		techs = (new List<TechContext>(GameContext.Current.Techs.Values));
		techs.Sort();
		// Assumes full columns of three: for example, 24 techs give 8 columns and a content width
		// of 8 * 512 = 4096.
		_maxTechX = techs.Count / 3;
		_techCtxMap = new TechContext[_maxTechX, 3];
		ContentRectTrans.sizeDelta = new Vector2(_maxTechX * ElementWidth, 768);

		int maxTechX = 0;
		int minTechX = Int32.MaxValue;
		foreach (var tech in techs)
		{
			if ((tech.X > maxTechX) && (tech.Y == 1))
			{
				maxTechX  = tech.X;
				_maxTechId = tech.ID;
			}
			if ((tech.X < minTechX) && (tech.Y == 1))
			{
				minTechX  = tech.X;
				_minTechId = tech.ID;
			}
			_techCtxMap[tech.X - 1, tech.Y - 1] = tech;
		}

		List<TechView> classTechs = new List<TechView>(TechViewCount);
		GameContext gctx = GameContext.Current;
		for (int i = 0; i < TechViewCount; ++i)
		{
			TechView tv = Instantiate<TechView>(TechViewPrefab, ContentTrans);
			tv.TechController = this;
			tv.ParentScrollRect = TechScrollRect;
			TechContext tctx = techs[i];
						   
			tv.BindWith(tctx);
			tctx.SubscribeView(this);
			foreach (var rctx in gctx.ResourcesContext.Resources)
				rctx.SubscribeView(tv);
			tv.transform.localScale = Vector3.one;

			tv.Tooltip = Tooltip;
			tv.TooltipCanvasScaler = TooltipCanvasScaler;
			tv.TooltipRectTransform = _tooltipRectTransform;
			_techViews.Add(tv.gameObject.GetInstanceID(), tv);

			// Card 0 heads the first column, and card 12 (TechViewCount - 3) heads the fifth and
			// last pooled column.
			if (i == 0)
				_firstTech = tv;

			if (i == TechViewCount - 3)
				_lastTech = tv;
			
			classTechs.Add(tv);
		}
		// Cards are grouped by creation index, so card i heads a column and cards i + 1 and i + 2
		// become its Neighbors, which travel with it when it is recycled. This matches screen
		// columns only if the sort keeps each column's three techs together.
		for (int i = 0; i < TechViewCount; ++i)
		{
			if ((i % 3) != 0)
				continue;

			TechView tv = classTechs[i];

			if (tv.Neighbors[0] == null)
			{
				tv.Neighbors[0] = classTechs[i + 1];
				tv.Neighbors[1] = classTechs[i + 2];
			}
		}
		foreach (var rctx in gctx.ResourcesContext.Resources)
			rctx.SubscribeView(this);
		ResearchButton.TooltipText = LocalizationManager.Get("ui_explore_tech_button_tooltip");
		DetailsButton.TooltipText  = LocalizationManager.Get("ui_details_tech_button_tooltip");
		CloseButton.TooltipText    = LocalizationManager.Get("ui_close_button_tooltip");
		// In this mode, details stay unavailable; UpdateButtons also blocks the button under the
		// same flag.
		if (Global.GameParamSelected("mode_ufo"))
		{
			DetailsButton.TooltipText = LocalizationManager.Get("ui_details_tech_alternative_button_tooltip");
			DetailsButton.Interactable = false;
		}
		Tooltip.HideImmediately();
		UpdateButtons();
		MarkDirty();
	}

	private void OnScroll(Vector2 value)
	{
		// A rising normalized position means the content is moving toward its right end, so the
		// left column is the one to recycle.
		_scrollingToRight = TechScrollRect.horizontalNormalizedPosition > _lastScrollValue;
		_lastScrollValue = TechScrollRect.horizontalNormalizedPosition;

		UpdateVisible();
	}

	private void UpdateVisible()
	{
		// Scrolling right recycles the left column while it is off screen; scrolling left recycles
		// the right one. A jump of several columns recycles as many, till an end of the tree.
		while (_scrollingToRight && !IsRectVisible(_firstTech) && MoveTechViewToEdge(_firstTech)) { }

		while (!_scrollingToRight && !IsRectVisible(_lastTech) && MoveTechViewToEdge(_lastTech)) { }
	}

	/// <summary>
	/// A card counts as visible if any of its four world corners lands inside the scroll rect on
	/// screen, so a partly shown card is never recycled.
	/// </summary>
	private bool IsRectVisible(TechView tech)
	{
		tech.RectTransformCache.GetWorldCorners(_corners);
		for (int i = 0; i < 4; ++i)
			if (RectTransformUtility.RectangleContainsScreenPoint(_techScrollRectTransf, RectTransformUtility.WorldToScreenPoint(GuiCamera, _corners[i]), GuiCamera))
				return true;
		return false;
	}

	/// <summary>
	/// Moves the three cards of the column headed by techView to the other end and rebinds them.
	/// moveBefore is true when techView is child 0, meaning the leftmost column, which goes to the
	/// right end; any other head goes to the left end. It returns whether a move happened.
	/// </summary>
	private bool MoveTechViewToEdge(TechView techView)
	{
		int siblingIndex = techView.RectTransformCache.GetSiblingIndex();
		bool moveBefore = siblingIndex == 0;

		_techesToSwap[0] = techView;
		_techesToSwap[1] = techView.Neighbors[0];
		_techesToSwap[2] = techView.Neighbors[1];

		// Map column for the rebind: with _lastTech at X = 5, the left column takes map column 5
		// (tech X 6); with _firstTech at X = 3, the right column takes map column 1 (tech X 2).
		int siblingPos = moveBefore ? _lastTech.GetContext().X : _firstTech.GetContext().X - 2;
		// At either end of the tree there is no column to bind, so the cards stay put and false is
		// returned.
		if (siblingPos < 0 || siblingPos >= _maxTechX)
			return false;
		for (int i = 0; i < 3; ++i)
		{
			_techesToSwap[i].Unsubscribe();
			_techesToSwap[i].BindWith(_techCtxMap[siblingPos, i]);
		}
		// Appending in order 0, 1, 2 keeps the head first in its trio of siblings, which the
		// GetChild lookups below depend on.
		if (moveBefore)
		{
			float xPos = _lastTech.RectTransformCache.anchoredPosition.x;
			for (int i = 0; i < 3; ++i)
			{
				_techesToSwap[i].RectTransformCache.SetAsLastSibling();
				Vector2 anchoredPosition = _techesToSwap[i].RectTransformCache.anchoredPosition;
				anchoredPosition.x = xPos + ElementWidth;
				_techesToSwap[i].RectTransformCache.anchoredPosition = anchoredPosition;
			}
			_lastTech = techView;
			// After the move, child 0 is the head of the new leftmost column.
			_firstTech = _techViews[ContentTrans.GetChild(0).gameObject.GetInstanceID()];
		}
		else
		{
			float xPos = _firstTech.RectTransformCache.anchoredPosition.x;
			// Inserting in reverse with SetAsFirstSibling leaves the siblings ordered head,
			// neighbor 0, neighbor 1.
			for (int i = 2; i >= 0; --i)
			{
				_techesToSwap[i].RectTransformCache.SetAsFirstSibling();
				Vector2 anchoredPosition = _techesToSwap[i].RectTransformCache.anchoredPosition;
				anchoredPosition.x = xPos - ElementWidth;
				_techesToSwap[i].RectTransformCache.anchoredPosition = anchoredPosition;
			}

			_firstTech = techView;
			// The last three children form the rightmost column, so childCount - 3 is its head.
			_lastTech = _techViews[ContentTrans.GetChild(ContentTrans.childCount - 3).gameObject.GetInstanceID()];
		}
		return true;
	}

	public void Hide()
	{
		techCanvas.gameObject.SetActive(false);
		this.ResearchButton.tooltip.HideImmediately();
		this.DetailsButton.tooltip.HideImmediately();
		this.CloseButton.tooltip.HideImmediately();
		// Clears the shared flag that Show sets.
		EventDialogController.isDialogShown = false;
	}

	private bool _myFirstTime = true;

	public void Show()
	{
		this.techCanvas.gameObject.SetActive(true);
		if (this.SelectedTechView != null)
		{
			this.SelectedTechView.Deselect();
		}
		// Only the first Show jumps to the next researchable tech; later openings keep the user's
		// scroll position.
		if (_myFirstTime)
		{
			ScrollToActual();
			_myFirstTime = false;
		}
		UpdateVisible();
		EventDialogController.isDialogShown = true;
	}

	private void ScrollToActual()
	{
		// Takes the first tech in sorted order that is unexplored but can be explored; if there is
		// none, nothing scrolls.
		TechContext actual = techs.Find(c => !c.Explored && c.CanBeExplored);
		if (actual == null)
			return;

		// For example, X = 4 gives -1024, shifting the content two column widths to the left.
		int posX = actual.X - 2;
		float xPos = posX * -ElementWidth;
		StartCoroutine(ScrollToActualCoroutine(xPos, GlobalConfig.Instance.DialogScrollSpeed));
	}

	/// <summary>
	/// Moves the content's localPosition directly. t rises by deltaTime * 2 each frame, so the move
	/// lasts about half a second. A smaller target x moves the content left and reveals columns on
	/// the right, so the recycle direction is set from it.
	/// </summary>
	private IEnumerator ScrollToActualCoroutine(float position, float scroll_speed)
	{
		RectTransform rt = ContentRectTrans;
		float scrollSpeed = 2f;
		Vector3 from = rt.localPosition;
		Vector3 to = new Vector3(position, from.y);
		_scrollingToRight = to.x < from.x;
		float t = 0f;

		while (t <= 1f)
		{
			rt.localPosition = Vector3.Lerp(from, to, t);
			yield return null;
			// Recycles cards every frame so the pool keeps up with the animated content.
			UpdateVisible();
			t += Time.deltaTime * scrollSpeed;
		}
		// The last Lerp can stop short of t = 1, so the final position is set exactly.
		rt.localPosition = to;
	}

	#region IDialog
	public void ShowInQueue()
	{
		EffectIconAreaViewGui.HideAllTooltips();
		DialogCoroutine.Run(this);
	}

	#endregion

	public void Select(TechView techView)
	{
		// Notifies the previous tech's subscribers before the reference is replaced.
		if (this.SelectedTech != null)
			this.SelectedTech.NotifySubscribers();

		if (this.SelectedTechView != null)
			this.SelectedTechView.Deselect();
		
		this.SelectedTech = techView.GetContext();
		this.SelectedTechView = techView;
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		DetailsButton.Interactable = (this.SelectedTech != null) && this.SelectedTech.Explored && !Global.GameParamSelected("mode_ufo");
		ResearchButton.Interactable = (this.SelectedTech != null) && this.SelectedTech.CanBeExplored;
	}

	public void ExploreSelected()
	{
		if (this.SelectedTech == null)
			return;

		if (!this.SelectedTech.CanBeExplored)
			return;

		if (this.SelectedTech.Explored)
			return;

		if (this.SelectedTechView != null) 
			this.SelectedTechView.Deselect();

		StartCoroutine(ExploreTech());
		
	}

	private IEnumerator ExploreTech()
	{
		// Explored is set before the wait, so a repeated ExploreSelected during it returns at the
		// Explored check and the prices are deducted only once.
		SelectedTech.Explored = true;
		SelectedTechView.PlayExploringAnimation();
		SoundController.Instance.PlayImmediately("ui_tech_buy");
		yield return new WaitForSeconds(0.1f);

		foreach(var kv in SelectedTech.Prices)
			GameContext.Current.ResourcesContext[kv.Key].Count -= kv.Value;

		// Levelled techs compound: the researched one goes from 1.0 to 1.3, and every other
		// levelled tech goes from 1.0 to 1.1.
		if (SelectedTech.Level > 0)
		{
			SelectedTech.CostModifier *= TechCostModifierSelf;
			var techsWithLevel = GameContext.Current.Techs.Values.Where(x => x.Level > 0).ToList();
			techsWithLevel.Remove(SelectedTech);

			foreach (var technology in techsWithLevel)
				technology.CostModifier *= TechCostModifierOthers;
		}
		
		UpdateButtons();
		// Moves the view on to the next tech that can now be researched.
		ScrollToActual();
		yield return null;
	}

	public void ShowInfoSelected()
	{
		if (this.SelectedTech == null)
			return;

		if (!this.SelectedTech.Explored)
			return;

		this.Hide();
		this.SelectedTech.ShowInfo();
	}

	protected override void UpdateState()
	{
		// A locked tech button hides the counter whatever the number of available techs.
		if (GameContext.Current.UIState.TechsButtonLocked)
		{
			AvailableTechLabel.gameObject.SetActive(false);
			return;
		}

		int techsAvailable = 0;
		foreach (var tech in GameContext.Current.Techs.Values)
		{
			if (tech.CanBeExplored)
				techsAvailable++;
		}
		this.AvailableTechLabel.gameObject.SetActive(techsAvailable > 0);
		this.AvailableTechLabel.text = techsAvailable.ToString();
	}
	public bool IsActive()
	{
		return this.techCanvas.gameObject.activeSelf;
	}

	public void ScrollToEdge(bool lastElement)
	{
		// Targets the rightmost or leftmost column, then clamps to the scrollable range. With 8
		// columns (4096) in a 2048-wide viewport, diff is 2048: the last column (X = 8) gives
		// -3072, clamped to -2048, and the first (X = 1) gives 512, clamped to 0.
		int edgeColumn = 0;
		if (lastElement)
		{
			edgeColumn = techs.Max(c => c.X);
		}
		else
		{
			edgeColumn = techs.Min(c => c.X);
		}

		TechContext actual = techs.FirstOrDefault(c => c.X == edgeColumn);
		if (actual == null)
			return;

		int posX = actual.X - 2;
		float xPos = posX * -ElementWidth;

		//Меняем позицию с учётом границ
		float width = Content.transform.parent.parent.GetComponent<RectTransform>().rect.width;	//Размер области, где происходит клиппинг
		float lenth = Content.GetComponent<RectTransform>().rect.width;	//Размер полного списка с учётом скролла
		float diff = Mathf.Max(lenth - width, 0);	//Раница между ними

		xPos = Mathf.Max(Mathf.Min(xPos, 0), -diff);

		StartCoroutine(ScrollToActualCoroutine(xPos, GlobalConfig.Instance.DialogScrollSpeed * 0.1f));
	}
}
