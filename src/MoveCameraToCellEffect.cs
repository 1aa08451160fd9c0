/// <summary>
/// Asks the map drag controller to look at the cell given at construction, without awaiting the
/// asynchronous call.
/// </summary>
public class MoveCameraToCellEffect : Effect
{
    private readonly CellContext _target;

    public MoveCameraToCellEffect(CellContext target)
    {
        _target = target;
    }

    protected override void ResolveEffect()
    {
        MapDragController.Instance.LookToAsync(_target, 1f);
    }
}
