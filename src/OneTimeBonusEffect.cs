/*
 * Pays resources once for a named task in the source cell and then cancels that task. Amounts come
 * either from a per-resource dictionary or from one modificator applied to each key in a resource
 * list; the constructor that was used decides which fields are set. In additive mode each resource
 * gets its fixed amount. In the other mode it gets the cell's productivity for that resource plus
 * the amount scaled by half the task's complexity.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Эффект 1-разового таска. Если штука не сложная, а дешевая, то юзаем.
/// </summary>
public class OneTimeBonusEffect : Effect
{
	private string[] _resourceList;
	private float _modificator;
	private bool _onlyModificator;
	private bool _removeWorkers;
	private string _taskName;
	private string _iconId;
	private string _backgroundId;
	private string _notificationText;

	/// <summary>
	/// When not null and non-empty, ResolveEffect uses it and ignores _resourceList and
	/// _modificator.
	/// </summary>
	private Dictionary<string, float> _resources; 

	public OneTimeBonusEffect(Dictionary<string, float> resources, string taskName, string iconId = "",  string backgroundId="work_green", string notificationText="", bool onlyModificator = true, bool removeWorkers = true)
	{
		_resources = resources;
		_onlyModificator = onlyModificator;
		_taskName = taskName;
		_removeWorkers = removeWorkers;
		_iconId = iconId;
		_backgroundId = backgroundId;
		_notificationText = notificationText;
	}

	/// <summary>
	/// Leaves icon, background and notification text null, so ResolveEffect never posts a
	/// notification for an effect built this way.
	/// </summary>
	public OneTimeBonusEffect(float modificator, string[] resourceList, string taskName, bool onlyModificator = true, bool removeWorkers = true)
	{
		_modificator = modificator;
		_resourceList = resourceList;
		_onlyModificator = onlyModificator;
		_taskName = taskName;
		_removeWorkers = removeWorkers;
	}

	public OneTimeBonusEffect(float modificator, string[] resourceList, string taskName, string iconId = "", string backgroundId = "work_green", string notificationText = "", bool onlyModificator = true, bool removeWorkers = true)
	{
		_modificator = modificator;
		_resourceList = resourceList;
		_onlyModificator = onlyModificator;
		_taskName = taskName;
		_removeWorkers = removeWorkers;
		_iconId = iconId;
		_backgroundId = backgroundId;
		_notificationText = notificationText;
	}

	protected override void ResolveEffect()
	{
		var task = Source.Cell.FindTask(_taskName);

		// A missing task stops the effect before anything is paid or cancelled.
		if(task == null)
		{
			Debug.LogError("Can't find task " + _taskName);
			return;
		}

		if (_resources != null && _resources.Count > 0)
		{
			foreach (var resource in _resources)
			{
				if (_onlyModificator)
				{
					GameContext.Current.ResourcesContext[resource.Key].Count += resource.Value;
				}
				else
				{
					// The amount is the productivity plus the value times half the complexity. For
					// example, productivity 2, value 3 and complexity 4 give 2 + 3 × 2 = 8.
					GameContext.Current.ResourcesContext[resource.Key].Count +=
						Source.Cell.CellResources[resource.Key].Productivity + resource.Value * (task.Complexity / 2);
				}
			}
		}
		else
		{
			foreach (var resource in _resourceList)
			{
				if (_onlyModificator)
				{
					GameContext.Current.ResourcesContext[resource].Count += _modificator;
				}
				else
				{
					GameContext.Current.ResourcesContext[resource].Count += Source.Cell.CellResources[resource].Productivity + _modificator*(task.Complexity/2);
				}
			}
		}
		
		// The task is cancelled only after all resources are added; the constructor's
		// _removeWorkers decides what CancelTask does with its workers.
		Source.Cell.CancelTask(task, _removeWorkers, true);

		// Skips the notification when there is no text or when the modificator is zero.
		if (string.IsNullOrEmpty(_notificationText) || Mathf.Approximately(_modificator, 0f))
		{
			return;
		}

		UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, _notificationText);
	}
}
