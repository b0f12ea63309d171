/*
 * Session payload holding the player name, marked with the data member name "name".
 */
using System.Runtime.Serialization;
using DalleMex.Libraries.Backend;

namespace DalleMex.CatsApplication
{
	public class PlayerProfileSessionData : ISessionData {
		[DataMember(Name = "name")] public string Name;
	}
}
