/*
 * Runs a one-turn royal hunt against a hostile animal task on a city cell. CanWeStart collects
 * qualifying cells into _cells, which Begin needs. Begin picks one, derives defeat and success
 * chances from the animal, and chains Begin2 and Begin3 through the UI queue so the camera moves
 * before the dialog opens. The player chooses Hunt, Stop or Attack, and each sets _selected, which
 * IsEnded treats as finished. If no choice was made, End picks one at random. A failed roll shows
 * a dialog and queues the general wrath-of-gods event with the maat debuff stored at Begin.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;
using System.Linq;

namespace Events
{
    public class RandomPharaonHunt : GameEvent
    {
        int _maatBuff = 10;
        int _horusBonus = 10;

        List<string> _cells;
        /// <summary>
        /// Only _cellId is saved. The cell is looked up again on every read, and assigning null
        /// clears the ID.
        /// </summary>
        [JsonIgnore] // dont save
        CellContext _cell { get { return GC.GetCell(_cellId); } set { _cellId = value == null ? null : value.ID; } }
        string _cellId;

        bool _selected;

        string _taskName;
        string _taskId;

        float _successChance;
        float _defeatChance;

        string _defeatColor;

        string _frescoId;

        float _maatDebuff;

        public RandomPharaonHunt() { }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // Candidates are explored cells without a society that hold at least one hostile
            // animal task. Their IDs are kept in _cells for Begin.
            var cells = GC.City.Cells.Values.Where(cell => cell.IsExplored && !cell.HasSociety
                && cell.AssignedTasks.Any(task => IsEvilAnimal(task))).ToList();
            
            if (cells.Count == 0)
                return false;

            _cells = cells.Select(c => c.ID).ToList();

            return true;
        }

        bool IsEvilAnimal(CellTaskContext task)
        {
            // A hippo, lion, hyenas or crocodile task counts only while its Relationship
            // characteristic is below 67.
            return (task.Name == "task_hippo_name" || task.Name == "task_lion_name" || task.Name == "task_hyenas_name" || task.Name == "task_crocodile_name")
                && task.GetCharacteristic(CharacteristicType.Relationship) < 67f;
        }

        public override void Begin()
        {
            Duration = 1;
            _selected = false;

            // Relies on the _cells list filled by CanWeStart. The first hostile task on the chosen
            // cell becomes the hunt target, and its localized name and raw name are kept
            // separately for text and for lookups.
            _cellId = _cells[Global.Random(0, _cells.Count)];

            var task = _cell.AssignedTasks.First(t => IsEvilAnimal(t));
            _taskName = LM.Get(task.Name);
            _taskId = task.Name;
            
            // Crocodiles and lions use their Danger characteristic, while other animals get a
            // rolled base value.
            if (task.Name == "task_crocodile_name" || task.Name == "task_lion_name")
                _defeatChance = task.GetCharacteristic(CharacteristicType.Danger);
            else if (task.Name == "task_antelope_name")
                _defeatChance = Global.Random(5, 15);
            else
                _defeatChance = Global.Random(10, 31);

            // The defeat chance is doubled and capped at 100, and success is then 120 minus
            // defeat, clamped to 0 to 100. Danger 25 gives defeat 50 and success 70, and any
            // defeat of 20 or less gives success 100.
            _defeatChance = Mathf.Min(2f * _defeatChance, 100f);
            _successChance = Mathf.Clamp(100f - _defeatChance + 20f, 0f, 100f);

            _defeatColor = "green";
            // Success below 40 is red, below 70 is yellow, and anything else is green, so 70 stays
            // green.
            if (_successChance < 70f)
                _defeatColor = "yellow";
            if (_successChance < 40f)
                _defeatColor = "red";

            // The fresco depends on whether CurrentDynasty is below 1.
            _frescoId = GC.CurrentDynasty < 1 ? "pharaoh_hunt_2" : "pharaoh_hunt_3";

            // Stored so the buttons, the failure dialog and the applied debuff all use one value.
            _maatDebuff = GeneralWrathOfGods.GetMaatDebuff();
            UI.AddEffect(this, "icon_bow", "menu_green", "ShowDialog", LM.Get("random_pharaon_hunt_title"));
            UI.ExecuteInQueue("Begin2");
        }

        public void Begin2()
        {
            UI.MoveCameraTo(_cell);
            UI.ExecuteInQueue("Begin3");
        }

        public void Begin3()
        {
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {            
            UI.CreateDialog(this, LM.Get("random_pharaon_hunt_title"), LM.Get("random_pharaon_hunt_text", _taskName, _defeatColor, _successChance, Duration), _frescoId, "top");
            var color = _maatDebuff.ToString("0.#");
            var durationDebuff = GeneralWrathOfGods.DebuffDuration;
            // Players who started with Horus see a tooltip that includes the bonus Hunt applies to
            // them.
            if (Global.SelectedStartBonusCult == "Horus")
                UI.AddButton(LM.Get("random_pharaon_button1_titlle"), LM.Get("random_pharaon_button_text_4", _maatBuff, color, _horusBonus, durationDebuff), "Hunt");
            else
                UI.AddButton(LM.Get("random_pharaon_button1_titlle"), LM.Get("random_pharaon_button1_text", _maatBuff, color, durationDebuff), "Hunt");
            UI.AddButton(LM.Get("random_pharaon_button2_titlle"), LM.Get("random_pharaon_button2_text"), "Stop");
            // Attack's shown chance is 10 points below Hunt's, matching the check in Attack.
            UI.AddButton(LM.Get("random_pharaon_button3_titlle"), LM.Get("random_pharaon_button3_text", _successChance - 10f, _taskName, _maatBuff, color, durationDebuff), "Attack");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_random_animal_find_tooltop"), () => { UI.MoveCameraTo(_cell); });
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            // Any choice ends the event at once, before Duration runs out.
            return Duration <= 0 || _selected;
        }

        public override void End()
        {
            if (!_selected)
            {
                // With no choice made, one of Stop, Attack or Hunt is applied at random, and each
                // shows its own dialog.
                int choice = Global.Random(0, 3);

                if (choice == 0)
                    Stop();

                if (choice == 1)
                    Attack();

                if (choice == 2)
                    Hunt();
            }
        }

        public void Stop()
        {
            _selected = true;
            UI.DeleteEffect(this);

            PlaySoundInQueue(EventSoundType.Popup);
            UI.ShowDialog(LM.Get("random_pharaon_result2_title"), LM.Get("random_pharaon_result2_text"), _frescoId);
        }

        public void Attack()
        {
            _selected = true;
            UI.DeleteEffect(this);

            int num = Global.Random(0, 101);

            // Attack fails when the roll exceeds success minus 10, so at success 70 a roll of 61
            // or more brings the wrath of the gods.
            if (num > _successChance - 10f)
                RunWrathOfGods();
            else
            {
                // A successful attack gives 8 production, removes the animal task, and posts a
                // notification whose "MoveCamera" callback shows the cell.
                GC.ResourcesContext["production"].Count += 8;

                _cell.CancelTask(_cell.FindTask(_taskId));
                if (_taskId == "task_hyenas_name")
                    UI.AddNotification(this, "icon_hyena", "menu_green", "MoveCamera", LocalizationManager.Get("task_attack_hyenas_completed_text", HyenasTaskTemplate.ProductBonus));
                if (_taskId == "task_lion_name")
                    UI.AddNotification(this, "icon_lion_regular", "menu_green", "MoveCamera",
                        LocalizationManager.Get("task_attack_lion_completed_text", LionTaskTemplate.ProductBonus));
                if (_taskId == "task_hippo_name")
                    UI.AddNotification(this, "icon_hippo", "menu_green", "MoveCamera",
                        LocalizationManager.Get("task_attack_hippo_completed_text", HippoTaskTemplate.ProductBonus));
                if (_taskId == "task_crocodile_name")
                    UI.AddNotification(this, "icon_crocodile", "menu_green", "MoveCamera",
                        LocalizationManager.Get("task_attack_crocodile_completed_text", CrocodileTaskTemplate.ProductBonus));

                GC.ResourcesContext["authority"].Count += _maatBuff;
                UI.CreateDialog(this, LM.Get("random_pharaon_result1_title"), LM.Get("random_pharaon_result4_text", _taskName, _maatBuff), _frescoId, "top");
                UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_random_animal_find_tooltop"), () => { UI.MoveCameraTo(_cell); });
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(false);
            }
        }
        
        public void MoveCamera()
        {
            UI.MoveCameraTo(_cell);
        }

        public void Hunt()
        {
            _selected = true;
            UI.DeleteEffect(this);
            int num = Global.Random(0, 101);
            
            // Horus lowers the roll by 10, which acts as a 10-point success bonus: at success 60,
            // a roll of up to 70 succeeds.
            if (Global.SelectedStartBonusCult == "Horus")
                num -= _horusBonus;
            if (num > _successChance)
                RunWrathOfGods();
            else
            {
                // Unlike Attack, a successful hunt leaves the animal task on the cell and gives
                // only authority.
                GC.ResourcesContext["authority"].Count += _maatBuff;
                UI.CreateDialog(this, LM.Get("random_pharaon_result1_title"), LM.Get("random_pharaon_result1_text", _taskName, _maatBuff), _frescoId, "top");
                UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_random_animal_find_tooltop"), () => { UI.MoveCameraTo(_cell); });
                PlaySoundInQueue(EventSoundType.Positive);
                UI.ShowDialog(false);
            }
        }

        public void RunWrathOfGods()
        {
            string maat = _maatDebuff.ToString("0.#");
            int debuffDuration = GeneralWrathOfGods.DebuffDuration;

            PlaySoundInQueue(EventSoundType.Negative);
            UI.ShowDialog(LM.Get("random_pharaon_result3_title"), LM.Get("random_pharaon_result3_text", maat, debuffDuration), Global.GetUnhappyFresco());
            // Queued by name so that the debuff applies after the failure dialog.
            UI.ExecuteInQueue("WrathOfGod");
        }

        public void WrathOfGod()
        {
            // The debuff is set on the shared event before it runs, so it uses this hunt's value.
            GC.Events["GeneralWrathOfGods"].Set("MaatDebuff", _maatDebuff);
            GC.RunEvent("GeneralWrathOfGods");
        }

        public void Bless()
        {
            _selected = true;

            UI.DeleteEffect(this);

            // Gives the same authority as a hunt and takes 5 food, the amount also shown in the
            // text.
            GC.ResourcesContext["authority"].Count += _maatBuff;
            GC.ResourcesContext["food"].Count -= 5f;
            UI.CreateDialog(this, LM.Get("random_pharaon_result1_title"), LM.Get("random_pharaon_result_text_5", _taskName, _maatBuff, 5), _frescoId, "top");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("ui_random_animal_find_tooltop"), () => { UI.MoveCameraTo(_cell); });

            PlaySoundInQueue(EventSoundType.Positive);
            UI.ShowDialog(false);
        }
    }
}
