/*
 * Defines the TrackData base for event payloads and posts each payload, serialized to JSON, to the
 * backend dwh_events URL with the event type filled in.
 */
using System;
using DalleMex.Common;
using DalleMex.Libraries.Backend;
using UnityEngine;

namespace DalleMex.CatsApplication
{
	[Serializable]
	public abstract class TrackData
	{
		//base stats event class
	}
	
	public class TrackingModel
	{
		private readonly ISession _session;
		private readonly IBackendFacade _backend;
		private readonly IJsonParser _jsonParser;

		//----------------------------------------------------------------------
		public TrackingModel(ISession session, IBackendFacade backend, IJsonParser jsonParser)
		{
			_session = session;
			_backend = backend;
			_jsonParser = jsonParser;
		}

		//----------------------------------------------------------------------
		public void TrackEvent(string eventType, TrackData trackData)
		{
			var url = _backend.GetUrl("dwh_events");
			// Example: a URL containing :event_name: gets load_time in its place for a load-time
			// event.
			url = url.Replace(":event_name:", eventType);
			var request = new RequestData(url);
			request.RequestType = RequestType.POST;
	
			request.DataJson = _jsonParser.SerializeObject(trackData);
			// The response handler is empty, so failed posts are neither retried nor reported
			// here.
			_backend.SendPostRequest(request, OnEventPostResponseHandler);	
		}

		private void OnEventPostResponseHandler(object sender, RequestRespondedEventArgs e)
		{
		}
	}
}
