/*
 * Data for a travel: rewards keyed by string, origin cell, requirement, duration and a completed
 * flag.
 */
using System.Collections.Generic;
using UnityEngine;

public class Travel : Model
{
    public Dictionary<string, float> Reward = new Dictionary<string, float>();

    public string Id;

    public string OriginCell;

    public string Requirement;

    public int Duration;

    public bool Completed;

    public string Name;
}
