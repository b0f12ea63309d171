/*
 * Persists app models to device storage as one JSON file per model id, named as the id plus
 * ".json". Ids are registered first. LoadFromLocalStore then parses each stored file through
 * AppModelsParser, and the save methods serialize models back through it.
 */
using System.Collections.Generic;
using DalleMex.Common;

namespace DalleMex.CatsApplication
{
    public class AppModelsDeviceStore : IModelsDeviceStore
    {
        private readonly ILocalStore _localStore;
        private readonly AppModelsParser _appModelsParser;
        private readonly List<string> _modelIds = new List<string>();

        public AppModelsDeviceStore(ILocalStore localStore, AppModelsParser appModelsParser)
        {
            _localStore = localStore;
            _appModelsParser = appModelsParser;
        }

        public void RegisterAppModel(string modelId)
        {
            _modelIds.Add(modelId);
        }

        public void LoadFromLocalStore()
        {
            foreach (string modelId in _modelIds)
            {
                string json = _localStore.LoadJson(modelId + ".json");
                // An empty string from the store is skipped, so that model keeps its current data.
                if (json != string.Empty)
                {
                    _appModelsParser.ParseFromJson(modelId, json);
                }
            }
        }

        /// <summary>
        /// Works for any model name, registered or not; the parameterless overload saves the
        /// registered ids in registration order.
        /// </summary>
        public void SaveToLocalStore(string model)
        {
            string json = _appModelsParser.GetJsonData(model);
            _localStore.SaveTxt(model + ".json", json);
        }

        public void SaveToLocalStore()
        {
            foreach (string modelId in _modelIds)
            {
                SaveToLocalStore(modelId);
            }
        }
    }
}
