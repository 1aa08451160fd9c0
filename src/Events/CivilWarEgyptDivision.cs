/*
 * Splits Egypt for the civil war. Begin returns ED01, ED02 and ED04 to their origin cults, moves
 * ED05 through ED10 into the upper_egypt society and lowers its relations with the player by 80.
 * It then runs CivilWarEconomy and queues CivilWarEgyptWeaking. UpperEgypt finds the society among
 * live or removed societies, or creates it at ED09, and caches it. The dialog methods link to each
 * other through buttons that name them.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
    public class CivilWarEgyptDivision : GameEvent
    {
        private readonly string[] _upperEgyptCells = new string[] { "ED04", "ED05", "ED06", "ED07", "ED08", "ED10" };
        private float _separatistAmount;
        private float _unrestedSeparatistAmount;
        /// <summary>
        /// Subtracted from the relationship level in both Begin and Unrest, and shown in the Unrest
        /// tooltip.
        /// </summary>
        private int _relationsDebuff = 80;
        [JsonIgnore]
        private SocietyContext _upperEgypt;

        [JsonIgnore]
        public SocietyContext UpperEgypt
        {
            get
            {
                // Search order is live societies, then removed ones; only when both miss is a new
                // society built at ED09, after any society there is cleared. Each time the cache
                // is filled, the relationship level is set silently to 60.
                if (_upperEgypt == null)
                {
                    _upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
                    if (_upperEgypt == null)
                    {
                        _upperEgypt = GC.RemovedSocieties.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
                    }
                    if (_upperEgypt == null)
                    {
                        var cell = GC.Egypt.Cells["ED09"];
                        if (cell.HasSociety) SocietyController.Instance.RemoveSociety(cell);
                        _upperEgypt = SocietyController.Instance.CreateSocietyAtEgyptMap("ED09", "upper_egypt");
                    }
                    _upperEgypt.PlayerRelationship().SetLevelSilent(60);
                }
                return _upperEgypt;
            }
        }

        public override void Begin()
        {
            // Restore control
            _upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
            // Begin fills the cache itself, so a live society found here skips the getter's
            // fallback and the reset to 60.
            UpperEgypt.ControlType = SocietyControlType.Independent;
            
            GC.Egypt.Cells["ED01"].SocietyContext.ReturnToOriginCult();
            GC.Egypt.Cells["ED02"].SocietyContext.ReturnToOriginCult();
            GC.Egypt.Cells["ED04"].SocietyContext.ReturnToOriginCult();

            // ED09 is included; a cell already in UpperEgypt keeps its society and only loses its
            // worker.
            ChangeSocietyCult(GC.Egypt.Cells["ED05"]);
            ChangeSocietyCult(GC.Egypt.Cells["ED06"]);
            ChangeSocietyCult(GC.Egypt.Cells["ED07"]);
            ChangeSocietyCult(GC.Egypt.Cells["ED08"]);
            ChangeSocietyCult(GC.Egypt.Cells["ED09"]);
            ChangeSocietyCult(GC.Egypt.Cells["ED10"]);
            UI.MoveCameraTo(GC.Egypt.Cells["ED05"]);

            // Relations debuff
            var upperEgyptForPlayerRelations = GC.Societies.Values.FirstOrDefault(x => x.CultId == "upper_egypt");
            // The search matches CultId, not OriginCultId; if no society has that cult, no debuff
            // is applied.
            if (upperEgyptForPlayerRelations != null)
            {
                upperEgyptForPlayerRelations.PlayerRelationship().Level -= _relationsDebuff;
            }

            // Next event
            GC.RunEvent("CivilWarEconomy");
            // CivilWarEgyptWeaking is started from Begin2, which is handed to the UI queue by name
            // instead of being called directly.
            UI.ExecuteInQueue(nameof(Begin2));
        }

        public void Begin2()
        {
            GC.RunEvent("CivilWarEgyptWeaking");
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this,
                LM.Get("trial_civil_war_egypt_division_title"),
                LM.Get("trial_civil_war_egypt_division_text"),
                "pharaoh_speak_2", "top");

            UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), nameof(ShowInfo));
            // Tooltip amounts are the stored float amounts multiplied by 1000.
            UI.AddButton(LM.Get("trial_civil_war_egypt_division_reforms_text"), LM.Get("trial_civil_war_egypt_division_reforms_tooltip", _separatistAmount * 1000), nameof(Reform));
            UI.AddButton(LM.Get("trial_civil_war_egypt_division_unrest_text"), LM.Get("trial_civil_war_egypt_division_unrest_tooltip", _unrestedSeparatistAmount * 1000, _relationsDebuff), nameof(Unrest));
            UI.ShowDialog(true);
        }

        public void ShowInfo()
        {
            UI.CreateDialog(this, LM.Get("trial_civil_war_egypt_division_title"),
                LM.Get("trial_civil_war_egypt_division_info_text"), "pharaoh_speak_2", "top");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), nameof(ShowDialog));
            UI.ShowDialog(true);
        }

        public void Reform()
        {
            // The army becomes the floored amount, so 4.7 gives 4.
            UpperEgypt.Army = UnityEngine.Mathf.FloorToInt(_separatistAmount);
        }

        public void Unrest()
        {
            UpperEgypt.Army = UnityEngine.Mathf.FloorToInt(_unrestedSeparatistAmount);

            // Relations debuff
            var upperEgyptOriginCult = GC.Societies.Values.FirstOrDefault(x => x.CultId == "upper_egypt");
            if (upperEgyptOriginCult != null)
            {
                upperEgyptOriginCult.PlayerRelationship().Level -= _relationsDebuff;
            }
        }

        /// <summary>
        /// A cell held by another society is cleared with RemoveSociety and then added to
        /// UpperEgypt, and an empty cell is added directly. A cell already in UpperEgypt stays as
        /// it is. The worker is removed in every case.
        /// </summary>
        private void ChangeSocietyCult(CellContext cell)
        {
            if (cell.HasSociety)
            {
                if(cell.SocietyId != UpperEgypt.SocietyId)
                {
                    SocietyController.Instance.RemoveSociety(cell);
                    SocietyController.Instance.AddCellToSociety(cell, UpperEgypt);
                }
            }
            else
            {
                SocietyController.Instance.AddCellToSociety(cell, UpperEgypt);
            }
            cell.RemoveWorker();
        }
    }
}
