/// <summary>
/// A view of one context of type T. Binding stores the context, unsubscribes from the previous one
/// and runs InitState before the first refresh.
/// </summary>
public abstract class ContextView<T> : ContextView where T : class, IContext
{
  private T _context;

  public T GetContext()
  {
    return _context;
  }

  public override void BindWith(IContext context)
  {
    if (_context != null)
      _context.UnsubscribeView(this);
    _context = (T) context;
    InitState();
    base.BindWith(context);
  }

  protected virtual void InitState()
  {
  }
}
