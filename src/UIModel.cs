/*
 * Holds UI state: lock flags and tooltip texts for the main buttons and the worker controls, a
 * separate lock per tooltip, the map button icon, the current map id and a camera state per map.
 * The constructor stores a camera state under "city" and sets "city" as the current map, so a new
 * model has a camera entry for its current map.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Camera snapshot for one map: field of view, target position and target rotation.
/// </summary>
public class CameraState
{
    public float FieldOfView;
    public Vector3 TargetPosition;
    public Quaternion TargetRotation;
}

public class UIModel
{
    public string TurnButtonKey = "ui_end_turn";

    public bool TurnButtonLocked = false;

    public bool TurnButtonLockedByDemo;
    public bool MapButtonLocked = false;

    public bool CultsButtonLoked = false;

    public bool TechsButtonLocked = false;

    public bool BuildingsButtonLocked = false;

    public bool MenuButtonLocked = false;

    public bool CreateWorkerLocked = false;

    public bool DeleteWorkerLocked = false;

    public string TurnButtonTooltip = string.Empty;

    public string MapButtonTooltip = string.Empty;

    public string CultsButtonTooltip = string.Empty;

    public string TechsButtonTooltip = string.Empty;

    public string BuildingsButtonTooltip = string.Empty;

    public string MenuButtonTooltip = string.Empty;

    /// <summary>
    /// Unlike the button tooltips above, these start as null rather than as empty strings.
    /// </summary>
    public string CreateWorkerTooltip;

    public string DeleteWorkerTooltip;

    public string WorkerSlotTooltip;

    public string BuilderSlotTooltip;

    public string RaidTooltip;

    public string RiotTooltip;

    public bool TurnButtonTooltipLocked = false;

    public bool MapButtonTooltipLocked = false;

    public bool CultsButtonTooltipLocked = false;

    public bool TechsButtonTooltipLocked = false;

    public bool BuildingsButtonTooltipLocked = false;

    public bool MenuButtonTooltipLocked = false;

    public bool CreateWorkerTooltipLocked = false;

    public bool DeleteWorkerTooltipLocked = false;

    public bool WorkerSlotTooltipLocked = false;

    public bool BuilderSlotTooltipLocked = false;

    public bool RaidTooltipLocked = false;

    public bool RiotTooltipLocked = false;

    public string MapButtonIconId = "icon_pyramids";

    public bool CultActionButtonsLocked;
    
    public string CurrentMapId;
    
    /// <summary>
    /// Keyed by map id; the constructor adds only the "city" entry.
    /// </summary>
    public Dictionary<string, CameraState> CameraStates = new Dictionary<string, CameraState>();
    
    public UIModel()
    {
        // The city camera looks at the given point with a 45 degree yaw and a 30 degree field of
        // view.
        CameraStates["city"] = new CameraState
        {
            FieldOfView = 30f,
            TargetPosition = new Vector3(320.9f, 10f,262.3f),
            TargetRotation = Quaternion.Euler(0, 45, 0)
        };
        CurrentMapId = "city";
    }
}
