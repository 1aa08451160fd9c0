/*
 * Runs one battle between the player's army and a society, from setup to aftermath, and keeps a
 * stack of postponed battles. Initialize, or RestoreBattle for a stored battle, computes both
 * armies and generates combat features that shift the forecast and the event odds. It then shows a
 * preparation dialog whose actions start or refuse the fight. While fighting, UpdateCombatRound is
 * called each round; it fires events on round 1 and every EventSpeed rounds and subtracts
 * casualties. End or a retreat writes the losses back to the game and offers result actions whose
 * effects were wired in the constructor, and OnCombatEnd reports the result to the setup callback.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets.Game.Combat;
using static Consts;

public class CombatController
{
	/// <summary>
	/// Created lazily by Instance. All per-battle state below lives on this one object, so a second
	/// Initialize overwrites the state of a battle in progress.
	/// </summary>
	private static CombatController _instance;
	/// <summary>
	/// Relationship change given to every neighbour by the Leave and Release effects.
	/// </summary>
	public const float LeaveActionRelationBonus = 2F;
	/// <summary>
	/// Success chance that DescendEffect compares Random.value against; scaled by 100, it is also
	/// the percentage shown on the Descend action.
	/// </summary>
	public const float DescendActionWarriorChance = 0.5F;
	/// <summary>
	/// Share of the player's losses that becomes _playerArmyCaptured. It is also the attack
	/// multiplier after a general dies and the roll threshold for the EvilSpirits feature.
	/// </summary>
	public const float DescendActionWarriorAmount = 0.3F;
	/// <summary>
	/// Worker loss shown in the exile texts, and the default slave bonus.
	/// </summary>
	public const int ExileWorkerLosts = 1;

	/// <summary>
	/// Share of the society's total losses paid out as trophy army; SetDefaultModifiers rolls it
	/// between 0.05 and 0.15 for each battle.
	/// </summary>
	private float _randomTrophyModifier;

	private SocietyContext _society;
	private string _societyCultName;
	/// <summary>
	/// Opening-event pool for round 1 when the selected start cult is not Seth.
	/// </summary>
	private readonly string[] _startCombatEvents = { "face_to_face", "taunt", "enemy_ambush" };
	/// <summary>
	/// Round-1 pool when Seth is the start cult. It adds the player ambush pair, which
	/// PickRandomCombatEvent weights with goodEvents and badEvents.
	/// </summary>
	private readonly string[] _sethStartCombatEvents = { "face_to_face", "taunt", "enemy_ambush" , "player_ambush", "player_ambush_fail"};
	/// <summary>
	/// Fallback pool used when GenerateNextEvent matches no scripted event.
	/// </summary>
	private readonly string[] _randomCombatEvents = { "face_to_face", "enemy_wing", "player_wing", "player_wing_fail", "player_pushing", "enemy_pushing" };

	/// <summary>
	/// Event definitions loaded in the constructor and keyed by id. GetCombatEvent indexes this
	/// dictionary directly, so an id missing from the asset throws KeyNotFoundException.
	/// </summary>
	private readonly Dictionary<string, CombatEvent> _combateEventsMapper;
	/// <summary>
	/// Incremented at the start of every UpdateCombatRound; round 1 picks the opening event.
	/// </summary>
	private int _currentCombatRound;

	/// <summary>
	/// Live enemy strength during the fight. It is a float so that fractional casualties
	/// accumulate, and it goes below zero when the fight is decided (see IsCombatEnded).
	/// </summary>
	private float _societyArmy;
	private float _societyArmyTotalLosts;
	private float _playerArmy;
	private float _playerArmyTotalLosts;
	private CellContext _attackedCell;
	private string _attackReasonType;
	/// <summary>
	/// Snapshot of the preparation args. Its PlayerArmy and SocietyArmy are the starting strengths
	/// that every loss, title and achievement calculation compares the live armies against.
	/// </summary>
	private CombatArgs _initialCombatArgs;
	/// <summary>
	/// Defaults to a no-op; Initialize and RestoreBattle replace it with the caller's callback.
	/// </summary>
	private System.Action<CombatResult> _onCombatComplete = (res) => { };
	private GameEvent _locker;

	private bool _playerAttacked;
	/// <summary>
	/// True for battles on the Egypt map. It enables the SupplyComplexity feature and decides which
	/// neighbours ChangeRelationWithAllNeighbors touches.
	/// </summary>
	private bool _battleAtEgyptMap;
	/// <summary>
	/// Multipliers on the panic and flight rolls. SethSupport sets the enemy one and SethDamage
	/// sets the player one to 0.5, which halves the roll and so makes those events likelier.
	/// </summary>
	private float _sethEnemyPanicModifier;
	private float _sethPlayerPanicModifier;
	private bool _playerGeneralDead;
	private bool _enemyGeneralDead;
	/// <summary>
	/// Casualty divisor from GetBattleSpeed, fixed for the whole battle.
	/// </summary>
	private float _battleSpeed;

	/// <summary>
	/// Player warriors held by the enemy after losses, set by the loss accounting. A value that
	/// rounds to zero hides the Descend/Proud choice in GetActionsOnDefeat.
	/// </summary>
	private float _playerArmyCaptured;
	/// <summary>
	/// Attack and Defend exclude each other: AttackActionEffect and DefendActionEffect each clear
	/// the other's flag and modifier.
	/// </summary>
	private bool _attackActionSelected;
	private bool _defendActionSelected;
	/// <summary>
	/// Set by the flee events. While either flag is set, GenerateNextEvent only offers return or
	/// general-death events and otherwise returns null.
	/// </summary>
	private bool _isPlayerArmyFleet;
	private bool _isEnemyArmyFleet;
	private bool _isPlayerArmyWaving;
	private bool _isEnemyArmyWaving;
	/// <summary>
	/// True when the last fired event was negative. Read through IsNegativeEventPossible to gate
	/// the negative branches of GenerateNextEvent.
	/// </summary>
	private bool _wasNegativeBattleEvent;
	/// <summary>
	/// Multiplies the random roll for good events: 0.5 with HorusSupport makes them likelier, and
	/// 1.5 with HorusIndifference makes them rarer. PickRandomCombatEvent uses its reciprocal as a
	/// weight.
	/// </summary>
	private float _goodEventsBonusModifier;
	private const float GoodEventDelta = 0.5F;
	/// <summary>
	/// Attack multipliers set to DescendActionWarriorAmount (0.3) when a general dies. Both return
	/// to 1 once both generals are dead.
	/// </summary>
	private float _playerGeneralDebuff;
	private float _enemyGeneralDebuff;
	/// <summary>
	/// Becomes 1.3 with the EvilSpirits feature and raises enemy damage each round.
	/// </summary>
	private float _evilSpiritsAttackModifier;
	/// <summary>
	/// Counts player flee events. From two flights on, player_return is no longer rolled and
	/// UpdateCombatRound blocks all actions while the army is fleeing.
	/// </summary>
	private int _playerArmyFleetCount;
	/// <summary>
	/// Base factor in GetBattleSpeed; a higher value means fewer casualties per round.
	/// </summary>
	private const float GameSpeed = 200F;
	/// <summary>
	/// Number of rounds between scripted events after the opening one.
	/// </summary>
	private const int EventSpeed = 30;
	/// <summary>
	/// Round number at which GenerateNextEvent runs next. It starts at EventSpeed and grows by
	/// EventSpeed each time, so events fire on rounds 30, 60, 90 and so on.
	/// </summary>
	private int _eventStep;
	private int _totalEvents;
	/// <summary>
	/// Attack multipliers from the most recent event. They persist through the rounds between
	/// events.
	/// </summary>
	private float _playerCombatEventAttackMod = 1F;
	private float _enemyCombatEventAttackMod = 1F;
	/// <summary>
	/// Added to 1 when Attack is chosen, so the player's damage is multiplied by 1.9; the Attack
	/// description shows it as 90.
	/// </summary>
	private const float AttackActionBonus = 0.9F;
	private float _attackActionModifier;
	private float _defendActionModifier;
	/// <summary>
	/// Subtracted from 1 when Defend is chosen, which halves enemy damage. UpdateCombatRound also
	/// applies it as a fixed factor on the player's damage.
	/// </summary>
	private const float DefenseAction_EnemyAttackDebuff = 0.5f;
	/// <summary>
	/// Starts at 1 and moves by 0.2 per feature in ApplyGeneratedFeatures. It scales the player
	/// army only inside GetForecast.
	/// </summary>
	private float _forecastModifier;
	/// <summary>
	/// Player army divided by society army at setup, at least 1; for example, 300 against 100 gives
	/// 3. It multiplies enemy attack during negative events.
	/// </summary>
	private float _smallEnemyArmyModifier;

	/// <summary>
	/// LIFO store of postponed battles: SaveCombat pushes, and RestoreBattle pops the most recent
	/// one.
	/// </summary>
	private Stack<CombatStoredData> _combatStoredData = new Stack<CombatStoredData>();

	/// <summary>
	/// GenerateNextEvent draws one of these ids and compares it against index 0 (player general)
	/// and index 1 (enemy general), so the order of the entries matters.
	/// </summary>
	private string[] _eventsBag =
	{
		"player_general_dead","enemy_general_dead"
	};

	/// <summary>
	/// Used only for the Cheat description text.
	/// </summary>
	private const float Cheat_GoodEventModifier = 1F;

	/// <summary>
	/// Bad-event factor for the Cheat option: 0.5 with the start_land_hell bonus selected,
	/// otherwise 0.35. BeginWithCheatOption stores 1 minus this value as the multiplier on
	/// bad-event rolls.
	/// </summary>
	private float Cheat_BadEventModifier
	{
		get { return GameContext.Current.Bonuses["start_land_hell"].Selected ? 0.5f : 0.35f; }
	}

	/// <summary>
	/// Multipliers on the random rolls for good and bad events. Both are 1 normally; with Cheat
	/// they become 0 and 0.65 (or 0.5).
	/// </summary>
	private float _cheatGoodEventMod;
	private float _cheatBadEventMod;

	/// <summary>
	/// Optional handler for attack reasons that have their own texts and result actions. When it is
	/// non-null, it takes precedence over the built-in switch cases.
	/// </summary>
	private CombatAttackTypeManager _combatAttackTypeManager;
	private CombatAttackType _combatAttackType;

	private CombatAttackTypeManager CombatAttackTypeManager
	{
		get
		{
			return _combatAttackTypeManager ??
				(_combatAttackTypeManager = new CombatAttackTypeManager());
		}
	}

	/// <summary>
	/// Population modifier removed by DevastateEffect; ExterminatePopulationDebuff does the same
	/// for ExterminateEffect.
	/// </summary>
	public const float DevastatePopulationDebuff = 20;
	public const float ExterminatePopulationDebuff = 20;
	/// <summary>
	/// Passed to SeaRaidersPrepare.PauseRaid and shown in the cripple result text.
	/// </summary>
	public const int CrippleBonus = 2;
	/// <summary>
	/// Set in CheckActionsForBattleResult when Slave is offered and added to the population by
	/// TurnToSlavesEffect, so the number shown matches the number applied.
	/// </summary>
	private int _slavesBonus;

	/// <summary>
	/// Filled by ShowDialog for the ResultDialog event it starts.
	/// </summary>
	public Stack<ResultDialogInfo> ResultDialogInfos = new Stack<ResultDialogInfo>();

	/// <summary>
	/// Content of one result dialog, built by ShowDialog.
	/// </summary>
	public class ResultDialogInfo
	{
		public string Header;
		public string Message;
		public string CalsatroId;
		public string FrescoForeground;
		public bool GoodEvent;
	}

	/// <summary>
	/// Private constructor; use Instance. It builds the id lookup for combat events and attaches
	/// this controller's effect methods to the result actions, which Initialize does not reassign.
	/// </summary>
	private CombatController()
	{
		List<CombatEvent> combatEvents =
			Resources.Load<CombatEventsMapper>("linkers/combat_events").CombatEvents;
		// Dictionary.Add throws on a duplicate key, so every event id in the asset must be unique.
		_combateEventsMapper = new Dictionary<string, CombatEvent>(combatEvents.Count);
		foreach (CombatEvent combatEvent in combatEvents)
			_combateEventsMapper.Add(combatEvent.Id, combatEvent);


		CombatAction.Devastate(string.Empty).Effect = DevastateEffect;
		CombatAction.Exterminate(string.Empty).Effect = ExterminateEffect;
		CombatAction.Leave.Effect = LeaveEffect;
		CombatAction.Release.Effect = ReleaseEffect;
		CombatAction.Slave.Effect = TurnToSlavesEffect;
		CombatAction.Descend(DescendActionWarriorChance, 0f, DescendActionRelationMinus).Effect = DescendEffect;
		CombatAction.Cripple.Effect = CrippleEffect;
		CombatAction.Trophy.Effect = CollectTrophyEffect;
	}

	/// <summary>
	/// Creates the controller on first access and returns the same object afterwards.
	/// </summary>
	public static CombatController Instance
	{
		get { return _instance ?? (_instance = new CombatController()); }
	}

	/// <summary>
	/// Relationship penalty of the Descend action: captured warriors divided by army production and
	/// by 5, but never below 3. For example, 40 captured with production 2 gives 4, while 10
	/// captured gives 1, which is raised to 3.
	/// </summary>
	public float DescendActionRelationMinus
	{
		get
		{
			float armyProduction = GameContext.Current.ResourcesContext[ResourceTypes.Army].Production;
			// Production below 1 counts as 1, which avoids dividing by zero or by a fraction.
			if (armyProduction < 1)
				armyProduction = 1;
			return Mathf.Max(_playerArmyCaptured / armyProduction / 5f, 3);
		}
	}

	/// <summary>
	/// Resets every per-battle modifier to neutral and refreshes the localized texts of the
	/// preparation and round actions. It must run before ApplyGeneratedFeatures, which adjusts
	/// _forecastModifier and the event modifiers starting from these values.
	/// </summary>
	private void SetDefaultModifiers()
	{
		_playerArmyCaptured = 0;
		_sethEnemyPanicModifier = 1f;
		_sethPlayerPanicModifier = 1f;
		_playerGeneralDead = _enemyGeneralDead = false;
		_playerCombatEventAttackMod = _enemyCombatEventAttackMod = 1f;
		_attackActionSelected = _defendActionSelected = false;
		_isPlayerArmyFleet = _isEnemyArmyFleet = _isPlayerArmyWaving = _isEnemyArmyWaving = false;
		_wasNegativeBattleEvent = false;
		// The first scripted event after the opening one fires on round EventSpeed.
		_eventStep = EventSpeed;
		_totalEvents = 0;
		_goodEventsBonusModifier = 1f;
		_playerGeneralDebuff = _enemyGeneralDebuff = 1f;
		_evilSpiritsAttackModifier = 1;
		_attackActionModifier = _defendActionModifier = 1f;
		_cheatGoodEventMod = _cheatBadEventMod = 1;
		_forecastModifier = 1;
		_currentCombatRound = 0;
		_societyArmyTotalLosts = 0;
		_playerArmyTotalLosts = 0;
		_playerArmyFleetCount = 0;
		// Float Random.Range includes both bounds, so the trophy share lies between 5% and 15%.
		_randomTrophyModifier = Random.Range(0.05f, 0.15f);

		CombatAction.StartFight.Description = LocalizationManager.Get(CombatAction.StartFight.DescriptionKey);
		CombatAction.Retreat.Description = LocalizationManager.Get(CombatAction.Retreat.DescriptionKey);
		CombatAction.Attack.Description = LocalizationManager.Get(CombatAction.Attack.DescriptionKey, AttackActionBonus * 100);
		CombatAction.Defend.Description = LocalizationManager.Get(CombatAction.Defend.DescriptionKey,
			DefenseAction_EnemyAttackDebuff * 100);
		// Formatted with 100 and 35 (or 50 with the start_land_hell bonus).
		CombatAction.Cheat.Description = LocalizationManager.Get(CombatAction.Cheat.DescriptionKey,
			Cheat_GoodEventModifier * 100,
			Cheat_BadEventModifier * 100);
	}

	/// <summary>
	/// Sets up a new battle and shows the preparation dialog. Order matters: the attacking side is
	/// decided first because the attack type, army sizes and features depend on it. Modifiers are
	/// reset before the features adjust them, and both armies are clamped to at least 1 before the
	/// forecast and the battle speed divide by them.
	/// </summary>
	public void Initialize(GameEvent locker, SocietyContext society, CellContext cell, string attackReasonType, System.Action<CombatResult> onCombatComplete, bool storeCombat = true)
	{
		_playerAttacked = IsPlayerAttacker(attackReasonType, cell);
		InitCombatAttackType(attackReasonType, cell, society, _playerAttacked);
		// A battle outside a city cell happens on the Egypt map; the new-chiefdom quest battle is
		// forced onto the city map.
		_battleAtEgyptMap = !cell.CityCell;

		if (attackReasonType == Events.QuestNewChiefdom.BattleEvent)
			_battleAtEgyptMap = false;

		_locker = locker;
		_society = society;
		_societyCultName = society.CultOnlyName;

		society.WasInBattle = true;

		_attackReasonType = attackReasonType;
		_onCombatComplete = onCombatComplete;
		_attackedCell = cell;
		// Both strengths are computed after _playerAttacked is known, because the raid and supply
		// modifiers depend on which side attacks.
		_societyArmy = _society.GetAttackArmyCount(_playerAttacked, attackReasonType, cell);
		_playerArmy = GetPlayerArmy(_playerAttacked, _attackReasonType, _attackedCell);

		SetDefaultModifiers();

		CombatArgs args = new CombatArgs
		{
			Title = LocalizationManager.Get("ui_combat_preparation_title"),
			PlayerFrescoId = "player_warriors",
			SocietyFrescoId = "enemy_" + _society.RaceId,
			Description = GetCombatDescription(attackReasonType),
			PlayerName = GetPlayerName(_attackedCell, _attackReasonType),
			PlayerIconId = "icon_falcon",
			PlayerAttacked = _playerAttacked,
			StoreCombat = storeCombat
		};

		SetSocietyInfo(args, _attackedCell, _attackReasonType, _society);
		args.FrescoId = Global.GetFrescoByLand(cell);

		//combat features
		args.Features = ModifyGeneratedCombatFeatures(GenerateFeatures(args), _society);
		// Features are stored in args so that RestoreBattle can reapply the same set. They must be
		// applied before GetForecast below reads _forecastModifier.
		args.ForegroundFrescoId = "battle_prepare";
		ApplyGeneratedFeatures(args.Features);
		//combat actions
		args.Actions = new CombatAction[3];

		// Each lambda passes the description of its own action as the opening message of the
		// battle.
		CombatAction.StartFight.Effect = () => { Begin(args.Actions[0].Description); };
		// Checked before the clamp below, so an army of 0 disables Start and Cheat while Retreat
		// stays available.
		CombatAction.StartFight.Interactable = _playerArmy > 0;
		args.Actions[0] = CombatAction.StartFight;

		CombatAction.Cheat.Effect =
			() => { BeginWithCheatOption(args.Actions[1].Description); };
		CombatAction.Cheat.Interactable = _playerArmy > 0;
		args.Actions[1] = CombatAction.Cheat;

		args.Actions[2] = CombatAction.Retreat;
		args.Actions[2].Effect = () => { RetreatBeforeBattleStarted(); };

		// Clamping to 1 keeps GetBattleSpeed and the player/society ratio from dividing by zero.
		if (_playerArmy < 1)
			_playerArmy = 1;
		if (_societyArmy < 1)
			_societyArmy = 1;

		args.PlayerArmy = _playerArmy;
		args.SocietyArmy = _societyArmy;
		args.Result = GetForecast();
		// The casualty divisor is fixed here from the clamped starting strengths.
		_battleSpeed = GetBattleSpeed(_playerArmy, _societyArmy);
		_smallEnemyArmyModifier = Mathf.Max(_playerArmy / _societyArmy, 1f);
		_initialCombatArgs = args;
		EventDialogController.DialogController.BattlePreparation(_locker, society, args);
	}

	/// <summary>
	/// Decides the attacking side, first from the attack reason and then from the cell. For
	/// example, a raid on an Egypt-map cell held by an Independent society counts as a player
	/// attack. On a city cell, the player attacks whenever a society is present.
	/// </summary>
	private bool IsPlayerAttacker(string attackReason, CellContext attackedCell)
	{
		if (attackReason == CombatCases.EventWithAliens)
		{
			// In the alien event, the player is the attacker unless the aliens attacked first.
			return !GameContext.Current.GetEvent<Events.Aliens>().IsAliensAttacked();
		}
		if (attackReason == CombatCases.SuppressionOfTheUprising ||
			attackReason == Events.QuestNewChiefdom.BattleEvent)
			return true;
		if (attackReason == CombatCases.NarmerFinalBattle || attackReason == CombatCases.CivilWarRaid ||
			attackReason == CombatCases.CivilWarAnnexation ||
			attackReason == CombatCases.RuinousRaid
			|| attackReason == CombatCases.SeaPeopleRaid)
			return false;
		// On an Egypt-map cell, an empty cell or an Independent society means the player attacks;
		// any other control type means the player defends.
		if (!attackedCell.CityCell)
		{
			if (!attackedCell.HasSociety)
				return true;
			return attackedCell.SocietyContext.ControlType == SocietyControlType.Independent;
		}

		return attackedCell.HasSociety;
	}

	/// <summary>
	/// Rebuilds the controller state from the most recently saved battle. The stored feature set is
	/// reapplied rather than regenerated, but both armies are recomputed from the current game
	/// state, and a fresh GameEvent replaces the original locker. Unlike Initialize, it shows no
	/// dialog; ContinueBattle does that.
	/// </summary>
	private void RestoreBattle()
	{
		if (_combatStoredData.Count == 0)
		{
			Debug.LogError("(CombatController) Nothing to restore");
			return;
		}

		CombatStoredData data = _combatStoredData.Pop();
		CombatArgs args = data.args;
		_society = data.society;
		_attackedCell = data.cell;
		_attackReasonType = data.attackReasonType;
		_onCombatComplete = data.onCombatComplete;
		// The attacking side and the attack type are recomputed because CombatStoredData does not
		// hold them.
		_playerAttacked = IsPlayerAttacker(_attackReasonType, _attackedCell);
		InitCombatAttackType(_attackReasonType, _attackedCell, _society, _playerAttacked);
		_battleAtEgyptMap = !_attackedCell.CityCell;
		_locker = new GameEvent();
		_societyCultName = _society.CultOnlyName;
		_society.WasInBattle = true;

		_societyArmy = _society.GetAttackArmyCount(_playerAttacked, _attackReasonType, _attackedCell);
		_playerArmy = GetPlayerArmy(_playerAttacked, _attackReasonType, _attackedCell);

		SetDefaultModifiers();
		// Runs after SetDefaultModifiers so that the stored features rebuild the forecast and
		// event modifiers from neutral values.
		ApplyGeneratedFeatures(args.Features);


		if (_playerArmy < 1)
			_playerArmy = 1;
		if (_societyArmy < 1)
			_societyArmy = 1;

		args.SocietyArmy = _societyArmy;
		args.PlayerArmy = _playerArmy;
		// The effects are rebound so that the actions close over this restored args instance.
		CombatAction.StartFight.Effect = () => { Begin(args.Actions[0].Description); };
		CombatAction.StartFight.Interactable = _playerArmy > 0;
		args.Actions[0] = CombatAction.StartFight;
		CombatAction.Cheat.Effect =
			() => { BeginWithCheatOption(args.Actions[1].Description); };
		CombatAction.Cheat.Interactable = _playerArmy > 0;
		args.Actions[1] = CombatAction.Cheat;
		args.Actions[2] = CombatAction.Retreat;
		args.Actions[2].Effect = () => { RetreatBeforeBattleStarted(); };

		args.Result = GetForecast();
		_battleSpeed = GetBattleSpeed(_playerArmy, _societyArmy);
		_smallEnemyArmyModifier = Mathf.Max(_playerArmy / _societyArmy, 1f);
		_initialCombatArgs = args;
		_initialCombatArgs.PlayerAttacked = _playerAttacked;
	}

	/// <summary>
	/// Resumes the most recent postponed battle by restoring it and reopening its preparation
	/// dialog.
	/// </summary>
	public void ContinueBattle()
	{
		if (_combatStoredData.Count == 0)
		{
			Debug.LogError("(CombatController) Nothing to restore");
			return;
		}
		RestoreBattle();
		EventDialogController.DialogController.BattlePreparation(_locker, _society, _initialCombatArgs);
	}

	/// <summary>
	/// Pushes the current battle for later, except for quest, alien and Narmer counter-attack
	/// battles and for battles set up with storeCombat false. The preparation args are saved as
	/// built, including their features.
	/// </summary>
	public void SaveCombat()
	{
		if (_attackReasonType == Events.QuestNewChiefdom.BattleEvent || _attackReasonType ==
			CombatCases.EventWithAliens || _attackReasonType == CombatCases.NarmerCounterAttack)
			return;

		if (!_initialCombatArgs.StoreCombat)
			return;

		CombatStoredData data = new CombatStoredData
		{
			args = _initialCombatArgs,
			society = _society,
			cell = _attackedCell,
			attackReasonType = _attackReasonType,
			onCombatComplete = _onCombatComplete
		};
		_combatStoredData.Push(data);
	}

	/// <summary>
	/// True while postponed battles remain.
	/// </summary>
	public bool IsAnyBattleInStack()
	{
		return _combatStoredData.Count > 0;
	}

	/// <summary>
	/// Resolves every postponed battle in turn, most recent first. Battles the player started are
	/// dropped with no result and no callback. Battles where the player defended count as a retreat
	/// before the fight: the defeat result actions are shown, and the callback receives
	/// PlayerRetreatBeforeBattle.
	/// </summary>
	public void PlayerIgnoredBattles()
	{
		if (_combatStoredData.Count == 0)
			return;

		while (_combatStoredData.Count > 0)
		{
			RestoreBattle();
			if (_playerAttacked)
			{
				continue;
			}

			// No fight took place, so nothing was captured and no captured warriors are passed to
			// the result actions.
			_playerArmyCaptured = 0;
			_initialCombatArgs.Title = LocalizationManager.Get("ui_combat_retreat_battle_title");

			//combat result
			_initialCombatArgs.ForegroundFrescoId = Global.GetUnhappyFresco();
			string additionalDescription = string.Empty;
			_initialCombatArgs.Actions =
				CheckActionsForBattleResult(GetActionsForBattleResult(false, out additionalDescription));
			_initialCombatArgs.Description += additionalDescription;

			EventDialogController.DialogController.BattleShowResult(_locker, _initialCombatArgs,
				() => { });
			OnCombatEnd(CombatResult.PlayerRetreatBeforeBattle);
		}
	}

	/// <summary>
	/// When this is null, the text and action methods fall back to their built-in cases.
	/// </summary>
	private void InitCombatAttackType(string attackType, CellContext attackedCell, SocietyContext society, bool playerAttacked)
	{
		_combatAttackType = CombatAttackTypeManager.GetCombatAttackType(attackType, attackedCell, society, playerAttacked);
	}

	/// <summary>
	/// Overload that discards the supply-complexity flag.
	/// </summary>
	public int GetPlayerArmy(bool playerAttacked, string attackReasonType, CellContext attackedCell)
	{
		bool supplyComplexity = false;
		return GetPlayerArmy(playerAttacked, attackReasonType, attackedCell, out supplyComplexity);
	}

	/// <summary>
	/// Computes the player's fighting strength for this battle. Without a cell, the whole army
	/// fights, and the Narmer battles use the army or the union trial's number. Other cases take
	/// the army, or the civil war trial's number while that trial runs or during an annexation.
	/// They then multiply by 0.75 when the AI raids the player and by the supply modifier when the
	/// player attacks on the Egypt map; for example, army 100 under an AI raid gives 75.
	/// </summary>
	public int GetPlayerArmy(bool playerAttacked, string attackReasonType, CellContext attackedCell, out bool supplyComplexity)
	{
		if (attackedCell == null)
		{
			supplyComplexity = false;
			return GameContext.Current.Army;
		}

		// A ruinous raid counts as a raid for the 0.75 defender modifier.
		if (attackReasonType == CombatCases.RuinousRaid)
			attackReasonType = CombatCases.Raid;

		supplyComplexity = false;
		if (attackReasonType == CombatCases.NarmerWeakening)
		{
			return Mathf.FloorToInt(GameContext.Current.Army);
		}

		if (attackReasonType == CombatCases.NarmerFinalBattle)
		{
			Events.EgyptUnionTrial trial =
				GameContext.Current.Events[Events.EgyptUnionTrial.Name] as Events.EgyptUnionTrial;
			return Mathf.FloorToInt(trial.GetPlayerArmy());
		}

		if (attackReasonType == CombatCases.NarmerCounterAttack)
		{
			return GameContext.Current.Army;
		}

		Events.CivilWarTrial event_CivilWarTrial =
			GameContext.Current.Events[Events.CivilWarTrial.Name] as Events.CivilWarTrial;
		bool noCity = !attackedCell.CityCell;
		bool noSupplyComplexity = attackReasonType == CombatCases.SuppressionOfTheUprising ||
			attackReasonType == Events.QuestNewChiefdom.BattleEvent ||
			attackReasonType == CombatCases.SeaPeopleRaid ||
			attackReasonType == CombatCases.EventWithAliens;

		float raidModifier = attackReasonType == CombatCases.Raid && !playerAttacked ? 0.75f : 1;

		// The flag is true only when the player attacks an Egypt-map cell other than ED03 for a
		// reason that is not exempt; the out parameter passes it back to the caller.
		supplyComplexity = noCity && playerAttacked && !noSupplyComplexity && attackedCell.ID != "ED03";
		float supplyComplexityModifier =
			supplyComplexity ? SocietyContext.GetSupplyComplexityArmyModifier(attackedCell) : 1f;

		float raidValue = GameContext.Current.Army;
		if (event_CivilWarTrial.IsRun || _attackReasonType == CombatCases.CivilWarAnnexation)
			raidValue = event_CivilWarTrial.GetPlayerArmy();

		raidValue *= raidModifier * supplyComplexityModifier;
		// Floored, so a product of 74.9 becomes 74.
		return Mathf.FloorToInt(raidValue);
	}

	/// <summary>
	/// Fills in the enemy name and icon. Later checks overwrite the name set by earlier ones, in
	/// this order: union leader, Narmer, aliens, civil war. The icon stays that of the society or
	/// the union leader.
	/// </summary>
	private void SetSocietyInfo(CombatArgs args, CellContext attackedCell, string attackReasonType, SocietyContext society)
	{
		if (_society.EnemyUnion)
		{
			SocietyContext enemyUnionLeader = SocietyController.Instance.GetEnemyUnionLeader();
			args.SocietyName = LocalizationManager.Get("ui_battle_enemy_union_name", enemyUnionLeader.CultOnlyName);
			args.SocietyIconId = enemyUnionLeader.CultIconId;
		}
		else
		{
			args.SocietyName = _society.CultName;
			args.SocietyIconId = _society.CultIconId;
		}

		if (attackReasonType == CombatCases.NarmerFinalBattle ||
			attackReasonType == CombatCases.NarmerWeakening
			|| attackReasonType == CombatCases.NarmerCounterAttack)
		{
			args.SocietyName = LocalizationManager.Get("ui_combat_player_vs_narmer_enemy_name");
		}

		if (attackReasonType == CombatCases.EventWithAliens)
		{
			args.SocietyName = LocalizationManager.Get("workers_tribe_cult_aliens");
		}

		if (attackReasonType == CombatCases.CivilWarRaid ||
			attackReasonType == CombatCases.CivilWarAnnexation ||
			((society.CultId == Cults.EgyptCults.UpperEgypt &&
			GameContext.Current.Events[Events.CivilWarTrial.Name].IsRun)))
		{
			args.SocietyName = LocalizationManager.Get("ui_combat_civil_war_enemy_name");
		}
	}

	/// <summary>
	/// Starts the fight. It sets the global civil-war combat flag if that trial runs, preselects
	/// Attack or Defend at random with even odds, and opens the battle dialog. The preselected
	/// action becomes non-interactable, while the other stays available for switching.
	/// </summary>
	public void Begin(string message)
	{
		Events.CivilWarTrial event_CivilWarTrial =
			GameContext.Current.GetEvent<Events.CivilWarTrial>();

		if (event_CivilWarTrial != null && event_CivilWarTrial.IsRun)
		{
			GameContext.Current.GetEvent<Events.Globals>().WasAnyCombatDuringCivilWar = true;
		}

		CombatArgs args = new CombatArgs
		{
			Title = GetBattleStartedHeader(),
			PlayerFrescoId = "player_warriors",
			SocietyFrescoId = "enemy_" + _society.RaceId,
			Description = message
		};

		args.Actions = new CombatAction[3];

		CombatAction.Retreat.Effect = RetreatDuringBattle;
		CombatAction.Attack.Effect = AttackActionEffect;
		CombatAction.Defend.Effect = DefendActionEffect;

		if (UnityEngine.Random.value > 0.5f)
		{
			DefendActionEffect();
			CombatAction.Defend.Interactable = false;
			CombatAction.Attack.Interactable = true;
		}
		else
		{
			AttackActionEffect();
			CombatAction.Attack.Interactable = false;
			CombatAction.Defend.Interactable = true;
		}

		args.Actions[0] = CombatAction.Attack;
		args.Actions[1] = CombatAction.Defend;
		args.Actions[2] = CombatAction.Retreat;

		EventDialogController.DialogController.BattleStart(args);
	}

	/// <summary>
	/// Starts the fight with the Cheat option. Good-event rolls are multiplied by 0, so every
	/// good-event check passes whenever its other conditions hold. Bad-event rolls are multiplied
	/// by 0.65 (or 0.5), so a 0.0625 threshold passes about 9.6% of the time instead of 6.25%. In
	/// the weighted pool, good events gain 1 and bad events gain 0.35 (or 0.5).
	/// </summary>
	public void BeginWithCheatOption(string message)
	{
		_cheatBadEventMod = 1F - Cheat_BadEventModifier;
		_cheatGoodEventMod = 0;
		Begin(message);
	}

	/// <summary>
	/// Builds the round header from a reason-specific prefix and the current year. If an
	/// attack-type handler exists, its header replaces the prefix; reasons with no case leave the
	/// prefix empty.
	/// </summary>
	private string GetBattleStartedHeader()
	{
		string changeIndicator = string.Empty;
		if (_playerAttacked)
		{
			switch (_attackReasonType)
			{
				case CombatCases.Subjugation:
					changeIndicator = LocalizationManager.Get("ui_combat_battle_header_player_subjugation", _society.CultOnlyName);
					break;
				case CombatCases.SuppressionOfTheUprising:
					changeIndicator =
						LocalizationManager.Get("ui_combat_battle_header_player_suppressionOfTheUprising");
					break;
			}
		}
		else
		{
			switch (_attackReasonType)
			{
				case CombatCases.Raid:
					changeIndicator =
						LocalizationManager.Get("ui_combat_battle_header_ai_raid", _society.CultOnlyName);
					break;
				case CombatCases.Exile:
					changeIndicator = LocalizationManager.Get("ui_combat_battle_header_ai_exile", _society.CultOnlyName);
					break;
			}
		}

		if (_combatAttackType != null)
		{
			changeIndicator = _combatAttackType.GetCombatHeader();
		}

		string year = LocalizationManager.GetWithoutRounding("ui_year", GameContext.Current.Year);
		return LocalizationManager.Get("ui_combat_battle_header_template", new[] { changeIndicator, year });
	}

	#region combat action effects

	/// <summary>
	/// Chooses Attack: the player damage multiplier becomes 1.9 and any Defend choice is undone, so
	/// only one of the two bonuses applies at a time.
	/// </summary>
	private void AttackActionEffect()
	{
		_attackActionSelected = true;
		_attackActionModifier = 1 + AttackActionBonus;

		if (!_defendActionSelected)
			return;

		_defendActionSelected = false;
		_defendActionModifier = 1;
	}

	/// <summary>
	/// Chooses Defend: enemy damage is halved and any Attack choice is undone.
	/// </summary>
	private void DefendActionEffect()
	{
		_defendActionSelected = true;
		_defendActionModifier = 1 - DefenseAction_EnemyAttackDebuff;

		if (!_attackActionSelected)
			return;

		_attackActionSelected = false;
		_attackActionModifier = 1;
	}

	/// <summary>
	/// Refuses the fight from the preparation dialog. If the player was the attacker, the dialog
	/// simply closes, with no result and no callback. Otherwise the player accepts a defending
	/// loss: nothing is captured, no army losses are applied, the defeat result actions are shown,
	/// and OnCombatEnd reports PlayerRetreatBeforeBattle.
	/// </summary>
	public void RetreatBeforeBattleStarted()
	{
		if (_playerAttacked)
		{
			MusicController.instance.SwitchMusicToCurrentMap();
			SoundController.Instance.StopBattle();
			EventDialogController.DialogController.BattleHide();
			return;
		}

		_playerArmyCaptured = 0;

		CombatArgs args = new CombatArgs
		{
			Title = LocalizationManager.Get("ui_combat_retreat_battle_title"),
			ForegroundFrescoId = Global.GetUnhappyFresco()
		};

		if (_playerAttacked)
		{
			args.Description = LocalizationManager.Get("ui_combat_retreat_battle_text");
		}

		string additionalDescription = string.Empty;
		args.Actions = CheckActionsForBattleResult(GetActionsForBattleResult(false, out additionalDescription));
		args.Description += additionalDescription;
		EventDialogController.DialogController.BattleShowResult(args, () => { });
		OnCombatEnd(CombatResult.PlayerRetreatBeforeBattle);
	}

	/// <summary>
	/// Offers Descend and Proud only if the captured count rounds to at least one; for example, 0.4
	/// captured rounds to 0 and yields no actions.
	/// </summary>
	private CombatAction[] GetActionsOnDefeat()
	{
		if (Mathf.RoundToInt(_playerArmyCaptured) == 0)
		{
			return new CombatAction[0];
		}
		return new[]
		{
			CombatAction.Descend(DescendActionWarriorChance * 100, _playerArmyCaptured, DescendActionRelationMinus),
			CombatAction.Proud
		};
	}

	/// <summary>
	/// Retreats mid-fight. The losses so far are applied, then the result is shown as a retreat and
	/// reported as PlayerRetreatDuringBattle.
	/// </summary>
	public void RetreatDuringBattle()
	{
		// Must run before GetActionsForBattleResult, because it sets _playerArmyCaptured and the
		// society's total losses.
		ApplyArmyLosts();

		//combat result
		CombatArgs args = new CombatArgs
		{
			Title = LocalizationManager.Get("ui_combat_retreat_battle_title"),
			ForegroundFrescoId = Global.GetUnhappyFresco()
		};

		if (_playerAttacked)
		{
			args.Description = LocalizationManager.Get("ui_combat_retreat_battle_text");
		}

		string additionalDescription = string.Empty;
		args.Actions = CheckActionsForBattleResult(GetActionsForBattleResult(false, out additionalDescription));
		args.Description += additionalDescription;
		EventDialogController.DialogController.BattleShowResult(args, () => { });
		OnCombatEnd(CombatResult.PlayerRetreatDuringBattle);
	}

	/// <summary>
	/// Finishes the battle. Losses are applied first so that the captured warriors and the trophy
	/// amount are known when the result actions are built. The victory fresco gets a _1 suffix
	/// before the first dynasty, except in sea-people and alien battles.
	/// </summary>
	public void End(bool isVictory = false)
	{
		ApplyArmyLosts();
		string dynastyPostfix = GameContext.Current.CurrentDynasty < 1 &&
			_attackReasonType != CombatCases.SeaPeopleRaid && _attackReasonType != CombatCases.EventWithAliens ?
			"_1" : string.Empty;
		//combat result
		CombatArgs args = new CombatArgs
		{
			Title = GetBattleResultShortDescription(isVictory),
			ForegroundFrescoId = isVictory ? "result_victory_" + _society.RaceId + dynastyPostfix : "result_defeat"
		};

		string additionalDescription = string.Empty;
		args.Actions = CheckActionsForBattleResult(GetActionsForBattleResult(isVictory, out additionalDescription));
		// The description is replaced here, whereas the retreat paths append to it.
		args.Description = additionalDescription;
		CombatResult result = isVictory ? CombatResult.PlayerWin : CombatResult.PlayerLose;
		EventDialogController.DialogController.BattleShowResult(args, () => { });
		OnCombatEnd(result);
	}

	#endregion

	/// <summary>
	/// Common tail of every finished battle. It plays the result sound, removes a worker from the
	/// attacked cell if the player attacked, clears the cell's Seth scare marker, and records a
	/// loss or checks for an underdog win. It then notifies society tasks and calls the completion
	/// callback last.
	/// </summary>
	private void OnCombatEnd(CombatResult result)
	{
		PlaySoundOnCombatEnd(result);

		if (_playerAttacked)
			_attackedCell.RemoveWorker();

		Events.Globals event_Globals = GameContext.Current.Events["Globals"] as Events.Globals;
		if (event_Globals.ScaredBySethCells.Contains(_attackedCell.ID))
			event_Globals.ScaredBySethCells.Remove(_attackedCell.ID);

		if (result != CombatResult.PlayerWin)
		{
			GameContext.Current.GetEvent<Events.Globals>().WasBattleLostOnce = true;
		}
		else
		{
			// Win chance from the starting strengths; for example, 30 against 60 gives 0.33, which
			// is below 0.36 and unlocks the achievement.
			float chance = _initialCombatArgs.PlayerArmy / (_initialCombatArgs.PlayerArmy + _initialCombatArgs.SocietyArmy);
			if (chance < 0.36f)
				SteamWrapper.SetAchievement("STNDRT_BATTLE");
		}
		_society.NotifySocietyTasks();
		_onCombatComplete(result);
	}

	/// <summary>
	/// Writes the battle's losses back to the game, after flooring both live armies at 0. The
	/// Narmer final battle, the civil war against Upper Egypt or an annexation, and the Egypt union
	/// trial against its Upper Egypt society each have their own accounting. Every other battle
	/// uses DefaultArmyLostsCount.
	/// </summary>
	private void ApplyArmyLosts()
	{
		if (_societyArmy < 0)
			_societyArmy = 0;
		if (_playerArmy < 0)
			_playerArmy = 0;

		int societyOldArmy = _society.Army;

		if (_attackReasonType == CombatCases.NarmerFinalBattle)
		{
			NarmerArmyLostsCount();
			return;
		}
		if ((_society.CultId == Cults.EgyptCults.UpperEgypt && GameContext.Current.Events[Events.CivilWarTrial.Name].IsRun) || _attackReasonType == CombatCases.CivilWarAnnexation)
		{
			CountCivilWarTrialLosts();
			return;
		}
		Events.EgyptUnionTrial event_EgyptTrial =
			GameContext.Current.Events[Events.EgyptUnionTrial.Name] as Events.EgyptUnionTrial;
		// Only the Narmer weakening battle reduces the union society's army here; other battles
		// against it apply only the player's losses.
		if (event_EgyptTrial.IsRun && event_EgyptTrial.UpperEgypt.SocietyId == _society.SocietyId)
		{
			DefaultPlayerArmyLostsCount();
			if (_attackReasonType == CombatCases.NarmerWeakening)
			{
				_societyArmyTotalLosts = _initialCombatArgs.SocietyArmy - _societyArmy;
				_society.Army -= Mathf.RoundToInt(_societyArmyTotalLosts);
				if (_society.Army < 1)
				{
					_society.Army = 1;
				}
			}
			_society.OnBattleCompleted(societyOldArmy);

			return;
		}

		DefaultArmyLostsCount();
	}

	/// <summary>
	/// Civil-war accounting: player losses as usual, and the society loses the floored difference
	/// between its starting and final strength, keeping at least 1.
	/// </summary>
	private void CountCivilWarTrialLosts()
	{
		DefaultPlayerArmyLostsCount();
		_societyArmyTotalLosts = _initialCombatArgs.SocietyArmy - _societyArmy;
		int societyOldArmy = _society.Army;
		_society.Army -= Mathf.FloorToInt(_societyArmyTotalLosts);
		if (_society.Army < 1)
		{
			_society.Army = 1;
		}
		_society.OnBattleCompleted(societyOldArmy);
	}

	/// <summary>
	/// Subtracts the player's battle losses from the army resource and sets captured warriors to
	/// 30% of them, rounded. For example, 100 at the start and 60 left gives 40 lost and 12
	/// captured.
	/// </summary>
	private void DefaultPlayerArmyLostsCount()
	{
		_playerArmyTotalLosts = _initialCombatArgs.PlayerArmy - _playerArmy;
		GameContext.Current.ResourcesContext[ResourceTypes.Army].Count -= _playerArmyTotalLosts;
		_playerArmyCaptured = Mathf.Round(_playerArmyTotalLosts * DescendActionWarriorAmount);
	}

	/// <summary>
	/// Default accounting. Against an enemy union, the loss share of the combined fighting army is
	/// applied to each member: 50 lost of 200 is 25%, so a member with 80 loses 20. Against a
	/// single society, the rounded losses are taken from its stored army.
	/// </summary>
	private void DefaultArmyLostsCount()
	{
		DefaultPlayerArmyLostsCount();
		_societyArmyTotalLosts = _initialCombatArgs.SocietyArmy - _societyArmy;

		if (_society.EnemyUnion)
		{
			float eummyUnionLossesPercent = _societyArmyTotalLosts / _initialCombatArgs.SocietyArmy;
			List<SocietyContext> societies = SocietyController.Instance.GetEnemyUnion();
			foreach (SocietyContext societyContext in societies)
			{
				int societyOldArmy = societyContext.Army;
				societyContext.Army -= Mathf.RoundToInt(societyContext.Army * eummyUnionLossesPercent);
				if (societyContext.Army < 1)
				{
					societyContext.Army = 1;
				}
				societyContext.OnBattleCompleted(societyOldArmy);
			}
		}
		else
		{
			//cultureArmy can be more that en army
			int raiderArmysDiff = _initialCombatArgs.SocietyArmy > _society.Army
				? Mathf.FloorToInt(Mathf.Abs(_initialCombatArgs.SocietyArmy - _society.Army))
				: 0;

			// If the fighting strength was larger than the stored army, the excess is added back.
			// For example, a start of 120, a stored army of 100 and 50 lost give 100 - 50 + 20 =
			// 70.
			int societyOldArmy = _society.Army;
			_society.Army -= Mathf.RoundToInt(_societyArmyTotalLosts);
			_society.Army += raiderArmysDiff;
			if (_society.Army < 1)
			{
				_society.Army = 1;
			}
			_society.OnBattleCompleted(societyOldArmy);
		}
	}

	/// <summary>
	/// Narmer final battle: the player's loss share of the starting strength is applied to the army
	/// resource and to the Independent societies in cells ED01, ED02 and ED03. Captured warriors
	/// are 30% of the resource loss; for example, 25% of 200 gives 50 lost and 15 captured.
	/// </summary>
	private void NarmerArmyLostsCount()
	{
		ResourceContext rc = GameContext.Current.ResourcesContext[ResourceTypes.Army];
		float oldArmy = rc.Count;
		_playerArmyTotalLosts = _initialCombatArgs.PlayerArmy - _playerArmy;
		float commonArmylossPercent = _playerArmyTotalLosts / _initialCombatArgs.PlayerArmy;
		rc.Count -= Mathf.Round(rc.Count * commonArmylossPercent);
		ApplyCellArmyLosts("ED01", commonArmylossPercent);
		ApplyCellArmyLosts("ED02", commonArmylossPercent);
		ApplyCellArmyLosts("ED03", commonArmylossPercent);
		_playerArmyCaptured = Mathf.Round(oldArmy * commonArmylossPercent * DescendActionWarriorAmount);
		_societyArmyTotalLosts = _initialCombatArgs.SocietyArmy - _societyArmy;

		int societyOldArmy = _society.Army;
		_society.Army -= Mathf.FloorToInt(_societyArmyTotalLosts);
		if (_society.Army < 1)
		{
			_society.Army = 1;
		}
		_society.OnBattleCompleted(societyOldArmy);
	}

	/// <summary>
	/// Reduces an Independent society's army by the floored loss share, keeping at least 1. Cells
	/// with no society, with another control type or with the ignored id are left unchanged.
	/// </summary>
	private void ApplyCellArmyLosts(string cellId, float percentLost, string ignoreSocietyId = "")
	{
		CellContext cc = GameContext.Current.Egypt.Cells[cellId];
		if (!cc.HasSociety)
			return;
		if (cc.SocietyContext.ControlType != SocietyControlType.Independent || cc.SocietyId == ignoreSocietyId)
			return;

		cc.SocietyContext.Army -= Mathf.FloorToInt(cc.SocietyContext.Army * percentLost);
		if (cc.SocietyContext.Army < 1)
		{
			cc.SocietyContext.Army = 1;
		}
	}

	private string GetLostsText()
	{
		switch (_attackReasonType)
		{
			case CombatCases.Exile:
				return LocalizationManager.Get("ui_combat_battle_retreat_exile", 1);
			default:
				if (_combatAttackType != null)
				{
					string captitulationCulturesText = _combatAttackType.GetLostsText();
					return captitulationCulturesText;
				}
				break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Picks the result description and actions. The attack-type handler answers first, then the
	/// uprising and exile cases with their own texts. Otherwise a lost player attack or a retreat
	/// offers the defeat actions, and a successful defence offers Exterminate, Release and, if
	/// available, Slave. A won subjugation offers the same actions with Release first; any other
	/// case falls through to GetActionsOnDefeat.
	/// </summary>
	private CombatAction[] GetActionsForBattleResult(bool isVictory, out string description)
	{
		description = string.Empty;
		if (_combatAttackType != null)
		{
			return _combatAttackType.GetActionsForBattleResult(isVictory, out description, _playerArmyCaptured);
		}
		if (_attackReasonType == CombatCases.SuppressionOfTheUprising)
		{
			if (isVictory)
			{
				description = LocalizationManager.Get("ui_combat_complete_player_suppressionOfTheUprising_win");
				return new CombatAction[0];
			}
			description = LocalizationManager.Get("ui_combat_complete_player_suppressionOfTheUprising_lose", GetCapturedArmyString());
			return GetActionsOnDefeat();
		}
		if (_attackReasonType == CombatCases.Exile)
		{
			if (isVictory)
			{
				description = LocalizationManager.Get("ui_combat_complete_ai_exile_win");
				return SlaveOptionAvailable()
					? new[] { CombatAction.Exterminate(_society.CultOnlyName), CombatAction.Release, CombatAction.Slave }
					: new[] { CombatAction.Exterminate(_society.CultOnlyName), CombatAction.Release };
			}
			description = LocalizationManager.Get("ui_combat_complete_ai_exile_lose", ExileWorkerLosts);
			return GetActionsOnDefeat();
		}

		//common logic
		if (!isVictory && _playerAttacked)
		{
			description = LocalizationManager.Get("ui_combat_complete_player_lose", GetCapturedArmyString());
			return GetActionsOnDefeat();
		}

		if (isVictory && !_playerAttacked)
		{
			description = LocalizationManager.Get("ui_ai_attacked_combat_complete_player_win");
			return SlaveOptionAvailable()
					? new[] { CombatAction.Exterminate(_society.CultOnlyName), CombatAction.Release, CombatAction.Slave }
					: new[] { CombatAction.Exterminate(_society.CultOnlyName), CombatAction.Release };
		}

		if (_playerAttacked)
		{
			switch (_attackReasonType)
			{
				case CombatCases.Subjugation:
					description = LocalizationManager.Get("ui_combat_complete_player_subjugation_victory", _society.CultName);

					if (GameContext.Current.Events[Events.QuestAssimilation.Name].IsRun)
					{
						description += LocalizationManager.Get("ui_combat_complete_player_assimilation_bonus", 100);
					}

					return SlaveOptionAvailable()
							? new[]
							{
								CombatAction.Release,
								CombatAction.Exterminate(_society.CultOnlyName),
								CombatAction.Slave
							}
							: new[]
							{
								CombatAction.Release,
								CombatAction.Exterminate(_society.CultOnlyName)
							};
			}
		}
		return GetActionsOnDefeat();
	}

	/// <summary>
	/// Fills in the descriptions of offered actions that depend on this battle. The slave bonus is
	/// 1, or 1 to 4 for a sea-people raid because the int Range excludes its upper bound; the
	/// trophy shows the one-time army gain.
	/// </summary>
	private CombatAction[] CheckActionsForBattleResult(CombatAction[] combatResultActions)
	{
		if (combatResultActions.Contains(CombatAction.Slave))
		{
			_slavesBonus = ExileWorkerLosts;
			if (_attackReasonType == CombatCases.SeaPeopleRaid)
			{
				_slavesBonus = Random.Range(1, 5);
			}
			CombatAction.Slave.Description = LocalizationManager.Get("ui_combat_action_slave_descr", _slavesBonus);
		}

		if (combatResultActions.Contains(CombatAction.Trophy))
		{
			CombatAction.Trophy.Description = LocalizationManager.Get(CombatAction.Trophy.DescriptionKey)
				+ Global.GetIncomeOneTimeString(GetTrophyBonus().ToString("#"), ResourceTypes.Army);
		}
		return combatResultActions;
	}

	/// <summary>
	/// Empty when nothing was captured, so the defeat text gets no captured-army clause.
	/// </summary>
	private string GetCapturedArmyString()
	{
		if (Mathf.Approximately(_playerArmyCaptured, 0))
			return string.Empty;

		return LocalizationManager.Get("ui_combat_complete_army_captured", _playerArmyCaptured);
	}

	/// <summary>
	/// Chooses the result title from the starting strengths only, testing the conditions in the
	/// order written. For example, a win with 80 against 100 is heroic, and a loss with 250 against
	/// 100 is total.
	/// </summary>
	private string GetBattleResultShortDescription(bool victory)
	{
		string key = string.Empty;
		if (victory)
		{
			if (_initialCombatArgs.PlayerArmy < _initialCombatArgs.SocietyArmy)
				key = "ui_combat_victory_heroic_text";
			else if (_initialCombatArgs.PlayerArmy * 2 > _initialCombatArgs.SocietyArmy)
				key = "ui_combat_victory_easy_text";
			else if (_initialCombatArgs.PlayerArmy * 1.5f > _initialCombatArgs.SocietyArmy)
				key = "ui_combat_victory_great_text";
			else
				key = "ui_combat_victory_hard_text";

			return LocalizationManager.Get(key);
		}

		if (_initialCombatArgs.PlayerArmy > _initialCombatArgs.SocietyArmy * 2)
			key = "ui_combat_lose_total_text";
		else if (_initialCombatArgs.PlayerArmy > _initialCombatArgs.SocietyArmy * 1.5f)
			key = "ui_combat_lose_hard_text";
		else
			key = "ui_combat_lose_almost_text";

		return LocalizationManager.Get(key);
	}

	/// <summary>
	/// Chooses the event for a scripted round; conditions are tried in a fixed order and the first
	/// match wins. General deaths come first, then returns after fleeing and general deaths during
	/// a flight. Next comes null while either army is fleeing, then panic and flight checks needing
	/// at least 3 or 5 earlier events, and finally a weighted pick from the random pool.
	/// </summary>
	private CombatEvent GenerateNextEvent()
	{
		string combatEventId = _eventsBag.RandomElement();
		// The player's general can die only when a negative event is allowed, the player is
		// outnumbered more than two to one and a roll under 0.0625 passes.
		if (combatEventId == _eventsBag[0] &&
			IsNegativeEventPossible &&
			UnityEngine.Random.value * _cheatBadEventMod < 0.0625f &&
			!_playerGeneralDead
			&& _playerArmy * 2 < _societyArmy)
		{
			return GetCombatEvent(_eventsBag[0]);
		}

		if (combatEventId == _eventsBag[1] &&
			UnityEngine.Random.value * _cheatGoodEventMod * _goodEventsBonusModifier <
			0.0625f
			&& !_enemyGeneralDead)
		{
			return GetCombatEvent(_eventsBag[1]);
		}

		//engary returns
		if (IsNegativeEventPossible &&
			UnityEngine.Random.value * _cheatBadEventMod < 0.25f
			&& _isEnemyArmyFleet
			&& !_enemyGeneralDead)
		{
			return GetCombatEvent("enemy_return");
		}

		// Player return is rolled only while the player has fled fewer than two times.
		if (UnityEngine.Random.value * _cheatGoodEventMod * _goodEventsBonusModifier <
			0.25f
			&& _isPlayerArmyFleet
			&& !_playerGeneralDead
			&& _playerArmyFleetCount < 2)
		{
			return GetCombatEvent("player_return");
		}

		if (combatEventId == _eventsBag[0] &&
			IsNegativeEventPossible &&
			UnityEngine.Random.value * _cheatBadEventMod < 0.25f
			&& !_playerGeneralDead
			&& _isPlayerArmyFleet)
		{
			return GetCombatEvent(_eventsBag[0]);
		}
		if (combatEventId == _eventsBag[1] &&
			UnityEngine.Random.value * _cheatGoodEventMod * _goodEventsBonusModifier <
			0.25f && !_enemyGeneralDead && _isEnemyArmyFleet)
		{
			return GetCombatEvent(_eventsBag[1]);
		}

		// While an army is fleeing and no return or general event has fired, the round has no
		// event and the previous modifiers stay in force.
		if (_isEnemyArmyFleet || _isPlayerArmyFleet)
		{
			return null;
		}

		//enemy panic
		if (IsNegativeEventPossible &&
			UnityEngine.Random.value * _cheatBadEventMod * _sethPlayerPanicModifier < 0.5f
			&& _playerGeneralDead
			&& !_isPlayerArmyWaving)
		{
			return GetCombatEvent("player_waving");
		}

		if (UnityEngine.Random.value * _cheatGoodEventMod * _sethEnemyPanicModifier <
			0.5f && _enemyGeneralDead && !_isEnemyArmyWaving)
		{
			return GetCombatEvent("enemy_waving");
		}

		// Enemy panic without a dead general needs 3 events so far and a larger player army;
		// SethSupport halves the roll, which makes it likelier.
		if (_totalEvents >= 3 && UnityEngine.Random.value * _sethEnemyPanicModifier <
			0.5f && _playerArmy > _societyArmy && !_isEnemyArmyWaving)
		{
			return GetCombatEvent("enemy_waving");
		}

		//player panic
		if (_totalEvents >= 3
			&& IsNegativeEventPossible &&
			UnityEngine.Random.value * _sethPlayerPanicModifier < 0.5f && _playerArmy < _societyArmy && !_isPlayerArmyWaving)
		{
			return GetCombatEvent("player_waving");
		}

		//flee
		if (_totalEvents >= 5
			&& UnityEngine.Random.value * _cheatGoodEventMod * _sethEnemyPanicModifier * _goodEventsBonusModifier <
				  0.5f && _playerArmy > _societyArmy && !_isEnemyArmyFleet)
		{
			return GetCombatEvent("enemy_flee");
		}

		if (_totalEvents >= 5 && IsNegativeEventPossible &&
			UnityEngine.Random.value * _cheatBadEventMod * _sethPlayerPanicModifier < 0.5f && _playerArmy < _societyArmy && !_isPlayerArmyFleet)
		{
			return GetCombatEvent("player_flee");
		}

		return GetCombatEvent(PickRandomCombatEvent(_randomCombatEvents));
	}

	/// <summary>
	/// Weighted pick. Each id starts at weight 1.5; good events add goodEvents (1 /
	/// _goodEventsBonusModifier, plus 1 under Cheat), and bad events add badEvents (0 without
	/// Cheat). With no modifiers, face_to_face weighs 3, player_wing 2.5, enemy_wing 1.5 and
	/// enemy_ambush 1.1. A pushing event gets weight 0 when its side is smaller, and
	/// player_wing_fail gets 0 when the player has more than twice the enemy.
	/// </summary>
	private string PickRandomCombatEvent(string[] combatEvents)
	{
		float[] probs = new float[combatEvents.Length];
		float goodBonus = _cheatGoodEventMod < 1 ? 1 : 0;
		float goodEvents = 1 / _goodEventsBonusModifier + goodBonus;
		float badEvents = 1 - _cheatBadEventMod;
		for (int i = 0; i < probs.Length; i++)
		{
			probs[i] = 1.5f;
			switch (combatEvents[i])
			{
				case "player_wing":
					probs[i] += goodEvents;
					break;
				case "player_pushing":
					probs[i] += goodEvents;
					if (_playerArmy < _societyArmy)
						probs[i] = 0;
					break;
				case "enemy_wing":
					probs[i] += badEvents;
					break;
				case "player_wing_fail":
					probs[i] += badEvents;
					if (_societyArmy * 2 < _playerArmy)
						probs[i] = 0;
					break;
				case "enemy_ambush":
					probs[i] += badEvents - goodEvents * 0.4f;
					break;
				case "enemy_pushing":
					probs[i] += badEvents;
					if (_societyArmy < _playerArmy)
						probs[i] = 0;
					break;
				case "face_to_face":
					probs[i] = 3;
					break;
				case "player_ambush":
					// The player ambush weighs 1.5 times as much while the Seth cult event runs.
					float spiritBonus = GameContext.Current.Events[Events.SethCult.Name].IsRun ? 1.5f : 1f;
					probs[i] += goodEvents * spiritBonus;
					break;
				case "player_ambush_fail":
					probs[i] += badEvents - goodEvents * 0.4f;
					break;
			}
		}
		int index = Choose(probs);
		return combatEvents[index];
	}

	/// <summary>
	/// Roulette selection: draws a point between 0 and the total, then walks the weights,
	/// subtracting each one until the point falls inside one. For weights 3 and 1, a point of 3.5
	/// gives index 1. The final return covers a point equal to the total, which Random.value can
	/// produce.
	/// </summary>
	private int Choose(float[] probs)
	{
		float total = 0;

		for (int i = 0; i < probs.Length; i++)
		{
			total += probs[i];
		}

		float randomPoint = UnityEngine.Random.value * total;

		for (int i = 0; i < probs.Length; i++)
		{
			if (randomPoint < probs[i])
			{
				return i;
			}
			else
			{
				randomPoint -= probs[i];
			}
		}

		//should not be
		return probs.Length - 1;
	}

	/// <summary>
	/// Applies an event's side effects to the battle flags and returns its definition from the
	/// lookup. A general's death multiplies that side's attack by 0.3; when both generals are dead,
	/// both multipliers return to 1.
	/// </summary>
	private CombatEvent GetCombatEvent(string combatEventId)
	{
		switch (combatEventId)
		{
			case "player_general_dead":
				_playerGeneralDead = true;
				_playerGeneralDebuff = DescendActionWarriorAmount;
				if (_enemyGeneralDead) _playerGeneralDebuff = _enemyGeneralDebuff = 1;
				break;
			case "enemy_general_dead":
				_enemyGeneralDead = true;
				_enemyGeneralDebuff = DescendActionWarriorAmount;
				if (_playerGeneralDead) _playerGeneralDebuff = _enemyGeneralDebuff = 1;
				break;
			case "enemy_return":
				_isEnemyArmyFleet = false;
				break;
			case "player_return":
				_isPlayerArmyFleet = false;
				break;
			case "player_ambush":
				break;
			case "player_ambush_fail":
				break;
			case "enemy_ambush":
				break;
			case "player_wing":
				break;
			case "enemy_wing":
				break;
			case "enemy_waving":
				_isEnemyArmyWaving = true;
				break;
			case "player_waving":
				_isPlayerArmyWaving = true;
				break;
			case "player_flee":
				_isPlayerArmyFleet = true;
				_playerArmyFleetCount++;
				break;
			case "enemy_flee":
				_isEnemyArmyFleet = true;
				break;
		}
		CombatEvent combatEvent = _combateEventsMapper[combatEventId];
		return combatEvent;
	}

	/// <summary>
	/// False right after a negative event, so the negative scripted branches wait at least one
	/// event.
	/// </summary>
	private bool IsNegativeEventPossible
	{
		get
		{
			return !_wasNegativeBattleEvent;
		}
	}

	/// <summary>
	/// True once either live army drops below zero; the armies are clamped only at setup (to 1) and
	/// for display (to 0).
	/// </summary>
	public bool IsCombatEnded
	{
		get { return _playerArmy < 0 || _societyArmy < 0; }
	}

	/// <summary>
	/// Advances one round and returns the args the battle dialog shows. Each side's damage is its
	/// strength divided by _battleSpeed, times its attack multipliers and a random factor from 0.75
	/// to 1.25. For example, 100 at speed 133 with Attack chosen gives 0.75 × 1.9 × 0.5 ≈ 0.71
	/// before the random factor.
	/// </summary>
	public CombatArgs UpdateCombatRound()
	{
		_currentCombatRound++;

		CombatEvent combatEvent = null;
		if (_currentCombatRound == 1)
		{
			string[] combatTypes = Global.SelectedStartBonusCult == Cults.EgyptCults.Seth
					                       ? _sethStartCombatEvents
					                       : _startCombatEvents;
			combatEvent = GetCombatEvent(PickRandomCombatEvent(combatTypes));
		}
		else if (_currentCombatRound == _eventStep)
		{
			combatEvent = GenerateNextEvent();
			_totalEvents++;
			_eventStep += EventSpeed;
		}

		// Only a new event replaces the event modifiers; rounds without an event keep the previous
		// ones.
		if (combatEvent != null)
		{
			_playerCombatEventAttackMod = combatEvent.PlayerAttackModificator;
			_enemyCombatEventAttackMod = combatEvent.EnemyAttackModificator;

			if (combatEvent.NegativeEvent)
			{
				// Scales enemy attack by the starting army ratio; for example, 3 when the player
				// started with three times the enemy.
				_enemyCombatEventAttackMod *= _smallEnemyArmyModifier;
			}
			_wasNegativeBattleEvent = combatEvent.NegativeEvent;
		}

		float playerAttackPowerModifier = _playerGeneralDebuff * _attackActionModifier *
			_playerCombatEventAttackMod * (1 - DefenseAction_EnemyAttackDebuff) *
			UnityEngine.Random.Range(0.75f, 1.25f);

		float societyAttackModifier = _enemyGeneralDebuff * _defendActionModifier * _enemyCombatEventAttackMod *
			_evilSpiritsAttackModifier * UnityEngine.Random.Range(0.75f, 1.25f);

		// playerCasulties is the damage dealt by the player and is taken from the society army;
		// societyCasulties hits the player army.
		float playerCasulties = _playerArmy / _battleSpeed * playerAttackPowerModifier;
		float societyCasulties = _societyArmy / _battleSpeed * societyAttackModifier;

		// The player's damage is multiplied by 5 with 20% chance; otherwise the enemy's damage is
		// multiplied by 5 with 20% chance, about 16% overall.
		if (UnityEngine.Random.value < 0.2f)
			playerCasulties *= 5;
		else if (UnityEngine.Random.value < 0.2f)
			societyCasulties *= 5;

		_societyArmy -= playerCasulties;
		_playerArmy -= societyCasulties;

		// After a second flight, the player cannot act while the army is fleeing.
		bool fleeblock = _playerArmyFleetCount > 1 && _isPlayerArmyFleet;

		CombatArgs result = new CombatArgs
		{
			PlayerArmy = Mathf.Max(0, _playerArmy),
			SocietyArmy = Mathf.Max(0, _societyArmy),
			BlockAllActions = _playerGeneralDead || fleeblock,
			BlockedReasonText = _playerGeneralDead
				               ? LocalizationManager.Get("ui_combat_action_notAvailable_generalDead")
				               : fleeblock
					               ? LocalizationManager.Get("ui_combat_action_notAvailable_army_flee")
					               : string.Empty
		};

		if (combatEvent != null)
		{
			result.Description = LocalizationManager.Get(combatEvent.EventText);
		}

		// The selected action is reported as blocked, so the dialog disables choosing it again.
		result.AttackBlocked = _attackActionSelected;
		result.DefendBlocked = _defendActionSelected;

		return result;
	}

	/// <summary>
	/// Generates this battle's features from the attack reason, the sides and random rolls. Fixed
	/// features come first; Neith, Horus, Seth and EvilSpirits follow, each followed by an early
	/// return once the list holds exactly three entries. HorusSupport is certain while the Horus
	/// cult runs and otherwise rolled at 50%, or about 67% with Horus as the start cult.
	/// </summary>
	private CombatFeature[] GenerateFeatures(CombatArgs args)
	{
		List<CombatFeature> combatFeatures = new List<CombatFeature>(3);
		bool noSupplyComlexityByType = _attackReasonType == CombatCases.SuppressionOfTheUprising ||
			_attackReasonType == Events.QuestNewChiefdom.BattleEvent ||
			_attackReasonType == CombatCases.SeaPeopleRaid ||
			_attackReasonType == CombatCases.EventWithAliens;
		if (_playerAttacked && !noSupplyComlexityByType && _attackedCell.IsSocietyOrigin && _attackedCell.CityCell)
		{
			combatFeatures.Add(CombatFeature.LandOfAncestors);
		}
		if (_attackReasonType == CombatCases.Raid || _attackReasonType == CombatCases.RuinousRaid)
		{
			if (_playerAttacked)
			{
				combatFeatures.Add(CombatFeature.RaidByPlayer);
			}
			else
			{
				combatFeatures.Add(CombatFeature.RaidByAi);
			}
		}
		if (_attackReasonType == CombatCases.CivilWarRaid && !_playerAttacked)
		{
			combatFeatures.Add(CombatFeature.EnemySupplyComplexity);
			combatFeatures.Add(CombatFeature.BadOrganizationByAi);
		}
		if (_attackReasonType == CombatCases.Exile)
		{
			combatFeatures.Add(CombatFeature.BadOrganizationByAi);
		}
		if (_battleAtEgyptMap && _playerAttacked && !noSupplyComlexityByType &&
			_attackedCell.ID != "ED03")
		{
			combatFeatures.Add(CombatFeature.SupplyComplexity);
		}
		if (!_playerAttacked && CellHasFortress(_attackedCell))
		{
			combatFeatures.Add(CombatFeature.Fortress);
		}
		// The Neith cult event adds support whenever it runs.
		if (GameContext.Current.Events["NeithCult"].IsRun)
		{
			CombatFeature.NeithSupport.Description = LocalizationManager.Get("combat_feature_neithSupport_text", Global.NeithArmyBonus);
			combatFeatures.Add(CombatFeature.NeithSupport);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}
		bool horusRun = GameContext.Current.Events["HorusCult"].IsRun;
		float horusBonusModifier = Global.SelectedStartBonusCult == Cults.EgyptCults.Horus
				? 1.5f
				: 1f;
		if (horusRun || UnityEngine.Random.value * horusBonusModifier > 0.5f)
		{
			combatFeatures.Add(CombatFeature.HorusSupport);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}
		else if (UnityEngine.Random.value > 0.5f)
		{
			combatFeatures.Add(CombatFeature.HorusIndifference);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}
		
		// With Seth as the start cult, SethSupport is certain when Seth inspiration is enabled and
		// otherwise rolled at 30%. Whenever SethSupport is not added, for any start cult,
		// SethDamage has a 20% chance.
		if (Global.SelectedStartBonusCult == Cults.EgyptCults.Seth &&
			(Global.SethInspirationEnabled || UnityEngine.Random.value > 0.7f))
		{
			combatFeatures.Add(CombatFeature.SethSupport);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}
		else if (UnityEngine.Random.value > 0.8f)
		{
			combatFeatures.Add(CombatFeature.SethDamage);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}
		// EvilSpirits occurs only when the player attacks, with chance DescendActionWarriorAmount
		// (30%).
		if (_playerAttacked && UnityEngine.Random.value < DescendActionWarriorAmount)
		{
			combatFeatures.Add(CombatFeature.EvilSpirits);
			if (combatFeatures.Count == 3)
				return combatFeatures.ToArray();
		}

		return combatFeatures.ToArray();
	}

	/// <summary>
	/// Turns features into modifiers. Most move _forecastModifier by 0.2, up in the player's favour
	/// or down, and some also change the event rolls or the enemy attack. For example, RaidByAi
	/// plus HorusSupport gives 1 - 0.2 + 0.2 = 1. SupplyComplexity only updates its description,
	/// because GetPlayerArmy already applies its effect.
	/// </summary>
	private void ApplyGeneratedFeatures(CombatFeature[] features)
	{
		const float forecastModifierDelta = 0.2f;
		foreach (CombatFeature feature in features)
		{
			if (feature == CombatFeature.LandOfAncestors)
			{
				_forecastModifier -= forecastModifierDelta;
			}
			else if (feature == CombatFeature.RaidByPlayer)
			{
				_forecastModifier += forecastModifierDelta;
			}
			else if (feature == CombatFeature.RaidByAi)
			{
				_forecastModifier -= forecastModifierDelta;
			}
			else if (feature == CombatFeature.BadOrganizationByAi)
			{
				_forecastModifier += forecastModifierDelta;
			}
			else if (feature == CombatFeature.SupplyComplexity)
			{
				float supplyComplexityModifier =
					(1f - SocietyContext.GetSupplyComplexityArmyModifier(_attackedCell));
				CombatFeature.SupplyComplexity.Description = LocalizationManager.Get("combat_feature_supplyComplexity_text",
					supplyComplexityModifier * 100);
			}
			else if (feature == CombatFeature.EnemySupplyComplexity)
			{
				_forecastModifier += forecastModifierDelta;
			}
			else if (feature == CombatFeature.NeithSupport)
			{
				_forecastModifier += forecastModifierDelta;
			}
			else if (feature == CombatFeature.HorusSupport)
			{
				_goodEventsBonusModifier = 0.5f;
				_forecastModifier += forecastModifierDelta;
				CombatFeature.HorusSupport.Description =
					LocalizationManager.Get("combat_feature_horusSupport_text", (1 - GoodEventDelta) * 100);
			}
			else if (feature == CombatFeature.HorusIndifference)
			{
				_goodEventsBonusModifier = 1.5f;
				CombatFeature.HorusIndifference.Description = LocalizationManager.Get("combat_feature_horusIndifference_text",
					GoodEventDelta * 100);
				_forecastModifier -= forecastModifierDelta;
			}
			else if (feature == CombatFeature.SethSupport)
			{
				_sethEnemyPanicModifier = 0.5f;
				_forecastModifier += forecastModifierDelta;
			}
			else if (feature == CombatFeature.SethDamage)
			{
				_sethPlayerPanicModifier = 0.5f;
				_forecastModifier -= forecastModifierDelta;
			}
			else if (feature == CombatFeature.EvilSpirits)
			{
				_evilSpiritsAttackModifier = 1.3f;
				_forecastModifier -= forecastModifierDelta;
			}
			else if (feature == CombatFeature.Fortress)
			{
				CombatFeature.Fortress.Description = LocalizationManager.Get("combat_feature_fortress_text",
					(1 - GetTotalFortressBonus()) * 100);
				_forecastModifier += forecastModifierDelta;
			}
			else
			{
				// A feature without a case here is reported in the log and changes no modifier.
				Debug.LogError("Feature was found " + feature.Description);
			}
		}
	}

	/// <summary>
	/// Narmer battles use a special player name; otherwise the name depends on whether the first
	/// dynasty has begun.
	/// </summary>
	private string GetPlayerName(CellContext attackedCell, string attackReasonType)
	{
		if (attackReasonType == CombatCases.NarmerFinalBattle || attackReasonType == CombatCases.NarmerWeakening)
		{
			return LocalizationManager.Get("ui_combat_player_vs_narmer_name");
		}

		return GameContext.Current.CurrentDynasty < 1
			? LocalizationManager.Get("ui_combat_player_name")
			: LocalizationManager.Get("ui_combat_player_dynasty_name");
	}

	/// <summary>
	/// Start text: the attack-type handler first, then the reason-specific texts; any other
	/// combination gets a fixed fallback string.
	/// </summary>
	public string GetCombatDescription(string attackReasonType)
	{
		if (_combatAttackType != null)
		{
			return _combatAttackType.GetCombatStartDescription();
		}

		if (_playerAttacked)
		{
			switch (attackReasonType)
			{
				case CombatCases.Subjugation:
					return LocalizationManager.Get("player_subjugation_description", _society.CultName);
				case CombatCases.SuppressionOfTheUprising:
					return LocalizationManager.Get("ui_combat_start_player_suppressionOfTheUprising");
			}
		}
		else
		{
			switch (attackReasonType)
			{
				case CombatCases.Exile:
					return LocalizationManager.Get("ai_exile_description", _society.CultOnlyName, ExileWorkerLosts);
			}
		}
		return "Missing case for description";
	}

	/// <summary>
	/// Rates the player's army, scaled by _forecastModifier, against the enemy. For example, 120 ×
	/// 1.2 = 144 against 100 is above 1.3× but not 1.6×, so the result is hard_win. 70 against 100
	/// gives almost, since 70 × 1.6 &gt; 100 but 70 × 1.3 &lt; 100.
	/// </summary>
	private string GetForecast()
	{
		float playerArmy = _playerArmy * _forecastModifier;
		string result = "total_lose";
		if (playerArmy > _societyArmy * 2)
		{
			result = "easy";
		}
		else if (playerArmy > _societyArmy * 1.6f)
		{
			result = "great";
		}
		else if (playerArmy > _societyArmy * 1.3f)
		{
			result = "hard_win";
		}
		else if (playerArmy * 1.3f > _societyArmy)
		{
			result = "equal";
		}
		else if (playerArmy * 1.6f > _societyArmy)
		{
			result = "almost";
		}
		else if (playerArmy * 2 > _societyArmy)
		{
			result = "hard_lose";
		}
		return LocalizationManager.Get(string.Format("ui_battle_forecast_{0}_name", result));
	}

	/// <summary>
	/// how long battle will be - more smaller.
	/// </summary>
	private float GetBattleSpeed(float playerArmy, float enemyArmy)
	{
		// Computes the casualty divisor as the ratio of the larger army to the smaller one, times
		// GameSpeed, then divides it by a factor chosen by band. Equal armies give 200 / 1.5 ≈
		// 133, 3 to 1 gives 600 / 2.5 = 240, and 5 to 1 gives 1000 / 4 = 250. Both armies must be
		// positive, which the clamps in setup ensure.
		float res = 1;
		if (playerArmy >= enemyArmy)
			res = playerArmy / enemyArmy * GameSpeed;
		else if (playerArmy < enemyArmy)
			res = enemyArmy / playerArmy * GameSpeed;

		if (res >= 1000)
			res = res / 4;
		else if (res >= 500)
			res = res / 2.5f;
		else if (res >= GameSpeed)
			res = res / 1.5f;

		return res;
	}

	/// <summary>
	/// Adds deltaRelation to the player relationship of every other non-player society on the map
	/// where the battle took place, excluding the enemy society.
	/// </summary>
	private void ChangeRelationWithAllNeighbors(float deltaRelation)
	{
		List<SocietyContext> neighbors =
			GameContext.Current.Societies.Values
				.Where(s => s.IsOnCityMap != _battleAtEgyptMap && s.SocietyId != _society.SocietyId && !s.PlayerSociety)
				.ToList();
		foreach (SocietyContext neighbor in neighbors)
			neighbor.PlayerRelationship().Level += deltaRelation;
	}

	/// <summary>
	/// Retreat before battle plays the negative-event sound, a win plays battle_win, and any other
	/// result plays battle_defeat.
	/// </summary>
	private void PlaySoundOnCombatEnd(CombatResult result)
	{
		if (result == CombatResult.PlayerRetreatBeforeBattle)
			SoundController.Instance.PlayImmediately("event_negative");
		else if (result == CombatResult.PlayerWin)
			SoundController.Instance.PlayImmediately("battle_win");
		else
			SoundController.Instance.PlayImmediately("battle_defeat");
	}

	/// <summary>
	/// Slaves can be taken only with slavery researched and if the enemy started with at least half
	/// the player's strength: 100 against 50 qualifies, 100 against 40 does not.
	/// </summary>
	public bool SlaveOptionAvailable()
	{
		return GameContext.Current.Techs[Technologies.TechSlavery].Explored && _initialCombatArgs.SocietyArmy >= (_initialCombatArgs.PlayerArmy * 0.5f);
	}

	/// <summary>
	/// City cells never get fortress protection; elsewhere a fortress applies whenever the combined
	/// bonus differs from 1.
	/// </summary>
	public static bool CellHasFortress(CellContext cell)
	{
		if (cell.CityCell)
			return false;

		return !Mathf.Approximately(GetTotalFortressBonus(), 1f);
	}

	/// <summary>
	/// Combined fortress multiplier from controlled Egypt-map cells: each cell's factor f subtracts
	/// 1 - f from 1, floored at 0. For example, factors 0.9 and 0.8 give 0.7, shown as 30 in the
	/// Fortress text. It is 1 when no Egypt-map society is controlled.
	/// </summary>
	public static float GetTotalFortressBonus()
	{
		if (!GameContext.Current.Societies.Values.Any(s => !s.IsOnCityMap &&
			s.ControlType == SocietyControlType.Controlled))
		{
			return 1f;
		}
		float[] factors = GameContext.Current.Egypt.Cells.Values
				.Where(c => c.HasSociety && c.SocietyContext.ControlType == SocietyControlType.Controlled)
				.Select(c => c.BonusFromFortress).ToArray();
		float totalMultiplicator = 1f;
		for (int i = 0; i < factors.Length; i++)
			totalMultiplicator -= (1f - factors[i]);
		if (totalMultiplicator < 0f)
			totalMultiplicator = 0f;
		return totalMultiplicator;
	}

	/// <summary>
	/// For the current new-chiefdom quest society and for the alien event, the features are fixed
	/// on the society the first time and reused afterwards, with only NeithSupport kept in line
	/// with the new generation. Other battles use the freshly generated set.
	/// </summary>
	private CombatFeature[] ModifyGeneratedCombatFeatures(CombatFeature[] combatFeatures, SocietyContext society)
	{
		Events.QuestNewChiefdom eventQuestNewChiefdom = GameContext.Current.Events[Events.QuestNewChiefdom.Name] as Events.QuestNewChiefdom;
		SocietyContext societyParameterForEvents = eventQuestNewChiefdom.GetCurrentSociety();

		if (eventQuestNewChiefdom.IsRun && societyParameterForEvents != null && society.SocietyId == societyParameterForEvents.SocietyId)
		{
			StoreCombatFeatures(societyParameterForEvents, combatFeatures);
			return societyParameterForEvents.StoredCombatFeatures;
		}

		if (_attackReasonType == CombatCases.EventWithAliens)
		{
			SocietyContext aliensSociety = GameContext.Current.GetEvent<Events.Aliens>().AliensSociety;
			StoreCombatFeatures(aliensSociety, combatFeatures);
			return aliensSociety.StoredCombatFeatures;
		}

		return combatFeatures;
	}

	/// <summary>
	/// Keeps the first stored feature set and adds or removes NeithSupport to match the new set.
	/// </summary>
	private void StoreCombatFeatures(SocietyContext society, CombatFeature[] combatFeatures)
	{
		if (society.StoredCombatFeatures == null)
		{
			society.StoredCombatFeatures = combatFeatures;
		}

		if (combatFeatures.Contains(CombatFeature.NeithSupport))
		{
			if (!society.StoredCombatFeatures.Contains(CombatFeature.NeithSupport))
			{
				var storedFeatures = society.StoredCombatFeatures;
				System.Array.Resize(ref storedFeatures, storedFeatures.Length + 1);
				storedFeatures[storedFeatures.Length - 1] = CombatFeature.NeithSupport;
				society.StoredCombatFeatures = storedFeatures;
			}
		}

		if (!combatFeatures.Contains(CombatFeature.NeithSupport))
		{
			if (society.StoredCombatFeatures.Contains(CombatFeature.NeithSupport))
			{
				var storedFeatures = society.StoredCombatFeatures.ToList();
				storedFeatures.Remove(CombatFeature.NeithSupport);
				society.StoredCombatFeatures = storedFeatures.ToArray();
			}
		}
	}

	/// <summary>
	/// Shows the devastation dialog, then lowers the society's population modifier by
	/// DevastatePopulationDebuff.
	/// </summary>
	private void DevastateEffect()
	{
		string description = LocalizationManager.Get("ui_combat_action_devastate_dialog_header", _societyCultName);
		string message = LocalizationManager.Get("ui_combat_action_devastate_dialog_text", _societyCultName, DevastatePopulationDebuff);
		ShowDialog(true, description, message, _society.GetRaidCalsatroId);
		_society.AddPopulationModifier(-DevastatePopulationDebuff);
	}

	/// <summary>
	/// Shows the extermination dialog with the race's victory fresco, then lowers the society's
	/// population modifier.
	/// </summary>
	private void ExterminateEffect()
	{
		string baseline = LocalizationManager.Get("ui_combat_action_exterminate_dialog_header", _societyCultName);
		string message = LocalizationManager.Get("ui_combat_action_exterminate_dialog_text", _societyCultName,
			ExterminatePopulationDebuff);

		string dynastyPostfix = GameContext.Current.CurrentDynasty < 1 ? "_1" : string.Empty;
		string frescoForeground = "result_victory_" + _society.RaceId + dynastyPostfix;
		string frescoId = Global.GetFrescoByLand(_attackedCell);

		ShowDialog(true, baseline, message, frescoId, frescoForeground);
		_society.AddPopulationModifier(-ExterminatePopulationDebuff);
	}

	/// <summary>
	/// Shows the cripple result and pauses the sea raiders by CrippleBonus.
	/// </summary>
	private void CrippleEffect()
	{
		string headerText = LocalizationManager.Get("combat_cripple_result_title");
		string messageText = LocalizationManager.Get("combat_cripple_result_text", CrippleBonus);

		ShowDialog(true, headerText, messageText, "happy-4");
		GameContext.Current.GetEvent<Events.SeaRaidersPrepare>().PauseRaid(CrippleBonus);
	}

	/// <summary>
	/// Trophy army is the society's total losses times the per-battle trophy share, passed through
	/// MathUtility.UnsignedToFloor with 10, and never below 1.
	/// </summary>
	private float GetTrophyBonus()
	{
		return Mathf.Max(MathUtility.UnsignedToFloor(_societyArmyTotalLosts * _randomTrophyModifier, 10), 1);
	}

	/// <summary>
	/// Uses the same GetTrophyBonus as the Trophy action's description, so with unchanged losses
	/// the granted amount matches the amount shown.
	/// </summary>
	private void CollectTrophyEffect()
	{
		float trophyIncomingArmy = GetTrophyBonus();
		string header = LocalizationManager.Get("combat_trophy_result_title");
		string message = LocalizationManager.Get("combat_trophy_result_text") + "\n" + Global.GetIncomeOneTimeString(trophyIncomingArmy.ToString("#"), ResourceTypes.Army);
		string frescoId = "background_shore";
		string frescoForeground = "battle_prepare";
		GameContext.Current.ResourcesContext[ResourceTypes.Army].Count += trophyIncomingArmy;
		ShowDialog(true, header, message, frescoId, frescoForeground);
	}

	/// <summary>
	/// Shows the leave dialog and raises the relationship with every neighbour by
	/// LeaveActionRelationBonus.
	/// </summary>
	private void LeaveEffect()
	{
		string baseline = LocalizationManager.Get("ui_combat_action_leave_dialog_header");
		string message = LocalizationManager.Get("ui_combat_action_leave_dialog_text", LeaveActionRelationBonus);
		string frescoId = Global.GetFrescoByLand(_attackedCell);

		string frescoForeground = GameContext.Current.CurrentDynasty >= 1 ? "expedition_military_3" : "expedition_military_4";

		ShowDialog(true, baseline, message, frescoId, frescoForeground);
		ChangeRelationWithAllNeighbors(LeaveActionRelationBonus);
	}

	/// <summary>
	/// Same relationship gain as Leave, with the release texts.
	/// </summary>
	private void ReleaseEffect()
	{
		string baseline = LocalizationManager.Get("ui_combat_action_release_dialog_header");
		string message = LocalizationManager.Get("ui_combat_action_release_dialog_text", _societyCultName,
			LeaveActionRelationBonus);
		string frescoId = Global.GetFrescoByLand(_attackedCell);

		string frescoForeground = GameContext.Current.CurrentDynasty >= 1 ? "expedition_military_3" : "expedition_military_4";

		ShowDialog(true, baseline, message, frescoId, frescoForeground);

		ChangeRelationWithAllNeighbors(LeaveActionRelationBonus);
	}

	/// <summary>
	/// Adds the slave bonus computed in CheckActionsForBattleResult to the population.
	/// </summary>
	private void TurnToSlavesEffect()
	{
		string msgHeader = LocalizationManager.Get("ui_combat_action_slave_dialog_header", _societyCultName);
		string msgText = LocalizationManager.Get("ui_combat_action_slave_dialog_text", _societyCultName,
			_slavesBonus);
		string frescoId = Global.GetFrescoByLand(_attackedCell);

		ShowDialog(true, msgHeader, msgText, frescoId, _society.GetSlaveCalsatroId);
		GameContext.Current.Population += _slavesBonus;
	}

	/// <summary>
	/// Descend attempt: a 50% roll decides success. The relationship penalty applies either way,
	/// and on success the captured warriors return to the army resource.
	/// </summary>
	private void DescendEffect()
	{
		bool successfull = UnityEngine.Random.value <= DescendActionWarriorChance;
		string msgHeader = successfull
			? LocalizationManager.Get("ui_combat_action_descend_dialog_success_header")
			: LocalizationManager.Get("ui_combat_action_descend_dialog_fail_header");
		string msgText = successfull
			? LocalizationManager.Get("ui_combat_action_descend_dialog_success_text", _societyCultName,
				Mathf.RoundToInt(_playerArmyCaptured), DescendActionRelationMinus)
			: LocalizationManager.Get("ui_combat_action_descend_dialog_fail_text", _societyCultName,
				DescendActionRelationMinus);
		string frescoId = successfull ? "happy-4" : "unhappy-4";

		ShowDialog(successfull, msgHeader, msgText, frescoId);
		ChangeRelationWithAllNeighbors(-DescendActionRelationMinus);

		if (successfull)
		{
			GameContext.Current.ResourcesContext[ResourceTypes.Army].Count += _playerArmyCaptured;
		}
	}

	/// <summary>
	/// Queues a result dialog entry and starts a cloned ResultDialog event on the attacked cell;
	/// entries are pushed, so the newest one is on top.
	/// </summary>
	private void ShowDialog(bool goodEvent, string header, string message, string calsatroId, string frescoForeground = null)
	{
		ResultDialogInfos.Push(new ResultDialogInfo
		{
			GoodEvent = goodEvent,
			Header = header,
			Message = message,
			CalsatroId = calsatroId,
			FrescoForeground = frescoForeground
		});
		GameContext.Current.RunClonedEvent("ResultDialog", _attackedCell);
	}

	#region unity
	/// <summary>
	/// Sets the static CombatFeature instances to null; this controller writes their descriptions
	/// when it generates and applies features.
	/// </summary>
	public static void Flush()
	{
		CombatFeature.BadOrganizationByAi = null;
		CombatFeature.EnemySupplyComplexity = null;
		CombatFeature.EvilSpirits = null;
		CombatFeature.Fortress = null;
		CombatFeature.HorusIndifference = null;
		CombatFeature.HorusSupport = null;
		CombatFeature.LandOfAncestors = null;
		CombatFeature.NeithSupport = null;
		CombatFeature.RaidByAi = null;
		CombatFeature.RaidByPlayer = null;
		CombatFeature.SethDamage = null;
		CombatFeature.SethSupport = null;
		CombatFeature.SupplyComplexity = null;
	}
	#endregion
}
