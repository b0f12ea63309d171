/*
 * Sends each command input to the command registered for its exact runtime type, so a subclass of
 * a registered input type is not matched. When a network processor has been injected, a non-null
 * result is passed on to it together with the input.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Common
{
    public abstract class CommandProcessor
    {
        protected INetworkCommandProcessor _networkCommandProcessor;

        public abstract void Process(ICommandInputData inputData, bool sendAsap = false);

        public void InjectNetworkProcessor(INetworkCommandProcessor networkCommandProcessor)
        {
            _networkCommandProcessor = networkCommandProcessor;
        }
    }

    public class CommandProcessor<T> : CommandProcessor where T : ModuleContext
    {
        private readonly T _context;
        private Dictionary<Type, ICommand<T>> _commandMap;

        public CommandProcessor(T context)
        {
            _context = context;
            _commandMap = new Dictionary<Type, ICommand<T>>();
        }

        /// <summary>
        /// Registering the same input type again replaces the earlier command instance.
        /// </summary>
        public void AddCommand<D, C>() where D : ICommandInputData where C : ICommand<T>, new()
        {
            _commandMap[typeof(D)] = new C();
        }

        public override void Process(ICommandInputData inputData, bool sendAsap = false)
        {
            Type type = inputData.GetType();

            if (_commandMap.ContainsKey(type))
            {
                ICommandOutputData outputData = _commandMap[type].Execute(_context, inputData);
                if (_networkCommandProcessor != null)
                {
                    if (outputData != null)
                    {
                        _networkCommandProcessor.Process(inputData, outputData, sendAsap);
                    }
                    else
                    {
                        // This log is reached only when a network processor is set; without one, a
                        // null result passes silently.
                        Log.Debug("Execute command failed : " + type);
                    }
                }
            }
            else
            {
                Log.Warning("Unknown command: " + type);
            }
        }
    }
}
