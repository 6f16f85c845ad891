// Stand-in for Unity IAP (UnityEngine.Purchasing): initialisation succeeds on a later frame, and a
// purchase is answered on a later frame, failed as cancelled by the user unless a test has set
// Stubs.Billing.answerPaid, when it is processed as bought.
using System;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule
    {
    }
}

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { UserCancelled }

    public class Product
    {
        internal Product()
        {
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs()
        {
        }
    }

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RegisterPurchaseDeferredListener(Action<Product> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        void OnPurchaseFailed(Product item, PurchaseFailureReason reason);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The id and type are ignored in this stub, while Unity IAP's builder collects each
        /// product so that initialisation can fetch it from the store.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Store store = new Store(listener);
            Stubs.Runtime.Later(1, () => listener.OnInitialized(store, store));
        }

        /// <summary>The store: its controller and its extensions (the Apple one does nothing here).</summary>
        sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener listener;

            internal Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public void InitiatePurchase(string productId)
            {
                // This Product has no link to productId, unlike Unity IAP, which passes the
                // Product defined under that id to OnPurchaseFailed.
                Product product = new Product();
                bool paid = Stubs.Billing.answerPaid;
                Stubs.Runtime.Later(1, () =>
                {
                    if (paid) listener.ProcessPurchase(new PurchaseEventArgs());
                    else listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                });
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }
        }
    }
}
