/// <summary>
/// После выполнения задания "кормить зверя" используется 10 единиц еды и зверь привязывается к городу, в случае, если еды недостаточно - эффект не срабатывает
/// </summary>
public class FeedAnimalTaskEffect : Effect
{
    private readonly string _taskName;

    public FeedAnimalTaskEffect(string taskName)
    {
        _taskName = taskName;
    }

    protected override void ResolveEffect()
    {
        // At least 10 food is required; below that nothing is charged, the animal is not bound and
        // subscribers are not notified.
        if (GameContext.Current.ResourcesContext["food"].Count < 10f)
        {
            UnityEngine.Debug.LogError("Feed animal failed: not enough food");
            return;
        }

        // Food is taken before the lookup, so a missing task still costs 10.
        GameContext.Current.ResourcesContext["food"].Count -= 10f;

        var animal = Source.Cell.FindTask(_taskName);
        if(animal!=null)
        {
            animal.ChangeCharacteristic(CharacteristicType.CityBinded, 100f);
            animal.Endless = true;
        }
        else
        {
            UnityEngine.Debug.LogError("Failed to city bind task with name: " + _taskName);
        }

        GameContext.Current.NotifySubscribers();
    }
}
