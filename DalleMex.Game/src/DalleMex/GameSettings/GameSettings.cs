/*
 * Build settings that JsonUtility reads from the GameSettings text resource. The loader can force
 * the environment, with Env.None meaning keep the file's value.
 */
using System;
using DalleMex.Libraries.Logging;
using UnityEngine;

namespace DalleMex.GameSettings
{
    public enum Env
    {
        /// <summary>
        /// Doubles as the loader's "no override" value, so it can never be forced onto loaded
        /// settings.
        /// </summary>
        None,
        Production
    }

    /// <summary>
    /// The build's switches and addresses, read from Resources/GameSettings.json.
    /// </summary>
    [Serializable]
    public class GameSettings
    {
        public string Version;
        public Env Environment;
        public bool Game;
        public bool OnlineGame;
        public bool Server;
        public bool Bot;
        public bool AnimationViewer;
        public bool EnabledUnityLogger;
        public string BackendUrl;
        public string ErrorLogUrl;
        public LogLevel ErrorLogLevel;
        public string AppFlyerKey;
        public string GCMProjectNumber;
        public string ApplicationIdentifier;
    }

    public static class GameSettingsLoader
    {
        /// <summary>
        /// Env.None keeps the environment that the file names.
        /// </summary>
        public static GameSettings Load(Env env)
        {
            var asset = (TextAsset)Resources.Load("GameSettings");
            // Fields missing from the json keep their defaults: null strings, false flags and the
            // first enum values.
            GameSettings settings = JsonUtility.FromJson<GameSettings>(asset.text);
            if (env != Env.None)
            {
                settings.Environment = env;
            }
            return settings;
        }
    }
}
