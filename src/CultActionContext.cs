/*
 * Wraps a cult action model for the UI and passes most of its fields straight through, with
 * setters that notify subscribers. The Cost getter works out an effective price from the selected
 * game parameters. That price drives the pharaoh tooltip and the affordability check in
 * CanExecute. Execute copies the action's Params into the linked game event and runs it, ending an
 * active run of that event first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CultActionContext : Context
{
    private readonly CultAction _cultAction;

    public CultActionContext(CultAction cultAction)
    {
        _cultAction = cultAction;
    }

    public override Guid ModelID()
    {
        return _cultAction.ModelID;
    }

    public string Tooltip
    {
        get
        {
            // The pharaoh buff's tooltip is built from the effective Cost, so its shown price
            // follows the luxury doubling. Each entry formats its value with at most one decimal:
            // 2.5 gives "-2.5" and 3 gives "-3".
            if (_cultAction.Id == "cult_action_buff_pharaoh")
            {
                string resourceCostString = string.Join(" ",
                    Cost.Select(x => $"-{x.Value.ToString("0.#")} <icon={Consts.Resource.ResourceToIcon[x.Key]}/>")
                        .ToArray());
                return LocalizationManager.Get(_cultAction.Id + "_tooltip", Name, Params["Bonus"], resourceCostString);
            }
            return _cultAction.Tooltip;
        }
        set
        {
            _cultAction.Tooltip = value;
            NotifySubscribers();
        }
    }

    public string ExtraTooltip
    {
        get
        {
            // The extra tooltip text shows only while LockedByExtraConditions holds, and is empty
            // otherwise.
            return LockedByExtraConditions() ? _cultAction.ExtraTooltip : string.Empty;
        }
        set
        {
            _cultAction.ExtraTooltip = value;
            NotifySubscribers();
        }
    }

    public string Name
    {
        get
        {
            return _cultAction.Name;
        }
        set
        {
            _cultAction.Name = value;
            NotifySubscribers();
        }
    }

    public string IconId
    {
        get { return _cultAction.IconId; }
    }

    public string EventId
    {
        get { return _cultAction.EventId; }
    }

    public string RelatedCultId {
		get { return _cultAction.RelatedCultId; }
	}

    public Dictionary<string, float> Cost
    {
        get
        {
            // Branch order matters: almighty_gods is checked first, so it wins over no_gods and
            // the pharaoh rule. For a model cost of {authority:5, luxury:3}, almighty_gods gives
            // {luxury:3} and no_gods gives {authority:10, luxury:6}. Each branch builds a new
            // dictionary, so the model's cost is left unchanged.
            if (Global.GameParamSelected("almighty_gods"))
            {
                var cost = _cultAction.Cost.ToDictionary(x => x.Key, x => x.Value);
                if (cost.ContainsKey("authority"))
                {
                    cost.Remove("authority");
                }
                return cost;
            }

            if (Global.GameParamSelected("no_gods"))
            {
                var cost = _cultAction.Cost.ToDictionary(x => x.Key, x => x.Value * 2);
                return cost;
            }

            // The pharaoh buff pays double luxury only while the map button is unlocked. When no
            // branch matches, the model's own dictionary is returned rather than a copy.
            if (_cultAction.Id == "cult_action_buff_pharaoh" && !GameContext.Current.UIState.MapButtonLocked)
            {
                var cost = _cultAction.Cost.ToDictionary(x => x.Key, x => x.Value);
                if (cost.ContainsKey("luxury"))
                {
                    cost["luxury"] *= 2;
                }
                return cost;
            }
            return _cultAction.Cost;
        }
    }

    public Dictionary<string, object> Params
    {
        get { return _cultAction.Params; }
    }

    public bool CanExecute()
    {
        if (LockedByExtraConditions()) return false;

        // Every cost entry must be covered by the current resource count, so an empty cost always
        // passes.
        return Cost.All(cost => GameContext.Current.ResourcesContext[cost.Key].Count >= cost.Value);
    }

    public bool LockedByExtraConditions()
    {
        // Only the sandstorm action has an extra lock: it stays locked while its event still has
        // duration left.
        if (_cultAction.EventId == "CultActionCallSandstorm")
        {
            return GameContext.Current.Events["CultActionCallSandstorm"].Duration > 0;
        }

        return false;
    }

    /// <summary>
    /// Writes into the model's Params dictionary, and a repeated id replaces the earlier value.
    /// </summary>
    public void AddParam(string id, object value)
    {
        Params[id] = value;
    }

	public void Execute()
	{
        // Execute does not check CanExecute or spend Cost itself.
        Global.GlobalsEvent.CultActionActivated = true;

        // An active run of the event is ended first, so the new parameters apply to a fresh run.
        if (GameEventController.Instance.IsEventActive(EventId))
		{
			GameEventController.Instance.EndEvent(EventId);
		}
		foreach (var param in Params)
		{
			GameContext.Current.Events[EventId].Set(param.Key, param.Value);
		}
		GameContext.Current.RunEvent(EventId, null);
		EffectIconAreaViewGui.HideAllTooltips();
	}
}
