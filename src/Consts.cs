/*
 * Holds the identifiers the game matches against: landscape and land codes, durations, resource
 * names with icon mappings, and cult, building, society, relationship and attack names. Nested
 * classes group them so callers write paths such as Consts.Resource.Food. Almost every value is a
 * const string. The exceptions are the integer durations and two static readonly dictionaries.
 */
using System.Collections.Generic;

public class Consts
{
	#region TEXT COLOR
	public const string AlternativeTextColor = "#f73834ff"; // красный
	#endregion

	#region LANDSCAPE TYPES
	public class LandscapeType
	{
		/// <summary>
		/// The first six codes use an h_ prefix and the rest a landscape_ prefix. Matching is by
		/// exact string, so each value only matches a code spelled the same way.
		/// </summary>
		public const string River = "h_river";
		public const string Shore = "h_shore";
		public const string Floodplain = "h_floodplain";
		public const string Hills = "h_hills";
		public const string Wadi = "h_wadi";
		public const string Highlands = "h_highlands";

		public const string Mountains = "landscape_mountains";
		public const string Sea = "landscape_sea";
		public const string Savannah = "landscape_savannah";
		public const string Desert = "landscape_desert";
		public const string Oasis = "landscape_oasis";
		public const string Forest = "landscape_forest";
	}
	#endregion

	#region LAND TYPES
	public class LandType
	{
		/// <summary>
		/// Wadi here is e_wadi, a different string from LandscapeType.Wadi (h_wadi), so the two
		/// classes are not interchangeable.
		/// </summary>
		public const string Halfdesert = "e_halfdesert";
		public const string Wadi = "e_wadi";
		public const string Purewater = "e_purewater";
		public const string Savanna = "e_savanna";
		public const string Thicket = "e_thicket";
		public const string Grassland = "e_grassland";
		public const string Wildgrove = "e_wildgrove";
		public const string SwampHunting = "e_swamp_hunting";
		public const string SwampGathering = "e_swamp_gathering";

		public const string EgyptMountains = "land_mountains";
		public const string EgyptSea = "land_sea";
		public const string EgyptFloodplainLower = "land_floodplain_lower";
		public const string EgyptFloodplain = "land_floodplain";
		public const string EgyptSavannah = "land_savannah";
		public const string EgyptDesert = "land_desert";
		public const string EgyptOasis = "land_oasis";
		public const string EgyptForest = "land_forest";
	}
	#endregion

	#region DURATIONS
	public class Duration {

		/// <summary>
		/// Plain integers with no unit stated here, where Medium and Long are two and three times
		/// Short.
		/// </summary>
		public const int Short = 10;
		public const int Medium = 20;
		public const int Long = 30;

	}
	#endregion

	#region RESOURCES
	public class Resource {
		public const string Food = "food";
		public const string Production = "production";
		public const string Culture = "culture";
		public const string Authority = "authority";
		public const string Luxury = "luxury";
		public const string Army = "army";

		/// <summary>
		/// ResourceToIcon must stay the exact inverse of this map: hammer maps to production here,
		/// and production maps back to hammer there. Luxury uses its own name as its icon, so it
		/// maps to itself in both.
		/// </summary>
		public static readonly Dictionary<string, string> IconToResource = new Dictionary<string, string> {
			{ "maat", Authority },
			{ "hammer", Production },
			{ Luxury, Luxury },
			{ "spike", Food },
			{ "ankh", Culture },
			{ "sword", Army }
		};

		/// <summary>
		/// When adding a resource, add the pair to both dictionaries, since a missing entry makes
		/// an indexer lookup throw KeyNotFoundException.
		/// </summary>
		public static readonly Dictionary<string, string> ResourceToIcon = new Dictionary<string, string> {
			{ Authority, "maat" },
			{ Production, "hammer" },
			{ Luxury, Luxury },
			{ Food, "spike" },
			{ Culture, "ankh" },
			{ Army, "sword" },
		};
	}
	#endregion

	#region INCOME
	public class Income {
		public class Signs {
			/// <summary>
			/// Aliases Resource.Authority, so it equals authority and follows any change to it.
			/// </summary>
			public const string AuthoritySign = Resource.Authority;
		}
	}
	#endregion

	#region CULTS
	public class Cults {
		public const string Horus = "horus";
		public const string Seth = "seth";
		public const string Hapi = "hapi";
		public const string Neith = "neith";
		public const string Ptah = "ptah";
		public const string Sokar = "sokar";
		public const string Sekhmet = "sekhmet";
		public const string Bastet = "bastet";
		public const string Hathor = "hathor";
		public const string Ra = "ra";
		public const string Thoth = "thoth";
		public const string Osiris = "osiris";

		/// <summary>
		/// Horus and Seth as Global.SelectedStartBonusCult names them; UpperEgypt is a society cult id.
		/// </summary>
		public class EgyptCults {
			/// <summary>
			/// These are capitalized, so they differ from Cults.Horus and Cults.Seth under the
			/// default case-sensitive string comparison.
			/// </summary>
			public const string Horus = "Horus";
			public const string Seth = "Seth";
			public const string UpperEgypt = "upper_egypt";
		}
	}
	#endregion

	#region BUILDINGS
	public class Builds {
		/// <summary>
		/// House is houses, plural, and JewelryWorkshop is jewellery_workshop, so use the constants
		/// rather than retyping the values.
		/// </summary>
		public const string VegetableGarden = "garden";
		public const string FieldGrain = "field_grain";
		public const string FieldFlax = "field_flax";
		public const string Cemetery = "cemetery";
		public const string House = "houses";
		public const string Workshop = "workshop";
		public const string JewelryWorkshop = "jewellery_workshop";
		public const string Pasture = "pasture";
		public const string Temple = "temple";
		public const string Palace = "palace";
	}
	#endregion

	#region SOCIETIES
	public class SocietyTemplate {
		public const string Egyptians = "egyptians";
		/// <summary>
		/// Only Egyptians is plural, while the other three values are singular.
		/// </summary>
		public const string Libyans  = "libyan";
		public const string Asians = "asian";
		public const string Nubians = "nubian";
	}

	public class SocietyActivities {
		public const string Hunting = "hunting";
		public const string Gathering = "gathering";
		public const string Fishing = "fishing";
		public const string Farming = "farming";
		/// <summary>
		/// The strings cattle_breeding and farming also appear in SocietyCultSpeciality, so a value
		/// alone does not show which class it came from.
		/// </summary>
		public const string CattleBreeding = "cattle_breeding";
	}

	public class SocietyCultSpeciality {
		public const string OnlyEgypt = "only_egypt";
		public const string CattleBreeding = "cattle_breeding";
		public const string WaterReservoirs = "water_reservoirs";
		public const string Highland = "highland";
		public const string Farming = "farming";
		public const string Nubia = "nubia";
		public const string LowerEgypt = "loweregypt";
	}

	public class SocietyRelationship {
		public const string Hostile = "hostile";
		public const string Friendly = "friendly";
		public const string Neutral = "neutral";
	}

	public class SocietyAttackType {
		/// <summary>
		/// Casing varies: most values start lowercase, while the Narmer entries and
		/// BattleWithAliens start uppercase, so compare exact strings.
		/// </summary>
		public const string Raid = "raid";
		public const string Subjugation = "subjugation";
		public const string Annexation = "annexation";
		public const string SuppressionOfTheUprising = "suppressionOfTheUprising";
		public const string Exile = "exile";
		public const string ChiefdomFormation = "chiefdomFormation";
		public const string NarmerFinalBattle = "NarmerFinalBattle";
		public const string NarmerCounterAttack = "NarmerCounterAttack";
		public const string NarmerWeakening = "NarmerWeakening";
		public const string CivilWarRaid = "civilWarRaid";
		public const string CivilWarAnnexation = "civilWarAnnexation";
		public const string RuinousRaid = "ruinousRaid";
		public const string SeaPeopleRaid = "seaPeopleRaid";
		public const string BattleWithAliens = "BattleWithAliens";
	}
	#endregion
}
