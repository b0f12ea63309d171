/*
 * Debug behaviours. Stats logs the session's player id when it is handed the start-id event, and
 * GCMonitor logs the generation-0 collection count whenever it has changed since the last frame.
 */
using System;
using DalleMex.Common;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// The on-screen stats of builds outside production.
    /// </summary>
    public class Stats : MonoBehaviour
    {
        private MainContext _mainContext;

        public void Init(EventAggregator eventAggregator, MainContext mainContext)
        {
            _mainContext = mainContext;
        }

        /// <summary>
        /// Reads the session at call time, so the id logged is the one the flow saved before
        /// raising the event.
        /// </summary>
        public void OnStartIdObtained(ApplicationFlow.StartIdObtainedEvent evt)
        {
            Log.Debug("Stats: player " + _mainContext.Session.playerId);
        }
    }

    /// <summary>
    /// Logs each garbage collection of builds outside production.
    /// </summary>
    public class GCMonitor : MonoBehaviour
    {
        private int _collections;

        public void Init(EventAggregator eventAggregator)
        {
            // Starting from the current count keeps the first Update from logging collections made
            // before Init.
            _collections = GC.CollectionCount(0);
        }

        private void Update()
        {
            int collections = GC.CollectionCount(0);
            // Several collections within one frame give a single line with the newest count.
            if (collections != _collections)
            {
                _collections = collections;
                Log.Debug("GCMonitor: collections " + collections);
            }
        }
    }
}
