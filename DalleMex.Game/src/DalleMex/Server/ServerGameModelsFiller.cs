/*
 * Loads an offline progress input into the game context's models in a fixed order: weapons, then
 * heroes, then the campaign.
 */
using DalleMex.Common;
using DalleMex.Game;

namespace DalleMex.Server
{
    public class ServerGameModelsFiller
    {
        private readonly GameContext _gameContext;

        public ServerGameModelsFiller(GameContext gameContext)
        {
            _gameContext = gameContext;
        }
        
        public void FillWithData(OfflineProgressServerInput input)
        {
            foreach (var weaponSessionData in input.Weapons)
            {
                // Every weapon is added before the weapon model's LoadSessionData runs.
                _gameContext.WeaponModel.AddWeapon(weaponSessionData, true);
            }

            _gameContext.WeaponModel.LoadSessionData();
            
            // Heroes are added only after the weapon model has loaded its session data.
            foreach (var heroSessionData in input.Heroes)
            {
                _gameContext.HeroModel.AddHeroFromSessionData(heroSessionData, true);
            }

            var campaignSessionData = input.Campaign;
            
            // The session model named "campaign" receives the input's data before CampaignModel
            // loads from it.
            _gameContext.GetSessionModel("campaign").Load(campaignSessionData);
            _gameContext.CampaignModel.LoadSessionData();
        }
    }
}
