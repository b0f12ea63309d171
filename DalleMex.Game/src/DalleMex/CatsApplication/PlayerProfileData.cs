/*
 * Holds the player's profile session data for PlayerProfileModel.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace DalleMex.CatsApplication
{
	public class PlayerProfileData
	{
	    public PlayerProfileSessionData Session;
	}
}
