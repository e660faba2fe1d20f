using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using GameSparks.Core;
using meldenex.data;

namespace meldenex.control.platforms
{
    public class AndroidControl : MonoBehaviour, IPlatform, IStoreListener
    {
        // The store's products, by the names UIStore buys them with; the store knows each by its
        // full id, the prefix and the name, as UIStore's prices and UISuccesfulPurchase match them.
        private const string Prefix = "com.dorronix.rvtih.";
        private static readonly string[] Consumables = {
            "cola30", "cola60", "cola130", "cola350", "cola850",
            "specialpack1", "specialpack2", "normalpack", "epicpack", "legendarypack",
            "dailysmartex", "starter"
        };
        private const string RemoveAds = "removeads";

        public static AndroidControl android;

        private IStoreController _store;

        public PlatformType type { get { return PlatformType.Android; } }
        public bool isGuest { get; set; }
        public bool isConnected { get; set; }

        public Product[] products
        {
            get { return _store != null ? _store.products.all : new Product[0]; }
        }

        private GameSparksControl gameSparks
        {
            get { return GameControl.game.gameSparks; }
        }

        void Awake()
        {
            android = this;
        }

        void Start()
        {
            ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            foreach (string name in Consumables)
            {
                builder.AddProduct(Prefix + name, ProductType.Consumable);
            }
            builder.AddProduct(Prefix + RemoveAds, ProductType.NonConsumable);

            UnityPurchasing.Initialize(this, builder);
        }

        public void Login()
        {
            if (GS.Available)
            {
                gameSparks.LoginAndroid();
            }
            else
            {
                gameSparks.FinishLoginFail();
            }
        }

        // After the device login: Google Play sign in, then the GameSparks login goes on with
        // or without it.
        public void LoginGP()
        {
            Social.localUser.Authenticate((bool success) =>
            {
                Debug.Log("Google Play sign in: " + success);
                gameSparks.LoginGooglePlay();
            });
        }

        public void ShowRegister()
        {
        }

        public void PurchaseItem(string name)
        {
            if (_store == null)
            {
                PurchaseFailed();
                return;
            }

            _store.InitiatePurchase(_store.products.WithID(Prefix + name));
        }

        #region IStoreListener

        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            _store = controller;
        }

        public void OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.Log("Store not available: " + error);
        }

        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;

            // The Google Play receipt carries the purchase data and its signature in its payload.
            Dictionary<string, object> receipt = Tiny.JsonParser.ParseValue(product.receipt) as Dictionary<string, object>;
            Dictionary<string, object> payload = Tiny.JsonParser.ParseValue(receipt["Payload"] as string) as Dictionary<string, object>;

            gameSparks.GooglePlayValidatePurchace(payload["json"] as string, payload["signature"] as string, (bool valid) =>
            {
                if (valid)
                {
                    GameControl.game.uiGame.succesfulPurchase.Open(product.definition.id);
                }
                else
                {
                    PurchaseFailed();
                }
            });

            return PurchaseProcessingResult.Complete;
        }

        public void OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("Purchase failed: " + product.definition.id + " " + reason);
            PurchaseFailed();
        }

        #endregion

        private void PurchaseFailed()
        {
            GameControl.game.uiGame.ShowAlert("Purchase failed!");
        }
    }
}
