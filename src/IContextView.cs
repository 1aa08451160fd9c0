/// <summary>
/// A view that can be bound to an IContext and marked dirty.
/// </summary>
public interface IContextView
{
	void BindWith(IContext context);
	void MarkDirty();
}
