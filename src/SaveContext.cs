/*
 * Exposes one save slot's record to subscribers. Each setter writes through to the Save object and
 * then notifies, so views refresh on any field change. The save date is stored as a fourteen-digit
 * string, which also serves as the default file name.
 */
using UnityEngine;
using System;

public class SaveContext : Context
{
	public Save save;

	public SaveContext(Save s)
	{
		save = s;
	}

	public int Number 
	{
		get
		{
			return save.Number;
		}
		set 
		{
			save.Number = value;
			NotifySubscribers ();
		}
	}

	public bool IsUsed 
	{
		get
		{
			return save.IsUsed;
		}
		set 
		{
			save.IsUsed = value;
			NotifySubscribers ();
		}
	}

	public string Name 
	{
		get
		{
			return save.Name;
		}
		set 
		{
			save.Name = value;
			NotifySubscribers ();
		}
	}
	
	public string GameVersion 
	{
		get
		{
			return save.GameVersion;
		}
		set 
		{
			save.GameVersion = value;
			NotifySubscribers ();
		}
	}

	public int Turn 
	{
		get
		{
			return save.Turn;
		}
		set 
		{
			save.Turn = value;
			NotifySubscribers ();
		}
	}

	public int Population 
	{
		get
		{
			return save.Population;
		}
		set 
		{
			save.Population = value;
			NotifySubscribers ();
		}
	}

	public string FirstBonusIcon 
	{
		get
		{
			return save.FirstBonusIcon;
		}
		set 
		{
			save.FirstBonusIcon = value;
			NotifySubscribers ();
		}
	}
	
	public string SecondBonusIcon 
	{
		get
		{
			return save.SecondBonusIcon;
		}
		set 
		{
			save.SecondBonusIcon = value;
			NotifySubscribers ();
		}
	}
	
	public string ThirdBonusIcon 
	{
		get
		{
			return save.ThirdBonusIcon;
		}
		set 
		{
			save.ThirdBonusIcon = value;
			NotifySubscribers ();
		}
	}

	public string FourthBonusIcon 
	{
		get
		{
			return save.FourthBonusIcon;
		}
		set 
		{
			save.FourthBonusIcon = value;
			NotifySubscribers ();
		}
	}

	public string FirstRuleIcon 
	{
		get
		{
			return save.FirstRuleIcon;
		}
		set 
		{
			save.FirstRuleIcon = value;
			NotifySubscribers ();
		}
	}
	
	public string SecondRuleIcon 
	{
		get
		{
			return save.SecondRuleIcon;
		}
		set 
		{
			save.SecondRuleIcon = value;
			NotifySubscribers ();
		}
	}
	
	public string ThirdRuleIcon 
	{
		get
		{
			return save.ThirdRuleIcon;
		}
		set 
		{
			save.ThirdRuleIcon = value;
			NotifySubscribers ();
		}
	}
	
	public string FourthRuleIcon 
	{
		get
		{
			return save.FourthRuleIcon;
		}
		set 
		{
			save.FourthRuleIcon = value;
			NotifySubscribers ();
		}
	}

	public DateTime SaveDateTime
	{
		get
		{
			return StringToDateTime (save.SaveDateTime);
		}
		set 
		{
			save.SaveDateTime = DateTimeToString(value);
			// Only a date set while Filename is empty names the file; later date changes keep it.
			// Setting Filename here notifies as well, so subscribers hear twice.
			if (string.IsNullOrEmpty(Filename))
				Filename = save.SaveDateTime;
			NotifySubscribers ();
		}
	}

	public static String DateTimeToString(DateTime dt)
	{
		// Four digits of year, then two each of month, day, hour, minute and second, zero-padded
		// to fourteen fixed characters so StringToDateTime can cut them back out by position.
		return string.Format ("{0:D4}{1:D2}{2:D2}{3:D2}{4:D2}{5:D2}", dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
	}

	public static DateTime StringToDateTime(string str)
	{
		try
		{
			// Reads fields at fixed offsets mirroring DateTimeToString. A null, short or
			// non-numeric string, or an impossible date, lands in the catch.
			int year = int.Parse(str.Substring(0,4));
			int month = int.Parse(str.Substring(4,2));
			int day = int.Parse(str.Substring(6,2));
			int hour = int.Parse(str.Substring(8,2));
			int minute = int.Parse(str.Substring(10,2));
			int second = int.Parse(str.Substring(12,2));
			return new DateTime(year,month,day,hour,minute,second);
		}
		catch
		{
			// Any parse failure yields the current time instead of an error, so a bad stored value
			// reads as now.
			return DateTime.Now;
		}
	}

	public string SocialIconID
	{
		get
		{
			return save.SocialIconID;
		}
		set 
		{
			save.SocialIconID = value;
			NotifySubscribers();
		}
	}

	public string Filename
	{
		get
		{
			return save.Filename;
		}
		set
		{
			save.Filename = value;
			NotifySubscribers();
		}
	}

	public override System.Guid ModelID()
	{
		// Returns Guid.Empty rather than an ID taken from the save record.
		return Guid.Empty;
	}

}
