/*
 * Defines the cure task for the disease task. Each turn it rolls against the heal chance held by
 * the RandomEpidemic event. On success it removes the disease with a notification and then removes
 * itself. Outside the Egypt epidemic it also locks the cell's resources on assignment and unlocks
 * them on removal. It has no fields, so its saved state is empty and SetState has nothing to
 * restore.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

public class CureDiseaseTaskTemplate : TaskTemplateSource
{
    public static int HealChance {
        get {
            // Read from the event on each access, so the tooltip and the roll use the current
            // value; if the entry is not an Events.RandomEpidemic, the as-cast gives null and the
            // property access throws.
            var @event = GameContext.Current.Events["RandomEpidemic"] as Events.RandomEpidemic;
            return @event.HealChance;
        }
    }
    [JsonIgnore]
    public bool EgyptEpidemic {
        get {
            var @event = GameContext.Current.Events["RandomEpidemic"] as Events.RandomEpidemic;
            return @event.EgyptEpidemic;
        }
    }

    public override TaskTemplate CreateTemplate()
    {
        return Template.Name("task_cure_disease_name")
               .DynamicText((ctx, cell) =>
               {
                   var chance = HealChance;
                   var colorString = Global.GetColorByValue(chance, true);
                   // The last argument is the remaining work: complexity 5 with progress 2 shows
                   // 3.
                   return LocalizationManager.Get("task_cure_disease_text", colorString, chance, ctx.Task.Complexity - ctx.Task.Progress);
               })
               .AssignRule(p => p.WorkerRequired = false)
               .RemovedRule(p =>
               {
                   // The same EgyptEpidemic test guards the lock below, so during that epidemic
                   // neither the lock nor the unlock happens and the two stay paired.
                   p.Condition = ctx => !EgyptEpidemic;
                   p.Effect = () =>
                       new CompoundEffect(new UnlockCellResourcesEffect(), new ChangeAllImprovementsCostEffect(1f, 1f));
               })
               .WithParameters(p =>
               {
                   p.WorkerAnimationId = "work_man_worshiping";
                   p.TaskEffect = true;
                   p.CancelableWhenEmpty = true;
                   p.TaskIconId = "icon_cure";
                   p.TaskBackgroundId = "work_gold";
               })
               .TriggeredAbility(p =>
               {
                   // Checked when the source changes, so the cure removes itself once no disease
                   // task remains.
                   p.Condition = context => !context.HasTask("task_disease_name");
                   p.Effect = () => new RemoveTaskEffect("task_cure_disease_name");
                   p.AddTimingRule(new DefaultExpiredOnSourceChanged());
               })
               .TriggeredAbility(p =>
               {
                   p.Text = "Пытаемся вылечить болезнь";
                   p.Condition = context => context.HasTask("task_disease_name") && Global.Random(0, 101) < HealChance;
                   p.Effect = () => new CompoundEffect(new RemoveTaskEffect("task_disease_name", null, true, LocalizationManager.Get("cure_disease_effect"), "icon_epidemic", "menu_green", false),
                                                new RemoveTaskEffect("task_cure_disease_name"));
                   p.AddTimingRule(new DefaultExpiredEveryTurn());
               })
               .TriggeredAbility(p =>
               {
                   p.Text = "Отключаем работу ресурсов";
                   p.Condition = ctx => !EgyptEpidemic;
                   p.Effect = () =>
                       new CompoundEffect(new LockCellResourcesEffect(),new ChangeAllImprovementsCostEffect(0f, 1f));
                   p.AddTimingRule(new DefaultExpiredOnAssign());
               });
    }

    public override TaskTemplateSourceState GetState()
    {
        return new TaskTemplateSourceState(this);
    }

    public override void SetState(TaskTemplateSourceState state)
    {
    }
}
