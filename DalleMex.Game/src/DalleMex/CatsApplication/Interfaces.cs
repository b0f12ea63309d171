/*
 * Contracts for the application's models. Session models load and export session data, start-up
 * data arrives in envelopes tagged by a type string, and a device store loads models and saves
 * them by name. The remaining interfaces describe other models' start, dispose, tracking, SDK-init
 * and pause calls.
 */
namespace DalleMex.CatsApplication
{
    public interface ISessionData
    {
    }

    public interface ISessionModel
    {
        /// <summary>
        /// An implementation may cast the data it gets; the campaign session model stores null for
        /// any other type.
        /// </summary>
        void Load(ISessionData sessionData);
        ISessionData ExportData();
    }

    public interface IInitialDataEnvelope
    {
        string Type { get; }
        ISessionData GetData();
    }

    public interface IModelsDeviceStore
    {
        void LoadFromLocalStore();
        void SaveToLocalStore(string model);
    }

    /// <summary>
    /// Used where models are not kept on the device; every call does nothing.
    /// </summary>
    public class DummyDeviceStore : IModelsDeviceStore
    {
        public void LoadFromLocalStore()
        {
        }

        public void SaveToLocalStore(string model)
        {
        }
    }

    public interface IAppsFlyerModel
    {
        void Start();
        void Dispose();
        void TrackPurchase(string contentId, string revenue, string currency);
    }

    public interface IFacebookModel
    {
        void InitSDK();
        void OnApplicationPause(bool isPaused);
    }

    public interface IPlayerProfileModel
    {
    }
}
