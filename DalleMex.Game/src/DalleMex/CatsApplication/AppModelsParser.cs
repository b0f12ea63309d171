/*
 * Fills the shared ModelsStore from two sources: initial-data envelopes and JSON strings from
 * device storage. Initial data is accepted only until the first ProgressLoadedEvent, when the
 * handler is removed so later parses no longer overwrite models. _map ties each model name that
 * can be read from JSON to its data type. GetJsonData serializes the store's export for a model.
 */
using System;
using System.Collections.Generic;
using DalleMex.Common;
using DalleMex.Libraries.Backend;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// It loads application data on server connection
    /// </summary>
    public class AppModelsParser : IDisposable
    {
        private readonly ModelsStore _appModelsStore;
        private readonly IJsonParser _jsonParser;
        private readonly InitialDataParser _initialDataParser;
        private readonly EventAggregator _eventAggregator;
        /// <summary>
        /// Only PlayerProfileEnvelope.Name is registered, so ParseFromJson resolves only that model
        /// name.
        /// </summary>
        private readonly Dictionary<string, Type> _map = new Dictionary<string, Type>();

        public AppModelsParser(EventAggregator eventAggregator, ModelsStore appModelsStore, InitialDataParser initialDataParser, IJsonParser jsonParser)
        {
            _eventAggregator = eventAggregator;
            _appModelsStore = appModelsStore;
            _jsonParser = jsonParser;
            _initialDataParser = initialDataParser;
            _initialDataParser.InitialDataParsed += OnInitialDataParsedHandler;

            _map.Add(PlayerProfileEnvelope.Name, typeof(PlayerProfileSessionData));
            
            // Registered once with very high priority, so the unsubscribe runs early among the
            // handlers of that event.
            _eventAggregator.RegisterOnce<ApplicationFlow.ProgressLoadedEvent>(OnProgressLoaded, HandlerPriority.VERY_HIGH);
        }

        private void OnInitialDataParsedHandler(object sender, DataParsedEventArgs e)
        {
            foreach (InitialDataEnvelope initialDataEnvelope in e.Data)
            {
                // Envelopes that do not implement IInitialDataEnvelope are skipped; the rest load
                // under the key returned by their Type.
                IInitialDataEnvelope initialData = initialDataEnvelope as IInitialDataEnvelope;
                if (initialData != null)
                {
                    _appModelsStore.Load(initialData.Type, initialData.GetData());
                }
            }
        }

        public void ParseFromJson(string appModel, string json)
        {
            try
            {
                // An unknown name throws KeyNotFoundException, which is caught below, so an error
                // is logged and the store is left unchanged; if the parsed object is not
                // ISessionData, the as cast hands null to Load.
                Type type = _map[appModel];
                ISessionData data = _jsonParser.DeserializeObject(json, type) as ISessionData;
                _appModelsStore.Load(appModel, data);    
            }
            catch (Exception e)
            {
                Log.Error("Error: " +  e.Message);
            }
        }

        public string GetJsonData(string appModel)
        {
            return _jsonParser.SerializeObject(_appModelsStore.ExportData(appModel));
        }
        
        private void OnProgressLoaded(ApplicationFlow.ProgressLoadedEvent evt)
        {
            _initialDataParser.InitialDataParsed -= OnInitialDataParsedHandler;
        }


        public void Dispose()
        {
            _eventAggregator.Unregister<ApplicationFlow.ProgressLoadedEvent>(OnProgressLoaded);                        
            // Removing a handler that OnProgressLoaded has already removed has no effect, so
            // Dispose works before or after that event.
            _initialDataParser.InitialDataParsed -= OnInitialDataParsedHandler;            
        }
    }
}
