namespace DalleMex.Common
{
    /// <summary>
    /// A module of the application with its own event aggregator; Init runs once the application
    /// is injected.
    /// </summary>
    public abstract class ModuleContext
    {
        protected ModuleContext()
        {
            EventAggregator = new EventAggregator();
        }

        public EventAggregator EventAggregator { get; private set; }

        protected CommonApplication CommonApplication { get; private set; }

        public void Inject(CommonApplication application)
        {
            CommonApplication = application;
            Init();
        }

        protected abstract void Init();

        public virtual void Dispose()
        {
        }
    }

    public abstract class ModuleContext<T> : ModuleContext where T : CommonApplication
    {
    }
}
