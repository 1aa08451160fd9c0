 /*
  * Adds a fixed signed amount to the development level of the source cell's task whose id is the
  * strategic resource's id, and logs an error when that task is missing.
  */
 using System.Collections;public class ChangeDevelopmentLevel : Effect
 {
	private readonly StrategicResource _resource;
	private readonly int _value;

	public ChangeDevelopmentLevel(StrategicResource model, int value)
	{
		_resource = model;
		_value = value;
	}

	protected override void ResolveEffect()
	{
	    var task = Source.Cell.FindTask(_resource.Id);
	    if (task == null)
	    {
	        UnityEngine.Debug.LogError("Resource not found: " + _resource.Id);
	        return;
	    }
	    task.DevelopmentLevel += _value;
	}
}
