/*
 * Game models over session data. Weapons are queued by AddWeapon and become findable only after
 * LoadSessionData, while heroes are findable as soon as they are added. CampaignSessionModel holds
 * the data that Load was given. CampaignModel copies its stage, max stage and squad out when its
 * own LoadSessionData runs.
 */
using System.Collections.Generic;
using DalleMex.CatsApplication;

namespace DalleMex.Game
{
    public class WeaponModel
    {
        private readonly List<WeaponSessionData> _sessionData = new List<WeaponSessionData>();
        private readonly Dictionary<string, WeaponSessionData> _weapons = new Dictionary<string, WeaponSessionData>();

        public void AddWeapon(WeaponSessionData weapon, bool fromSession)
        {
            // Only queued here; GetWeapon cannot see it until LoadSessionData runs.
            _sessionData.Add(weapon);
        }

        /// <summary>
        /// Makes the weapons added so far reachable by id; a later one with the same id wins.
        /// </summary>
        public void LoadSessionData()
        {
            foreach (WeaponSessionData weapon in _sessionData)
            {
                // The queue is kept, so each call re-indexes every weapon added so far.
                _weapons[weapon.Id] = weapon;
            }
        }

        public WeaponSessionData GetWeapon(string id)
        {
            // The null check avoids the dictionary's exception on a null key; unknown ids give
            // null.
            return id != null && _weapons.TryGetValue(id, out WeaponSessionData weapon) ? weapon : null;
        }
    }

    public class HeroModel
    {
        private readonly Dictionary<string, HeroSessionData> _heroes = new Dictionary<string, HeroSessionData>();

        public void AddHeroFromSessionData(HeroSessionData hero, bool fromSession)
        {
            // The indexer replaces any hero that has the same id.
            _heroes[hero.Id] = hero;
        }

        public HeroSessionData GetHero(string id)
        {
            // id must not be null, because the dictionary throws on a null key.
            return _heroes.TryGetValue(id, out HeroSessionData hero) ? hero : null;
        }
    }

    public class CampaignSessionModel : ISessionModel
    {
        private CampaignSessionData _sessionData = new CampaignSessionData();

        public void Load(ISessionData sessionData)
        {
            // The as cast stores null for data of any other type.
            _sessionData = sessionData as CampaignSessionData;
        }

        public ISessionData ExportData()
        {
            return _sessionData;
        }
    }

    public interface ICampaignModelReadOnly
    {
        int Stage { get; }
        int MaxStage { get; }
        List<string> Squad { get; }
    }

    /// <summary>
    /// The campaign as its session model last loaded it.
    /// </summary>
    public class CampaignModel : ICampaignModelReadOnly
    {
        private readonly CampaignSessionModel _sessionModel;

        public CampaignModel(CampaignSessionModel sessionModel)
        {
            _sessionModel = sessionModel;
        }

        public int Stage { get; private set; }

        public int MaxStage { get; private set; }

        public List<string> Squad { get; private set; } = new List<string>();

        public void LoadSessionData()
        {
            var data = (CampaignSessionData)_sessionModel.ExportData();
            Stage = data.Stage;
            MaxStage = data.MaxStage;
            // Takes the session data's own list, so changes to one show in the other.
            Squad = data.Squad;
        }
    }
}
