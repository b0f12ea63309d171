/*
 * Decides whether coming back from the background restarts the application. A pause longer than
 * three minutes calls ApplicationRestart.Restart, unless a NoRestartRequestedEvent arrived just
 * before the pause. Every resume publishes ApplicationUnpausedEvent with the time spent away.
 * OnApplicationPaused must run before OnApplicationResumed, because the resume measures from the
 * stored pause time.
 */
using System;
using DalleMex.Common;

namespace DalleMex.CatsApplication
{
    public partial class ApplicationPauseModel
    {
        public struct ApplicationUnpausedEvent : IEvent
        {
            public TimeSpan Duration;
        }
        
        private DateTime _pauseTime;
        private DateTime _noRestartRequestedTime;
        private readonly EventAggregator _eventAggregator;
        private bool _restartOnResume;

        public ApplicationPauseModel(EventAggregator eventAggregator)
        {
            _restartOnResume = true;
            _eventAggregator = eventAggregator;
            _eventAggregator.Register<NoRestartRequestedEvent>(OnNoRestartRequested, HandlerPriority.Highest, false);
        }

        private void OnNoRestartRequested(NoRestartRequestedEvent evt)
        {
            _restartOnResume = false;
            _noRestartRequestedTime = DateTime.UtcNow;
        }
        
        public void OnApplicationPaused()
        {
            _pauseTime = DateTime.UtcNow;
            
            if (!_restartOnResume)
            {
                var timeSinceRequest = _pauseTime - _noRestartRequestedTime;
                // The opt-out only holds if the pause starts within five seconds of the request: a
                // request at 10 s and a pause at 16 s gives 6 s, so restarts apply again.
                if (timeSinceRequest.TotalSeconds > 5)
                    _restartOnResume = true;
            }
        }

        public void OnApplicationResumed()
        {
            var timeSincePause = DateTime.UtcNow - _pauseTime;
            _eventAggregator.Trigger(new ApplicationUnpausedEvent
            {
                Duration = timeSincePause
            });
            
            if (_restartOnResume)
            {
                if (timeSincePause.TotalMinutes > 3)
                    ApplicationRestart.Restart();
            }
            else
            {
                // An opt-out is used up by a single resume, whether or not that pause was long.
                _restartOnResume = true;
            }
        }
    }
}
