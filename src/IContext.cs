/// <summary>
/// A context that views subscribe to, optionally under tags, and that notifies all or only tagged
/// subscribers.
/// </summary>
public interface IContext
{
	void SubscribeView(IContextView _view);
	void SubscribeView(IContextView _view, params string[] tags);

	void UnsubscribeView(IContextView _view);
	void NotifySubscribers();
	void NotifySubscribers(params string[] tags);
	void OnDependencyChanded();
}
