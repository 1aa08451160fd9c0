/// <summary>
/// Holds a task's name and an improvement-cancel warning with its parameters.
/// </summary>
public class TaskAssets
{
    public string Name;
    public string ImprovementCancelableWarning;
    public string[] ImprovementCancelableWarningParams;
}
