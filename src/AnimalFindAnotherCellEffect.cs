/*
 * Moves an animal task from the source cell to the target cell: it creates a task of type T on the
 * target, copies the old task's characteristics and endless flag, and cancels the original.
 * Without a target the original task is only cancelled. In either case a notification may appear
 * when an icon is set and a relevant cell is explored.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;

public class AnimalFindAnotherCellEffect<T> : Effect where T : TaskTemplateSource, new ()
{
    private readonly string _taskName;
    private readonly string _iconId;
    private readonly string _backgroundId;
    private readonly string _animalNameKey;

    public AnimalFindAnotherCellEffect(string taskName, string iconId, string backgroundId, string animalNameKey)
    {
        _taskName = taskName;
        _iconId = iconId;
        _backgroundId = backgroundId;
        _animalNameKey = animalNameKey;
    }

    protected override void ResolveEffect()
    {
        if (Target == null)
        {
            Source.Cell.CancelTask(Source.Cell.FindTask(_taskName));

            if(!string.IsNullOrEmpty(_iconId) && Source.Cell.IsExplored)
                UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, LocalizationManager.Get("effect_animals_migration_failed_text", LocalizationManager.Get(_animalNameKey)));
            return;
        }

        var cell = Target.Cell;
        // The source task is captured before the callback runs, because the callback cancels it on
        // the source cell.
        var sourceTask = Source.Cell.FindTask(_taskName).Task;
        TaskTemplate.CreateTaskFrom<T>(cell, task =>
        {
            foreach (var ch in sourceTask.Characteristics)
            {
                task.Characteristics[ch.Type] = ch.Value;
            }

            task.Endless = sourceTask.Endless;
            this.Source.Cell.CancelTask(this.Source.Cell.FindTask(_taskName));
        });


        GameContext.Current.NotifySubscribers();

        if (!string.IsNullOrEmpty(_iconId))
        {
            CellContext context = null;
            // The notification goes to the destination if explored, else to the source if
            // explored, else nowhere.
            if (cell.IsExplored) context = cell;
            else if(Source.Cell.IsExplored) context = Source.Cell;

            if (context == null)
                return;

            UserInterfaceProvider.AddNotification(context, _iconId, _backgroundId, string.Empty, LocalizationManager.Get("effect_animals_migrated_text", LocalizationManager.Get(_animalNameKey)));
        }
    }
}
