/*
 * Session model for profile data that starts with an empty object, which Load replaces and
 * ExportData and GetData return by reference.
 */
namespace DalleMex.CatsApplication
{
	public class PlayerProfileSessionModel : ISessionModel
	{
		private PlayerProfileSessionData _sessionData;

		public PlayerProfileSessionModel()
		{
			_sessionData = new PlayerProfileSessionData();
		}
	    
	    public void Load(ISessionData sessionData)
	    {
	        // Data of any other type becomes null through the as cast.
	        _sessionData = sessionData as PlayerProfileSessionData;
	    }

	    public ISessionData ExportData()
	    {
	        return _sessionData;
	    }

	    public PlayerProfileSessionData GetData()
	    {
	        return _sessionData;
	    }
	}
}
