/*
 * Empty event classes that carry no data: a handler learns only that the event happened. One of
 * them is nested in the partial ApplicationPauseModel.
 */
namespace DalleMex.CatsApplication
{
    public class GPGSLoginEvent
    {
    }

    public class GPGSLogoutEvent
    {
    }

    public class UnityPurchaseTestEvent
    {
    }

    public class UnityPurchaseVerifyEvent
    {
    }

    public class PurchaseStartedEvent
    {
    }

    public class PurchaseFailedEvent
    {
    }

    public class PurchaseVerifiedEvent
    {
    }

    public partial class ApplicationPauseModel
    {
        public class NoRestartRequestedEvent
        {
        }
    }
}
