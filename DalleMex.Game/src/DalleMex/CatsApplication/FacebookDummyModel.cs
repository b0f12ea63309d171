/*
 * Implements IFacebookModel with empty members, so SDK initialization and pause handling do
 * nothing.
 */
namespace DalleMex.CatsApplication
{
    public class FacebookDummyModel : IFacebookModel
    {
        public FacebookDummyModel()
        {
        }
        
        public void InitSDK()
        {
        }
        
        public void OnApplicationPause(bool isPaused)
        {
        }
    }
}
