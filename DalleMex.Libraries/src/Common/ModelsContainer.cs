/*
 * Sorts a context's models by role into three lists, one per call: Init runs the initializables,
 * Tick the tickables and Dispose the disposables. Each call loops over a snapshot, so models may
 * add or remove entries meanwhile, and the change counts from the next pass.
 */
using System;
using System.Collections.Generic;

namespace DalleMex.Common
{
    /// <summary>
    /// Holds the models that are initialised, ticked and disposed with their context; models tick
    /// once they are initialised.
    /// </summary>
    public class ModelsContainer
    {
        private readonly List<ITickable> _tickables = new List<ITickable>();
        private readonly List<IInitializable> _initializables = new List<IInitializable>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();
        /// <summary>
        /// Set before any init call and never reset, so ticking continues after Dispose.
        /// </summary>
        private bool _initialized;

        public void AddTickable(ITickable tickable)
        {
            _tickables.Add(tickable);
        }

        public void RemoveTickable(ITickable tickable)
        {
            // Removes only the first occurrence, so a tickable added twice keeps ticking once per
            // pass.
            _tickables.Remove(tickable);
        }

        public void AddInitializable(IInitializable initializable)
        {
            _initializables.Add(initializable);
        }

        public void AddDisposable(IDisposable disposable)
        {
            _disposables.Add(disposable);
        }

        public void Init()
        {
            _initialized = true;
            foreach (IInitializable initializable in _initializables.ToArray())
            {
                initializable.Init();
            }
        }

        /// <summary>
        /// A tickable may remove itself while it ticks.
        /// </summary>
        public void Tick()
        {
            if (!_initialized)
            {
                return;
            }
            foreach (ITickable tickable in _tickables.ToArray())
            {
                tickable.Tick();
            }
        }

        public void Dispose()
        {
            foreach (IDisposable disposable in _disposables.ToArray())
            {
                // Disposes in the order added and keeps the list, so a second Dispose disposes
                // them all again.
                disposable.Dispose();
            }
        }
    }
}
