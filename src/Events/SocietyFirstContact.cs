/*
 * Reveals the unexplored society cell nearest to the player's explored land and announces that a
 * society has discovered the player. The event lasts one step. CanWeStart picks the cell, and
 * Begin explores it, records the society as contacted and shows the dialog. Begin also sets the
 * first-contact turn that SocietyAnnexationPlayer uses to delay attacks.
 * SocietyFirstContactByPlayer calls GetFoundSocietyCell so that it does not announce the same cell
 * twice, and it reuses GetSocietyDescription.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

//первый контак
namespace Events
{
    public class SocietyFirstContact : GameEvent
    {
        Dictionary<string, int> _citySocietyCellsDepths = new Dictionary<string, int>();
        
        private string _cellWithSocietyId;
        private string _message;

        [JsonIgnore]
        public CellContext _cellWithSociety
        {
            // The cell is looked up again from its stored id on every access, and the JsonIgnore
            // attribute keeps this property out of JSON.
            get{return GC.GetCell(_cellWithSocietyId);}
            set { _cellWithSocietyId = value?.ID; }
        }
       
        public CellContext GetFoundSocietyCell()
        {
            return _cellWithSociety;
        }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            _citySocietyCellsDepths.Clear();
            // Targets are unexplored cells that hold a society not yet contacted. Sources are
            // explored cells with no society.
            var cities = GC.City.Cells.Values
                .Where(c => !c.IsExplored && c.HasSociety&&!GC.SocietyFirstContacted.Contains(c.SocietyContext.SocietyId)).ToList();
            if (!cities.Any())
                return false;
            var decached = GC.City.Cells.Values.Where(c => c.IsExplored && !c.HasSociety).ToList();
            _cellWithSociety = null;
            var minDepth = int.MaxValue;
            // Checks every source and target pair and keeps the target with the smallest depth.
            // Because the comparison is strict, a tie keeps the pair found first.
            foreach (var dec in decached)
            foreach (var city in cities)
            {
                var depth = GC.GetDepthBetweenCells(dec.ID, city.ID);
                if (depth >= minDepth)
                    continue;
                minDepth = depth;
                _cellWithSociety = city;
            }
            return _cellWithSociety != null;
        }

        public override void Begin()
        {
            Duration = 1;
            var siciRelat = _cellWithSociety.SocietyContext.PlayerRelationship();
            // In tutorial mode, the first society met gets its relationship level set to 50 unless
            // the relationship is already neutral. The globals flag stops this from happening
            // again.
            if(GC.Events["globals"].Get<bool>("tutorial_mode")&&!GC.Events["globals"].Get<bool>("TutorialSocietyAsctivated"))
            {
                if (siciRelat.RelationshipId!="neutral")
                    siciRelat.Level = 50;
                GC.Events["globals"].Set("TutorialSocietyAsctivated",true);

                }
            _cellWithSociety.Explore();


            var society = _cellWithSociety.SocietyContext;
            // The achievement is granted only for the "cattle" cult when the player relationship
            // level is effectively 100.
            if (society.CultId == "cattle"
                && Mathf.Approximately(society.PlayerRelationship().Level, 100))
            {
                SteamWrapper.SetAchievement("STNDRT_WRITING_BULL");
            }
            var societyDescription = GetSocietyDescription(_cellWithSociety);

            UI.AddEffect(this, _cellWithSociety.SocietyContext.CultIconId,
            _cellWithSociety.SocietyContext.EffectBackgroundId,
                "ShowDialog", LM.Get("event_society_first_contact_title", _cellWithSociety.SocietyContext.CultOnlyName),
                _cellWithSociety.ID);
            PlaySoundInQueue(EventSoundType.Positive);
            _message = LocalizationManager.Get("event_society_first_contact_description_we_were_discovered", _cellWithSociety.SocietyContext.CultOnlyName,
                    societyDescription);
            ShowDialog();
            // Recording the society here prevents CanWeStart from choosing it again. The
            // first-contact turn is set only for the first society in the list.
            GC.SocietyFirstContacted.Add(_cellWithSociety.SocietyContext.SocietyId);
            if (GC.SocietyFirstContacted.Count == 1)
                GC.SocietyFirstContactedTurn = GC.Turn;
            
        }

        public override void Step()
        {
            Duration--;
        }

        public static string GetSocietyDescription(CellContext cellWithSociety)
        {
            var societyDescription = string.Empty;
            switch (cellWithSociety.SocietyContext.PlayerRelationship().RelationshipId)
            {
                case "hostile":
                    societyDescription = "event_society_first_contact_description_hostile";
                    break;
                case "neutral":
                    societyDescription = "event_society_first_contact_description_neutral";
                    break;
                case "friendly":
                    societyDescription = "event_society_first_contact_description_friendly";
                    break;
            }
            // Maps the relationship id to a description text key and fetches that text.
            return LocalizationManager.Get(societyDescription);
        }

        public void ShowDialog()
        {
            if (_cellWithSociety == null || _cellWithSociety.SocietyContext == null)
            {
                return;
            }

            CreateDialog(this,_message, _cellWithSociety.SocietyContext.CultOnlyName);
        }

        public  void CreateDialog(GameEvent gameEvent,string message,string cultName)
        {
         
            EventDialogController.CreateDialog(gameEvent,
                LocalizationManager.Get("event_society_first_contact_title", cultName),
                string.Format("{0}{1}", message, Global.GetTurnsLeftString(1)),
                "egyptian_and_libyan_1", "top", false);
            EventDialogController.AddButton(LocalizationManager.Get("ui_find"),
                LocalizationManager.Get("button_move_tooltip"), "MoveCameraTo");
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(null, false);
        }

        public void MoveCameraTo()
        {
            if (_cellWithSociety.IsExplored)
                UI.MoveCameraTo(_cellWithSociety);
        }
    }
}
