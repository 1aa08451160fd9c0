/// <summary>
/// Создает задание карантина на оставшееся время текущего задания.
/// </summary>
public class QuarantineDiseaseEffect : Effect
{
	public QuarantineDiseaseEffect()
	{
	}

	protected override void ResolveEffect()
	{
		UnityEngine.Debug.LogError("Quarantine Disease effect");

		GameContext.Current.NotifySubscribers();

		TaskTemplate.CreateTaskFrom<QuarantineDiseaseTaskTemplate>(Source.Cell, task =>
		{
			// Quarantine lasts for the work left on the current task: complexity 5 with progress 3
			// gives 2 turns.
			task.Complexity = Source.Task.Complexity - Source.Task.Progress;
		});
	}
}
