/*
 * Defines the choices shown on combat screens as lazily created, cached static instances. Each
 * property or factory builds its object on first access and returns that same object afterwards,
 * so every action list containing, for example, Release holds one shared instance. Devastate,
 * Exterminate and Descend take arguments and rewrite the Description of their shared instance on
 * each call. The other actions set Description once at creation or not at all. The Effect
 * delegates shown only log, or do nothing for Proud.
 */
using System;
using UnityEngine;

public class CombatAction
{
    public string Id;
    public string Text;
    public string DescriptionKey;
    public string Description;
    public bool Interactable = true;
    /// <summary>
    /// Defaults to an empty delegate, so Effect can be invoked without a null check even when an
    /// initializer leaves it unset.
    /// </summary>
    public Action Effect = () => { };

    /// <summary>
    /// Backing fields for the cached instances. Each stays null until its property or factory is
    /// first used.
    /// </summary>
    private static CombatAction _retreat;
    private static CombatAction _startFight;
    private static CombatAction _cheat;
    private static CombatAction _attack;
    private static CombatAction _defend;
    private static CombatAction _devastate;
    private static CombatAction _exterminate;
    private static CombatAction _leave;
    private static CombatAction _release;
    private static CombatAction _cripple;
    private static CombatAction _trophy;
    private static CombatAction _slave;
    private static CombatAction _descend;
    private static CombatAction _proud;

	/// <summary>
	/// The first five actions store raw localization keys in Text and set no Description. The later
	/// ones store text already resolved through LocalizationManager.Get.
	/// </summary>
	public static CombatAction Retreat => _retreat = _retreat ?? new CombatAction
	{
		Id = "combat_action_retreat",
		Text = "ui_combat_action_retreat_text",
		DescriptionKey = "ui_combat_action_retreat_descr",
		Effect = () => { Debug.LogError("Run combat_action_retreat"); }
	};

    public static CombatAction StartFight => _startFight = _startFight ?? new CombatAction
    {
        Id = "combat_action_start_fight",
        Text = "ui_combat_action_start_fight_text",
        DescriptionKey = "ui_combat_action_start_fight_descr",
        Effect = () => { Debug.LogError("Run combat_action_stay_ground"); }
    };

    public static CombatAction Cheat => _cheat = _cheat ?? new CombatAction
    {
        Id = "combat_action_cheat",
        Text = "ui_combat_action_cheat_text",
        DescriptionKey = "ui_combat_action_cheat_descr",
        Effect = () => { Debug.LogError("Run combat_action_charge"); }
    };

    public static CombatAction Attack => _attack = _attack ?? new CombatAction
    {
        Id = "combat_action_attack",
        Text = "ui_combat_action_attack_text",
        DescriptionKey = "ui_combat_action_attack_descr",
        Effect = () => { Debug.LogError("Run combat_action_attack"); }
    };

    public static CombatAction Defend => _defend = _defend ?? new CombatAction
    {
        Id = "combat_action_defend",
        Text = "ui_combat_action_defend_text",
        DescriptionKey = "ui_combat_action_defend_descr",
        Effect = () => { Debug.LogError("Run combat_action_defend"); }
    };

    /// <summary>
    /// Each call rebuilds the shared instance's Description with the enemy name and 20. A reference
    /// returned earlier therefore shows the latest society's name.
    /// </summary>
    public static CombatAction Devastate(string enemySocietyName)
    {
        _devastate = _devastate ?? new CombatAction
        {
            Id = "combat_action_devastate",
            Text = LocalizationManager.Get("ui_combat_action_devastate_text"),
            DescriptionKey = "ui_combat_action_devastate_descr",
            Effect = () => { Debug.LogError("Run combat_action_devastate"); }
        };
        _devastate.Description = LocalizationManager.Get("ui_combat_action_devastate_descr", enemySocietyName, 20f);
        return _devastate;

    }

    public static CombatAction Exterminate(string enemySocietyName)
    {
        _exterminate = _exterminate ?? new CombatAction
        {
            Id = "combat_action_exterminate",
            Text = LocalizationManager.Get("ui_combat_action_exterminate_text"),
            DescriptionKey = "ui_combat_action_exterminate_descr",
            Effect = () => { Debug.LogError("Run combat_action_exterminate"); }
        };
        _exterminate.Description = LocalizationManager.Get("ui_combat_action_exterminate_descr", enemySocietyName, 20f);
        return _exterminate;
    }

    /// <summary>
    /// Text and Description are both resolved once, on first access, with 2f as the description's
    /// format argument.
    /// </summary>
    public static CombatAction Leave => _leave = _leave ?? new CombatAction
    {
        Id = "combat_action_leave",
        Text = LocalizationManager.Get("ui_combat_action_leave_text"),
        DescriptionKey = "ui_combat_action_leave_descr",
        Description = LocalizationManager.Get("ui_combat_action_leave_descr", 2f),
        Effect = () => { Debug.LogError("Run combat_action_leave"); }
    };

    public static CombatAction Release => _release = _release ?? new CombatAction
    {
        Id = "combat_action_release",
        Text = LocalizationManager.Get("ui_combat_action_release_text"),
        DescriptionKey = "ui_combat_action_release_descr",
        Description = LocalizationManager.Get("ui_combat_action_release_descr", 2f),
        Effect = () => { Debug.LogError("Run combat_action_release"); }
    };

    public static CombatAction Cripple => _cripple = _cripple ?? new CombatAction
    {
        Id = "combat_action_cripple",
        Text = LocalizationManager.Get("ui_combat_action_cripple_text"),
        DescriptionKey = "ui_combat_action_cripple_descr",
        Description = LocalizationManager.Get("ui_combat_action_cripple_descr", 2),
        Effect = () => { Debug.LogError("Run combat_action_cripple"); }
    };

    public static CombatAction Trophy => _trophy = _trophy ?? new CombatAction
    {
        Id = "combat_action_trophy",
        Text = LocalizationManager.Get("ui_combat_action_trophy_text"),
        DescriptionKey = "ui_combat_action_trophy_descr",
        Description = LocalizationManager.Get("ui_combat_action_trophy_descr", 2),
        Effect = () => { Debug.LogError("Run combat_action_trophy"); }
    };

    public static CombatAction Slave => _slave = _slave ?? new CombatAction
    {
        Id = "combat_action_slave",
        Text = LocalizationManager.Get("ui_combat_action_slave_text"),
        DescriptionKey = "ui_combat_action_slave_descr",
        Description = LocalizationManager.Get("ui_combat_action_slave_descr", 1),
        Effect = () => { Debug.LogError("Run combat_action_slave"); }
    };

    /// <summary>
    /// Uses an explicit null check instead of the ?? pattern but behaves the same way: one
    /// instance, whose Description is reformatted from the three arguments on every call.
    /// </summary>
    public static CombatAction Descend(float chanceGetWarriors, float capturedArmy, float minusRelation)
    {
        if (_descend == null)
        {
            _descend = new CombatAction
            {
                Id = "combat_action_descend",
                Text = LocalizationManager.Get("ui_combat_action_descend_text"),
                DescriptionKey = "ui_combat_action_descend_descr",
                Effect = () => { Debug.LogError("Run combat_action_descend"); }
            };
        }
		
        _descend.Description = LocalizationManager.Get("ui_combat_action_descend_descr", chanceGetWarriors, capturedArmy, minusRelation);
        return _descend;
    }

    /// <summary>
    /// Proud's Effect is an explicit empty delegate, so choosing it runs nothing here.
    /// </summary>
    public static CombatAction Proud => _proud = _proud ?? new CombatAction
    {
        Id = "combat_action_proud",
        Text = LocalizationManager.Get("ui_combat_action_proud_text"),
        DescriptionKey = "ui_combat_action_proud_descr",
        Description = LocalizationManager.Get("ui_combat_action_proud_descr"),
        Effect = () => {  }
    };
}
