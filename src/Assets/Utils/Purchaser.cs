using Stores;
using UnityEngine;

namespace Assets.Utils
{
	/// <summary>
	/// The game's side of the app store: buys or restores the full version and, once the store
	/// confirms it, unlocks it in whichever of the menu or the game is open.
	/// </summary>
	public class Purchaser : MonoBehaviour
	{
		public const string FullVersionProductId = "full_version";

		public static Purchaser Instance;

		private void Awake()
		{
			if (Instance != null && Instance != this)
			{
				Destroy(gameObject);
				return;
			}
			Instance = this;
			DontDestroyOnLoad(gameObject);
		}

		public void BuyNonConsumable()
		{
			Store.Purchase(FullVersionProductId, OnPurchased,
				(productId, reason) => Debug.Log("Purchase of " + productId + " failed: " + reason));
		}

		public void RestorePurchases()
		{
			Store.Restore(OnPurchased);
		}

		/// <summary>
		/// The menu and the dialog controller also update their windows; with neither present only
		/// the full-version state is set.
		/// </summary>
		private void OnPurchased(string productId)
		{
			if (productId != FullVersionProductId)
				return;
			if (MainMenuController.Instance != null)
				MainMenuController.Instance.OnPurchase();
			else if (EventDialogController.DialogController != null)
				EventDialogController.DialogController.OnPurchase();
			else
				GameController.OnGamePurchase();
		}
	}
}
