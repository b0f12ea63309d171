/*
 * Builds the game's models when the context initialises: stage definitions from the Definitions
 * text resource, the multiplayer context, weapons, heroes, and the campaign model over its session
 * model. Session models are kept by string id so that other code can load data into them; here
 * only "campaign" is registered.
 */
using System.Collections.Generic;
using DalleMex.CatsApplication;
using DalleMex.Common;
using UnityEngine;

namespace DalleMex.Game
{
    public interface IGameContext
    {
        DefinitionsModel DefinitionsModel { get; }
        ICampaignModelReadOnly CampaignModelReadOnly { get; }
    }

    /// <summary>
    /// The game's context: heroes, weapons, the campaign and the stage definitions.
    /// </summary>
    public class GameContext : ModuleContext<CatsApplication.CatsApplication>, IGameContext
    {
        private readonly Dictionary<string, ISessionModel> _sessionModels = new Dictionary<string, ISessionModel>();

        public DefinitionsModel DefinitionsModel { get; private set; }
        public WeaponModel WeaponModel { get; private set; }
        public HeroModel HeroModel { get; private set; }
        public CampaignModel CampaignModel { get; private set; }
        public Multiplayer.MultiplayerContext MultiplayerContext { get; private set; }

        public ICampaignModelReadOnly CampaignModelReadOnly
        {
            get { return CampaignModel; }
        }

        protected override void Init()
        {
            var definitions = Resources.Load("Definitions") as TextAsset;
            // A missing resource gives empty definitions.
            DefinitionsModel = new DefinitionsModel(definitions == null ? null : JsonUtility.FromJson<DefinitionsData>(definitions.text));
            MultiplayerContext = new Multiplayer.MultiplayerContext();
            WeaponModel = new WeaponModel();
            HeroModel = new HeroModel();
            var campaignSessionModel = new CampaignSessionModel();
            _sessionModels.Add("campaign", campaignSessionModel);
            // The campaign model and the "campaign" entry share one session model, so data loaded
            // through GetSessionModel reaches CampaignModel at its next LoadSessionData.
            CampaignModel = new CampaignModel(campaignSessionModel);
        }

        public ISessionModel GetSessionModel(string modelId)
        {
            // An unknown id throws KeyNotFoundException.
            return _sessionModels[modelId];
        }
    }
}
