/*
 * Closes the Khasekhemwy project with a two-way choice. End picks the god name for the temple
 * option from the starting bonuses, then shows a dialog whose buttons call Pyramid or Temple by
 * name. Pyramid adds 8 culture and Temple adds 1 authority. Each shows a result dialog and then
 * queues NextWonder, which begins the next wonder of the KhasekhemwyProject quest.
 */
namespace Events
{
	public class KhasekhemwyProjectCompleted : GameEvent
	{
		private const float _cultureBonus = 8f;
		/// <summary>
		/// Although it is named for maat, Temple applies this value as an authority bonus.
		/// </summary>
		private const float _maatBonus = 1f;
		private string _selectedGod;
		
		public KhasekhemwyProjectCompleted()
		{
		}

		public override void End()
		{
			// The ptah key is the default. The two checks run in order, so if both
			// start_spirits_frendly and start_spirits_evil are selected, the seth key wins.
			_selectedGod = LM.Get("wonder_khasekhemwy_temple_ptah");
			if (GC.Bonuses["start_spirits_frendly"].Selected)
			{
				_selectedGod = LM.Get("wonder_khasekhemwy_temple_horus");
			}
			if(GC.Bonuses["start_spirits_evil"].Selected)
			{
				_selectedGod = LM.Get("wonder_khasekhemwy_temple_seth");
			}
						
			PlaySoundInQueue(EventSoundType.Popup, true);
			ShowDialog();
		}

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("wonder_khasekhemwy_completed_title"), LM.Get("wonder_khasekhemwy_completed_text"), "priests_procession", "top");
			UI.AddButton(LM.Get("wonder_khasekhemwy_completed_pyramid_text"), LM.Get("wonder_khasekhemwy_completed_pyramid_tooltip", _cultureBonus), "Pyramid", true);
			UI.AddButton(LM.Get("wonder_khasekhemwy_completed_temple_text"), LM.Get("wonder_khasekhemwy_completed_temple_tooltip", _selectedGod, _maatBonus), "Temple", true);
			
			UI.ShowDialog(true);
		}

		public void Pyramid()
		{
			Global.AbsolutBonusSet(this, "culture", _cultureBonus, "events");
			PlaySoundInQueue(EventSoundType.Positive, true);
			UI.CreateDialog(this, LM.Get("wonder_khasekhemwy_completed_pyramid_selected_title"), LM.Get("wonder_khasekhemwy_completed_pyramid_selected_text", _cultureBonus), "priests_procession", "top");
			UI.AddCloseButton();
			UI.ShowDialog();

			UI.ExecuteInQueue("NextWonder");
		}
		
		public void Temple()
		{
			Global.AbsolutBonusSet(this, "authority", _maatBonus, "events");
			PlaySoundInQueue(EventSoundType.Positive, true);
			UI.CreateDialog(this, LM.Get("wonder_khasekhemwy_completed_temple_selected_title", _selectedGod), LM.Get("wonder_khasekhemwy_completed_temple_selected_text", _selectedGod, _maatBonus), "priests_procession", "top");
			UI.AddCloseButton();
			UI.ShowDialog();
			
			UI.ExecuteInQueue("NextWonder");
		}		
		
		public void NextWonder()
		{
			((WonderQuest) GC.Events["KhasekhemwyProject"]).BeginNextWonder();
		}
	}
}
