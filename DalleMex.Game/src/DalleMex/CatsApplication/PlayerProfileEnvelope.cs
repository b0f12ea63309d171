/*
 * Initial-data envelope named "player_profile" carrying profile session data; the same name keys
 * the profile model in ModelsStore.
 */
using System;
using DalleMex.Libraries.Backend;

namespace DalleMex.CatsApplication
{
	public class PlayerProfileEnvelope : InitialDataEnvelope, IInitialDataEnvelope
	{
		public static string Name => "player_profile";
		public override string Type { get { return Name; } }
		public PlayerProfileSessionData data;

		public ISessionData GetData()
		{
			return data;
		}
	}
}
