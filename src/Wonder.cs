/*
 * Models a wonder and computes its effective duration, Osiris bonus, cost, rent and bonus. When
 * CanCustomize is set, each of these adds the contributions of the chosen form, size, gallery and
 * finish, looked up by id in GameContext.Current's tables. Cost, rent and bonus come back as new
 * lists merged by resource id and then scaled: by the temple modifier for cost, by the event rent
 * factors for rent, and by the size and palace factors for parts of the bonus. WonderSettings
 * converts to and from a Hashtable, and the four part classes carry the per-part modifiers.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

public class Wonder: Model
{
	public string Id;

	public string FormId;

	public string SizeId;

	public string GalleryId;

	public string FinishId;

	public ResourceAmount[] Cost = new ResourceAmount[] { };

	public ResourceAmount[] Rent = new ResourceAmount[] { };

	public ResourceAmount[] Bonus = new ResourceAmount[] { };

	public bool CanCustomize;

	public bool Incompleted;

	public bool WasCustomized;

	public int Duration;

	public string AbilityId;

	public string OpenWonderId;

	public string MapObjectId;

	public string TerrainId;

	public string InfrastructureId;

	public string ConceptTextId;

	public string ConceptImageId;

	public string FinalFrescoId;

	public string FinalEventId;

	public string DynastyGroupId;

	/// <summary>
	/// Clone does not copy Progress or BuildedWonder, so a clone starts at 0 and null.
	/// </summary>
	public float Progress;

	public WonderSettings BuildedWonder;

	/// <summary>
	/// Shallow copy: the Cost, Rent and Bonus arrays are shared with the original, so changing an
	/// element through one wonder also changes it for the other.
	/// </summary>
	public Wonder Clone()
	{
		return new Wonder 
		{
			Id = Id,
			FormId = FormId,
			SizeId = SizeId,
            FinishId = FinishId,
            GalleryId = GalleryId,
			Duration = Duration,
			Cost = Cost,
			Rent = Rent,
			Bonus = Bonus,
			AbilityId = AbilityId,
            CanCustomize = CanCustomize,
            WasCustomized = WasCustomized,
            Incompleted = Incompleted,
            OpenWonderId = OpenWonderId,
            MapObjectId = MapObjectId,
            InfrastructureId = InfrastructureId,
            FinalFrescoId = FinalFrescoId,
            FinalEventId = FinalEventId,
			TerrainId = TerrainId,
            ConceptImageId = ConceptImageId,
            ConceptTextId = ConceptTextId,
            DynastyGroupId = DynastyGroupId
		};
	}

    /// <summary>
    /// Compares only the id and the four customization choices; Duration, costs and progress are
    /// ignored. A null argument throws on the first member access.
    /// </summary>
    public bool EqualsTo(Wonder wonder)
    {
        return Id == wonder.Id &&
            FormId == wonder.FormId &&
            SizeId == wonder.SizeId &&
            FinishId == wonder.FinishId &&
            GalleryId == wonder.GalleryId;
    }

	/// <summary>
	/// Adds each part's DurationModifier to the base, scales by Global.WonderDurationModifier,
	/// floors, and never returns less than 1. For example, 10 + 2 - 1 + 0 + 3 = 14 at a factor of
	/// 0.5 gives 7, and a result that floors to 0 is raised to 1.
	/// </summary>
	public int GetDuration()
    {
		var result = Duration;
        if(CanCustomize)
        {
			result += GameContext.Current.WonderForms[FormId].DurationModifier;
			result += GameContext.Current.WonderSizes[SizeId].DurationModifier;
			result += GameContext.Current.WonderFinishes[FinishId].DurationModifier;
			result += GameContext.Current.WonderGalleries[GalleryId].DurationModifier;
        }
		return Mathf.Max(1, Mathf.FloorToInt(result * Global.WonderDurationModifier));
    }
    
    /// <summary>
    /// Zero for wonders that cannot be customized; otherwise the sum of the four parts' OsirisBonus
    /// values.
    /// </summary>
    public float GetOsirisBonus()
    {
        var result = 0f;
        if(CanCustomize)
        {
            result += GameContext.Current.WonderForms[FormId].OsirisBonus;
            result += GameContext.Current.WonderSizes[SizeId].OsirisBonus;
            result += GameContext.Current.WonderFinishes[FinishId].OsirisBonus;
            result += GameContext.Current.WonderGalleries[GalleryId].OsirisBonus;
        }
        return result;
    }
    
    public List<ResourceAmount> GetCost()
    {
        // Copies every base entry into a new ResourceAmount, so the additions and scaling below
        // never change the objects inside the Cost array, which Clone shares.
        var result = Cost.Select(x => new ResourceAmount
        {
            ResourceId = x.ResourceId,
            Amount = x.Amount
        }).ToList();
        
        if(CanCustomize)
        {
            var form = GameContext.Current.WonderForms[FormId];
            foreach (var bonus in form.Cost)
            {
                // Merges by resource id. The first entry with that id is increased; an unseen id
                // is appended. The parts are applied in the order form, size, gallery, finish,
                // which only affects where new ids land in the list.
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var firstVariant = GameContext.Current.WonderSizes[SizeId];

            foreach (var bonus in firstVariant.Cost)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var secondVariant = GameContext.Current.WonderGalleries[GalleryId];
            foreach (var bonus in secondVariant.Cost)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var thirdVariant = GameContext.Current.WonderFinishes[FinishId];
            foreach (var bonus in thirdVariant.Cost)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
        }
        foreach (var price in result)
        {
            // The temple modifier scales the whole total, base included. For example, 100 base
            // stone plus 20 from the form at 0.9 gives 108.
            price.Amount = GameContext.Current.TempleBonusModifier * price.Amount;
        }
        return result;
    }

    public List<ResourceAmount> GetRent()
    {        
        // Copies each base rent entry before merging, for the same reason as in GetCost.
        var result = Rent.Select(x => new ResourceAmount
        {
            ResourceId = x.ResourceId,
            Amount = x.Amount
        }).ToList();

        if(CanCustomize)
        {
            var form = GameContext.Current.WonderForms[FormId];
            foreach (var bonus in form.Rent)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var firstVariant = GameContext.Current.WonderSizes[SizeId];
            foreach (var bonus in firstVariant.Rent)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var secondVariant = GameContext.Current.WonderGalleries[GalleryId];
            foreach (var bonus in secondVariant.Rent)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
            var thirdVariant = GameContext.Current.WonderFinishes[FinishId];
            foreach (var bonus in thirdVariant.Rent)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount{ ResourceId = bonus.ResourceId, Amount = bonus.Amount});
                }
            }
        }
        foreach (var rent in result)
        {
            // Rent is multiplied by both event factors. For example, 10 with a discount of 0.8 and
            // an increase of 1.5 gives 12.
            rent.Amount = Global.GlobalsEvent.WonderRentDiscount * Global.GlobalsEvent.WonderRentIncrease * rent.Amount;
        }
        return result;
    }

    /// <summary>
    /// Unlike cost and rent, no factor is applied to the whole total here; only the size and
    /// gallery contributions are scaled, as they are added.
    /// </summary>
    public List<ResourceAmount> GetBonus()
    {
        var result = Bonus.Select(x => new ResourceAmount { ResourceId = x.ResourceId, Amount = x.Amount }).ToList();
        if(CanCustomize)
        {
            var form = GameContext.Current.WonderForms[FormId];
            foreach (var bonus in form.Bonus)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount { ResourceId = bonus.ResourceId, Amount = bonus.Amount });
                }
            }
            var multiplier = 1f;
            // Only the size part's bonus is scaled: colossal and small use their global factors,
            // and any other size uses 1. For example, a size bonus of 4 with a factor of 0.5 adds
            // 2.
            if(SizeId == "colossal")
            {
                multiplier = Global.ColossalSizeBonusDebuff;
            }
            if(SizeId == "small")
            {
                multiplier = Global.SmallSizeBonusBuff;
            }
            var firstVariant = GameContext.Current.WonderSizes[SizeId];
            foreach (var bonus in firstVariant.Bonus)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount * multiplier;
                }
                else
                {
                    result.Add(new ResourceAmount { ResourceId = bonus.ResourceId, Amount = bonus.Amount * multiplier });
                }
            }
            // The multiplier is reset here, so a palace gallery uses PalaceGalleryBonusDebuff and
            // any other gallery adds its bonus at 1. The form and finish bonuses are never scaled.
            multiplier = GalleryId == "palace" ? Global.PalaceGalleryBonusDebuff : 1f;
            var secondVariant = GameContext.Current.WonderGalleries[GalleryId];
            foreach (var bonus in secondVariant.Bonus)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount * multiplier;
                }
                else
                {
                    result.Add(new ResourceAmount { ResourceId = bonus.ResourceId, Amount = bonus.Amount * multiplier });
                }
            }
            var thirdVariant = GameContext.Current.WonderFinishes[FinishId];
            foreach (var bonus in thirdVariant.Bonus)
            {
                var existingBonus = result.FirstOrDefault(x => x.ResourceId == bonus.ResourceId);
                if (existingBonus != null)
                {
                    existingBonus.Amount += bonus.Amount;
                }
                else
                {
                    result.Add(new ResourceAmount { ResourceId = bonus.ResourceId, Amount = bonus.Amount });
                }
            }
        }
        return result;
    }
}


/// <summary>
/// Records the chosen size, material, form and step count, and converts to and from a Hashtable
/// keyed "size", "material", "form" and "stepCount".
/// </summary>
public class WonderSettings
{
    public string SizeId;
    public string MaterialId;
    public string FormId;
    public int StepsCount;
    
    /// <summary>
    /// Marked for Json.NET so that deserialization uses this empty constructor and not the
    /// Hashtable one.
    /// </summary>
    [JsonConstructor]
    public WonderSettings() {}

    /// <summary>
    /// A missing key yields null for the strings, and Convert.ToInt32(null) gives 0. A value of the
    /// wrong type makes the string casts throw.
    /// </summary>
    public WonderSettings(System.Collections.Hashtable args)
    {
        SizeId = (string)args["size"];
        MaterialId = (string)args["material"];
        FormId = (string)args["form"];
        StepsCount = System.Convert.ToInt32(args["stepCount"]);
    }

    /// <summary>
    /// Uses the same keys the Hashtable constructor reads, so new WonderSettings(s.ToHashtable())
    /// reproduces s.
    /// </summary>
    public System.Collections.Hashtable ToHashtable()
    {
        System.Collections.Hashtable fromFile = new System.Collections.Hashtable();
        fromFile.Add("size", SizeId);
        fromFile.Add("form", FormId);
        fromFile.Add("material", MaterialId);
        fromFile.Add("stepCount", StepsCount);
        return fromFile;
    }
}

/// <summary>
/// Form choice; its cost, rent and bonus are added unscaled, and its duration and Osiris values are
/// summed in.
/// </summary>
public class WonderForm: IWonderConstruction
{
    public string Id { get; set; }

    public string RequiredTechnologyId { get; set; }
    
	public ResourceAmount[] Cost = new ResourceAmount[] { };

	public ResourceAmount[] Rent = new ResourceAmount[] { };

	public ResourceAmount[] Bonus = new ResourceAmount[] { };

    public int DurationModifier;

    public float OsirisBonus;
}

/// <summary>
/// Size choice; its bonus is scaled in GetBonus when the wonder's SizeId is "colossal" or "small".
/// </summary>
public class WonderSize: IWonderConstruction
{
    public string Id { get; set; }

    public string RequiredTechnologyId { get; set; }

	public ResourceAmount[] Cost = new ResourceAmount[] { };

	public ResourceAmount[] Rent = new ResourceAmount[] { };

	public ResourceAmount[] Bonus = new ResourceAmount[] { };

    public int DurationModifier;
    
    public float OsirisBonus;
    
    public int StepCount;
    
    public int MastabaSteps;

    public float Value;
}
/// <summary>
/// Gallery choice; its bonus is scaled by PalaceGalleryBonusDebuff when the wonder's GalleryId is
/// "palace".
/// </summary>
public class WonderGallery: IWonderConstruction
{
    public string Id { get; set; }

    public string RequiredTechnologyId { get; set; }

	public ResourceAmount[] Cost = new ResourceAmount[] { };

	public ResourceAmount[] Rent = new ResourceAmount[] { };

	public ResourceAmount[] Bonus = new ResourceAmount[] { };
    
    public int DurationModifier;
    
    public float OsirisBonus;
}
/// <summary>
/// Finish choice; its cost, rent and bonus are added unscaled in every calculation.
/// </summary>
public class WonderFinish: IWonderConstruction
{
    public string Id { get; set; }

    public string RequiredTechnologyId { get; set; }

	public ResourceAmount[] Cost = new ResourceAmount[] { };

	public ResourceAmount[] Rent = new ResourceAmount[] { };

	public ResourceAmount[] Bonus = new ResourceAmount[] { };

    public int DurationModifier;
    
    public float OsirisBonus;
}
