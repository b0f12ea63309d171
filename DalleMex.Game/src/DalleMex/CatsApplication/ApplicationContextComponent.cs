/*
 * Starts the application from the engine's lifecycle. Awake keeps this object and a new Root
 * object alive across scene loads, puts a coroutine host on Root, and builds the application: the
 * main context, then the game context, then the all-added call on the main context, then the
 * start-up flow. Update ticks the application every frame, and pause changes go to the main
 * context. Restart disposes both contexts and repeats that build on the same component, so Root
 * and its coroutine host survive it.
 */
using UnityEngine;

namespace DalleMex.CatsApplication
{
    /// <summary>
    /// The component the engine starts: it creates the application with its contexts and runs the
    /// start-up flow, then ticks the application every frame.
    /// </summary>
    public class ApplicationContextComponent : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. The static Restart reaches the live component through it, so Restart needs
        /// Awake to have run first.
        /// </summary>
        private static ApplicationContextComponent _instance;

        private CatsApplication _application;
        private MainContext _mainContext;

        public static CoroutineMonoBehaviour RootBehaviour { get; private set; }

        private void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
            var root = new GameObject("Root");
            DontDestroyOnLoad(root);
            RootBehaviour = root.AddComponent<CoroutineMonoBehaviour>();
            StartApplication();
        }

        private void StartApplication()
        {
            _application = new CatsApplication();
            _mainContext = _application.AddContext<MainContext>();
            _application.AddContext<Game.GameContext>();
            _mainContext.OnAllContextsAdded();
            new ApplicationFlow(_mainContext).Start();
        }

        /// <summary>
        /// Disposes the contexts and starts the application again.
        /// </summary>
        public static void Restart()
        {
            _instance._application.DisposeContext<MainContext>();
            _instance._application.DisposeContext<Game.GameContext>();
            _instance.StartApplication();
        }

        private void Update()
        {
            _application.TickUpdate();
        }

        private void OnApplicationPause(bool isPaused)
        {
            _mainContext.OnApplicationPause(isPaused);
        }
    }

    public static class ApplicationRestart
    {
        public static void Restart()
        {
            Log.Debug("Restarting the application");
            ApplicationContextComponent.Restart();
        }
    }
}
