/*
 * Wraps the payments library for the game: Init subscribes to verification and failure results,
 * SetProducts configures the library for Google Play with the player's id and products, and
 * library results are turned into aggregator events. A verified purchase is also reported to
 * Facebook and to the AppsFlyer model before PurchaseVerifiedEvent is triggered.
 */
using DalleMex.CatsApplication;
using DalleMex.Libraries.Payments;
using System;
using System.Collections.Generic;

namespace DalleMex.CatsApplication
{
public class PaymentsModel : PixelModel<MainContext>
{
	public const string CURRENCY_SHOP_PRODUCT_PREFIX = "CS";
		
	private readonly IPayments _payments;
	private bool _initialized;

	public PaymentsModel()
	{
		Context.ModelsContainer.AddInitializable(this);
		Context.ModelsContainer.AddDisposable(this);
		// The payments instance exists from construction, so Init can subscribe to its events
		// before SetProducts configures it.
		_payments = new Payments(Context.CoroutineStarter);
	}

	public override void Init()
	{
		_payments.PurchaseVerifiedEvent += OnPurchaseVerified;
		_payments.PurchaseFailedEvent += OnPurchaseFailed;
		
		Context.EventAggregator.Register<UnityPurchaseTestEvent>(OnUnityPurchaseTestHandler);
		Context.EventAggregator.Register<UnityPurchaseVerifyEvent>(OnUnityPurchaseVerifyHandler);
	}

	public void SetProducts(List<ProductDefinition> products)
	{
		// Passes the player id as a string, the transactions endpoint URL, Google Play as the
		// store and the product list.
		_payments.Init(Context.Session.playerId.ToString(), Context.Backend.GetUrl(Libraries.Backend.Urls.TRANSACTIONS), Store.GooglePlay, products, 5, 5);
		_initialized = true;
	}

	public override void Dispose()
	{
		if (_initialized == true)
		{
			_payments.PurchaseVerifiedEvent -= OnPurchaseVerified;
			_payments.PurchaseFailedEvent -= OnPurchaseFailed;
			
			Context.EventAggregator.Unregister<UnityPurchaseTestEvent>(OnUnityPurchaseTestHandler);
			Context.EventAggregator.Unregister<UnityPurchaseVerifyEvent>(OnUnityPurchaseVerifyHandler);
		}
	}

	private void OnPurchaseFailed(object sender, PurchaseFailedEventArgs e)
	{
		// Only the event type is triggered; the failure details in e are not passed on.
		Context.EventAggregator.Trigger(typeof(PurchaseFailedEvent));
	}

	private void OnPurchaseVerified(object sender, PurchaseVerifiedEventArgs e)
	{
		Dictionary<string, object> analyticParameters = new Dictionary<string, object>();
		analyticParameters["storeId"] = e.VerifyMessage.store_id;
		// The amount goes through Convert.ToDecimal and is narrowed to float for the Facebook
		// call.
		Facebook.Unity.FB.LogPurchase((float)Convert.ToDecimal(e.VerifyMessage.amount), e.VerifyMessage.currency, analyticParameters);

		Context.AppsFlyerModel.TrackPurchase(e.VerifyMessage.store_id, e.VerifyMessage.amount, e.VerifyMessage.currency);
		Context.EventAggregator.Trigger(typeof(PurchaseVerifiedEvent));
	}

	private void OnUnityPurchaseTestHandler(UnityPurchaseTestEvent evt)
	{
        _payments.TestUnityPurchase("steamcats_01");
    }

    private void OnUnityPurchaseVerifyHandler(UnityPurchaseVerifyEvent evt)
    {

	}
	
	public void PurchaseProduct(string productStoreId, string productReferenceId)
	{
		// Listeners receive PurchaseStartedEvent and the no-restart request before the store
		// purchase flow begins.
		Context.EventAggregator.Trigger(typeof(PurchaseStartedEvent));
		Context.EventAggregator.Trigger(new ApplicationPauseModel.NoRestartRequestedEvent());
		
		_payments.MakePurchase(productStoreId, productReferenceId);
	}

	public ProductInfo GetProductInfo(string productId)
	{
		return _payments.GetProductInfo(productId);
	}
}
}
