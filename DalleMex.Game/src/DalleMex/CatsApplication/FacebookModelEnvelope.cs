/*
 * Carries Facebook session data in the initial-data payload; its Type equals the key FacebookModel
 * registers, so AppModelsParser loads it into that model.
 */
using DalleMex.Libraries.Backend;

namespace DalleMex.CatsApplication
{
    public class FacebookModelEnvelope: InitialDataEnvelope, IInitialDataEnvelope
    {
        public static string Name
        {
            get { return "facebook";}
        }

        public override string Type
        {
            get { return Name;}
        }

        /// <summary>
        /// GetData returns this field as it is, and it is null if never set.
        /// </summary>
        public FacebookSessionData data;
        
        public ISessionData GetData()
        {
            return data;
        }
    }
}
