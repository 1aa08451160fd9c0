/*
 * Starts developing a strategic resource on the source cell. It moves the cell's current
 * production productivity into the template's price and sets it to zero. It then creates a
 * single-slot development task with complexity 4, a production price taken from the global
 * development cost, and progress text that shows the turns left.
 */
using System.Collections.Generic;
using UnityEngine;

public class DevelopResourceEffect : Effect
{
    private StrategicResource _resource;
	private readonly string _resourceName;

	public DevelopResourceEffect(StrategicResource model)
	{
		_resource = model;
		// The localized resource name is resolved once, here in the constructor, and reused in the
		// progress text.
		_resourceName = LocalizationManager.Get("strategic_resource_" + _resource.Id + "_name_context");
	}

	protected override void ResolveEffect()
	{
        var productionPrice = new Dictionary<string, float>
	    {
	        {"production", Source.Cell.CellResources["production"].Productivity}
	    };
        // Productivity is zeroed only after its value has been captured for the template.
        Source.Cell.CellResources["production"].Productivity = 0f;

        var developmentTemplate = new DevelopmentResourceTaskTemplate(_resource, productionPrice);
        TaskTemplate.CreateTaskFrom<DevelopmentResourceTaskTemplate>(developmentTemplate, Source.Cell,
	        task =>
	        {
	            task.Capacity = 1;
	            task.Complexity = 4;
	            task.TaskEffect = true;
	            task.CancelableWhenEmpty = true;
	            task.TaskIconId = "icon_hammer";
	            task.TaskBackgroundId = "work_gold";
	            task.WorkerAnimationId = _resource.WorkerAnimationId;
	            task.WorkerBackgroundId = _resource.WorkerBackgroundId;
	            task.DynamicText = (taskContext, cellContext) =>
	            {
	                // Turns left are complexity minus progress, for example 4 - 1 = 3.
	                var duration = task.Complexity - task.Progress;
	                return LocalizationManager.Get("strategic_resource_develop_progress", _resourceName,
	                    Global.GetResourceDevelopmentCost(Source.Task), duration);
	            };
	            task.SourceTypeId = "building";
	            task.Prices.Add("production", -1f * Global.GetResourceDevelopmentCost(Source.Task));
	        });
    }
}
