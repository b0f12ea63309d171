/*
 * Response and client-information shapes; ExtrasData goes into login bodies and the URL request
 * header.
 */
using System;

namespace DalleMex.Libraries.Backend
{
	[Serializable]
	public class UrlsResponseData : ResponseData
	{
		public UrlsData Data;
	}

	[Serializable]
	public class ExtrasData
	{
		public string Store;
		public string ClientVersion;
		public string ClientIdentifier;
	}
}
