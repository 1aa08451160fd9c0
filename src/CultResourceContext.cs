/*
 * Exposes a cult resource's id, its description, and the resource id and count for both its income
 * and its price. Each setter writes to the model and then notifies subscribers. The price count is
 * an int, while the income count is a float.
 */
using System;

public class CultResourceContext: Context
{
	private CultResource cultRes;
	public CultResourceContext(CultResource res)
	{
		cultRes = res;
	}

	public override Guid ModelID ()
	{
		return cultRes.ModelID;
	}

	public string ID
	{
		get { return cultRes.ID; }
	}

	public string Description
	{
		get { return cultRes.Description; }
		set
		{
			cultRes.Description = value;
			NotifySubscribers();
		}
	}

	public string IncomeResourceId
	{
		get { return cultRes.IncomeResourceId; }
		set
		{
			cultRes.IncomeResourceId = value;
			NotifySubscribers();
		}
	}
	
	public float IncomeResourceCount
	{
		get { return cultRes.IncomeResourceCount; }
		set
		{
			cultRes.IncomeResourceCount = value;
			NotifySubscribers();
		}
	}

	public string PriceResourceId
	{
		get { return cultRes.PriceResourceId; }
		set
		{
			cultRes.PriceResourceId = value;
			NotifySubscribers();
		}
	}
	
	public int PriceResourceCount
	{
		get { return cultRes.PriceResourceCount; }
		set
		{
			cultRes.PriceResourceCount = value;
			NotifySubscribers();
		}
	}
}
