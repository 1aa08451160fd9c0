/// <summary>
/// Contract for adding or removing a worker, each call returning a bool result.
/// </summary>
public interface ICardHolder
{
	bool AddWorker();
	bool RemoveWorker();
}
