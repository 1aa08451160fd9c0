using System;

/// <summary>
/// Save slot summary. Sorting puts the newest SaveDateTime first.
/// </summary>
public class Save : IComparable<Save>
{
	/// <summary>
	/// The number.
	/// </summary>
	public int Number;	
	/// <summary>
	/// The is used.
	/// </summary>
	public bool IsUsed;
	/// <summary>
	/// The name.
	/// </summary>
	public string Name;
	/// <summary>
	/// The turn.
	/// </summary>
	public int Turn;
	/// <summary>
	/// The population.
	/// </summary>
	public int Population;
	public string FirstBonusIcon;
    public string SecondBonusIcon;
    public string ThirdBonusIcon;
    public string FourthBonusIcon;

    public string FirstRuleIcon;
    public string SecondRuleIcon;
    public string ThirdRuleIcon;
    public string FourthRuleIcon;

    public string SaveDateTime;

    public string SocialIconID;

    public string Filename;

	public string GameVersion;
	
	/// <summary>
	/// An unused slot gets the latest possible date, so it sorts before real saves.
	/// </summary>
	public Save() {
		SaveDateTime = SaveContext.DateTimeToString(DateTime.MaxValue);
		IsUsed = false;
	}

    public int CompareTo(Save other)
    {
        return SaveContext.StringToDateTime(other.SaveDateTime).CompareTo(SaveContext.StringToDateTime(SaveDateTime));
    }
}
