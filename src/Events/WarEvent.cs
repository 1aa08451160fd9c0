/*
 * Runs a war between the player and one non-player society as a game event. CanWeStart picks the
 * enemy and stores only its id. Begin rolls a war reason and either ends at once or announces the
 * war. Each Step advances a turn counter, decides whether the enemy offers peace and launches an
 * attack every fifth turn. The war ends when the enemy is no longer a threat, the player accepts
 * peace or gives up, or the demanded lands are taken; `_isWarOver` signals this to IsEnded. End
 * cancels pending attacks and records the turn that CanWeStart uses as a cooldown. Dialog buttons
 * name their handlers by string, such as "OnAcceptPeaceClick", which leads back into this class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    using Object = UnityEngine.Object;

    public class WarEvent : GameEvent
    {
        /// <summary>
        /// The enemy is held by id only. The `_enemy` property resolves it from active or removed
        /// societies, so the war can still reach a society that has been removed.
        /// </summary>
        private string _enemyId;
        /// <summary>
        /// Turns since Begin, incremented at the start of each Step. Peace rolls begin at 15, and
        /// attacks happen on multiples of 5.
        /// </summary>
        private int _stepCount;
        private bool _offerPeace;
        /// <summary>
        /// Starts at 0.04 and rises by 0.01 each turn from turn 15 while the enemy army exceeds 20%
        /// of the player's. After ten such turns it is 0.14.
        /// </summary>
        private float _offerPeaceChance;

        /// <summary>
        /// Begin replaces the initial 10 with ceil(0.1 * max Maat cult cost): a cost of 95 gives
        /// 10. The amount is added to authority when peace is accepted and shown in tooltips.
        /// </summary>
        private float PeaceAuthorityBonus = 10;

        private const float OfferPeaceChanceIncrement = 0.01f;
        private const float OfferPeaceChanceInit = 0.04f;

        /// <summary>
        /// Begin demands the lesser of this cap and the number of player cells on the enemy's map.
        /// </summary>
        private const int LandsToAnnexateCount = 2;
        private const int TurnsUntilOfferPeace = 15;

        /// <summary>
        /// TollDuration also serves as the cooldown in CanWeStart: no new war starts until 20 turns
        /// after the last one ended.
        /// </summary>
        public const float TollValue = 10;
        public const int TollDuration = 20;

        /// <summary>
        /// Counts lands lost in this war, through OnAnnexationSucceed or OnGiveUpClick. A Lands war
        /// ends when it reaches `_landsToAnnexate`.
        /// </summary>
        private int _annexatedLandsCount;
        private int _landsToAnnexate;

        /// <summary>
        /// Ids of cells this war has picked as attack targets. PickCellForAttack skips them so
        /// attacks move to new cells.
        /// </summary>
        private List<string> _attackedCells = new List<string>();

        private bool _isWarOver;

        /// <summary>
        /// Name of the cloned attack event last run, so CancelAttack can end it if it is still
        /// running.
        /// </summary>
        private string _lastAttackEvent;

        private WarReason _warReason;

        /// <summary>
        /// Begin picks one reason at random. Each reason pairs its text keys with an attack type
        /// and a surrender requirement: three are "raid" with Toll and two are "annexation" with
        /// Lands.
        /// </summary>
        private static readonly List<WarReason> _warReasons = new List<WarReason>
        {
            new WarReason("event_war_godDesecreation_reason", "event_war_godDesecreation_reason_description","raid", Requrements.Toll),
            new WarReason("event_war_accusationOfCorruption_reason", "event_war_accusationOfCorruption_reason_description", "raid", Requrements.Toll),
            new WarReason("event_war_tribeExpansion_reason", "event_war_tribeExpansion_reason_description", "annexation", Requrements.Lands),
            new WarReason("event_war_landsUnion_reason", "event_war_landsUnion_reason_description", "annexation", Requrements.Lands),
            new WarReason("event_war_predatoryWar_reason", "event_war_predatoryWar_reason_description", "raid", Requrements.Toll),
        };

        private struct WarReason
        {
            public string ReasonShortTextKey;
            public string ReasonLongTextKey;
            public string AttackType;
            public Requrements Requrements;

            public WarReason(string reasonTextKey, string reasonDescriptionKey, string attackType, Requrements requrements)
            {
                ReasonShortTextKey = reasonTextKey;
                ReasonLongTextKey = reasonDescriptionKey;
                AttackType = attackType;
                Requrements = requrements;
            }
        }

        /// <summary>
        /// What the player gives up on surrender: Toll runs the TributePayment event, Lands cedes
        /// cells to the enemy.
        /// </summary>
        public enum Requrements
        {
            Toll,
            Lands
        }

        /// <summary>
        /// Set to the enemy's id just before EnemyAttack runs the attack event.
        /// </summary>
        public string SocietyIdToAttack;

        /// <summary>
        /// Index into `_annexatedCells` of the next cell ShowAnnexatedCell will move the camera to.
        /// OnGiveUpClick resets it to 0.
        /// </summary>
        private int _lastShownAnnexatedCell = 0;
        private string _lastAnnexatedCell;

        private List<string> _annexatedCells = new List<string>();

        /// <summary>
        /// Kept out of JSON; the enemy travels through `_enemyId`. The getter checks active
        /// societies first and falls back to removed ones. Setting null stores a null id.
        /// </summary>
        [JsonIgnore]
        private SocietyContext _enemy
        {
            get
            {
                return GC.Societies.ContainsKey(_enemyId) ? GC.Societies[_enemyId] : GC.RemovedSocieties[_enemyId];
            }
            set
            {
                _enemyId = value?.SocietyId;
            }
        }
        /// <summary>
        /// The setter shows the peace dialog only on a false-to-true change, so Step can set true
        /// on several turns without repeating the dialog. The dialog opens before the field is
        /// updated.
        /// </summary>
        private bool OfferPeace
        {
            get { return _offerPeace; }
            set
            {
                if (!_offerPeace && value)
                {
                    ShowPeaceAcceptedDialog();
                }
                _offerPeace = value;
            }
        }

        /// <summary>
        /// All checks must pass. For the cooldown, with LastWarEndedTurn 100 and Turn 115, 15 &lt;
        /// 20 means no war; at turn 120 the check passes. A LastWarEndedTurn of 0 means no war has
        /// ended yet and skips the cooldown.
        /// </summary>
        public override bool CanWeStart()
        {
            if (GC.LastWarEndedTurn != 0 && (GC.Turn - GC.LastWarEndedTurn) < TollDuration)
            {
                return false;
            }
            if (GC.Events["CultureUnion"].IsRun)
            {
                return false;
            }
            if (!Global.EgyptMapUnlocked)
            {
                return false;
            }
            if (!GC.Events["MenesProjects"].IsEnd)
            {
                return false;
            }
            // Computed once and passed to every candidate's strength check.
            int enemyUnionArmy = SocietyController.Instance.GetTotalEnemyUnionArmy();
            // Candidates are explored, colonized, independent societies off the city map, not the
            // player's, not cult "horus" and not a unique cult. Each has relationship level below
            // 33 and an army large enough.
            List<SocietyContext> possibleAttackers = (from s in GC.Societies.Values
                                                      where !s.IsOnCityMap && !s.PlayerSociety
                                                      && s.CultId != "horus"
                                                      && s.GetSocietyOriginCell().IsExplored
                                                      && !s.NonColonized
                                                      && s.PlayerRelationship().Level < 33
                                                      && s.ControlType == SocietyControlType.Independent
                                                      && !SocietyController.IsUniqueCult(s.CultId)
                                                      && IsSocietyArmyEnough(s, enemyUnionArmy)
                                                      select s).ToList();
            if (!possibleAttackers.Any())
            {
                return false;
            }
            SocietyContext potentialEnemy = possibleAttackers.RandomElement();
            // When the chosen candidate belongs to the enemy union, the war is declared by the
            // union leader instead.
            _enemy = potentialEnemy.EnemyUnion ? SocietyController.Instance.GetEnemyUnionLeader() : potentialEnemy;
            return true;
        }

        /// <summary>
        /// A candidate must field more than 80% of the player's army: with a player army of 100 it
        /// needs over 80. Union members are measured by the whole union's army.
        /// </summary>
        bool IsSocietyArmyEnough(SocietyContext society,int enemyUnionArmy)
        {
            if (society.EnemyUnion)
            {
                return enemyUnionArmy > GC.Army * 0.8f;
            }
            else
            {
                return society.Army > GC.Army * 0.8f;
            }
        }

        /// <summary>
        /// An enemy that is no longer independent, or has become friendly, ends the event
        /// immediately. `_isWarOver` is set before DoEnd so IsEnded reports true.
        /// </summary>
        public override void Begin()
        {
            if (_enemy.ControlType != SocietyControlType.Independent||_enemy.PlayerRelationship().RelationshipId == "friendly")
            {
                _isWarOver = true;
                DoEnd();
                return;
            }
            // Resets all per-war state, so an event object that has run before starts clean.
            _stepCount = 0;
            _annexatedLandsCount = 0;
            PeaceAuthorityBonus = Mathf.CeilToInt(0.1f * GC.GetMaxMaatCultCost());
            _isWarOver = false;
            _offerPeace = false;
            _offerPeaceChance = OfferPeaceChanceInit;
            _warReason = _warReasons.RandomElement();
            if (_warReason.Requrements == Requrements.Lands)
            {
                // Player cells are counted on the map the enemy lives on.
                ICollection<CellContext> cells = _enemy.IsOnCityMap ? GC.City.Cells.Values : GC.Egypt.Cells.Values;
                _landsToAnnexate = Mathf.Min(Mathf.FloorToInt(cells.Count(c => IsPlayerCell(c))), LandsToAnnexateCount);
                // With no player cells on the Egypt map the war cannot demand lands and ends. On
                // the city map it still demands one cell.
                if (_landsToAnnexate < 1)
                {
                    if (!_enemy.IsOnCityMap)
                    {
                        Debug.LogWarning("No cells to annexate at egypt map");
                        _isWarOver = true;
                        DoEnd();
                        return;
                    }
                    else
                    {
                        _landsToAnnexate = 1;
                    }
                }
            }
            PlaySoundInQueue(EventSoundType.Negative);
            string notifMsg = LM.Get(_enemy.EnemyUnion ? "event_war_notification_union_text" : "event_war_notification_text",_enemy.CultOnlyName);
            // Adds a notification effect whose callback "ShowWarDialog" reopens the war status
            // dialog.
            UI.AddEffect(this, "icon_weapons", "menu_red", "ShowWarDialog", notifMsg);
            ShowWarDeclarationDialog();
        }

        /// <summary>
        /// A cell counts as the player's only if explored. A city cell counts when no society is on
        /// it. Any other cell counts when empty or held by a society that is not independent.
        /// </summary>
        private bool IsPlayerCell(CellContext cell)
        {
            if (!cell.IsExplored)
            {
                return false;
            }
            if (cell.CityCell)
            {
                return !cell.HasSociety;
            }
            else
            {
                return !cell.HasSociety || !(cell.SocietyContext.ControlType == SocietyControlType.Independent);
            }
        }

        /// <summary>
        /// Order matters. Turn 15, enemy army 30, player 100: the roll may offer peace, 30 &lt; 40
        /// offers it anyway, and 30 &gt; 20 raises the chance. The attack is then skipped because
        /// peace is on offer. If the enemy later exceeds 100, the offer is withdrawn.
        /// </summary>
        public override void Step()
        {
            _stepCount++;
            // A lost enemy stops the turn here; Update then closes the war.
            if (IsEnemyLose())
            {
                return;
            }
            int enemyArmy = GetEnemyArmy();
            if (_stepCount >= TurnsUntilOfferPeace)
            {
                if (UnityEngine.Random.value < _offerPeaceChance)
                {
                    OfferPeace = true;
                }
                if (enemyArmy < GC.Army * 0.4f)
                {
                    OfferPeace = true;
                }
                if (enemyArmy > GC.Army * 0.2f)
                {
                    _offerPeaceChance += OfferPeaceChanceIncrement;
                }
            }
            // Below 20% of the player's army, peace is offered regardless of turn count.
            if (enemyArmy < GC.Army * 0.2f)
            {
                OfferPeace = true;
            }
            // Attacks fall on turns 5, 10, 15 and so on, only while no peace is on offer.
            if (!OfferPeace && _stepCount % 5 == 0)
            {
                EnemyAttack();
            }
            // Withdrawing the offer shows no dialog, since the setter reacts only to a
            // false-to-true change.
            if (OfferPeace && enemyArmy > GC.Army)
            {
                OfferPeace = false;
            }
        }

        /// <summary>
        /// Once the enemy has lost, the war closes as accepted peace, which grants authority and
        /// sets `_isWarOver`.
        /// </summary>
        public override void Update()
        {
            if (IsEnemyLose())
            {
                OnAcceptPeaceClick();
            }
        }

        public override bool IsEnded()
        {
            return _isWarOver;
        }

        /// <summary>
        /// Cancels leftover attacks before stamping the turn that starts the cooldown checked in
        /// CanWeStart.
        /// </summary>
        public override void End()
        {
            CancelAttack();
            GC.LastWarEndedTurn = GC.Turn;
        }

        /// <summary>
        /// A union enemy fights with the whole union's army, matching the strength check in
        /// CanWeStart.
        /// </summary>
        private int GetEnemyArmy()
        {
            return _enemy.EnemyUnion ? SocietyController.Instance.GetTotalEnemyUnionArmy() : _enemy.Army;
        }

        /// <summary>
        /// The cell is recorded as attacked before the strength check, so a skipped attack still
        /// marks that cell as used.
        /// </summary>
        private void EnemyAttack()
        {
            CellContext cell = PickCellForAttack();
            if (cell == null)
            {
                Debug.LogWarning("Failed to find cell for attack (war event)");
                return;
            }
            _attackedCells.Add(cell.ID);
            int armyCount = _enemy.GetAttackArmyCount(false, _warReason.AttackType, cell);
            // The attack is dropped when its army is under 30% of the player's. With a player army
            // of 100, an attack of 25 is skipped.
            if (armyCount < GameContext.Current.Army * 0.3f)
            {
                Debug.LogWarning("Player army is too strong");
                return;
            }
            // The reason's attack type selects the event: "annexation" runs
            // SocietyAnnexationPlayer, anything else runs SocietyRaidPlayer.
            string attackEventName = _warReason.AttackType == "annexation" ? "SocietyAnnexationPlayer" : "SocietyRaidPlayer";
            _lastAttackEvent = attackEventName;
            SocietyIdToAttack = _enemy.SocietyId;
            GC.RunClonedEvent(attackEventName, cell);
        }

        /// <summary>
        /// Works from the enemy's own AttackedCells list, not this event's `_attackedCells`. Each
        /// cell is looked up in the city map first, then the Egypt map. Its CellUnderSocietyAttack
        /// task is cancelled and its NpcAmount zeroed. The list is then cleared and the last attack
        /// event ended if it still runs.
        /// </summary>
        private void CancelAttack()
        {

            if (_enemy.AttackedCells.Count == 0)
            {
                return;
            }
            foreach (string cellID in _enemy.AttackedCells)
            {
                CellContext cell = GC.City.Cells.ContainsKey(cellID) ? GC.City.Cells[cellID] : GC.Egypt.Cells[cellID];
                CellTaskContext task = cell.FindTask(CellUnderSocietyAttack.TaskName);
                if (task != null)
                {
                    cell.CancelTask(task);
                    cell.NpcAmount = 0;
                }
            }
            _enemy.AttackedCells.Clear();
            if (string.IsNullOrEmpty(_lastAttackEvent))
            {
                return;
            }
            if (GC.Events[_lastAttackEvent].IsRun)
            {
                GC.Events[_lastAttackEvent].DoEnd();
            }
        }

        /// <summary>
        /// First asks the enemy for a target, excluding cells already attacked. Otherwise it takes
        /// explored city cells without a society. If the enemy has no city cells, one of those is
        /// picked at random. Otherwise it takes the one nearest any enemy city cell by depth,
        /// skipping attacked cells.
        /// </summary>
        CellContext PickCellForAttack()
        {
            CellContext cell = _enemy.FindCellForAttack(true, CellsMatchToAttack);
            if (cell != null)
            {
                return cell;
            }
            List<CellContext> playerExploredEmptyCells = (from c in GC.City.Cells.Values
                                                          where c.IsExplored
                                                          && !c.HasSociety
                                                          select c).ToList();
            IEnumerable<CellContext> societyCells = _enemy.GetSocietyCells().Where(c => c.CityCell);
            if (!societyCells.Any(c => c.CityCell))
            {
                return playerExploredEmptyCells.RandomElement();
            }
            // Nearest wins: a depth of 2 beats 5. On equal depths the first cell found is kept.
            int depth = int.MaxValue;
            foreach (CellContext playerCell in playerExploredEmptyCells)
            {
                foreach (CellContext societyCell in societyCells)
                {
                    int factor = GC.GetDepthBetweenCells(playerCell.ID, societyCell.ID);
                    if (factor < depth && !_attackedCells.Contains(playerCell.ID))
                    {
                        depth = factor;
                        cell = playerCell;
                    }
                }
            }
            return cell;
        }
        /// <summary>
        /// Filter for FindCellForAttack: accepts only cells this war has not targeted yet.
        /// </summary>
        private bool CellsMatchToAttack(string cellId)
        {
            return !_attackedCells.Contains(cellId);
        }

        /// <summary>
        /// The declaration dialog shows the long reason text. ShowWarDialog later shows the short
        /// one.
        /// </summary>
        public void ShowWarDeclarationDialog()
        {
            var header = LM.Get("event_war_dialog_declaration_header");
            string societyDescrLM = _enemy.EnemyUnion ? "event_war_dialog_declaration_union_description" : "event_war_dialog_declaration_society_description";
            societyDescrLM = LM.Get(societyDescrLM,_enemy.CultOnlyName);
            var description = LM.Get("event_war_dialog_declaration_description", societyDescrLM, LM.Get(_warReason.ReasonLongTextKey),
                GetArmyBalanceString());
            UI.CreateDialog(this, header, description, "expedition_military_1", "top", string.Empty);
            AddGiveUpButton();
            UI.AddButton(LM.Get("random_event_enemy_union_appear_button_text"), LM.Get("random_event_enemy_union_appear_button_tooltip",_enemy.CultOnlyName), "OnShowEnemyClick", true);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowWarDialog()
        {
            var header = LM.Get("event_war_dialog_header",_enemy.CultOnlyName);

            string societyDescrLM = _enemy.EnemyUnion ? "event_war_dialog_union_text" : "event_war_dialog_society_text";
            societyDescrLM = LM.Get(societyDescrLM, _enemy.CultOnlyName);

            // The chance is shown as a percentage: 0.04 becomes 4.
            var peaceChanceStr = LM.Get("event_war_dialog_peaceChance_text",_offerPeaceChance*100);
            var description = LM.Get("event_war_dialog_description", societyDescrLM, LM.Get(_warReason.ReasonShortTextKey),
                GetArmyBalanceString(),peaceChanceStr);
            UI.CreateDialog(this, header, description, "expedition_military_1", "top", string.Empty);
            // The accept-peace button appears only while the enemy's offer stands.
            if (OfferPeace)
            {
                UI.AddButton(LM.Get("event_war_dialog_button_acceptPeace"), LM.Get("event_war_dialog_button_acceptPeace_tooltip", PeaceAuthorityBonus), "OnAcceptPeaceClick", true);
            }
            AddGiveUpButton();
            UI.AddButton(LM.Get("random_event_enemy_union_appear_button_text"), LM.Get("random_event_enemy_union_appear_button_tooltip", _enemy.CultOnlyName), "OnShowEnemyClick", true);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// Skipped when the enemy has already lost, since Update closes the war then. Cancelling
        /// only hides the dialog and leaves OfferPeace true, so peace stays available from
        /// ShowWarDialog.
        /// </summary>
        public void ShowPeaceAcceptedDialog()
        {
            if (IsEnemyLose())
            {
                return;
            }
            PlaySoundInQueue(EventSoundType.Positive);
            var header = LM.Get("event_war_dialog_peace_header",_enemy.CultOnlyName);

            string societyDescrLM = _enemy.EnemyUnion ? "event_war_dialog_peace_union_text" : "event_war_dialog_peace_society_text";
                societyDescrLM = LM.Get(societyDescrLM, _enemy.CultOnlyName);

            var description = LM.Get("event_war_dialog_peace_description", societyDescrLM, GetArmyBalanceString());
            UI.CreateDialog(this, header, description, "happy-4", "top", string.Empty);
            UI.AddButton(LM.Get("event_war_dialog_button_acceptPeace"), LM.Get("event_war_dialog_button_acceptPeace_tooltip", PeaceAuthorityBonus), "OnAcceptPeaceClick", true);
            UI.AddButton(LM.Get("event_war_dialog_button_cancelPeace"), LM.Get("event_war_dialog_button_cancelPeace_tooltip"), "OnCancelPeace", true);
            UI.AddButton(LM.Get("random_event_enemy_union_appear_button_text"), LM.Get("random_event_enemy_union_appear_button_tooltip", _enemy.CultOnlyName), "OnShowEnemyClick", true);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowWarOverOnPlayerTermsDialog()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            var header = LM.Get("event_war_dialog_warOver_header");
            var description = LM.Get("event_war_dialog_warOver_onPlayerTerms_description", PeaceAuthorityBonus);
            // Falls back to the start cell's fresco when the enemy has no origin cell.
            string fresco = Global.GetFrescoByLand(_enemy.GetSocietyOriginCell() ?? GC.City.Cells[Global.StartCell]);
            UI.CreateDialog(this, header, description, fresco, "top", "result_victory_" + _enemy.RaceId);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowWarOverOnEnemyLandsTermsDialog()
        {
            PlaySoundInQueue(EventSoundType.Negative);
            var header = LM.Get("event_war_dialog_warOver_header");
            var description = LM.Get("event_war_dialog_warOver_onEnemyTerms_description", _annexatedLandsCount);
            UI.CreateDialog(this, header, description, "egyptian_flee", "top", string.Empty);
            UI.AddButton(LM.Get("event_war_dialog_button_find"), LM.Get("random_event_enemy_union_appear_button_tooltip", _enemy.CultOnlyName), "OnShowEnemyClick", true);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        /// <summary>
        /// The give-up tooltip names the price: the toll text for Toll wars, the land count for
        /// Lands wars.
        /// </summary>
        private void AddGiveUpButton()
        {
            if (_warReason.Requrements != Requrements.Lands)
            {
                UI.AddButton(LM.Get("event_war_dialog_button_giveUp"), LM.Get("event_war_dialog_button_giveUp_tribute_tooltip",GetTollString()), "OnGiveUpClick", true);
            }
            else
            {
                UI.AddButton(LM.Get("event_war_dialog_button_giveUp"), LM.Get("event_war_dialog_button_giveUp_lands_tooltip",_landsToAnnexate), "OnGiveUpClick", true);
            }
            
        }

        public void OnAcceptPeaceClick()
        {
            // TrueForAll is true for an empty list, so the achievement is also set when the enemy
            // holds no cells.
            bool cells = _enemy.GetSocietyCells().TrueForAll(c => c.CellLandType.ID != "land_floodplain" && c.CellLandType.ID != "land_floodplain_lower");
            if (cells)
                SteamWrapper.SetAchievement("EVENT_WAR");
            ShowWarOverOnPlayerTermsDialog();
            GC.ResourcesContext["authority"].Count += PeaceAuthorityBonus;
            _isWarOver = true;
        }

        public void OnCancelPeace()
        {
            UI.HideDialog();
        }

        /// <summary>
        /// A Toll war hands the enemy to TributePayment and runs it. A Lands war cedes the cells
        /// still owed: with 2 demanded and 1 already taken, the loop runs once.
        /// </summary>
        public void OnGiveUpClick()
        {
            _isWarOver = true;
            if (_warReason.Requrements != Requrements.Lands)
            {
                TributePayment event_obj = (GC.Events["TributePayment"] as TributePayment);
                event_obj.PayToSociety = _enemy;
                GC.RunEvent("TributePayment");

                return;
            }
            // Resets the list and index that ShowAnnexatedCell steps through, so its notifications
            // point at the cells ceded here.
            _annexatedCells.Clear();
            _lastShownAnnexatedCell = 0;
            ICollection<CellContext> cells = _enemy.IsOnCityMap ? GC.City.Cells.Values : GC.Egypt.Cells.Values;
            List<CellContext> playerCells = cells.Where(c => IsPlayerCell(c)).ToList();
            List<CellContext> societyCells = _enemy.GetSocietyCells();
            for (int i = _landsToAnnexate - _annexatedLandsCount; i > 0; i--)
            {
                // Each ceded cell is the player cell nearest any enemy cell. It is removed from
                // the candidates so it cannot be picked twice, and the loop stops early when none
                // are left.
                CellContext closestCell = GetClosestCell(playerCells, societyCells);
                if (closestCell == null)
                {
                    break;
                }
                playerCells.Remove(closestCell);
                SocietyController.Instance.AddCellToSociety(closestCell, _enemy);
                // The enemy takes a turn after each ceded cell.
                _enemy.Turn();
                UI.AddNotification(this, "icon_fist", "menu_red", "ShowAnnexatedCell", LM.Get("event_war_notification_landLost"), true);
                _annexatedLandsCount++;
                _annexatedCells.Add(closestCell.ID);
            }
            ShowWarOverOnEnemyLandsTermsDialog();
        }

        /// <summary>
        /// Each call moves the camera to the next ceded cell in order: the first call shows the
        /// first cell, the second call the second.
        /// </summary>
        public void ShowAnnexatedCell()
        {
            if(_annexatedCells.Count < 1)
            {
                return;
            }
            UI.MoveCameraTo(GC.GetCell(_annexatedCells[_lastShownAnnexatedCell]), 1.0f);
            _lastShownAnnexatedCell = _lastShownAnnexatedCell + 1;
        }

        /// <summary>
        /// Scans every pair of player and enemy cells for the smallest depth; ties keep the first
        /// found. Returns null when either list is empty.
        /// </summary>
        private CellContext GetClosestCell(List<CellContext> playerExploredCells, List<CellContext> societyCells)
        {
            CellContext cell = null;
            int depth = int.MaxValue;
            foreach (CellContext playerCell in playerExploredCells)
            {
                foreach (CellContext societyCell in societyCells)
                {
                    int factor = GC.GetDepthBetweenCells(playerCell.ID, societyCell.ID);
                    if (factor < depth)
                    {
                        depth = factor;
                        cell = playerCell;
                    }
                }
            }
            return cell;
        }

        public void OnShowEnemyClick()
        {
            UI.MoveCameraTo(_enemy.GetSocietyOriginCell());
        }

        /// <summary>
        /// Counts only annexations by this war's enemy in a Lands war. With 2 demanded, the second
        /// success ends the war on the enemy's terms.
        /// </summary>
        public void OnAnnexationSucceed(SocietyContext society, CellContext cell)
        {
            if (_warReason.Requrements != Requrements.Lands)
            {
                return;
            }
            if (_enemy.SocietyId != society.SocietyId)
            {
                return;
            }
            _annexatedLandsCount++;
            _lastAnnexatedCell = cell.ID;
            UI.AddNotification(this, "icon_fist", "menu_red", "MoveCameraToLostCell", LM.Get("event_war_notification_landLost"), true);
            if (_annexatedLandsCount == _landsToAnnexate)
            {
                ShowWarOverOnEnemyLandsTermsDialog();
                _isWarOver = true;
            }
        }

        /// <summary>
        /// Moves the camera only when the lost cell is explored.
        /// </summary>
        public void MoveCameraToLostCell()
        {
            CellContext cell = GC.GetCell(_lastAnnexatedCell);
            if (_lastAnnexatedCell != null && cell.IsExplored == true)
            {
                UI.MoveCameraTo(cell, 1.0f);
            }
        }

        private string GetTollString()
        {
            return LM.Get("event_war_requirements_toll", TollValue, TollDuration);
        }

        private string GetArmyBalanceString()
        {
            return LM.Get("event_war_dialog_balance_text", GC.Army, GetEnemyArmy());
        }

        /// <summary>
        /// The enemy counts as beaten when it is no longer independent, is gone from the active
        /// societies, or is friendly to the player.
        /// </summary>
        private bool IsEnemyLose()
        {
            return _enemy.ControlType != SocietyControlType.Independent || !GC.Societies.ContainsKey(_enemy.SocietyId)||_enemy.PlayerRelationship().RelationshipId == "friendly";
        }
    }
}
