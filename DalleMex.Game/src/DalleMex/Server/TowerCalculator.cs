/*
 * Simulates one tower stage on the server for a submitted player team and reports whether the
 * player won. Calculate builds the player team from the input heroes, reads the tower stage
 * definition for its fight offsets, gets the tower enemies for the stage and runs the fights
 * through FightUtils.CalculateStage, keeping the outcome as text. Update only flags completion.
 */
using System.Collections.Generic;
using DalleMex.FightCore;
using DalleMex.Game;
using DalleMex.Presentation;
using UnityEngine;

namespace DalleMex.Server
{
    public class TowerCalculator : IServerFightCalculator
    {
        private ServerInput _input;
        private IGameContext _gameContext;
        private ServerLogger _logger;
        private string _result;

        public TowerCalculator(ServerInput input)
        {
            _input = input;
        }

        public void SetGameContext(IGameContext gameContext)
        {
            _gameContext = gameContext;
        }

        public void SetLogger(ServerLogger logger)
        {
            _logger = logger;
        }

        public void Update()
        {
            // Calculate already did everything, so the first Update finishes the run.
            IsFinished = true;
        }

        public bool IsFinished { get; private set; }

        public void Calculate()
        {
            FightTeam playerFightTeam = FightUtils.GetFightTeamFromSessionDatas(_input.LeftHeroes);
            // int.Parse throws if StageId is not numeric.
            int stageId = int.Parse(_input.StageId);

            var result = CalculateStage(stageId, playerFightTeam);
            // Stored as "True" or "False".
            _result = result.ToString();
        }

        private bool CalculateStage(int stageId, FightTeam playerFightTeam)
        {
            TowerDefData stage = _gameContext.DefinitionsModel.TowerDefModel.GetDefinition(stageId, false, true);
            FightTeam enemyFightTeam = FightUtils.GetTowerEnemies(stageId);
            List<List<IHeroDataReadOnly>> enemies;
            List<List<IHeroDataReadOnly>> allies;
            List<FightData> results = FightUtils.CalculateStage("Calculated Tower " + stageId, stage.fights_offsets_id, playerFightTeam, enemyFightTeam,  out bool playerWin, out enemies, out allies);

            return playerWin;
        }

        public string GetResult()
        {
            // Returns null until Calculate has run.
            return _result;
        }
    }
}
