using UnityEngine;

/// <summary>
/// После создания задания Конец игры запускается событие завершения игры
/// </summary>
public class GameoverEffect : Effect
{
	public GameoverEffect()
	{
	}

	protected override void ResolveEffect()
	{
        // Starts the general game-over event with no target cell.
        GameContext.Current.RunEvent("GeneralGameoverEnd", null);
    }
}
