/*
 * Describes a strategic resource and turns its bonus list into display text. ToBonusText writes a
 * sign and a scaled amount before each resource icon. When an entry's amount equals the one before
 * it, only the icon is written, so a run of equal values shares one number. The localized name and
 * context name are looked up through keys built from Id.
 */
using UnityEngine;

public class StrategicResource: Model
{
    public string Id;

    public string Description;

    public string ResourceTypeId;

    public string IconId;

    public string WorkerAnimationId;

    public string WorkerBackgroundId;

    public ResourceAmount[] Bonus = new ResourceAmount[] { };

    /// <summary>
    /// Each amount is modifier * (Amount + addModifier). Bonuses of 2, 2 and 3 with the defaults
    /// give "+2 &lt;icon=a/&gt; &lt;icon=b/&gt;+3 &lt;icon=c/&gt;". prev starts at float.MaxValue
    /// so that the first entry gets its number.
    /// </summary>
    public string ToBonusText(string sign = "+", float modifier = 1.0f, float addModifier = 0.0f)
    {
        var sb = new System.Text.StringBuilder();
        var prev = float.MaxValue;
        for(int i = 0; i < Bonus.Length; ++i)
        {
            var amount = modifier * (Bonus[i].Amount + addModifier);
            if (amount == prev)
            {
                sb.Append(string.Format(" <icon={0}/>", Consts.Resource.ResourceToIcon[Bonus[i].ResourceId]));
            }
            else
            {
                sb.Append(sign);
                sb.Append(amount.ToString("0.#"));
                sb.Append(string.Format(" <icon={0}/>", Consts.Resource.ResourceToIcon[Bonus[i].ResourceId]));
            }
            prev = amount;
        }
        return sb.ToString();
    }

    public string ToLocalizedName()
    {
        return LocalizationManager.Get("strategic_resource_" + Id + "_name");
    }

    public string ToLocalizedNameContext()
    {
        return LocalizationManager.Get("strategic_resource_" + Id + "_name_context");
    }
}
