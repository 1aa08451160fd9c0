/// <summary>
/// Ids used by the civil war trial and its events: resources, event and task ids, dialog method
/// names, pictures and cells.
/// </summary>
public static class Constants
{
	/// <summary>
	/// Same strings as the Consts.Resource ids, so a value here compares equal to one taken from
	/// Consts; Resource_Army also equals ResourceTypes.Army.
	/// </summary>
	public const string Resource_Food = Consts.Resource.Food;
	public const string Resource_Production = Consts.Resource.Production;
	public const string Resource_Luxury = Consts.Resource.Luxury;
	public const string Resource_Army = Consts.Resource.Army;
	public const string Resource_Culture = Consts.Resource.Culture;

	/// <summary>
	/// Taken from the nested EgyptCults group, unlike Culture_Horus, which sits directly under
	/// Consts.Cults.
	/// </summary>
	public const string Culture_UpperEgypt = Consts.Cults.EgyptCults.UpperEgypt;
	public const string Culture_Horus = Consts.Cults.Horus;

	/// <summary>
	/// The key under which GC.Events holds the shared globals event; the tutorial tips read their
	/// flags from it with Get&lt;bool&gt;.
	/// </summary>
	public const string Event_Globals = "globals";
	public const string Event_Globals_CivilWarSkipped = "CivilWarSkipped";
	public const string Event_CivilWarTrial = "CivilWarTrial";
	public const string Event_CivilWarAiRaid = "CivilWarAiRaid";
	public const string Event_CivilWarFinalBattle = "CivilWarFinalBattle";
	public const string Event_KingPeribsen = "KingPeribsen";
	public const string Event_KingKhasekhem = "KingKhasekhem";
	public const string Event_KhasekhemwyProject = "KhasekhemwyProject";

	public const string Task_Separatism = "task_separatism_name";
	public const string Filter_Events = "events";
	public const string _title = "_title";

	/// <summary>
	/// These are method names passed as strings: the tutorial tips pass "ShowDialog" to
	/// UI.AddNotification, so each must match a public method of the event that uses it, and
	/// renaming that method without this string breaks the link.
	/// </summary>
	public const string Method_ShowDialog = "ShowDialog";
	public const string Method_ShowInfo = "ShowInfo";
	public const string Method_ShowHelp = "ShowHelp";
	public const string Method_ShowSuccess = "ShowSuccess";
	public const string Method_ShowFailed = "ShowFailed";
	public const string Method_ShowCompletedInfo = "ShowCompletedInfo";
	public const string Method_AfterTrial = "AfterTrial";
	public const string Method_RunKhasekhemwyProject = "RunKhasekhemwyProject";
	public const string Method_Recruit = "Recruit";
	public const string Method_Argue = "Argue";
	public const string Method_Buy = "Buy";
	public const string Method_Reform = "Reform";
	public const string Method_Suppress = "Suppress";

	public const string Icon_Fist = "icon_fist";
	public const string Memory_VillageEgyptian = "village_egyptian";
	public const string King_Peribsen = "king_peribsen";
	public const string King_Khasekhemwy = "king_khasekhemwy";

	public const string Achievement_TRIAL_5_1 = "TRIAL_5_1";
	public const string Achievement_TRIAL_5_2 = "TRIAL_5_2";
	public const string Achievement_TRIAL_5_3 = "TRIAL_5_3";
	public const string Achievement_TRIAL_5_4 = "TRIAL_5_4";

	/// <summary>
	/// Ten cell ids with two-digit numbers, ED01 to ED10; the zero padding is part of the id, so
	/// write them as given rather than building them from a plain number.
	/// </summary>
	public const string Cell_ED01 = "ED01";
	public const string Cell_ED02 = "ED02";
	public const string Cell_ED03 = "ED03";
	public const string Cell_ED04 = "ED04";
	public const string Cell_ED05 = "ED05";
	public const string Cell_ED06 = "ED06";
	public const string Cell_ED07 = "ED07";
	public const string Cell_ED08 = "ED08";
	public const string Cell_ED09 = "ED09";
	public const string Cell_ED10 = "ED10";
}
