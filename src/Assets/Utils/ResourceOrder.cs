/*
 * Ranks resource category names for sorting: food, production, luxury, army, culture and authority
 * get ranks 1 through 6, and Compare orders two strings by rank alone, returning 0 when the ranks
 * are equal.
 */
using System.Collections.Generic;

namespace Assets.Utils
{
		public class ResourceOrder : IComparer<string>
		{
				#region Methods

				#region Public methods

				public ResourceOrder()
				{
				}

				public int Compare(string s1, string s2)
				{
						int order1 = GetOrder(s1);
						int order2 = GetOrder(s2);
						if (order1 < order2)
						{
								return -1;
						}
						if (order1 > order2)
						{
								return 1;
						}
						return 0;
				}

				#endregion

				#region Private methods

				private int GetOrder(string s)
				{
						switch (s)
						{
								case "food":
										return 1;
								case "production":
										return 2;
								case "luxury":
										return 3;
								case "army":
										return 4;
								case "culture":
										return 5;
								case "authority":
										return 6;
								// Unlisted names and null get rank 0, so they sort before every
								// known category.
								default:
										return 0;
						}
				}

				#endregion

				#endregion
		}
}
