using UnityEngine;
using Newtonsoft.Json;
using DalleMex.Libraries.Serialization.Converters;

namespace DalleMex.CatsApplication
{
	/// <summary>
	/// Holds the profile session data used by PlayerProfileModel.
	/// </summary>
	public class PlayerProfileData
	{
	    public PlayerProfileSessionData Session;
	}
}
