/*
 * Registry of session models keyed by id that routes loaded session data to the matching model and
 * exports data from it.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.CatsApplication
{
	public class ModelsStore
	{
		private readonly Dictionary<string, ISessionModel> _sessionModelsDictionary;

		//----------------------------------------------------------------------
		public ModelsStore()
		{
			_sessionModelsDictionary = new Dictionary<string, ISessionModel>();
		}


		//----------------------------------------------------------------------
		public void AddModel(string idModel, ISessionModel sessionModel)
		{
			// Indexer assignment replaces any model already registered under the same id.
			_sessionModelsDictionary[idModel] = sessionModel;
		}

		//----------------------------------------------------------------------
		public ISessionModel GetModel(string idModel)
		{
			// Throws KeyNotFoundException for an unknown id.
			return _sessionModelsDictionary[idModel];
		}

		//----------------------------------------------------------------------
		public void Load(string key, ISessionData sessionData)
		{
			// Data for an unregistered key is dropped without error, unlike ExportData, which
			// throws.
			if (_sessionModelsDictionary.ContainsKey(key) == true)
			{
				_sessionModelsDictionary[key].Load(sessionData);
			}
		}

		public ISessionData ExportData(string modelId)
		{
			if (_sessionModelsDictionary.ContainsKey(modelId) == false)
			{
				throw new Exception("ModelsStore.ExportData missing modelId: " + modelId);
			}
			
			return _sessionModelsDictionary[modelId].ExportData();
		}
	}
}
