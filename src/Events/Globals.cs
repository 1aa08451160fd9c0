/*
 * Holds game-wide state as public fields on a GameEvent subtype: achievement flags, counters,
 * bonus and cost factors, cell ids, tutorial and mode switches, and lists that other code reads
 * and writes directly. Nothing here computes a value; the only behaviour is IsEnded, which always
 * returns false. Fields with initializers start at non-default values, mostly 1 for the float
 * factors, while the rest start at the language defaults of false, 0 and null. No member depends
 * on another or on call order, so each field can be read or written on its own.
 */
using System;
using System.Collections.Generic;

namespace Events
{
    public class Globals : GameEvent
    {
        //Flags for achievements
        public bool EndlessModeEnabled;

        /// <summary>
        /// Plain bools and ints start at false and 0, and nothing in this class resets them, so
        /// each keeps whatever value other code last wrote.
        /// </summary>
        public bool EndlessActionsEnabled;
        public bool WorkerCreated;
        public bool QUEST2AchievementFailed;
        public bool WasBattleLostOnce;
        public bool WasAnimalKilled;
        public bool GreatMastabasFailed;
        public int KilledAnimals;
        public bool RewardPopulationLimitFailed;
        public bool CultActionActivated;
        public bool CultWorshipped;
        public int EpidemicCellAmount;

        //bonuses
        public int CultDurationBonus;

        public int OsirisWorshippedTurn;
        public float OsirisPowerBonus;
        /// <summary>
        /// ExpeditionCostModifier is the first field with a non-default start; at 1 it leaves any
        /// value it multiplies unchanged until it is changed.
        /// </summary>
        public float ExpeditionCostModifier = 1;
        public int ExpeditionBuffFromTrial;
        public int RaidsBuffFromTrial;

        public bool StrategicResourceFound;
        public bool StrategicResourceDeveloped;
        public bool SmallSizeForWondersLocked;
        public bool SinaiCopperExpeditionCompleted;
        public float PopulationLimitModifierFromTeches;
        public float InefficiencyModifier;
        public bool CivilWarHardMode;
        public bool CivilWarSkipped;
        public bool WasAnyCombatDuringCivilWar;
        public bool RandomEventsBlocked;
        public bool InteractedPlayerWithSociety;
        public bool WasLastEventGood;
        public float ExtraChanceToRunEvilEventsFromBastet;
        public float ExtraChanceToRunEvilEvents;
        public float ExtraChanceToRunFire;
        public float ExtraChanceToRunCorruption;
        public int SethProtectAmount;
        public bool HasColossalPyramid;
        public bool FirstPyramidsPlaceSelected;
        /// <summary>
        /// StartCell and EgyptCell are null until assigned, so code that reads them has to run
        /// after they are set.
        /// </summary>
        public string StartCell;
        public string EgyptCell;

        /// <summary>
        /// These absolute bonuses start at 0, unlike the factor-style fields further down, which
        /// start at 1.
        /// </summary>
        public float AbsoluteBonusToPasture;
        public float AbsoluteBonusToGarden;
        public float AbsoluteBonusToCemetery;
        public float AbsoluteBonusToWorkshop;
        public float AbsoluteBonusToJewellery;
        public float AbsoluteBonusToTemple;
        public float AbsoluteBonusToPalace;
        public string UnlockedImprovement;

        public bool AnimalsLocked; //для эвентов
        public bool TutorialCultWorshipped;
        public bool TutorialEgyptMapCompleted;
        public bool IsFirstOverpopulation;
        public bool IsLuxuryTutorialCompleted;
        public bool IsArmyTutorialCompleted;

        //для туториалов в игре
        public bool TutorialSocietyAsctivated;

        public bool TutorialKillAnimalMode;
        public bool is_first_limit_reached;
        public bool tutorial_mode;
        public bool challenge_mode;
        public bool training_enemy;
        public bool is_hierakonpolis_united;
        public bool is_game_ended;
        public bool is_game_won;
        public bool is_after_play;
        public bool tutorial_tech_learnt;
        public bool overpopulation;
        public bool is_first_limit_exceed;
        public bool NewKingdom_DisableWarActions;
        public bool CivilWar_DisableWarActions;
        public int final_scores_possible;
        public int cults_counter;

        //заклинания из квеста
        public string start_bonus_id_1;

        /// <summary>
        /// The start bonus and trial_finish strings are all null until assigned.
        /// </summary>
        public string start_bonus_id_2;
        public string start_bonus_id_3;
        public string start_bonus_id_4;
        public string trial_finish_1;
        public string trial_finish_2;
        public string trial_finish_3;
        public string trial_finish_4;
        public string trial_finish_5;
        public string trial_finish_6;
        public string trial_finish_7;
        public string trial_finish_8;
        /// <summary>
        /// The collections are created with the object, so callers can Add without a null check;
        /// Dictionary.Add throws on a key already present, while the indexer overwrites it.
        /// </summary>
        public Dictionary<string, int> ResourceDevelopLevelUps = new Dictionary<string, int>();
        public Dictionary<string, int> KilledWorkersPerPyramid = new Dictionary<string, int>();
        public List<string> CompletedExpeditions = new List<string>();
        /// <summary>
        /// Starts at 0, while explorationComplexityMod below starts at 1.
        /// </summary>
        public float explorationComplexityDiscount;
        public float ExpeditionBonusModifier = 1;
        ////флаги для эвентов
        public string ExitType;
        public bool UltimatumAccepted;
        public string InProgressWonderQuestId;
        /// <summary>
        /// Every float modifier from here through PopulationIncrementModifier starts at 1.
        /// </summary>
        public float WonderRentIncrease = 1;
        public float WonderRentDiscount = 1;
        public float CultCostIncrement = 1;
        public float CultPowerBonusFromOsiris = 1;
        public List<string> SpeedUpWonders = new List<string>();
        /// <summary>
        /// Starts at -1 rather than 0, so the unset value cannot equal any turn number of 0 or
        /// more.
        /// </summary>
        public int MenesProjectsTurn = -1;
        public float WaterfloodChance = 1;
        public float workersdDiscountMod = 1;
        public float WorkersFoodDiscountMod = 1;
        public float ImprovementCostDiscount = 1;
        public float TempleBonusModifier = 1;
        public float BarracksDiscount = 1;
        public float WonderDiscount = 1;
        public float WonderBonus = 1;
        public float TempleCostDiscount = 1;
        public float LibyanArmyModifier = 1;
        public float PalaceGalleryBonusDebuff = 1;
        public float ColossalSizeBonusDebuff = 1;
        public float SmallSizeBonusBuff = 1;
        public float TaxesModifier = 1;
        public float TradeModifier = 1;
        public float TributeModifier = 1;
        public float PopulationIncrementModifier = 1;

        public float explorationComplexityMod = 1;
        public float buildDiscountMod = 1;
        /// <summary>
        /// tech_price at 2 and repair_price at 5 are the only float fields that start at a value
        /// other than 0 or 1.
        /// </summary>
        public float tech_price = 2;
        public float trials_discount = 1;
        public float repair_price = 5;
        public float EconomyArmyConsumption = 1;
        public List<string> ScaredBySethCells = new List<string>();
        public List<string> NarmerWeakeningCells = new List<string>();
        public float EvilRandomWonderEventsModifier = 1;
        public float WonderDurationModifier = 1;

        public int LimitTurnCaravan;

        // Sandbox.
        public int Sandbox_LastTombIndex;

        public int Sandbox_LastSneferuTombIndex;

        public List<CompletedWonder> Sandbox_CompletedWonders = new List<CompletedWonder>();

        /// <summary>
        /// Unlike every other string field here, these two start non-null, as NoSeed and Horus.
        /// </summary>
        public string SelectedStartBonusSeed = "NoSeed";

        public string SelectedStartBonusCult = "Horus";
        /// <summary>
        /// -1 lies outside any zero-based index range, so it matches no real index until a first
        /// value is stored.
        /// </summary>
        public int PrevRandomDynastyIndex = -1;
        public int MummyKillBonus;
        public int TombsAndCemeteriesCounter;
        public int EndlessModeWorkersCreated;
        /// <summary>
        /// LastMummyKilledCell starts null and LastMummyKilledTurn at 0 until they are assigned.
        /// </summary>
        public string LastMummyKilledCell;
        public int LastMummyKilledTurn;
        public int SeaRaidsCount;
        public int SeaRaidsLost;

        /// <summary>
        /// Returns false in every case, so any check through IsEnded never sees this event as
        /// ended.
        /// </summary>
        public override bool IsEnded()
        {
            return false;
        }
    }
}
