/*
 * Wraps Unity IAP for a fixed catalogue of twelve products: one consumable level skip, ten
 * non-consumable skins and a non-consumable ad removal, each registered under one generic ID
 * mapped to an Apple and a Google Play store ID. Awake starts asynchronous initialization, and
 * OnInitialized stores the controller that InitiatePurchase needs, so purchases are refused until
 * the store has answered. A started purchase comes back through ProcessPurchase, which sends
 * revenue analytics and applies the reward through the user manager and skin selector, or through
 * OnPurchaseFailed. Either way the matching event is raised for subscribers, and level skips
 * depend on the universe ID remembered by InitiatePurchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Purchasing;

namespace InApp
{
    public class InAppManager : MonoBehaviour, IStoreListener
    {
        private const float RestoreTimeout = 8f;

        public delegate void OnSkipLevelProductBought(FendaVex.Level levelUnlocked);

        /// <summary>
        /// Raised with the level returned by SkipLevelForUniverse after a skip is bought, and with
        /// null when the skip purchase fails.
        /// </summary>
        public event OnSkipLevelProductBought SkipLevelProductBought;

        public delegate void OnSkinProductBought(string skinProductId);

        /// <summary>
        /// Raised with the generic skin product ID after a skin is unlocked and selected, and with
        /// null when a skin purchase fails.
        /// </summary>
        public event OnSkinProductBought SkinProductBought;

        public delegate void OnNoAdsProductBought(bool completed);

        /// <summary>
        /// Raised with true both after ad removal is unlocked and when its purchase fails, so
        /// subscribers cannot use the argument to tell the two outcomes apart.
        /// </summary>
        public event OnNoAdsProductBought NoAdsProductBought;

        /// <summary>
        /// Each product has a generic ID, which is also its Apple App Store ID, and a Google Play
        /// ID. ProcessPurchase and OnPurchaseFailed switch on the generic one, so a new product
        /// needs a constant pair, an AddProduct call and a switch case.
        /// </summary>
        public const string SkipLevelProductId = "FenroVioMusicSkipLevel";
        public const string SkipLevelProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skiplevel";

        public const string Skin2ProductId = "FenroVioMusicSkin2";
        public const string Skin2ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin2";

        public const string Skin3ProductId = "FenroVioMusicSkin3";
        public const string Skin3ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin3";

        public const string Skin4ProductId = "FenroVioMusicSkin4";
        public const string Skin4ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin4";

        public const string Skin5ProductId = "FenroVioMusicSkin5";
        public const string Skin5ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin5";

        public const string Skin6ProductId = "FenroVioMusicSkin6";
        public const string Skin6ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin6";

        public const string Skin7ProductId = "FenroVioMusicSkin7";
        public const string Skin7ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin7";

        public const string Skin8ProductId = "FenroVioMusicSkin8";
        public const string Skin8ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin8";

        public const string Skin10ProductId = "FenroVioMusicSkin10";
        public const string Skin10ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin10";

        public const string Skin11ProductId = "FenroVioMusicSkin11";
        public const string Skin11ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin11";

        public const string Skin12ProductId = "FenroVioMusicSkin12";
        public const string Skin12ProductIdAndroid = "googleplay.com.brarotia.taptapmusic.skin12";

        public const string NoAdsProductId = "FenroVioMusicNoAds";
        public const string NoAdsProductIdAndroid = "googleplay.com.brarotia.taptapmusic.noads";

        /// <summary>
        /// Both are set only in OnInitialized; while either is null, IsInitialized is false and
        /// InitiatePurchase refuses to buy.
        /// </summary>
        private IStoreController _storeController;
        private IExtensionProvider _storeExtensionProvider;

        private IEnumerator _restoreTimeoutRoutine;
        /// <summary>
        /// Universe the current purchase was started for. It is set by every InitiatePurchase call
        /// that gets past the connectivity and initialization checks, and read by
        /// ProcessSkipLevelPurchase to know which universe gets the skipped level.
        /// </summary>
        private String _currentTransactionUniverseId;

        void Awake()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Create a builder, first passing in a suite of Unity provided stores.
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // The level skip is consumable so it can be bought again; every other product is
            // non-consumable and stays owned on the store account.
            builder.AddProduct(
                SkipLevelProductId, ProductType.Consumable, new IDs()
                {
                    {SkipLevelProductId, AppleAppStore.Name},
                    {SkipLevelProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin2ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin2ProductId, AppleAppStore.Name},
                    {Skin2ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin3ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin3ProductId, AppleAppStore.Name},
                    {Skin3ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin4ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin4ProductId, AppleAppStore.Name},
                    {Skin4ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin5ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin5ProductId, AppleAppStore.Name},
                    {Skin5ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin6ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin6ProductId, AppleAppStore.Name},
                    {Skin6ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin7ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin7ProductId, AppleAppStore.Name},
                    {Skin7ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin8ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin8ProductId, AppleAppStore.Name},
                    {Skin8ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin10ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin10ProductId, AppleAppStore.Name},
                    {Skin10ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin11ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin11ProductId, AppleAppStore.Name},
                    {Skin11ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                Skin12ProductId, ProductType.NonConsumable, new IDs()
                {
                    {Skin12ProductId, AppleAppStore.Name},
                    {Skin12ProductIdAndroid, GooglePlay.Name},
                });

            builder.AddProduct(
                NoAdsProductId, ProductType.NonConsumable, new IDs()
                {
                    {NoAdsProductId, AppleAppStore.Name},
                    {NoAdsProductIdAndroid, GooglePlay.Name},
                });
            // Initialization finishes asynchronously: Unity IAP later calls OnInitialized or
            // OnInitializeFailed on this object, and until then purchases are refused.
            UnityPurchasing.Initialize(this, builder);
        }


        private Boolean IsInitialized()
        {
            // Only say we are initialized if both the Purchasing references are set.
            return _storeController != null && _storeExtensionProvider != null;
        }

        /// <summary>
        /// Reports only network reachability. The callback receives false when the device has no
        /// connection and true otherwise, and it runs synchronously before this method returns.
        /// </summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                callback(false);
                return;
            }
            callback(true);
        }

        private IEnumerator FakeRestorePurchase(Action<bool> callback)
        {
            yield return new WaitForSeconds(1.5f);
            ProcessSkinProductPurchase(Skin2ProductId);
            ProcessSkinProductPurchase(Skin3ProductId);
            ProcessSkinProductPurchase(Skin4ProductId);
            ProcessSkinProductPurchase(Skin5ProductId);
            ProcessSkinProductPurchase(Skin6ProductId);
            ProcessSkinProductPurchase(Skin7ProductId);
            ProcessSkinProductPurchase(Skin8ProductId);
            ProcessSkinProductPurchase(Skin10ProductId);
            callback.Invoke(true);
        }

        private static IEnumerator CreateRestoreTimeoutRoutine(Action<bool> callback)
        {
            yield return new WaitForSeconds(RestoreTimeout);
            callback.Invoke(false);
        }

        /// <summary>
        /// Returns true only when a purchase was handed to the store; the outcome arrives later in
        /// ProcessPurchase or OnPurchaseFailed. It returns false with a no-connection popup when
        /// offline, and false with only a log line when the store is not initialized or the product
        /// is unknown or unavailable. Pass currentUniverseId when buying the level skip, because
        /// ProcessSkipLevelPurchase throws if it is null.
        /// </summary>
        public bool InitiatePurchase(string productId, string currentUniverseId = null)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                NoInternetConnectionPopUp.Show();
                return false;
            }

            // If Purchasing has not yet been set up ...
            if (!IsInitialized())
            {
                // ... report the situation and stop purchasing.
                Debug.Log("BuyProductID FAIL. Not initialized.");
                return false;
            }

            // Stored before the product lookup, so a failed lookup still replaces the previous
            // value, and a call without the argument resets it to null.
            _currentTransactionUniverseId = currentUniverseId;

            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            var product = _storeController.products.WithID(productId);
            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'",
                    product.definition.id));// ... buy the product. Expect a response either through ProcessPurchace or OnPurchaseFailed asynchronously.
                _storeController.InitiatePurchase(product);
                return true;
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log(
                    "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                return false;
            }
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            // Overall Purchasing system, configured with products for this application.
            _storeController = controller;
            // Store specific subsystem, for accessing device-specific store features.
            _storeExtensionProvider = extensions;
        }


        public void OnInitializeFailed(InitializationFailureReason error)
        {
            // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
            Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        }

        /// <summary>
        /// Every purchase, recognized or not, first sends the LTV event and the af_purchase revenue
        /// event with the store's ISO currency code, localized price and a quantity of one, then
        /// applies the reward by generic ID.
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {
            String productId = args.purchasedProduct.definition.id;
            ApplicationGraph.GetLtvEventSender().SendInAppPurchasedEvent(productId);
            var metadata = args.purchasedProduct.metadata;
            var parameters = new Dictionary<String, String>();
            parameters.Add("af_currency", metadata.isoCurrencyCode);
            parameters.Add("af_revenue", metadata.localizedPrice.ToString());
            parameters.Add("af_quantity", "1");
            AppsFlyer.trackRichEvent("af_purchase", parameters);
            // Cases use the generic IDs because the products were registered under them, so
            // definition.id matches here on both stores.
            switch (productId)
            {
                case SkipLevelProductId:
                {
                    ProcessSkipLevelPurchase();
                    break;
                }
                case Skin2ProductId:
                case Skin3ProductId:
                case Skin4ProductId:
                case Skin5ProductId:
                case Skin6ProductId:
                case Skin7ProductId:
                case Skin8ProductId:
                case Skin10ProductId:
                case Skin11ProductId:
                case Skin12ProductId:
                {
                    ProcessSkinProductPurchase(productId);
                    break;
                }
                case NoAdsProductId:
                {
                    ProcessNoAdsProductPurchase();
                    break;
                }
                default:
                {
                    string errorMessage = String.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'",
                        args.purchasedProduct.definition.id);
                    Debug.Log(errorMessage);
                    break;
                }
            }
            // Complete is reported on every path that returns, so Unity IAP treats the transaction
            // as finished, including for unrecognized IDs that granted nothing.
            return PurchaseProcessingResult.Complete;
        }

        /// <summary>
        /// A purchase the user cancelled shows no popup; any other failure reason is shown in a
        /// translated popup with the reason appended to the message.
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            var productId = product.definition.id;
            if (failureReason != PurchaseFailureReason.UserCancelled)
            {
                MNPopup popUp = new MNPopup(
                    "purchase_error_title".translate(),
                    "purchase_error_message".translate() + failureReason
                );
                popUp.AddAction("OK", () => { });
                popUp.Show();
            }
            
            // Subscribers are notified on failure through the same events as on success: null for
            // the level skip and skins, true for ad removal.
            switch (productId)
            {
                case SkipLevelProductId:
                {
                    if (SkipLevelProductBought != null)
                        SkipLevelProductBought(null);
                    break;
                }
                case Skin2ProductId:
                case Skin3ProductId:
                case Skin4ProductId:
                case Skin5ProductId:
                case Skin6ProductId:
                case Skin7ProductId:
                case Skin8ProductId:
                case Skin10ProductId:
                case Skin11ProductId:
                case Skin12ProductId:
                {
                    if (SkinProductBought != null)
                        SkinProductBought(null);
                    break;
                }
                case NoAdsProductId:
                {
                    if (NoAdsProductBought != null)
                        NoAdsProductBought(true);
                    break;
                }
                default:
                {                    
                    // Unknown products are logged with their store-specific ID instead of the
                    // generic one.
                    string errorMessage = String.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
                        product.definition.storeSpecificId, failureReason);
                    Debug.Log(errorMessage);
                    break;
                }
            }
        }

        #endregion


        /// <summary>
        /// Asks the user manager to skip a level in the remembered universe and forwards the
        /// returned level to SkipLevelProductBought. It throws when no universe ID was given to
        /// InitiatePurchase, and that exception leaves ProcessPurchase before it returns.
        /// </summary>
        private void ProcessSkipLevelPurchase()
        {
            var userManager = User.UserManager.GetInstance();
            if (_currentTransactionUniverseId == null) throw new Exception("currentTransactionUniverseId should be set");
            var levelUnlocked = userManager.SkipLevelForUniverse(_currentTransactionUniverseId);

            if (SkipLevelProductBought != null)
                SkipLevelProductBought(levelUnlocked);
        }

        /// <summary>
        /// Resolves the skin whose InAppProductId matches, unlocks it for the user and makes it the
        /// selected skin before notifying subscribers. An ID with no matching base skin throws
        /// ArgumentException from GetSkinFromProductId.
        /// </summary>
        private void ProcessSkinProductPurchase(String skinProductId)
        {
            var skin = GetSkinFromProductId(skinProductId);
            User.UserManager.GetInstance().UnlockSkin(skin.Id);
            ApplicationGraph.GetSkinSelector().ForceSelectedSkin(skin.Id);

            if (SkinProductBought != null)
                SkinProductBought(skinProductId);
        }

        /// <summary>
        /// Unlocks through the user manager before raising the event, so subscribers run after the
        /// unlock call.
        /// </summary>
        private void ProcessNoAdsProductPurchase()
        {
            User.UserManager.GetInstance().UnlockNoAds();

            if (NoAdsProductBought != null)
                NoAdsProductBought(true);
        }

        /// <summary>
        /// Scans the skin selector's BaseSkins in order and returns the first skin whose
        /// InAppProductId equals the generic product ID. If no skin matches, it throws
        /// ArgumentException with the ID in the message.
        /// </summary>
        private static Skins.Skin GetSkinFromProductId(string skinProductId)
        {
            var skins = ApplicationGraph.GetSkinSelector().BaseSkins;
            foreach (var skin in skins)
            {
                if (skin.InAppProductId.Equals(skinProductId))
                {
                    return skin;
                }
            }
            throw new ArgumentException("Unsupported skin product id. Found: " + skinProductId);
        }
    }
}
