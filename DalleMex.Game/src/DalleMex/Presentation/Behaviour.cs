using DalleMex.Common;
using DalleMex.Game;

namespace DalleMex.Presentation
{
    /// <summary>
    /// A behaviour on the game context: once it starts with the context there, OnGameContextReady
    /// and then RegisterEvents; UnregisterEvents when it is destroyed.
    /// </summary>
    public abstract class Behaviour : PixelUnityBehavior<GameContext>
    {
        protected EventAggregator EventAggregator
        {
            get { return Context.EventAggregator; }
        }

        private void Start()
        {
            OnGameContextReady();
            RegisterEvents();
        }

        public virtual void OnGameContextReady()
        {
        }

        protected virtual void RegisterEvents()
        {
        }

        protected virtual void UnregisterEvents()
        {
        }

        protected virtual void OnDestroy()
        {
            UnregisterEvents();
        }
    }
}
