// Stand-in for the billing library (DalleMex.Libraries.Payments): every purchase fails as unpaid.
// Only a test's own call to VerifyPaidPurchase sets a purchase as paid.
using System;
using System.Collections.Generic;

namespace DalleMex.Libraries.Payments
{
    public enum Store
    {
        GooglePlay
    }

    public class ProductDefinition
    {
        public string Id;
    }

    public class ProductInfo
    {
        public string Id;
    }

    public class VerifyMessage
    {
        public string store_id;
        public string amount;
        public string currency;
    }

    public class PurchaseVerifiedEventArgs : EventArgs
    {
        public VerifyMessage VerifyMessage;
    }

    public class PurchaseFailedEventArgs : EventArgs
    {
    }

    public interface IPayments
    {
        event EventHandler<PurchaseVerifiedEventArgs> PurchaseVerifiedEvent;
        event EventHandler<PurchaseFailedEventArgs> PurchaseFailedEvent;
        void Init(string playerId, string transactionsUrl, Store store, List<ProductDefinition> products, int refreshSeconds, int numberOfRetry);
        void TestUnityPurchase(string productStoreId);
        void MakePurchase(string productStoreId, string productReferenceId);
        ProductInfo GetProductInfo(string productId);
    }

    public class Payments : IPayments
    {
        public event EventHandler<PurchaseVerifiedEventArgs> PurchaseVerifiedEvent;
        public event EventHandler<PurchaseFailedEventArgs> PurchaseFailedEvent;

        private List<ProductDefinition> _products = new List<ProductDefinition>();

        public Payments(ICoroutineStarter coroutineStarter)
        {
        }

        public void Init(string playerId, string transactionsUrl, Store store, List<ProductDefinition> products, int refreshSeconds, int numberOfRetry)
        {
            _products = products;
        }

        public void TestUnityPurchase(string productStoreId)
        {
            MakePurchase(productStoreId, null);
        }

        public void MakePurchase(string productStoreId, string productReferenceId)
        {
            PurchaseFailedEvent?.Invoke(this, new PurchaseFailedEventArgs());
        }

        public ProductInfo GetProductInfo(string productId)
        {
            ProductDefinition product = _products.Find(p => p.Id == productId);
            return product == null ? null : new ProductInfo { Id = product.Id };
        }

        public void VerifyPaidPurchase(string storeId, string amount, string currency)
        {
            PurchaseVerifiedEvent?.Invoke(this, new PurchaseVerifiedEventArgs { VerifyMessage = new VerifyMessage { store_id = storeId, amount = amount, currency = currency } });
        }
    }
}
