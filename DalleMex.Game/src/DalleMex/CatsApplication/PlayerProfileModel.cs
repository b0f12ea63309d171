/*
 * Owns the player profile: Init registers a session model in ModelsStore under the player_profile
 * name, and Start, which needs Init to have run first, captures that model's data so name reads
 * and writes go to it.
 */
using DalleMex.CatsApplication;
using DalleMex.Common;
using UnityEngine;

namespace DalleMex.CatsApplication
{
	public class PlayerProfileModel : IPlayerProfileModel
	{
	    private PlayerProfileData _profileData;
	    private PlayerProfileSessionModel _playerProfileSessionModel;
		private ISession _session;

		public void Init(ModelsStore modelsStore, ISession session) {
			_session = session;
		    _playerProfileSessionModel = new PlayerProfileSessionModel();
		    modelsStore.AddModel(PlayerProfileEnvelope.Name, _playerProfileSessionModel);
		}

		public void Start() {
			_profileData = new PlayerProfileData();
		    // Captures the object current at Start; data loaded into the session model afterwards
		    // replaces its object and is not seen here.
		    _profileData.Session = _playerProfileSessionModel.GetData();
		}

		public PlayerProfileSessionData GetDataForExport()
		{
		    return _profileData.Session;
		}

		public string GetName()
		{
		    return _profileData.Session.Name;
		}

		public void SetName(string value)
		{
		    _profileData.Session.Name = value;
		}
    }
}
