/// <summary>
/// Describes a combat modifier shown to the player through an icon, a background and a localized
/// text. It keeps one lazily built shared instance per kind in static properties. Each getter
/// builds its instance on first access. The text's percentage comes from a float constant times
/// 100, or from a fixed number, so the text stays as it was when first built. Assigning null
/// through a setter makes the next read build it again. The Id values 1 to 13 are each used once,
/// and the equality operators compare features only by Id.
/// </summary>
public class CombatFeature
{
	public int				Id;
	public string			IconId;
	public string			BackgroundId;
	public string			Description;

	// Модификаторы за каждую особенность расположены в виде констант
	// ниже по коду. некоторые особенности, например экспедиции, для наглядности
	// разбиты на разные по событиям, которые могут вызвать, много и созданы
	// в виде отдельных особенностей. Другие, например по набору ресурсов
	// для создания средств боя, строятся на одной особенности с разными
	// модификаторами.



	////////////////////////////////////
	//  Абстрактые бонусы к военной	 //
	//           мощи арм		    //
	////////////////////////////////////

	// Бонус к местности
	public const float OriginalCellArmyBuff             = 0.5f;

	// Армия, ушедшая в рейд
    public const float RaidArmyDebuff                   = 0.25f;

    // Трудность обеспечить армию с обозом
    public const float SupplyComplexityArmyDebuff       = 0.5f;

    // Бонус к странам и народам
    public const float HorAmbushAndFlankBuff            = 0.2f;
    /// <summary>
    /// Second Horus value: HorusSupport shows this as 0.1 * 100 = 10, beside the ambush buff's 0.2
    /// * 100 = 20.
    /// </summary>
    public const float HorAttackPowerBuff               = 0.1f;

    // Бонус к странам и народам
    public const float HorAmbushAndFlankDebuff          = 0.2f;
    /// <summary>
    /// Shared by SethSupport and SethDamage, so both texts show 0.5 * 100 = 50 and change together.
    /// </summary>
    public const float SethPanicDebuff                  = 0.5f;
    public const float EvilSpiritsAttackPowerBuff       = 0.3f;

    // бонус к армии для малениких городоов (фильтр по размеру города)
    public const float BadOrganizationArmyDebuff        = 0.5f;




	////////////////////////////////////
	// Методы создания особенностей	 //
	////////////////////////////////////

	// Bad organization by AI (за бедную инфраструктуру? 50%)
	private static CombatFeature _badOrganizationByAi = null;
	public static CombatFeature BadOrganizationByAi {
		get {
			// The ?? test checks the reference for null directly and does not call the Id-based ==
			// operator below, so an empty field is found without reading any Id. Here 0.5 * 100 =
			// 50 goes to the text.
			return _badOrganizationByAi ?? (_badOrganizationByAi = new CombatFeature {
				Id				= 3,
				IconId			= "icon_weapons",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_exileByAi_text", BadOrganizationArmyDebuff * 100)
			}
				);
		}

		set { _badOrganizationByAi = value; }
	}

	// Supply complexity (25%)
	private static CombatFeature _supplyComplexity = null;
	public static CombatFeature SupplyComplexity {
		get {
			// The text gets the fixed value 25, not a value computed from the constants above.
			return _supplyComplexity ?? (_supplyComplexity = new CombatFeature {
				Id				= 4,
				IconId			= "icon_legs",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_supplyComplexity_text", 25f)
			}
				);
		}

		set { _supplyComplexity = value; }
	}

	// Neith support (+50%)
	private static CombatFeature _neithSupport = null;
	public static CombatFeature NeithSupport {
		get {
			// The percentage comes from Global.NeithArmyBonus, read once when this instance is
			// first built.
			return _neithSupport ?? (_neithSupport = new CombatFeature {
				Id				= 5,
				IconId			= "icon_neith",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_neithSupport_text", Global.NeithArmyBonus)
			}
				);
		}

		set { _neithSupport = value; }
	}

	// Horus support (+20% below, +10% above)
	private static CombatFeature _horusSupport = null;
	public static CombatFeature HorusSupport {
		get {
			return _horusSupport ?? (_horusSupport = new CombatFeature {
				Id				= 6,
				IconId			= "icon_falcon",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_horusSupport_text", HorAmbushAndFlankBuff * 100, HorAttackPowerBuff * 100)
			}
				);
		}

		set { _horusSupport = value; }
	}

	// Horus indifference (+20%)
	private static CombatFeature _horusIndifference = null;
	public static CombatFeature HorusIndifference {
		get {
			return _horusIndifference ?? (_horusIndifference = new CombatFeature {
				Id				= 7,
				IconId			= "icon_falcon",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_horusIndifference_text", HorAmbushAndFlankDebuff * 100)
			}
				);
		}

		set { _horusIndifference = value; }
	}

	// Seth support (+50%)
	private static CombatFeature _sethSupport = null;
	public static CombatFeature SethSupport {
		get {
			return _sethSupport ?? (_sethSupport = new CombatFeature {
				Id				= 8,
				IconId			= "icon_set_animal",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_sethSupport_text", SethPanicDebuff * 100)
			}
				);
		}

		set { _sethSupport = value; }
	}

	// Seth damage (-50%)
	private static CombatFeature _sethDamage = null;
	public static CombatFeature SethDamage {
		get
        {
			// Same icon and the same 50 as SethSupport, but with a red background and a different
			// text key.
			return _sethDamage ?? (_sethDamage = new CombatFeature {
                Id				= 9,
				IconId			= "icon_set_animal",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_sethDamage_text", SethPanicDebuff * 100)
			}
				);
		}

		set { _sethDamage = value; }
	}

	// Evil spirits (+30%)
	private static CombatFeature  _evilSpirits = null;
	public static CombatFeature EvilSpirits {
		get {
			return _evilSpirits ?? (_evilSpirits = new CombatFeature {
				Id				= 10,
				IconId			= "icon_epidemic_2",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_evilSpirits_text", EvilSpiritsAttackPowerBuff * 100)
			}
				);
		}

		set { _evilSpirits = value; }
	}

	// Land of ancestors (+50%)
	private static CombatFeature _landOfAncestors = null;
	public static CombatFeature LandOfAncestors {
		get {
			return _landOfAncestors ?? (_landOfAncestors = new CombatFeature {
				Id				= 11,
				IconId			= "icon_forefather",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_landOfAncestors_text", OriginalCellArmyBuff*100)
			}
				);
		}

		set { _landOfAncestors = value; }
	}

	// Enemy supply complexity (50%)
	private static CombatFeature _enemySupplyComplexity = null;
	public static CombatFeature EnemySupplyComplexity {
		get {
			// The text gets the fixed value 50.
			return _enemySupplyComplexity ?? (_enemySupplyComplexity = new CombatFeature {
				Id				= 12,
				IconId			= "icon_legs",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_enemy_supplyComplexity_text", 50f)
			}
				);
		}

		set { _enemySupplyComplexity = value; }
	}

    // развалины города (бонус армии 2 кликом на развалины)
    private static CombatFeature _fortress = null;
    public static CombatFeature Fortress
    {
        get
        {
            // Passes the integer 50, not a float, as the text argument.
            return _fortress ?? (_fortress = new CombatFeature
            {
                Id = 13,
                IconId = "icon_fortress",
                BackgroundId = "work_green",
                Description = LocalizationManager.Get("combat_feature_fortress_text", 50)
            }
            );
        }

        set { _fortress = value; }
    }

	// Raid by player (-25%)
	private static CombatFeature _raidByPlayer = null;
	public static CombatFeature RaidByPlayer {
		get {
			// Ids 1 and 2 belong to the two raid features, though their properties are declared
			// last. Both show 0.25 * 100 = 25.
			return _raidByPlayer ?? (_raidByPlayer = new CombatFeature {
				Id				= 1,
				IconId			= "icon_despoiled",
				BackgroundId	= "work_green",
				Description		= LocalizationManager.Get("combat_feature_raidByPlayer_text", RaidArmyDebuff * 100)
			}
				);
		}

		set { _raidByPlayer = value; }
	}

	// Raid by AI (-25%)
	private static CombatFeature _raidByAi = null;
	public static CombatFeature RaidByAi {
		get {
			return _raidByAi ?? (_raidByAi = new CombatFeature {
				Id				= 2,
				IconId			= "icon_despoiled",
				BackgroundId	= "work_red",
				Description		= LocalizationManager.Get("combat_feature_raidByAi_text", RaidArmyDebuff * 100)
			}
				);
		}

		set { _raidByAi = value; }
	}

	/// <summary>
	/// True when the Ids match, whatever the other fields hold, so a new object set through a
	/// setter with the same Id still compares equal. Both operands are dereferenced, so both must
	/// be non-null.
	/// </summary>
	public static bool operator ==(CombatFeature feature1, CombatFeature feature2)
	{
		return feature1.Id == feature2.Id;
	}

	/// <summary>
	/// Mirror of ==: true exactly when the two Ids differ.
	/// </summary>
	public static bool operator !=(CombatFeature feature1, CombatFeature feature2)
	{
		return feature1.Id != feature2.Id;
	}
}
