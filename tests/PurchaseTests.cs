/*
 * Checks that Purchaser unlocks the full version only once the store reports the product paid.
 * Buying and restoring while unpaid leave FullVersion false, and a paid purchase sets it and
 * clears Demo.
 */
using Assets.Utils;
using Stores;
using UnityEngine;
using Xunit;

public class PurchaseTests
{
    [Fact]
    public void FullVersionIsUnlockedOnlyOnceTheStoreSaysPaid()
    {
        // The reset makes sure no earlier test has already set FullVersion.
        TestGame.Reset();
        var purchaser = new GameObject("Purchaser").AddComponent<Purchaser>();
        try
        {
            purchaser.BuyNonConsumable();
            purchaser.RestorePurchases();
            Assert.False(GlobalState.Instance.FullVersion);

            Store.SetPaid(Purchaser.FullVersionProductId, true);
            purchaser.BuyNonConsumable();
            Assert.True(GlobalState.Instance.FullVersion);
            Assert.False(GlobalConfig.Instance.Demo);
        }
        finally
        {
            // The cleanup restores the unpaid store, the flag, the thanks preference and the
            // scene, so later tests start unpaid.
            Store.SetPaid(Purchaser.FullVersionProductId, false);
            GlobalState.Instance.FullVersion = false;
            PlayerPrefs.DeleteKey("PurchaseThanksShown"); // thanked by the menu a former test left open
            Object.DestroyImmediate(purchaser.gameObject);
        }
    }
}
