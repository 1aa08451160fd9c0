/// <summary>
/// A dialog that can be shown and asked whether it is active.
/// </summary>
public interface IDialog
{
	void Show();
	bool IsActive();
}
