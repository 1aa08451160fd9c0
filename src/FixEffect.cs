/// <summary>
/// Создает задание "заткнуть течь" длительностью N ходов
/// </summary>
public class FixEffect : Effect
{
    private readonly int _turnCount;

    public FixEffect(int turnCount)
    {
        _turnCount = turnCount;
    }

    protected override void ResolveEffect()
    {
        UnityEngine.Debug.LogError("Fix effect");

        TaskTemplate.CreateTaskFrom<FixTaskTemplate>(Source.Cell, task =>
        {
            // Duration is the configured turn count, replacing the template's own.
            task.Complexity = _turnCount;
        });
    }
}
