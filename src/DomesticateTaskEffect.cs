/*
 * Turns an animal task that already exists in the source cell into a permanent, domesticated,
 * city-bound task that improvements cannot cancel. It charges a food cost, sets achievements, adds
 * an authority price modifier and posts a notification. The task is looked up by name in the
 * source cell, and a missing task only produces an error log.
 */
using System.Collections.Generic;

/// <summary>
/// После выполнения задания, задание "приручить" становится свойстом клетки.
/// Клетка начинает приносить прибыль в зависимости от типа животного.
/// </summary>
public class DomesticateTaskEffect : Effect
{
    private readonly string _taskName;
    private readonly string _removeTaskName;
    private readonly string _iconId;
    private readonly float _cultureModifier;
    private readonly float _foodCost;

    /// <summary>
    /// domesticatedBonus is accepted here, but no field keeps it.
    /// </summary>
    public DomesticateTaskEffect(string taskName, float domesticatedBonus, string iconId, float cultureModifier, float foodCost)
    {
        _taskName = taskName;
        _iconId = iconId;
        _cultureModifier = cultureModifier;
        _foodCost = foodCost;
    }

    protected override void ResolveEffect()
    {
        // Food is deducted before the lookup below, so it is spent even when the named task is not
        // found.
        GameContext.Current.ResourcesContext["food"].Count -= _foodCost;

        //сделать animalTask круглосуточным
        var animal = Source.Cell.FindTask(_taskName);
        if (animal != null)
        {
            animal.ChangeCharacteristic(CharacteristicType.Domesticated, 100f);
            //анимал таск не нужно сносить никаким способом
            animal.CancelableByImprovement = false;

            animal.ChangeCharacteristic(CharacteristicType.CityBinded, 100f);
            animal.Endless = true;

            if (_taskName == "task_hyenas_name")
            {
                // For hyenas only, the task's list of modifier source type ids is emptied before
                // the authority modifier below is added.
                animal.ModifierModifiers.SourceTypeIds.Clear();
            }

            if (_taskName == "task_hyenas_name" ||
                _taskName == "task_lion_name" ||
                _taskName == "task_crocodile_name")
            {
                SteamWrapper.SetAchievement("STNDRT_CARNIVORE");
            }

            if (AnimalsTaskTemplateHelper.CountDomesticatedAnimals(Source.Cell) >= 3)
            {
                SteamWrapper.SetAchievement("STNDRT_WEALTH");
            }

            // The authority modifier's AddModifier is the cultureModifier given to the
            // constructor, passed together with a one-element list holding "cells".
            animal.AddModifierModifiers(new Dictionary<string, TaskPriceModifiers>
            {
                {"authority", new TaskPriceModifiers {AddModifier = _cultureModifier}}
            }, new List<string> {"cells"});
        }
        else
        {
            UnityEngine.Debug.LogError("Failed to domesticate task with name: " + _taskName);
        }

        var notificationText = LocalizationManager.Get("task_animal_relation_domesticated_notification_text",
                                                       LocalizationManager.Get(_taskName));
        // The notification and the subscriber refresh run even when the task was not found.
        UserInterfaceProvider.AddNotification(Source.Cell, _iconId, "menu_green", string.Empty,
                                              notificationText);
        GameContext.Current.NotifySubscribers();
    }

    /// <summary>
    /// Repeats only the characteristic and flag changes from ResolveEffect. It charges no food,
    /// sets no achievements, adds no modifier and posts no notification, so applying it again does
    /// not pay the cost twice.
    /// </summary>
    public override void RestoreEffect()
    {
        var animal = Source.Cell.FindTask(_taskName);
        if (animal != null)
        {
            animal.ChangeCharacteristic(CharacteristicType.Domesticated, 100f);
            //анимал таск не нужно сносить никаким способом
            animal.CancelableByImprovement = false;
            animal.ChangeCharacteristic(CharacteristicType.CityBinded, 100f);
            animal.Endless = true;
        }
        else
        {
            UnityEngine.Debug.LogError("Failed to domesticate task with name: " + _taskName);
        }
    }
}
