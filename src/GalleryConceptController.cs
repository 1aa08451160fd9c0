/*
 * Fills the gallery with one view per concept from the game model, sorted by column then row, and
 * keeps at most one view selected. The open and details buttons work only for an unlocked
 * selection. Open shows the matching wonder's concept image full screen; details fills a dialog
 * with the title, a fresco and a localized text. Disabling the object hides the tooltips and
 * clears the selection.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class GalleryConceptController : MonoBehaviour
{
	public GameObject Content;
	public GalleryConceptView GalleryConceptView;
	public TooltipView Tooltip;
	public ButtonWithTooltip OpenButton;
	public ButtonWithTooltip DetailsButton;
	public ButtonWithTooltip CloseButton;
	public FullScreenController ScreenController;
	public Text Header;
	public Image Fresco;
	public Text Message;
	public ButtonWithTooltip CloseConceptDialog;
	public GameObject ConceptDialog;
	
	/// <summary>
	/// Guards Initialize so the views are built once, on the first Start.
	/// </summary>
	private bool _initialized;
	private GalleryConceptView _selectedView;
	
	protected void Start()
	{
		if (!_initialized)
			Initialize();
	}

	protected void OnEnable()
	{
		OpenButton.TooltipText = LocalizationManager.Get("ui_gallery_button_show_tooltip");
		DetailsButton.TooltipText = LocalizationManager.Get("ui_details_tech_button_tooltip");
		CloseButton.TooltipText = LocalizationManager.Get("ui_close_button_tooltip");
		CloseConceptDialog.TooltipText = LocalizationManager.Get("ui_close_button_tooltip");
		UpdateButtons();
	}

	protected void OnDisable()
	{
		OpenButton.tooltip.HideImmediately();
		DetailsButton.tooltip.HideImmediately();
		CloseButton.tooltip.HideImmediately();
		if (_selectedView != null)
		{
			_selectedView.Selected = false;
			_selectedView = null;
		}
		Tooltip.HideImmediately();
	}

	private void Initialize()
	{
		Content.DeleteAllChildren();
		// LoadMapsAsync is true only around this model fetch and is reset right after it.
		GameModelProvider.LoadMapsAsync = true;
		var concepts = GameModelProvider.GetGameModel().GalleryConcepts;
		GameModelProvider.LoadMapsAsync = false;
		// Column comes first, then row, so (column 1, row 2) sorts before (column 2, row 0). The
		// list from the model is sorted in place.
		concepts.Sort((a, b) =>
		{
			int sub = a.Column.CompareTo(b.Column);
			return sub == 0 ? a.Row.CompareTo(b.Row) : sub;
		});
		foreach (var concept in concepts)
		{
			var context = new GalleryConceptContext(concept);
			var view = Instantiate(GalleryConceptView);
			view.BindWith(context);
			view.Tooltip = Tooltip;
			// Views report clicks through this callback rather than changing the selection
			// themselves.
			view.OnSelected = OnSelectConcept;
			view.transform.SetParent(Content.transform);
			view.transform.localScale = Vector3.one;
		}
		_initialized = true;
	}

	private void OnSelectConcept(GalleryConceptView target)
	{
		// Clicking the selected view again changes nothing; otherwise the old view is unselected
		// first.
		if (_selectedView == target) return;
		if (_selectedView == null)
			_selectedView = target;
		else
		{
			_selectedView.Selected = false;
			_selectedView = target;
		}
		_selectedView.Selected = true;
		UpdateButtons();
	}

	private void UpdateButtons()
	{
		// Both buttons need a selected concept that is unlocked.
		OpenButton.Interactable = _selectedView != null && _selectedView.GetContext().Unlocked;
		DetailsButton.Interactable = _selectedView != null && _selectedView.GetContext().Unlocked;
	}

	public void ShowConcept()
	{
		if (_selectedView == null) return;

		// A concept with no default wonder of the same Id shows nothing.
		var wonder = GameModelProvider.GetGameModel().DefaultWonders.FirstOrDefault(x => x.Id == _selectedView.GetContext().Id);
		if (wonder == null) return;
		var title = _selectedView.GetContext().Title;
		var year = LocalizationManager.Get("wonder_year", _selectedView.GetContext().Year);
		var text = LocalizationManager.Get("wonder_concept_title", title, LocalizationManager.Get("ed03_title"), year);
		// A null event shows the picture at once instead of through the dialog queue.
		ScreenController.Show(null, wonder.ConceptImageId, text, 0f, 0.8f, 50, _selectedView.GetContext().Color);
	}

	public void ShowDetails()
	{
		if (_selectedView == null) return;

		Header.text = _selectedView.GetContext().Title;

		Fresco.sprite = _selectedView.GetContext().Id == "Temple_Nyuserre" ? ConceptProvider.GetIcon("priests_offering_sun") : ConceptProvider.GetIcon("priests_offering_dead");
		string text;
		if (_selectedView.GetContext().Id == "Tomb_Menkaure")
		{
			text = LocalizationManager.Get("wonder_giza_tombs_text", 3f);
			// Only the first paragraph is kept, so "A\n\nB" gives "A"; a text without a blank line
			// stays whole.
			var values = text.Split(new [] { "\n\n" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (values.Length > 1)
				text = values[0];
		}
		else if (_selectedView.GetContext().Id == "Temple_Nyuserre")
		{
			text = LocalizationManager.Get("history_event_nyuserre_pharaoh_text", 0);
			var values = text.Split(new [] { "\n\n" }, System.StringSplitOptions.RemoveEmptyEntries);
			if (values.Length > 1)
				text = values[0];
		}
		else
		{
			// Other concepts read a key built from their Id.
			text = LocalizationManager.Get("wonder_completed_text_" + _selectedView.GetContext().Id, 1);
		}
		Message.text = $"<color=cyan>{text}</color>";
		ConceptDialog.SetActive(true);
	}
}
