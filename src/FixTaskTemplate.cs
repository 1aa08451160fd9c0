/*
 * Defines a fixed repair task with no saved state. On assign, its ability applies a price modifier
 * to itself: production gets a MultiplyModifier of 0.25, and the list "cells" is passed along. The
 * ability's text describes this as 25% of the building cost per turn. GetState saves only the
 * source.
 */
using System.Collections.Generic;

public class FixTaskTemplate : TaskTemplateSource
{
    public override TaskTemplate CreateTemplate()
    {
		return Template.Name("task_fix_name")
					   .Text(LocalizationManager.Get("task_fix_text"))
					   .WithParameters(p =>
					   		  {
						   	 	p.CancelableWhenEmpty = true;
						   	 	p.TaskIconId = "icon_building";
							   	p.TaskBackgroundId = "work_brown";
					   		  })
					   .TriggeredAbility( p => {
							p.Text = "Дает 25 % от стоимости постройки в ход";
   							// The dictionary key selects the resource the modifier applies to, so
   							// adding entries extends it to other resources.
   							p.Effect = () => new ChangeModifierModifiersEffect("task_fix_name", new Dictionary<string, TaskPriceModifiers>() {
																		{ "production", new TaskPriceModifiers() { MultiplyModifier = 0.25f } },
																	}, new List<string>(){"cells"});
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
