/// <summary>
/// После выполнения задания по поклонению животному каждый ход начисляется культура (подробнее см. в WorshipAnimalTemplate)
/// </summary>
public class WorshipTaskEffect : Effect
{
    private readonly string _taskName;
    private readonly string _animalNameKey;
    private readonly string _notificationIconId;
    private readonly string _worshipTaskName;
    private readonly bool _badAnimal;

    public WorshipTaskEffect(string taskName, string worshipTaskName, string animalNameKey, string notificationIconId, bool badAnimal = true)
    {
        _taskName = taskName;
        _worshipTaskName = worshipTaskName;
        _animalNameKey = animalNameKey;
        _notificationIconId = notificationIconId;
        _badAnimal = badAnimal;
    }

    protected override void ResolveEffect()
    {
        // The worship task is created in the source cell with the animal's keys and whether it is
        // a bad animal.
        var worshipAnimalTemplate = new WorshipAnimalTemplate(_worshipTaskName, _taskName, _animalNameKey, _notificationIconId, _badAnimal);
        TaskTemplate.CreateTaskFrom(worshipAnimalTemplate, Source.Cell, task =>
        {
            // задаем тип источника го, что данное задание будет использовать модификатор только от святых животных
            task.SourceTypeId = "sacred_animals";

            // A positive authority price, WorshipBonusPerTurn, is earned each turn.
            task.Prices.Add("authority", WorshipAnimalTemplate.WorshipBonusPerTurn);
        });

        GameContext.Current.NotifySubscribers();
    }
}
