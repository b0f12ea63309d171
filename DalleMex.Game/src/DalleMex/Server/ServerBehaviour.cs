/*
 * Runs the game as a calculation server. It reads one input, from the command line or from the
 * TestInput asset in the editor, and builds an offline campaign calculator from it. The calculator
 * is then stepped a few times per frame, and the result is printed to the console before the
 * application quits. The input may be the literal "test", a path ending in .txt or .json whose
 * contents are read and handled again, or the JSON itself. Any logged error or exception quits the
 * application.
 */
using System;
using System.IO;
using DalleMex.Common;
using DalleMex.Game;
using DalleMex.Presentation;
using TMPro;
using UnityEngine;
using Application = UnityEngine.Application;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

namespace DalleMex.Server
{
    public class ServerBehaviour : PixelUnityBehavior<GameContext>
    {
        /// <summary>
        /// Calculator steps per frame. For example, a run needing 25 steps finishes on the third
        /// frame.
        /// </summary>
        private const int StagesPerUpdate = 10;
        
        public TextMeshProUGUI Text;
        public TextAsset TestInput;
        
        private ServerLogger _logger;
        private ServerInputProcessor _inputProcessor;
        private FightUtils _fightUtils;
        private IServerFightCalculator _calculator;
        private DateTime _startTime;

        private void Awake()
        {
            Init();
            // Subscribed before the input is handled, so a failure while parsing or calculating
            // ends the process.
            Application.logMessageReceived += ApplicationOnLogMessageReceived;
            string serverInputString = GetCommandLineInput();
            _startTime = DateTime.UtcNow;
            // Input handling is deferred by 0.01 seconds through DelayedCall instead of running
            // inside Awake.
            DelayedCall.To(() => {HandleInputString(serverInputString);}, 0.01f);
        }

        private void ApplicationOnLogMessageReceived(string condition, string stacktrace, LogType type)
        {
            if (type == LogType.Error || type == LogType.Exception)
            {
                Application.Quit();
            }
        }

        private void Init()
        {
            _logger = new ServerLogger();
            _logger.AddScreenText(Text);
            _fightUtils = new FightUtils(Context);
        }

        private string GetCommandLineInput()
        {
            string[] commandLineArgs = Environment.GetCommandLineArgs();
            // In a build, the first argument after the executable path is the input. Running
            // without arguments throws here.
            return Application.isEditor ? TestInput.text : commandLineArgs[1];
        }

        private void HandleInputString(string serverInputString)
        {
            if (string.IsNullOrEmpty(serverInputString))
            {
                _logger.Log("Wrong input: " + serverInputString);
                return;
            }

            if (serverInputString == "test")
            {
                _logger.Log("test ok");
            }
            else if (serverInputString.EndsWith(".txt") || serverInputString.EndsWith(".json"))
            {
                // The file contents go through HandleInputString again, so file text that is
                // itself such a path is followed in turn.
                serverInputString = File.ReadAllText(serverInputString);
                HandleInputString(serverInputString);
            }
            else
            {
                IServerInput serverInput = JsonUtility.FromJson<OfflineProgressServerInput>(serverInputString);
                
                ProcessInput(serverInput);
            }
        }

        private void ProcessInput(IServerInput serverInput)
        {
            // The processor fills the game models while it is being constructed, so the calculator
            // is configured only after the data is loaded.
            _inputProcessor = new ServerInputProcessor(serverInput, _logger, Context);
            _calculator = _inputProcessor.GetFightCalculator();
            _calculator.SetLogger(_logger);
            _calculator.SetGameContext(Context);
            _calculator.Calculate();
        }

        private void Update()
        {
            // Does nothing until ProcessInput has set a calculator.
            if (_calculator != null && !_calculator.IsFinished)
            {
                for (int i = 0; i < StagesPerUpdate; i++)
                {
                    _calculator.Update();

                    // Stepping stops as soon as the calculator reports finished, and the outer
                    // check then skips the later frames while IsFinished holds.
                    if (_calculator.IsFinished)
                    {
                        Finish();
                        break;
                    }
                }
            }
        }

        private void Finish()
        {
            string result = _calculator.GetResult();
            // The result is wrapped in hash-mark banners, which set it apart from other console
            // output.
            Console.WriteLine("###################"+ result + "###################");
            Application.Quit();
        }
    }
}
