/*
 * Drives one building task. The constructor wraps the task's source and registers itself with the
 * BuildingContext found through the level ID. Each Turn charges Price × WorkersCount to the
 * source, then either adds WorkersCount to Progress or, if the source is locked, runs the
 * not-enough-resources event.
 */
using UnityEngine;
using System;

public class BuildingTaskContext : Context
{
	private BuildingTask buildingTask;

	public BuildingTaskContext(BuildingTask bTask)
	{
		this.buildingTask = bTask;
		this.Source = new SourceContext(bTask.source);
		// Building resolves through the static level map, so the level's BuildingContext must
		// already be constructed.
		this.Building.AddDependecy(this);
	}

	public SourceContext Source {
		private set;
		get;
	}

	public override Guid ModelID ()
	{
		return buildingTask.ModelID;
	}

    public void Turn()
    {
        Source.Consumption = this.Price * WorkersCount;
        ResourceContext.ContextForResource("production").NotifySubscribers();
        if (Source.Locked)
        {
            GameContext.Current.RunEvent(GlobalConfig.Instance.CurrentBuildingNotEnoughResourcesEventId, null);
        }
        else
        {
            buildingTask.Progress += buildingTask.WorkersCount;
            NotifySubscribers();
        }
    }

	public int Complexity {
		get {
			return BuildingLevel.Complexity;
		}
	}

	public int Capacity {
		get {
			return BuildingLevel.Capacity;
		}
	}

	public int Progress {
		get { 
			return buildingTask.Progress;
		}
		set {
			buildingTask.Progress = value;
			GameContext.Current.CheckCurrentBuilding();
			NotifySubscribers();
		}
	}

	public int WorkersCount {
		get {
			return buildingTask.WorkersCount;
		}
		set {
			// Rejects values above Capacity, and rejects increases that push BusyWorkers past
			// Population: with Population 10 and BusyWorkers 8, going from 3 to 6 adds 3, giving
			// 11, so it is refused.
			if (value > this.Capacity)
				return;

			if (buildingTask.WorkersCount < value) {
				var delta = value - buildingTask.WorkersCount;
				if ((delta + GameContext.Current.BusyWorkers) > GameContext.Current.Population)
					return;
			}		

			this.Source.Consumption = value * this.Price;
			buildingTask.WorkersCount = value;
			NotifySubscribers();
		}
	}

	public float Price {
		get { 
			return BuildingLevel.Price;
		}
	}

	public BuildingContext Building {
		get { 
			return BuildingContext.GetBuildingForLevel(BuildingLevel.ID);
		}
	}

	public BuildingLevel BuildingLevel {
		get { 
			return BuildingContext.GetLevel(buildingTask.BuildingLevelId);
		}
	}

}
