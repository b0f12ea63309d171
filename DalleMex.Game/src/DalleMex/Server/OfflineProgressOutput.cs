/*
 * Serializable result of an offline progress run, holding the current stage, a per-fight stage
 * limit and a win count for each stage.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Server
{
    [Serializable]
    public class OfflineProgressOutput
    {
        public int ActualStage;
        public int MaxStagePerFight;
        public List<StageData> Stages;
        
        /// <summary>
        /// Increments the wins of the first entry for stageId, or appends a new entry with one win.
        /// Stages must not be null.
        /// </summary>
        public void AddWin(int stageId)
        {
            foreach (var stage in Stages)
            {
                if (stage.Stage == stageId)
                {
                    stage.Wins++;
                    return;
                }
            }
            
            Stages.Add(new StageData {Stage = stageId, Wins = 1});
        }
    }

    [Serializable]
    public class StageData
    {
        public int Stage;
        public int Wins;
    }
}
