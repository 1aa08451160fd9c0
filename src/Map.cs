/*
 * One map: its bounds, scale, cell list and map objects; both lists start empty.
 */
using System.Collections.Generic;

public class Map : Model
{
	public float BoundsX;
	public float BoundsY;
	public float ScaleX;
	public float ScaleY;
	public List<Cell> Cells;
	public List<MapObject> MapObjects;
	
	public Map ()
	{
        Cells = new List<Cell>();
        MapObjects = new List<MapObject>();
    }

    public string Name { get; set; }
}
