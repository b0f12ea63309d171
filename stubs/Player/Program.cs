// Stand-in for the Unity player: loads the build's settings (UNITY_DATA_PATH names the build's data
// folder), builds the first scene's objects that the build needs, and runs frames until
// Application.Quit(). As in a player binary, the first command-line argument is the server's input.
using System;
using DalleMex.CatsApplication;
using DalleMex.GameSettings;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace DalleMex.Player
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            Start();
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                Application.Quit();
            };
            EngineLoop.Run();
        }

        /// <summary>
        /// Builds the first scene: the application component and the AppsFlyer callbacks, then the
        /// server behaviour for the server build or the splash with its two canvas groups.
        /// </summary>
        public static void Start()
        {
            GameSettings.GameSettings settings = GameSettingsLoader.Load(Env.None);
            SceneManager.CreateScene(settings.Server ? "ServerScene" : "SplashScene");
            new GameObject("ApplicationContextComponent").AddComponent<ApplicationContextComponent>();
            new GameObject("AppsFlyerTrackerCallbacks").AddComponent<AppsFlyerTrackerCallbacks>();
            if (settings.Server)
            {
                new GameObject("Server").AddComponent<Server.ServerBehaviour>();
            }
            else
            {
                var splash = new GameObject("Splash").AddComponent<SplashBehaviour>();
                splash.splashCanvasGroup = new GameObject("Logo").AddComponent<CanvasGroup>();
                splash.preloaderCanvasGroup = new GameObject("Preloader").AddComponent<CanvasGroup>();
                splash.splashCanvasGroup.transform.SetParent(splash.transform);
                splash.preloaderCanvasGroup.transform.SetParent(splash.transform);
            }
        }
    }
}
