/*
 * Builds and owns the application-wide services: settings, local store, session, token storage,
 * backend, and the tracking and platform models. Init creates them in dependency order and chooses
 * real or dummy versions from the GameSettings flags. OnAllContextsAdded then loads stored models
 * and sets engine options. StartModels runs only after StartMainAndGameContextRequestedEvent. Each
 * frame, TickUpdate advances the backend and the model container, and OnApplicationPause passes
 * pause changes to FacebookModel and ApplicationPauseModel. Dispose releases the parsers and
 * models and both event subscriptions.
 */
using System.Threading;
using DalleMex.Common;
using DalleMex.GameSettings;
using DalleMex.Libraries.Backend;
using DalleMex.Libraries.Logging;
using DalleMex.Libraries.Logging.Writers;
using UnityEngine;

namespace DalleMex.CatsApplication
{
    public class MainContext : ModuleContext<CatsApplication>, IUnityUpdateContext
    {
        private Stats Stats;
        public ModelsContainer ModelsContainer { get; private set; }
        public GameSettings.GameSettings GameSettings { get; private set; }
        public ILocalStore LocalStore { get; private set; }
        public InitialDataParser InitialDataParser { get; private set; }
        public GoogleTokenStorage GoogleTokenStorage { get; private set; }
        public IGooglePlayGamesModel GooglePlayGamesModel { get; private set; }
        private AppModelsParser _appModelsParser;
        private ModelsStore _appModelsStore;
        public DefinitionStorage DefinitionStorage { get; private set; }
        public DefinitionStorage TablesStorage { get; private set; }
        public ICoroutineStarter CoroutineStarter { get; private set; }
        public ISession Session { get; private set; }
        public IBackendFacade Backend { get; private set; }
        public IModelsDeviceStore AppModelsDeviceStore { get; private set; }
        public PaymentsModel PaymentsModel { get; private set; }
        public IAppsFlyerModel AppsFlyerModel { get; private set; }
        public ILoginTokenStorage LoginTokenStorage { get; private set; }
        public TrackingModel TrackingModel { get; private set; }
        public AppLogsModel AppLogsModel { get; private set; }

        private PlayerProfileModel PlayerProfileModel;
        private IFacebookModel FacebookModel;
        private LoadTimeEventSender LoadTimeEventSender;
        private CapabilitiesModel CapabilitiesModel;
        private AdvertisingIdTracker AdvertisingIdTracker;
        private ApplicationPauseModel _applicationPauseModel;
        public MainContext()
        {
            PixelModel<MainContext>.Inject(this);
        }

        protected override void Init()
        {
            // Settings are loaded first, because every later choice between real and dummy
            // services reads them.
            GameSettings = GameSettingsLoader.Load(Env.None);
            if (!GameSettings.EnabledUnityLogger)
                Log.Logger.RemoveWriter(Log.Logger.DefaultUnityWriter);

            this.ModelsContainer = new ModelsContainer();
            // The plain parser serializes saves and feeds AppModelsParser and TrackingModel. The
            // polymorph parser reads saved JSON and serves InitialDataParser and BackendFacade.
            IJsonParser jsonParser = new DotNetJsonParser();
            IJsonParser jsonPolymorphParser = new JsonParserPolymorph();
            // Outside game mode the store is a DummyLocalStore, whose save methods do nothing.
            if (GameSettings.Game)
            {
                LocalStore = new LocalStore(jsonParser, jsonPolymorphParser);
                Session = new Session(LocalStore);
            }
            else
            {
                LocalStore = new DummyLocalStore();
                Session = new DummySession();
            }
            // Session.Init runs before anything reads the session, since the token storages,
            // backend and models below all take it.
            Session.Init();
            GoogleTokenStorage = new GoogleTokenStorage(Session);
            // The map pairs PlayerProfileEnvelope.Name with its type and is handed to
            // InitialDataParser.
            var initialMap = new System.Collections.Generic.Dictionary<object, System.Type>();
            initialMap.Add(PlayerProfileEnvelope.Name, typeof(PlayerProfileEnvelope));

            this.InitialDataParser = new InitialDataParser(jsonPolymorphParser);
            this.InitialDataParser.AddMap(initialMap);

            this._appModelsStore = new ModelsStore();
            _appModelsParser = new AppModelsParser(EventAggregator, this._appModelsStore, this.InitialDataParser, jsonParser);

            // Because && binds tighter than ||, the test reads: (Game and OnlineGame) or Server or
            // Bot or AnimationViewer. Only when all of that is false is a real
            // AppModelsDeviceStore built.
            if (GameSettings.Game && GameSettings.OnlineGame ||
                GameSettings.Server || GameSettings.Bot || GameSettings.AnimationViewer)
                AppModelsDeviceStore = new DummyDeviceStore();
            else
            {
                // Registers PlayerProfileEnvelope.Name, the same key given to InitialDataParser
                // above.
                AppModelsDeviceStore = new AppModelsDeviceStore(LocalStore, _appModelsParser);
                (AppModelsDeviceStore as AppModelsDeviceStore).RegisterAppModel(PlayerProfileEnvelope.Name);
            }

            DefinitionStorage = new DefinitionStorage();
            TablesStorage = new DefinitionStorage();

            var root = ApplicationContextComponent.RootBehaviour.transform;
            // The stats overlay and the GC monitor exist only outside Production. Both are
            // parented under the root behaviour's transform and receive the event aggregator.
            if (GameSettings.Environment != Env.Production)
            {
                var statsPrefab = Resources.Load("Stats") as GameObject;
                var statsGo = Object.Instantiate(statsPrefab, root);
                statsGo.name = "Stats";
                Stats = statsGo.GetComponent<Stats>();
                Stats.Init(EventAggregator, this);
                var gcMonitorGO = new GameObject("GCMonitor");
                gcMonitorGO.transform.SetParent(root);
                gcMonitorGO.AddComponent<GCMonitor>();
                var gcMonitor = gcMonitorGO.GetComponent<GCMonitor>();
                gcMonitor.Init(EventAggregator);
            }

            // The root behaviour also serves as the coroutine starter for the request factory and
            // GooglePlayGamesModel.
            CoroutineStarter = ApplicationContextComponent.RootBehaviour;
            this.LoginTokenStorage = new LoginTokenStorage(Session);
            this.LoginTokenStorage.Init();

            // Online builds use BackendFacade, which gets a device id storage and the login token
            // storage. Otherwise DummyBackend answers at once from the session.
            if (GameSettings.OnlineGame)
            {
                IDeviceIdStorage deviceIdStorage = new DeviceIdStorage(Session);
                deviceIdStorage.Init();
                IRequestFactory requestFactory = new RequestFactory(CoroutineStarter);
                Backend = new BackendFacade(deviceIdStorage, LoginTokenStorage, requestFactory, jsonPolymorphParser, jsonPolymorphParser);
                (Backend as BackendFacade).COMMANDS_COLLECTION_SIZE = 50;
            }
            else
            {
                Backend = new DummyBackend(Session);
            }

            // The pause model registers for NoRestartRequestedEvent in its constructor, so it must
            // exist before anything raises that event.
            _applicationPauseModel = new ApplicationPauseModel(EventAggregator);
            
            PlayerProfileModel = new PlayerProfileModel();
            PlayerProfileModel.Init(_appModelsStore, Session);
            PaymentsModel = new PaymentsModel();
            // TrackingModel is built before CapabilitiesModel, LoadTimeEventSender,
            // AdvertisingIdTracker and AppsFlyerModel, which all receive it.
            TrackingModel = new TrackingModel(Session, Backend, jsonParser);
            AppLogsModel = new AppLogsModel(Session, Backend, GameSettings);
            CapabilitiesModel = new CapabilitiesModel(TrackingModel);
            LoadTimeEventSender = new LoadTimeEventSender(CapabilitiesModel, TrackingModel, ModelsContainer);
            AdvertisingIdTracker = new AdvertisingIdTracker(TrackingModel);
            AppsFlyerModel = new AppsFlyerModel(TrackingModel);
            
            FacebookModel = new FacebookModel(_appModelsStore, AppModelsDeviceStore);
            GooglePlayGamesModel = new GooglePlayGamesModel(EventAggregator, GoogleTokenStorage, LoginTokenStorage, CoroutineStarter);

            // Both handlers are one-shot and run at highest priority, so StartModels runs once, on
            // the first start request.
            EventAggregator.RegisterOnce<ApplicationFlow.StartMainAndGameContextRequestedEvent>(OnCanStartMainAndGameContext, HandlerPriority.Highest);
            EventAggregator.RegisterOnce<ApplicationFlow.StartIdObtainedEvent>(OnStartIdObtained, HandlerPriority.Highest);
        }

        private void OnStartIdObtained(ApplicationFlow.StartIdObtainedEvent evt)
        {
            // Stats stays null in Production, where no overlay was created, so the start id is
            // ignored there.
            if (Stats == null)
                return;
            Stats.OnStartIdObtained(evt);
        }

        /// <summary>
        /// Must come after Init, since it uses AppModelsDeviceStore and FacebookModel, which Init
        /// creates.
        /// </summary>
        public void OnAllContextsAdded()
        {
            Log.Debug("Initializing MainContext: init models from local store");
            AppModelsDeviceStore.LoadFromLocalStore();
            // Only the current thread's culture becomes en-US, which sets number and date
            // formatting for code running on this thread.
            Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en-US");
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
            Application.targetFrameRate = 30;
            Application.runInBackground = false;
            QualitySettings.vSyncCount = 1;
            QualitySettings.antiAliasing = 0;
            FacebookModel.InitSDK();
        }

        private void OnCanStartMainAndGameContext(ApplicationFlow.StartMainAndGameContextRequestedEvent evt)
        {
            StartModels();
        }

        private void StartModels()
        {
            // PlayerProfileModel starts in every mode, while the AppsFlyer, capabilities and
            // advertising-id models start only in game mode; ModelsContainer.Init runs after all
            // of them.
            PlayerProfileModel.Start();
            if (GameSettings.Game)
            {
                AppsFlyerModel.Start();
                CapabilitiesModel.Start();
                AdvertisingIdTracker.Start();
            }
            ModelsContainer.Init();
        }

        public void TickUpdate()
        {
            // The backend receives the frame's Time.deltaTime; DummyBackend's Update does nothing
            // with it.
            Backend.Update(Time.deltaTime);
            ModelsContainer.Tick();
        }

        public override void Dispose()
        {
            _appModelsParser.Dispose();
            InitialDataParser.Dispose();
            ModelsContainer.Dispose();
            AppsFlyerModel.Dispose();
            GooglePlayGamesModel.Dispose();
            AppLogsModel.Dispose();
            // Unregistering here covers the case where a one-shot handler never fired.
            EventAggregator.Unregister<ApplicationFlow.StartMainAndGameContextRequestedEvent>(OnCanStartMainAndGameContext);
            EventAggregator.Unregister<ApplicationFlow.StartIdObtainedEvent>(OnStartIdObtained);
        }

        public void OnApplicationPause(bool isPaused)
        {
            // FacebookModel hears every pause change before the pause model records the time or
            // may restart the app.
            FacebookModel.OnApplicationPause(isPaused);
            
            if (isPaused)
                _applicationPauseModel.OnApplicationPaused();
            else
                _applicationPauseModel.OnApplicationResumed();
        }
    }
}
