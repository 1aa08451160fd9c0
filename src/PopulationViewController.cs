/*
 * Keeps the population panel in step with the current game context. It subscribes to the food
 * resource so that food changes reach this view. UpdateState redraws the free-worker count, the
 * worker buttons and their tooltips, and writes the bottom-bar tooltip texts into UIState only
 * when they change. The button handlers change the context, and killing the last free worker runs
 * a fade through EffectQueue before the count is drawn again.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;

public class PopulationViewController : ContextView<GameContext>
{
	public GameObject FixedWorkerCards;

	public TextWithBg FreeWorkersCount;

	public ButtonWithTooltip AddWorkerButton;

	public ButtonWithTooltip KillWorkerButton;

	public TooltipView WorkerSlotTooltip;

	private FadeController workerFadeController;

	/// <summary>
	/// While true, UpdateState leaves the free-worker cards and count alone so the queued fade can
	/// finish; the last queued effect clears it and marks the view dirty.
	/// </summary>
	private bool wasKilled;

	/// <summary>
	/// Waits as long as the fade itself, so the next queued effect starts only after the cards have
	/// faded out.
	/// </summary>
	private IEnumerator FadeOut()
	{
		workerFadeController.FadeOut(0.3f);
		yield return new WaitForSeconds(0.3f);
	}

	public void WorkerKilled()
	{
		wasKilled = true;
		new SoundSystem().Play("worker_disappear");
		EffectQueue.Add(FadeOut);
		EffectQueue.Add(null, delegate
		{
			wasKilled = false;
			MarkDirty();
		});
	}

	private void Start()
	{
		BindWith(GameController.CurrentGameContext());
		workerFadeController = FixedWorkerCards.GetComponent<FadeController>();
		// After BindWith and the FadeController lookup, because UpdateState uses
		// workerFadeController once updates start.
		GameContext.Current.ResourcesContext["food"].SubscribeView(this);
	}

	protected override void UpdateState()
	{
		if (!wasKilled)
		{
			// Free workers are Population minus BusyWorkers; for example, 5 and 3 show "2" and
			// keep the cards visible, while 0 hides them.
			int num = GetContext().Population - GetContext().BusyWorkers;
			if (num > 0)
			{
				workerFadeController.Show();
			}
			else
			{
				workerFadeController.Hide();
			}
			FreeWorkersCount.text = num.ToString();
		}
		// A locked tooltip is pinned open and its canvas drops to sorting order 10; an unlocked
		// one goes back to 100.
		if (GetContext().UIState.WorkerSlotTooltipLocked)
		{
			WorkerSlotTooltip.GetComponent<Canvas>().sortingOrder = 10;
			WorkerSlotTooltip.text = GetContext().UIState.WorkerSlotTooltip;
			WorkerSlotTooltip.Lock(immediately: true);
		}
		else
		{
			WorkerSlotTooltip.GetComponent<Canvas>().sortingOrder = 100;
			WorkerSlotTooltip.Unlock();
		}
		// Costs are compared in whole hundredths after flooring: with 2.999 food and a cost of 3,
		// 299 is less than 300 and the button stays disabled. This must run before
		// GetAddWorkerTooltip, which reads Interactable.
		AddWorkerButton.Interactable = !GetContext().UIState.CreateWorkerLocked && Mathf.FloorToInt(100f * GetContext().ResourcesContext["food"].Count) >= Mathf.FloorToInt(100f * GetContext().WorkerFoodCost) && Mathf.FloorToInt(100f * GetContext().ResourcesContext["luxury"].Count) >= Mathf.FloorToInt(100f * GetContext().WorkerLuxuryCost);
		if (GetContext().UIState.CreateWorkerTooltipLocked)
		{
			AddWorkerButton.LockTooltip();
			AddWorkerButton.TooltipText = GetContext().UIState.CreateWorkerTooltip;
			AddWorkerButton.tooltip.CanvasCache.sortingOrder = 10;
		}
		else
		{
			AddWorkerButton.UnlockTooltip();
			AddWorkerButton.TooltipText = GetAddWorkerTooltip();
			AddWorkerButton.tooltip.CanvasCache.sortingOrder = 100;
		}
		// At least one worker must remain, so a population of 1 disables the kill button; set
		// before GetKillWorkerTooltip reads it.
		KillWorkerButton.Interactable = GetContext().Population > 1 && !GetContext().UIState.DeleteWorkerLocked;
		if (GetContext().UIState.DeleteWorkerTooltipLocked)
		{
			KillWorkerButton.LockTooltip();
			KillWorkerButton.TooltipText = GetContext().UIState.DeleteWorkerTooltip;
			KillWorkerButton.tooltip.CanvasCache.sortingOrder = 10;
		}
		else
		{
			KillWorkerButton.UnlockTooltip();
			KillWorkerButton.TooltipText = GetKillWorkerTooltip();
			KillWorkerButton.tooltip.CanvasCache.sortingOrder = 100;
		}
		StringBuilder stringBuilder = new StringBuilder();
		// The icon names the other map: the house while on Egypt, the pyramids anywhere else.
		string text = ((GetContext().GetCurrentMapContext() != GetContext().Egypt) ? "icon_pyramids" : "icon_house");
		if (GetContext().UIState.MapButtonIconId != text)
		{
			GetContext().UIState.MapButtonIconId = text;
		}
		if (!GetContext().UIState.MapButtonTooltipLocked)
		{
			string text2 = string.Empty;
			// A locked map button shows the locked text, in a sandbox form when "company_sandbox"
			// is selected; otherwise the text names the map the button switches to.
			text2 = ((!GetContext().UIState.MapButtonLocked) ? ((GetContext().GetCurrentMapContext() != GetContext().Egypt) ? LocalizationManager.Get("ui_map_button_egypt") : LocalizationManager.Get("ui_map_button_city")) : ((!Global.GameParamSelected("company_sandbox")) ? LocalizationManager.Get("ui_map_button_egypt_locked") : LocalizationManager.Get("ui_map_button_egypt_locked_sandbox")));
			if (GetContext().UIState.MapButtonTooltip != text2)
			{
				GetContext().UIState.MapButtonTooltip = text2;
			}
		}
		if (!GetContext().UIState.CultsButtonTooltipLocked)
		{
			stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(LocalizationManager.Get("ui_bottom_cults_title"));
			stringBuilder.Append(LocalizationManager.Get(GetContext().UIState.CultsButtonLoked ? "ui_bottom_cults_locked" : "ui_bottom_cults_short"));
			if (GetContext().UIState.CultsButtonTooltip != stringBuilder.ToString())
			{
				GetContext().UIState.CultsButtonTooltip = stringBuilder.ToString();
			}
		}
		if (!GetContext().UIState.TechsButtonTooltipLocked)
		{
			stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(LocalizationManager.Get("ui_bottom_tech_title"));
			stringBuilder.Append(LocalizationManager.Get(GetContext().UIState.TechsButtonLocked ? "ui_bottom_tech_locked" : "ui_bottom_tech_short"));
			if (GetContext().UIState.TechsButtonTooltip != stringBuilder.ToString())
			{
				GetContext().UIState.TechsButtonTooltip = stringBuilder.ToString();
			}
		}
		if (!GetContext().UIState.MenuButtonTooltipLocked)
		{
			stringBuilder = new StringBuilder();
			stringBuilder.AppendLine(LocalizationManager.Get("ui_bottom_menu_title"));
			stringBuilder.Append(LocalizationManager.Get("ui_bottom_menu_short"));
			if (GetContext().UIState.MenuButtonTooltip != stringBuilder.ToString())
			{
				GetContext().UIState.MenuButtonTooltip = stringBuilder.ToString();
			}
		}
		// Filled only when empty, so any turn tooltip already set is kept.
		if (string.IsNullOrEmpty(GetContext().UIState.TurnButtonTooltip))
		{
			GetContext().UIState.TurnButtonTooltip = LocalizationManager.Get("ui_bottom_end_turn_btn_short");
		}
	}

	private string GetKillWorkerTooltip()
	{
		string value = string.Empty;
		if (!KillWorkerButton.Interactable)
		{
			value = LocalizationManager.Get("ui_cant_kill_worker_description");
		}
		// The "cannot kill" line is added only when the button was disabled by UpdateState.
		return LocalizationManager.Get("ui_kill_worker_tooltip", 1, value, Global.FoodPopulationConsumption, Global.LuxuryPopulationConsumprion.ToString("0.#"), GetContext().WorkerFoodFromKill.ToString("0.#"));
	}

	private string GetAddWorkerTooltip()
	{
		string arg = LocalizationManager.Get("ui_create_worker_cost", GetContext().WorkerFoodCost.ToString("0.#"), GetContext().WorkerLuxuryCost.ToString("0.#"));
		string arg2 = LocalizationManager.Get("ui_create_worker_rent", Global.FoodPopulationConsumption, Global.LuxuryPopulationConsumprion.ToString("0.#"));
		string arg3 = LocalizationManager.Get("ui_create_worker_bonus", 1);
		string empty = string.Empty;
		if (!AddWorkerButton.Interactable)
		{
			empty = LocalizationManager.Get("ui_can_not_be_done");
		}
		return LocalizationManager.Get("ui_create_worker_tooltip", arg, arg2, arg3, empty);
	}

	/// <summary>
	/// Moves nothing for null holders, the same holder, or when the source has no worker to remove.
	/// </summary>
	public void MoveWorker(ICardHolder from, ICardHolder to)
	{
		if (from != null && to != null && from != to && from.RemoveWorker())
		{
			// If the target refuses, the worker goes back to the source; the error is logged only
			// when both refuse.
			if (!to.AddWorker() && !from.AddWorker())
			{
				Debug.LogError("Error while moving worker");
			}
			MarkDirty();
		}
	}

	public void CreateWorker()
	{
		GetContext().CreateWorker();
		GameContext.Current.ResourcesContext["food"].NotifySubscribers();
	}

	public void KillWorker()
	{
		// The food refund is added before the context removes the worker.
		GameContext.Current.ResourcesContext["food"].Count += GetContext().WorkerFoodFromKill;
		GetContext().KillWorker();
		// The fade runs only when this kill leaves no free workers and the cards are still shown.
		if (GetContext().Population - GetContext().BusyWorkers == 0 && FixedWorkerCards.activeSelf)
		{
			WorkerKilled();
		}
	}

	public void CreateWarrior()
	{
		GetContext().AddWarrior();
	}

	public void KillWarrior()
	{
		GetContext().KillWarrior();
	}
}
