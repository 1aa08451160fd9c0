/*
 * Wraps a cult model and decides when the cult can be honored and what honoring it costs.
 * Available combines a once-per-turn limit, a tech requirement and two cult-specific exceptions.
 * The per-resource price uses one formula in IsEnoughResources, IsOsirisMinCost and Honor. Honor
 * pays that price or uses up a one-time zero-price pass, raises every cult's additive discount,
 * queues the blessing event and stores the turn, which HonorPerTurnLimit reads afterwards.
 * CompareTo orders cults by Position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CultContext : Context, IComparable<CultContext>
{
    private readonly Cult _cult;
    private bool _isZeroPriceEnabled;

    public CultContext(Cult cult)
    {
        _cult = cult;
    }

    public override Guid ModelID()
    {
        return _cult.ModelID;
    }

    public string ID
    {
        get { return _cult.ID; }
    }

    public string Name
    {
        get { return _cult.Name; }
    }

    public string ImageId
    {
        get { return _cult.ImageId; }
    }

    public int Position
    {
        get
        {
            return _cult.Position;
        }
    }

    public string IconId
    {
        get
        {
            return _cult.IconId;
        }
    }

    public string LongDescription
    {
        get
        {
            return _cult.LongDescription;
        }
    }

    public string ShortDescription
    {
        get
        {
            return _cult.ShortDescription;
        }
        set
        {
            _cult.ShortDescription = value;
            NotifySubscribers();
        }
    }

    public string Requirement
    {
        get
        {
            return _cult.Requirement;
        }
        set
        {
            _cult.Requirement = value;
            NotifySubscribers();
        }
    }

    public bool Available
    {
        get
        {
            // The cults listed in HonorPerTurnLimit cannot be honored again on the turn they were
            // last honored.
            if (HonorPerTurnLimit)
            {
                return false;
            }

            // Osiris becomes unavailable once any of its effective prices falls below zero.
            if (_cult.ID == "osiris" && IsOsirisMinCost())
            {
                return false;
            }

            // Ptah skips its tech requirement when the start_spirits_neutral bonus is selected.
            return RequiredTechExplored
                   || (_cult.ID == "ptah" && GameContext.Current.Bonuses["start_spirits_neutral"].Selected);
        }
    }

    public bool HonorPerTurnLimit {
        get {
            return GameContext.Current.Turn == _cult.ActivationTurn &&
                (ID == "seth" || ID == "seshat" || ID == "hathor" || ID == "thoth" || ID == "osiris");
        }
    }

    public bool RequiredTechExplored
    {
        get
        {
            // An empty requirement means no tech is needed.
            return string.IsNullOrEmpty(_cult.Requirement) || GameContext.Current.Techs[_cult.Requirement].Explored;
        }
    }

    public Dictionary<string, float> Prices
    {
        get
        {
            return _cult.Prices;
        }
    }

    public bool IsBlessingActive
    {
        get
        {
            // Returns false when there is no event id or no controller, and logs an error when the
            // event cannot be found. Seth also counts as active while protection remains.
            if (string.IsNullOrEmpty(EventId) || GameEventController.Instance == null)
                return false;
            var evt = GameEventController.Instance.GetEvent(EventId);
            if (evt == null)
            {
                Debug.LogError("Event not implemented: " + EventId);
                return false;
            }
            return evt.Duration > 0 || (ID == "seth" && GameContext.Current.SethProtectAmount > 0);
        }
    }

    public string EventId
    {
        get
        {
            return _cult.EventId;
        }
        set
        {
            _cult.EventId = value;
            NotifySubscribers();
        }
    }

    public bool IsEnoughResources
    {
        // The effective price is the base value plus AddModifier, clamped to at least 1, times
        // MultiplyModifier, then passed through UnsignedToFloor with 10. For example, base 20,
        // AddModifier 5 and MultiplyModifier 0.5 give max(1, 25) × 0.5 = 12.5 before that last
        // step.
        get { return Prices.All(kv =>  GameContext.Current.ResourcesContext[kv.Key].Count >= MathUtility.UnsignedToFloor((Mathf.Max(1, kv.Value + WorshipDiscount.AddModifier)) * WorshipDiscount.MultiplyModifier, 10f)); }
    }

    private bool IsOsirisMinCost()
    {
        // True when any price, computed as in IsEnoughResources, comes out below zero.
        return Prices.Any(kv => MathUtility.UnsignedToFloor((Mathf.Max(1, kv.Value + WorshipDiscount.AddModifier)) * WorshipDiscount.MultiplyModifier, 10f) < 0);
    }

    public bool IsZeroPriceEnabled
    {
        get
        {
            return _isZeroPriceEnabled;
        }
        set {
            _isZeroPriceEnabled = value;
            NotifySubscribers();
        }
    }

    public TaskPriceModifiers WorshipDiscount
    {
        get
        {
            return _cult.WorshipDiscount;
        }
        set
        {
            _cult.WorshipDiscount = value;
            NotifySubscribers();
        }
    }

    public void Honor()
    {
        if (!Available) return;
        if (!IsEnoughResources && !IsZeroPriceEnabled)
            return;
        // An active blessing is not restarted for Seth, who gains extra protection instead. For
        // any other cult the running event is ended so it can be queued again below.
        if (IsBlessingActive)
        {
            if (ID == "seth")
            {
                Global.AddSethProtects(Global.SethProtectBonus);
            }
            else
            {
                GameEventController.Instance.EndEvent(EventId);
            }
        }
        // The zero-price pass is used up once, and no resources are spent and no discounts are
        // raised.
        if (IsZeroPriceEnabled)
        {
            IsZeroPriceEnabled = false;
        }
        else
            {

            foreach (var kv in Prices)
            {
                GameContext.Current.ResourcesContext[kv.Key].Count -= MathUtility.UnsignedToFloor((Mathf.Max(1, kv.Value + WorshipDiscount.AddModifier)) * WorshipDiscount.MultiplyModifier, 10f);
            }

            // Every cult, this one included, gets CultCostIncrement added, so each paid honor
            // makes later honors cost more.
            foreach (var cult in GameContext.Current.Cults.Values) {
				cult.WorshipDiscount.AddModifier += Global.CultCostIncrement;
			}
            // With no_gods selected, Osiris's own increase totals 10, being the shared increment
            // plus 10 minus the increment.
            if (ID == "osiris" && Global.GameParamSelected("no_gods"))
            {
                WorshipDiscount.AddModifier += 10 - Global.CultCostIncrement;
            }
        }

        // Seth's event was not ended above, so while his blessing is active no new event is
        // queued.
        if (!(ID == "seth" && IsBlessingActive))
        {
            GameEventController.Instance.AddEventToQueue(EventId);
        }

        Global.GlobalsEvent.CultWorshipped = true;

        // Storing the turn is what HonorPerTurnLimit compares against on later calls.
        _cult.ActivationTurn = GameContext.Current.Turn;
    }

    public int CompareTo(CultContext other)
    {
        return Position.CompareTo(other.Position);
    }
}
