/*
 * Wraps one cell's stored resource record and ties it to that resource's SourceContext, so the
 * cell's productivity becomes production the resource can collect. Additive and percentage
 * modifiers sit in two lists that UpdateProductivity folds into totals kept on the stored record.
 * The Productivity getter and setter combine those totals with the base value and the cell's own
 * multiplier, and the setter also scales by worker count. The lock count lives on the record too,
 * so it persists with it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Newtonsoft.Json;

public class CellResourceContext : Context
{
	public CellResource cellResource;

	public SourceContext Source
	{
		get
		{
			return source;
		}
	}

	[JsonIgnore]
	public CellContext Cell {get; private set;}

	/// <summary>
	/// Backed by the stored record rather than a field, so the folded additive total is saved with
	/// the cell resource.
	/// </summary>
	private float _productivityModifier
	{
		get
		{
			return cellResource.ProductivityModifier;
		}
		set
		{
			cellResource.ProductivityModifier = value;
		}
	}
	private float _percentageModifier
	{
		get
		{
			return cellResource.PercentageModifier;
		}
		set
		{
			cellResource.PercentageModifier = value;
		}
	}
	
	public override System.Guid ModelID()
	{
		return cellResource.ModelID;
	}

	public string ResourceId
	{
		get
		{
			return cellResource.ResourceId;
		}
	}

	public float Modifier
	{
		get
		{
			return _productivityModifier;
		}
	}

	public ResourceContext Resource
	{
		get
		{
			return resourceContext;
		}
	}

	public float Productivity
	{
		get
		{
			// Totals are refolded on every read unless a fold is already running.
			if(! _lockProductivity)
			{
				UpdateProductivity();
			}
			// Stops a negative additive total from taking a non-negative base below zero, and
			// writes the clamp back. Base 5 with total -8 sets the total to -5, giving 0 before
			// the multipliers.
			if(cellResource.Productivity >= 0 && cellResource.Productivity + _productivityModifier < 0)
			{
				_productivityModifier = -cellResource.Productivity;
			}
			return (float)MathUtility.UnsignedToFloor((cellResource.Productivity + _productivityModifier) * _percentageModifier * Cell.ProductivityModifier, 10f);
		}
		set
		{
			// The stored base is floored at 0, but the production below uses the unclamped value.
			cellResource.Productivity = Mathf.Max(0, value);
			// Production flows only while the cell has no tasks and the resource is unlocked;
			// otherwise the source produces 0.
			if (this.Cell.TasksCount == 0 && Resource.IsUnlocked) 
			{
				if(value >= 0 && value + _productivityModifier < 0)
				{
					_productivityModifier = -value;
				}
				
				// Base 3, additive 2, percentage 1.5 and cell multiplier 1 give 7.5 before
				// MathUtility.UnsignedToFloor, and that result is then multiplied by WorkersCount.
				source.Production = (float)MathUtility.UnsignedToFloor((value + _productivityModifier) * _percentageModifier * Cell.ProductivityModifier, 10f) * this.Cell.WorkersCount;
			}
			else
			{
				source.Production = 0;
			}
			NotifySubscribers();
		}
	}

	public bool Active
	{
		get
		{
			return _locksCount == 0;
		}
	}

	[ReflectionCompare.DoNotCompare]
	private ResourceContext resourceContext;
	private SourceContext source;

	/// <summary>
	/// Set while UpdateProductivity folds the lists, so a Productivity read in that window skips
	/// the refold.
	/// </summary>
	private bool _lockProductivity = false;
	private float _blockedProductivityValue = 0;
	private readonly List<PropertyModifier<float>> _productivityModifiers = new List<PropertyModifier<float>>();
	private readonly List<PropertyModifier<float>> _percentageModifiers = new List<PropertyModifier<float>>();
	private readonly List<PropertyModifier<bool>> _activeModifiers = new List<PropertyModifier<bool>>();

	public CellResourceContext(CellResource _cellResource, CellContext cell)
	{
		this.Cell = cell;
		cellResource = _cellResource;
		// Reuses the resource's existing source for this record's ModelID if one exists, otherwise
		// creates one of type "cells". Either way, the source is then added to the resource.
		resourceContext = ResourceContext.ContextForResource (cellResource.ResourceId);
		source = resourceContext.GetSourceById (cellResource.ModelID);
		if (source == null) 
		{
			source = new SourceContext(cellResource, "cells");
		}
		
		resourceContext.AddSource(Source);
	}

	public void AddProductivityModifier(PropertyModifier<float> modifier)
	{
		// Modifiers of type Percetnage go to the multiplicative list and all others to the
		// additive one, and the totals are refolded at once.
		if (modifier is Percetnage) 
		{
			_percentageModifiers.Add(modifier);
		}
		else 
		{
			_productivityModifiers.Add(modifier);
		}
		UpdateProductivity();
	}

	public void RemoveProductivityModifier(PropertyModifier<float> modifier)
	{
		if (modifier is Percetnage) 
		{
			_percentageModifiers.Remove(modifier);
		}
		else 
		{
			_productivityModifiers.Remove(modifier);
		}
		UpdateProductivity();
	}

	private void UpdateProductivity()
	{
		_lockProductivity = true;
		// Additive modifiers fold from 0 and percentage ones from 1, each Apply taking the
		// previous result in list order, so with no modifiers the base is unchanged.
		_productivityModifier = 0;
		foreach (PropertyModifier<float> productivity in _productivityModifiers)
		{
			_productivityModifier = productivity.Apply(_productivityModifier);
		}
		_percentageModifier = 1;
		foreach (PropertyModifier<float> productivity in _percentageModifiers)
		{
			_percentageModifier = productivity.Apply(_percentageModifier);
		}
		_lockProductivity = false;
	}

	public void BlockProductivity(bool block)
	{
		if (block) 
		{
			// Saves the stored base before zeroing it. Calling with true twice saves 0, so the
			// later false restores 0.
			this._blockedProductivityValue = cellResource.Productivity;
			this.Productivity = 0;
		} 
		else 
		{
			this.Productivity = this._blockedProductivityValue;
		}
	}

	private int _locksCount
	{
		get
		{
			return cellResource.LocksCount;
		}
		set
		{
			cellResource.LocksCount = value;
		}
	}

	public void AddLock()
	{
		// Active turns true again only after a matching RemoveLock for each AddLock; the count has
		// no lower bound.
		_locksCount++;
	}

	public void RemoveLock()
	{
		_locksCount--;
	}

	public void AddActiveModifier(PropertyModifier<bool> modifier)
	{
		_activeModifiers.Add(modifier);
	}

	public void RemoveActiveModifier(PropertyModifier<bool> modifier)
	{
		_activeModifiers.Remove(modifier);
	}

	/// <summary>
	/// Switchs the source identifier
	/// if same id return false
	/// </summary>
	/// <returns>Whether the source identifier was switched</returns>
	/// <param name="sourceId">Source identifier.</param>
	public bool SwitchSourceId(string sourceId)
	{
		// Null, empty or the current type ID change nothing and return false.
		if (string.IsNullOrEmpty (sourceId) || source.SourceType.ID == sourceId)
			return false;

		// The old source is unregistered before its replacement, built on the same record under
		// the new type ID, is added.
		resourceContext.RemoveSource (source);
		source = new SourceContext (cellResource, sourceId);
		resourceContext.AddSource (source);

		return true;
	}

	
}
