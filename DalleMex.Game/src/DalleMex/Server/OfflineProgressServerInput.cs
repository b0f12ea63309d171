/*
 * Serializable offline progress input, parsed from JSON, whose weapons, heroes and campaign data
 * fill the game models before calculation.
 */
using System;
using System.Collections.Generic;
using DalleMex.Game;

namespace DalleMex.Server
{
    [Serializable]
    public class OfflineProgressServerInput : IServerInput
    {
        public int OfflineSeconds;
        public PlayerSessionData Player;
        public CampaignSessionData Campaign;
        public int LootTimeLeft;
        public List<HeroSessionData> Heroes;
        public List<WeaponSessionData> Weapons;
    }
}
