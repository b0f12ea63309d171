/*
 * Implements IAppsFlyerModel with every member empty, so starting, tracking purchases and
 * disposing do nothing.
 */
namespace DalleMex.CatsApplication
{
    public class AppsFlyerDummyModel : IAppsFlyerModel
    {
        public AppsFlyerDummyModel()
        {
        }

        public void Dispose()
        {
        }

        public void Start()
        {
        }

        public void TrackPurchase(string contentId, string revenue, string currency)
        {
        }
    }
}
