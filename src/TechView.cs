/*
 * Shows one tech as a card in a scrolling tree. InitState places the card once from its grid
 * position, and UpdateState redraws its icon, colour, name and selection from the TechContext. The
 * controller, scroll rect and tooltip fields are not serialized, so they must be assigned before
 * the card is updated or clicked. A click tells the controller, then builds the tooltip from the
 * tech's prices and unexplored requirements, while drag events go on to the parent scroll rect so
 * dragging over a card still scrolls the tree.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A card of the tech tree, placed by the tech's column and row. A click selects it and shows its
/// tooltip; drags go on to the tree's scroll and hide the tooltip.
/// </summary>
public class TechView : ContextView<TechContext>, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Image Image;
    public Text Name;
    public Image Selection;
    public Material Grayscale;
    public Animator ExploringAnimator;

    [NonSerialized] public TechController TechController;
    [NonSerialized] public ScrollRect ParentScrollRect;
    [NonSerialized] public TooltipView Tooltip;
    [NonSerialized] public CanvasScaler TooltipCanvasScaler;
    [NonSerialized] public RectTransform TooltipRectTransform;

    /// <summary>
    /// The two cards below this one in its column, linked only for column heads.
    /// </summary>
    [NonSerialized] public TechView[] Neighbors = new TechView[2];

    private const float ColumnWidth = 512, RowHeight = 256;

    public RectTransform RectTransformCache => GetComponent<RectTransform>();

    public void Unsubscribe() => GetContext().UnsubscribeView(this);

    /// <summary>
    /// Column 1 and row 1 sit at the origin, X grows right and Y grows downward. For example, X=3
    /// and Y=2 gives (1024, -256).
    /// </summary>
    protected override void InitState() =>
        RectTransformCache.anchoredPosition = new Vector2((GetContext().X - 1) * ColumnWidth, (1 - GetContext().Y) * RowHeight);

    /// <summary>
    /// Explored techs are in full colour, the others in grayscale.
    /// </summary>
    protected override void UpdateState()
    {
        Image.sprite = TechCalsatroProvider.GetIcon(GetContext().ImageId);
        Image.material = GetContext().Explored ? null : Grayscale;
        Name.text = LocalizationManager.Get(GetContext().Name);
        // Only the card of the controller's selected tech keeps its selection frame on a redraw.
        Selection.gameObject.SetActive(GetContext() == TechController.SelectedTech);
    }

    public void Deselect()
    {
        Selection.gameObject.SetActive(false);
        Tooltip.HideImmediately();
    }

    public void PlayExploringAnimation() => ExploringAnimator.SetTrigger("Explored");

    public void OnPointerClick(PointerEventData eventData)
    {
        TechController.Select(this);
        Selection.gameObject.SetActive(true);
        var tech = GetContext();
        var sb = new StringBuilder();
        sb.AppendFormat("<color=blue>{0}</color>\n", LocalizationManager.Get(tech.Name));
        // An explored tech shows only its name and short description.
        if (!tech.Explored)
        {
            foreach (var price in tech.Prices)
            {
                var resource = GameContext.Current.ResourcesContext[price.Key];
                // The cost is rounded up for display, but the red check uses the exact value. For
                // example, 2.3 shows as 3 and is red while the stock is below 2.3.
                sb.AppendFormat(resource.Count >= price.Value ? " {0} <icon={1}/>" : " <color=red>{0}</color> <icon={1}/>", Mathf.CeilToInt(price.Value), resource.IconId);
            }
            // Ends the prices line, so that each unexplored requirement follows on a line of its
            // own.
            sb.AppendLine();
            foreach (var required in tech.Requirements)
                if (!required.Explored)
                    sb.AppendLine(LocalizationManager.Get("ui_tech_requirements", LocalizationManager.Get(required.Name)));
        }
        sb.Append(LocalizationManager.Get(tech.ShortDescription));
        Tooltip.text = sb.ToString();
        // The tooltip is moved onto this card before it is shown.
        TooltipRectTransform.position = RectTransformCache.position;
        Tooltip.ShowImmediately();
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // The tooltip is hidden first, so it does not stay in place while the tree scrolls beneath
        // it.
        Tooltip.HideImmediately();
        ParentScrollRect.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData) => ParentScrollRect.OnDrag(eventData);

    public void OnEndDrag(PointerEventData eventData) => ParentScrollRect.OnEndDrag(eventData);
}
