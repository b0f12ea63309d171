/*
 * Serializable server input describing a fight between left and right hero lists, with weapons,
 * loop and stage ids, and offline checkpoints.
 */
using System;
using System.Collections.Generic;
using DalleMex.Game;

namespace DalleMex.Server
{
    [Serializable]
    public class ServerInput : IServerInput
    {
        public bool OfflineProgress;
        public string LoopId;
        public string StageId;
        public List<HeroSessionData> LeftHeroes;
        public List<WeaponSessionData> Weapons;
        public List<int> OfflineCheckpoints;
        public List<HeroSessionData> RightHeroes;
    }
}
