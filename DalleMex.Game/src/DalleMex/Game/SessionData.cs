using System;
using System.Collections.Generic;
using DalleMex.CatsApplication;

namespace DalleMex.Game
{
    [Serializable]
    public class PlayerSessionData
    {
        public string Name;
    }

    /// <summary>
    /// The campaign's current and highest stage, and the ids of the heroes in the squad.
    /// </summary>
    [Serializable]
    public class CampaignSessionData : ISessionData
    {
        public int Stage;
        public int MaxStage;
        public List<string> Squad = new List<string>();
    }

    [Serializable]
    public class HeroSessionData
    {
        public string Id;
        public int Level = 1;
        public int Attack;
        public int Health;
        public string Weapon;
    }

    [Serializable]
    public class WeaponSessionData
    {
        public string Id;
        public int Attack;
    }
}
