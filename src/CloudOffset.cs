using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Bounds and grid settings for a cloud overlay; Left, Right and Bottom start at the ends of their
/// documented range.
/// </summary>
[Serializable]
public class CloudOffset
{
    public float Top;
    /// <summary>
    /// From -1.2f to 0.5F, left from 0 (-1.2f)
    /// </summary>
    public float Left = -1.2f;
    /// <summary>
    /// From -1.2f to 0.5F, left from 0 (0.5f)
    /// </summary>
    public float Right = 0.5f;
    /// <summary>
    /// From -1.2f to 0.5F, left from 0 (-1.2f)
    /// </summary>
    public float Bottom = -1.2f;
    /// <summary>
    /// Counts must be positive for a cloud grid to contain any squares.
    /// </summary>
    public int Step;
    /// <summary>
    /// Count of cloud squares by Y axis
    /// </summary>
    public int CountY;
    /// <summary>
    /// Count of cloud squares by X axis
    /// </summary>
    public int CountX;

}
