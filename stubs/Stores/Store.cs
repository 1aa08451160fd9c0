// Stand-in for the app store's billing service (in-app purchases): nothing is ever paid, so every
// purchase fails and a restore finds nothing; only a test may mark a product as paid.
using System;
using System.Collections.Generic;

namespace Stores
{
    public static class Store
    {
        private static readonly HashSet<string> _paid = new HashSet<string>();

        internal static void SetPaid(string productId, bool paid)
        {
            if (paid) _paid.Add(productId); else _paid.Remove(productId);
        }

        public static void Purchase(string productId, Action<string> onPurchased, Action<string, string> onFailed)
        {
            if (_paid.Contains(productId)) onPurchased(productId);
            else onFailed(productId, "not paid");
        }

        public static void Restore(Action<string> onPurchased)
        {
            foreach (var productId in new List<string>(_paid)) onPurchased(productId);
        }
    }
}
