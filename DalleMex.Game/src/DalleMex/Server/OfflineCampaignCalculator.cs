/*
 * Simulates a player's campaign progress while offline, one stage per Update call, until the
 * simulated time reaches the offline duration. Calculate must run first: it converts the input
 * seconds to milliseconds, rounds the stage cap up and creates the output record. Each Update
 * fights the current stage and moves the stage up on a win or down on a loss. It then adds the
 * stage's time to the elapsed total and drains the loot timer, and wins are recorded only while
 * loot time remains. GetResult serializes the accumulated output to JSON.
 */
using System.Collections.Generic;
using DalleMex.FightCore;
using DalleMex.Game;
using DalleMex.Presentation;
using UnityEngine;

namespace DalleMex.Server
{
    public class OfflineCampaignCalculator : IServerFightCalculator
    {
        /// <summary>
        /// Time added per fight for units running to their start positions, while StageEndDuration
        /// is added once per stage.
        /// </summary>
        private const int RunToStartPositionsDuration = 3000;
        private const int StageEndDuration = 3000;

        private readonly OfflineProgressServerInput _input;
        private OfflineProgressOutput _output;
        private IGameContext _gameContext;
        private ServerLogger _logger;
        private string _result;

        private double _duration;
        private double _lootTimeLeft;
        private int _offlineTime;

        private int _stageId;
        private FightTeam _playerFightTeam;
        private int _maxPossibleStage;

        public OfflineCampaignCalculator(OfflineProgressServerInput input)
        {
            _input = input;
        }

        public bool IsFinished { get; private set; }

        public void SetGameContext(IGameContext gameContext)
        {
            _gameContext = gameContext;
        }

        public void SetLogger(ServerLogger logger)
        {
            _logger = logger;
        }

        public void Calculate()
        {
            _playerFightTeam = FightUtils.GetPlayersFightTeam(_gameContext.CampaignModelReadOnly.Squad);
            _duration = 0;
            _offlineTime = _input.OfflineSeconds * 1000;
            _lootTimeLeft = _input.LootTimeLeft * 1000;
            _stageId = _input.Campaign.Stage;
            _maxPossibleStage = _input.Campaign.MaxStage;

            // Rounds the cap up to the next multiple of 10, so 23 becomes 30, while 30 and 0 stay
            // unchanged.
            while (_maxPossibleStage % 10 != 0)
            {
                _maxPossibleStage++;
            }

            _output = new OfflineProgressOutput()
            {
                MaxStagePerFight = 0,
                ActualStage = _stageId,
                Stages = new List<StageData>()
            };
        }

        public void Update()
        {
            if (IsFinished)
            {
                return;
            }

            // The check runs before a stage is fought, so the last stage can push the total past
            // the offline time, and the following call finishes.
            if (_duration < _offlineTime)
            {
                var duration = CalculateOneStage(ref _stageId, _playerFightTeam);
                _duration += duration;
                _lootTimeLeft -= duration;
            }
            else
            {
                Finished();
            }
        }

        private void Finished()
        {
            IsFinished = true;
        }

        private double CalculateOneStage(ref int stageId, FightTeam playerFightTeam)
        {
            var playerWin = CalculateStage(stageId, playerFightTeam, out var results);
            var foughtStageId = stageId;

            if (playerWin)
            {
                stageId += 1;
                if (stageId > _maxPossibleStage)
                {
                    stageId--;
                }
            }
            else
            {
                stageId -= 1;
            }

            stageId = ClampStage(stageId);
            
            // Example: two fights lasting 10000 and 12000 give 3000 + (3000 + 10000) + (3000 +
            // 12000) = 31000.
            double duration = StageEndDuration;

            foreach (var fightData in results)
            {
                duration += RunToStartPositionsDuration;
                duration += fightData.Duration;
            }

            // A stage equal to the cap is never kept. With cap 30, a win at 29 gives 30, which is
            // not above the cap, and this step brings it back to 29.
            if (stageId == _maxPossibleStage)
            {
                stageId -= 1;
            }

            _output.ActualStage = stageId;
            _output.MaxStagePerFight = stageId > _output.MaxStagePerFight ? stageId : _output.MaxStagePerFight;

            // _lootTimeLeft is reduced only after this method returns, so a stage that starts with
            // loot time left still counts as a win, even if its duration uses up the rest.
            if (playerWin && _lootTimeLeft > 0)
            {
                _output.AddWin(foughtStageId);
            }

            return duration;
        }

        private bool CalculateStage(int stageId, FightTeam playerFightTeam, out List<FightData> results)
        {
            CampaignDefData stage = _gameContext.DefinitionsModel.CampaignDefModel.GetDefinition(stageId, false, true);
            FightTeam enemyFightTeam = FightUtils.GetCampaignEnemies(stageId.ToString());

            // The same team object is reused for every stage, so the units of the first squad are
            // reset before each stage so that fights start fresh.
            foreach (var unitData in playerFightTeam.Squads[0].UnitDatas)
            {
                unitData.Reset();
            }

            List<List<IHeroDataReadOnly>> enemies;
            List<List<IHeroDataReadOnly>> allies;

            results = FightUtils.CalculateStage("Calculated Offline " + stageId, stage.fights_offsets_id, playerFightTeam, enemyFightTeam, out bool playerWin, out enemies, out allies);

            return playerWin;
        }

        public string GetResult()
        {
            // Serializes the output again on each call, so the JSON reflects every stage simulated
            // so far.
            _result = JsonUtility.ToJson(_output);
            return _result;
        }
        
        private int ClampStage(int stageId)
        {
            // Keeps the stage between 1 and the campaign's stage count minus 1.
            if (stageId < 1)
            {
                stageId = 1;
            }
            
            if (stageId >= _gameContext.DefinitionsModel.CampaignDefModel.GetStageCount())
            {
                stageId = _gameContext.DefinitionsModel.CampaignDefModel.GetStageCount() - 1;
            }

            return stageId;
        }
    }
}
