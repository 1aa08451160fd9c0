/*
 * Models an animal attack on a cell. While the parent task exists, it locks the cell's resources,
 * changes improvement costs, raises its attack chance each turn and rolls for a kill. A kill pays
 * a one-time food or production bonus, removes the parent task with a notification and updates the
 * kill counters. When the parent disappears the task removes itself, and its removal unlocks
 * resources and resets costs. _attackChance is mutable state shared by the tooltip, the kill roll
 * and IncrementAttackChance, and GetState/SetState persist it with the other fields.
 */
using System;
using UnityEngine;

public class AnimalAttackTaskTemplate : TaskTemplateSource
{
    string _taskName;
    string _parentTaskName;
    string _tooltipTextKey;
    string _attackCompletedText;
    string _iconId;
    string _workerAnimationId;
    string _bonusId;
    string bonusString;
    int _attackChance;
    float _bonusValue;

    private static readonly int _additionalAttackChancePerTurn = 5;

    public AnimalAttackTaskTemplate(int attackChance, float foodBonus, float productBonus, string taskName, string parentTaskName, string tooltipTextKey, string attackCompletedText, string iconId, string workerAnimationId = "work_man_attack")
    {
        _taskName = taskName;
        _parentTaskName = parentTaskName;
        _tooltipTextKey = tooltipTextKey;
        _attackCompletedText = attackCompletedText;
        _iconId = iconId;
        _workerAnimationId = workerAnimationId;
        _attackChance = attackChance;
        // The larger bonus wins and a tie goes to production because the comparison is strict:
        // food 2 and production 2 give "production" with value 2.
        _bonusValue = foodBonus > productBonus ? foodBonus : productBonus;
        _bonusId = foodBonus > productBonus ? "food" : "production";
        // Built once here; SetState restores the saved string rather than rebuilding it, and a
        // bonus of zero or less leaves it empty so the tooltip shows no bonus.
        bonusString = _bonusValue > 0 ? Global.GetIncomeOneTimeString(_bonusValue, new string[] { _bonusId }) : string.Empty;
    }

    public static string GetAnimalAttackAdditionalChance()
    {
        return LocalizationManager.Get("ability_attack_animals_chance_bonus", _additionalAttackChancePerTurn);
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name(_taskName)
               .DynamicText((ctx, cell) => LocalizationManager.Get(_tooltipTextKey, Global.GetColorByValue(_attackChance, true), _attackChance, GetAnimalAttackAdditionalChance(), bonusString) + LocalizationManager.Get("tooltip_stop_production_text"))
               .WithParameters(p =>
               {
                   p.TaskEffect = true;
                   p.Endless = true;
                   p.CancelableWhenEmpty = true;
                   p.TaskIconId = "icon_bow";
                   p.TaskBackgroundId = "work_blue";
                   p.WorkerAnimationId = _workerAnimationId;
               })
               .AssignRule(p => p.WorkerRequired = false)
               .RemovedRule(p => p.Effect = () => new CompoundEffect(
                                new UnlockCellResourcesEffect(),
                                new ChangeAllImprovementsCostEffect(1f,1f)
                            )
                           )
               .TriggeredAbility(p =>
               {
                   // Checked when the source changes: once the parent task is gone, this task
                   // removes itself.
                   p.Condition = context => context.FindTask(_parentTaskName) == null;
                   p.Effect = () => new RemoveTaskEffect(_taskName);
                   p.AddTimingRule(new DefaultExpiredOnSourceChanged());
               })
               .TriggeredAbility(p =>
               {
                   p.Condition = context => context.FindTask(_parentTaskName) != null;
                   // Each turn the parent still exists, the chance rises by 5, so a start of 30
                   // becomes 35, then 40, and the kill grows likelier the longer the attack lasts.
                   p.Effect = () => new ActionOnResolveEffect(IncrementAttackChance);
                   p.AddTimingRule(new DefaultExpiredEveryTurn());
               })
               .TriggeredAbility(p =>
               {
                   p.Condition = context =>
                   {
                       // In tutorial kill mode the kill is forced, skipping the parent, worker and
                       // roll checks; the resolve action below clears the flag so only one kill is
                       // forced.
                       if (GameContext.Current.Events["globals"].Get<bool>("TutorialKillAnimalMode"))
                           return true;

                       // Otherwise the parent must still exist, at least one worker must be
                       // present, and the roll must fall below _attackChance: with a chance of 30,
                       // only rolls under 30 succeed.
                       return context.FindTask(_parentTaskName) != null && context.WorkersCount > 0 && Global.Random(0, 101) < _attackChance;
                   };
                   p.Effect = () => new CompoundEffect(
                       new OneTimeBonusEffect(_bonusValue, new string[] { _bonusId }, _taskName, true, false),
                       new RemoveTaskEffect(_parentTaskName, null, true, _attackCompletedText, _iconId, "menu_green", false),
                       new ActionOnResolveEffect(
                           () => {
                               var globals = GameContext.Current.GetEvent<Events.Globals>();
                               if (globals.TutorialKillAnimalMode)
                               {
                                   globals.TutorialKillAnimalMode = false;
                               }

                               globals.WasAnimalKilled = true;
                               globals.KilledAnimals += 1;

                               // The counter keeps rising past 20, so SetAchievement is called
                               // again on every later kill.
                               if (globals.KilledAnimals >= 20)
                                   SteamWrapper.SetAchievement("FINAL_ANIMAL_GRINDER");
                           }
                       )
                   );
                   p.AddTimingRule(new DefaultExpiredEveryTurn());
               })
               .TriggeredAbility(p =>
               {
                   p.Condition = context => context.FindTask(_parentTaskName) != null;
                   p.Text = "Отключаем работу ресурсов";
                   // Runs on assignment while the parent exists; the removed rule's
                   // UnlockCellResourcesEffect and ChangeAllImprovementsCostEffect(1f, 1f) are its
                   // counterparts.
                   p.Effect = () => new CompoundEffect(new LockCellResourcesEffect(), new ChangeAllImprovementsCostEffect(0f, 1f));
                   p.AddTimingRule(new DefaultExpiredOnAssign());
               });
    }

    private void IncrementAttackChance()
    {
        _attackChance += _additionalAttackChancePerTurn;
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this)
        {
            Variables =
            {
                [nameof(_taskName)] = _taskName,
                [nameof(_parentTaskName)] = _parentTaskName,
                [nameof(_tooltipTextKey)] = _tooltipTextKey,
                [nameof(_attackCompletedText)] = _attackCompletedText,
                [nameof(_iconId)] = _iconId,
                [nameof(_workerAnimationId)] = _workerAnimationId,
                [nameof(_attackChance)] = _attackChance,
                [nameof(_bonusValue)] = _bonusValue,
                [nameof(_bonusId)] = _bonusId,
                [nameof(bonusString)] = bonusString
            }
        };
    }

    public override void SetState(TaskTemplateSourceState state)
    {
        _taskName = (string)state.Variables[nameof(_taskName)];
        _parentTaskName = (string)state.Variables[nameof(_parentTaskName)];
        _tooltipTextKey = (string)state.Variables[nameof(_tooltipTextKey)];
        _attackCompletedText = (string)state.Variables[nameof(_attackCompletedText)];
        _iconId = (string)state.Variables[nameof(_iconId)];
        _workerAnimationId = (string)state.Variables[nameof(_workerAnimationId)];
        // Numeric entries go through Convert so values restored as another numeric type still
        // convert instead of failing an unboxing cast.
        _attackChance = Convert.ToInt32(state.Variables[nameof(_attackChance)]);
        _bonusValue = Convert.ToSingle(state.Variables[nameof(_bonusValue)]);
        _bonusId = (string)state.Variables[nameof(_bonusId)];
        bonusString = (string)state.Variables[nameof(bonusString)];
    }
}
