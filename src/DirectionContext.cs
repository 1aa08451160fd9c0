/*
 * Read-only context over a direction model, passing through its id and its explore and control
 * messages.
 */
using System;

public class DirectionContext : Context
{
	private Direction dir;
	public DirectionContext (Direction d)
	{
		dir = d;
	}

	public override Guid ModelID ()
	{
		return dir.ModelID;
	}

	public string ID
	{
		get { return dir.ID; }
	}

	public string ExploreMessage
	{
		get { return dir.ExploreMessage; }
	}

	public string ControlMessage
	{
		get { return dir.ControlMessage; }
	}
}
