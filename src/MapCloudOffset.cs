/*
 * Pairs a height with separate cloud offsets for borders and cells.
 */
using System;
using UnityEngine;

[Serializable]
public  class MapCloudOffset
{
    public float Height;
    public CloudOffset BorderCloudOffset = new CloudOffset();
    public CloudOffset CellCloudOffset = new CloudOffset();
}
