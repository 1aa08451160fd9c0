/*
 * Exposes a UIModel's button locks, tooltip texts and tooltip-lock flags to views. Each setter
 * writes straight into the model and then calls NotifySubscribers, so a bound view such as
 * ButtonsController reruns its UpdateState. A notification fires on every assignment, even when
 * the value is unchanged, and setting several properties sends one notification per property.
 */
using System;
using UnityEngine;

public class UIContext : Context
{
	UIModel ui;

	/// <summary>
	/// The model is kept by reference; the properties read and write its fields directly.
	/// </summary>
	public UIContext(UIModel m)
	{
		ui = m;
		// In the full version, a turn button that was locked only by the demo flag is unlocked and
		// its flag cleared. This writes to the model fields directly, so no notification is sent.
		if(ui.TurnButtonLockedByDemo && GlobalState.Instance.FullVersion)
		{
			ui.TurnButtonLocked = false;
			ui.TurnButtonLockedByDemo = false;
			ui.TurnButtonKey = LocalizationManager.Get("ui_bottom_end_turn_btn");
		}
	}
	/// <summary>
	/// ButtonsController assigns this value as the LocalizeText key of the turn button.
	/// </summary>
	public string TurnButtonKey
	{
		get{return ui.TurnButtonKey;}
		set{ui.TurnButtonKey = value; NotifySubscribers();}
	}
	public bool TurnButtonLocked
	{
		get{return ui.TurnButtonLocked;}
		set{ui.TurnButtonLocked = value; NotifySubscribers();}
	}

	public bool TurnButtonLockedByDemo
	{
		get{return ui.TurnButtonLockedByDemo;}
		set{ui.TurnButtonLockedByDemo = value; NotifySubscribers();}
	}

	/// <summary>
	/// ButtonsController disables the map button with it, and BuildController uses it with the
	/// Egypt cells to disable LookTo.
	/// </summary>
	public bool MapButtonLocked
	{
		get{return ui.MapButtonLocked;}
		set{ui.MapButtonLocked = value; NotifySubscribers();}
	}

	public bool CultsButtonLoked
	{
		get{return ui.CultsButtonLoked;}
		set{ui.CultsButtonLoked = value; NotifySubscribers();}
	}

	public bool TechsButtonLocked
	{
		get{return ui.TechsButtonLocked;}
		set{ui.TechsButtonLocked = value; NotifySubscribers();}
	}

	/// <summary>
	/// BuildController also hides its available-buildings badge while this is set.
	/// </summary>
	public bool BuildingsButtonLocked
	{
		get{return ui.BuildingsButtonLocked;}
		set{ui.BuildingsButtonLocked = value; NotifySubscribers();}
	}

	/// <summary>
	/// Worker and cult action flags sit here with the others; ButtonsController does not read them.
	/// </summary>
	public bool CreateWorkerLocked
	{
		get{return ui.CreateWorkerLocked;}
		set{ui.CreateWorkerLocked = value; NotifySubscribers();}
	}

	public bool DeleteWorkerLocked
	{
		get{return ui.DeleteWorkerLocked;}
		set{ui.DeleteWorkerLocked = value; NotifySubscribers();}
	}

	public bool CultActionButtonsLocked
	{
		get{return ui.CultActionButtonsLocked;}
		set{ui.CultActionButtonsLocked = value;NotifySubscribers();}
	}

	public bool MenuButtonLocked
	{
		get{return ui.MenuButtonLocked;}
		set{ui.MenuButtonLocked = value;NotifySubscribers();}
	}

	/// <summary>
	/// Tooltip strings are handed to the buttons' ButtonWithTooltip unchanged.
	/// </summary>
	public string TurnButtonTooltip
	{
		get{return ui.TurnButtonTooltip;}
		set{ui.TurnButtonTooltip = value; NotifySubscribers();}
	}

	public string MapButtonIconId
	{
		get{return ui.MapButtonIconId;}
		set{ui.MapButtonIconId = value; NotifySubscribers();}
	}

	public string MapButtonTooltip
	{
		get{return ui.MapButtonTooltip;}
		set{ui.MapButtonTooltip = value; NotifySubscribers();}
	}

	public string CultsButtonTooltip
	{
		get{return ui.CultsButtonTooltip;}
		set{ui.CultsButtonTooltip = value; NotifySubscribers();}
	}

	public string TechsButtonTooltip
	{
		get{return ui.TechsButtonTooltip;}
		set{ui.TechsButtonTooltip = value; NotifySubscribers();}
	}

	public string BuildingsButtonTooltip
	{
		get{return ui.BuildingsButtonTooltip;}
		set{ui.BuildingsButtonTooltip = value; NotifySubscribers();}
	}

	public string MenuButtonTooltip
	{
		get{return ui.MenuButtonTooltip;}
		set{ui.MenuButtonTooltip = value; NotifySubscribers();}
	}

	public string CreateWorkerTooltip
	{
		get{return ui.CreateWorkerTooltip;}
		set{ui.CreateWorkerTooltip = value; NotifySubscribers();}
	}

	public string DeleteWorkerTooltip
	{
		get{return ui.DeleteWorkerTooltip;}
		set{ui.DeleteWorkerTooltip = value; NotifySubscribers();}
	}

	public string WorkerSlotTooltip
	{
		get{return ui.WorkerSlotTooltip;}
		set{ui.WorkerSlotTooltip = value; NotifySubscribers();}
	}

	public string RaidTooltip
	{
		get{return ui.RaidTooltip;}
		set{ui.RaidTooltip = value; NotifySubscribers();}
	}

	public string RiotTooltip
	{
		get{return ui.RiotTooltip;}
		set{ui.RiotTooltip = value; NotifySubscribers();}
	}

	/// <summary>
	/// In ButtonsController, a locked tooltip also gets its canvas sort order dropped from 100 to
	/// 10.
	/// </summary>
	public bool TurnButtonTooltipLocked
	{
		get{return ui.TurnButtonTooltipLocked;}
		set{ui.TurnButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool MapButtonTooltipLocked
	{
		get{return ui.MapButtonTooltipLocked;}
		set{ui.MapButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool CultsButtonTooltipLocked
	{
		get{return ui.CultsButtonTooltipLocked;}
		set{ui.CultsButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool TechsButtonTooltipLocked
	{
		get{return ui.TechsButtonTooltipLocked;}
		set{ui.TechsButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool BuildingsButtonTooltipLocked
	{
		get{return ui.BuildingsButtonTooltipLocked;}
		set{ui.BuildingsButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool MenuButtonTooltipLocked
	{
		get{return ui.MenuButtonTooltipLocked;}
		set{ui.MenuButtonTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool CreateWorkerTooltipLocked
	{
		get{return ui.CreateWorkerTooltipLocked;}
		set{ui.CreateWorkerTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool DeleteWorkerTooltipLocked
	{
		get{return ui.DeleteWorkerTooltipLocked;}
		set{ui.DeleteWorkerTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool WorkerSlotTooltipLocked
	{
		get{return ui.WorkerSlotTooltipLocked;}
		set{ui.WorkerSlotTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool RaidTooltipLocked
	{
		get{return ui.RaidTooltipLocked;}
		set{ui.RaidTooltipLocked = value; NotifySubscribers();}
	}
	
	public bool RiotTooltipLocked
	{
		get{return ui.RiotTooltipLocked;}
		set{ui.RiotTooltipLocked = value; NotifySubscribers();}
	}

	/// <summary>
	/// Returns Guid.Empty in all cases.
	/// </summary>
	public override System.Guid ModelID ()
	{
		return Guid.Empty;
	}
}
