using UnityEngine;

/// <summary>
/// Drags a worker card from one holder to another: the card is taken on press and given where the
/// pointer is released, to the cell there or else back to the deck. The map does not drag
/// meanwhile.
/// </summary>
public class CardController : MonoBehaviour
{
    public static CardController Instance;

    public bool StartMove { get; private set; }

    private ICardHolder _from;

    private void Awake()
    {
        Instance = this;
    }

    public void OnStartMoving(ICardHolder from)
    {
        _from = from;
        StartMove = true;
        MapDragController.Instance.disableDrag = true;
    }

    /// <summary>
    /// A double click on a cell sends it a free worker from the deck.
    /// </summary>
    public void OnDoubleClick()
    {
        CellView cell = CellUnderPointer();
        if (cell != null)
            FindObjectOfType<PopulationViewController>().MoveWorker(FindObjectOfType<CardBoxView>(), cell);
    }

    private void Update()
    {
        if (!StartMove || Input.GetMouseButton(0))
            return;
        StartMove = false;
        MapDragController.Instance.disableDrag = false;
        PopulationViewController population = FindObjectOfType<PopulationViewController>();
        // The deck, hidden while no worker is free; let go where it shows, the card goes back to it, whatever cell the
        // map shows behind the deck.
        CardBoxView deck = population.FixedWorkerCards.GetComponent<CardBoxView>();
        ICardHolder to = RectTransformUtility.RectangleContainsScreenPoint((RectTransform)deck.transform, Input.mousePosition, null) ? null : CellUnderPointer();
        if (to == null)
            to = deck;
        population.MoveWorker(_from, to);
        _from = null;
    }

    private static CellView CellUnderPointer()
    {
        CellContext cell = MapDragController.Instance.CellAt(Input.mousePosition);
        return cell == null ? null : MapViewController.GetCurrent().cells.Find(v => v.GetContext() == cell);
    }
}
