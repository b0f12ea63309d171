/*
 * Turns a parsed server input into a ready calculator. It builds an OfflineCampaignCalculator,
 * then fills the game models from the same input during construction.
 */
using DalleMex.CatsApplication;
using DalleMex.Common;
using DalleMex.Game;
using UnityEngine;

namespace DalleMex.Server
{
    public class ServerInputProcessor
    {
        private readonly IServerFightCalculator _calculator;
        private readonly GameContext _gameContext;

        public ServerInputProcessor(IServerInput serverInput, ServerLogger logger, GameContext gameContext)
        {
            _gameContext = gameContext;

            // The as cast yields null for any other IServerInput type, such as ServerInput. That
            // null is then passed to both the calculator and the models filler.
            var offlineProgressServerInput = serverInput as OfflineProgressServerInput;
            
            _calculator = new OfflineCampaignCalculator(offlineProgressServerInput);

            FillGameModelsWithData(offlineProgressServerInput);
        }

        private void FillGameModelsWithData(OfflineProgressServerInput serverInput)
        {
            var modelsFiller = new ServerGameModelsFiller(_gameContext);
            modelsFiller.FillWithData(serverInput);
        }

        public IServerFightCalculator GetFightCalculator()
        {
            return _calculator;
        }
    }
}
