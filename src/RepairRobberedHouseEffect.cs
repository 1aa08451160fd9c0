using System.Collections.Generic;

/// <summary>
/// После окончательной обработки заданий, назначенных на ограбленные дома - они перестают отнимать у клетки производительность.
/// </summary>
public class RepairRobberedHouseEffect : Effect
{
    // id улучшения, которое становится ограбленным
    private readonly string _improvementId;

    // название постройки для отображения сообщений
    private readonly string _buildingName;

    // ресурсы, которое нужно заплатить для ремонта ограбленного дома.
    // Строка - ключ ресурса, флоат - кол-во ресурса
    private readonly Dictionary<string, float> _repairCosts;

    // вид грабежа
    private readonly int _robberedItemType;

    // время, за которое необходимо отремонтировать ограбленное здание
    private readonly int _repairTime;

    public RepairRobberedHouseEffect(string improvementId, string buildingName, Dictionary<string, float> repairCosts,
                                     int robberedItemType, int repairTime)
    {
        _improvementId = improvementId;
        _buildingName = buildingName;
        _repairCosts = repairCosts;
        _robberedItemType = robberedItemType;
        _repairTime = repairTime;
    }

    protected override void ResolveEffect()
    {
        // The repair time is not passed to the template; it is set as complexity below.
        RepairRobberedHouseTaskTemplate repairTask = new RepairRobberedHouseTaskTemplate(_improvementId, _buildingName, _repairCosts, _robberedItemType);
        // The repair task is created first and cell productivity is recalculated only afterwards,
        // so the new task is counted.
        TaskTemplate.CreateTaskFrom(repairTask, Source.Cell, task =>
                                                             {
                                                                 // определяем скорость ремонта ограбленного дома
                                                                 task.Complexity = _repairTime;

                                                                 // с SourceTypeId прибавки от множителей не суммируются
                                                                 task.SourceTypeId = "repair";

                                                                 // добавляем траты за ремонт ограбленного дома
                                                                 foreach (KeyValuePair<string, float> cost in _repairCosts)
                                                                 {
                                                                     // Costs are stored as negative prices, so a cost of
                                                                     // 5 becomes -5 per the task's price rules.
                                                                     task.Prices.Add(cost.Key, - cost.Value);
                                                                 }
                                                             });
        // отнимаем у клетки производительность до проведения ремонта
        Source.Cell.UpdateProductivity();
    }
}
