/*
 * Reports a successful Google login without contacting any service: Start schedules Authenticate
 * with a 1.0f delay through DelayedCall, and Authenticate triggers a GoogleLoginProcessedEvent
 * with Success set to true.
 */
using DalleMex.Common;
using UnityEngine;
using DG.Tweening;

public class GooglePlayGamesDummyModel : IGooglePlayGamesModel
{
    private EventAggregator _eventAggregator;
    
    public GooglePlayGamesDummyModel(EventAggregator eventAggregator)
    {
        _eventAggregator = eventAggregator;
    }

    public void Start()
    {
        Log.Debug("GooglePlayGamesDummyModel: Start");
        DelayedCall.To(Authenticate, 1.0f);
    }
    
    private void Authenticate()
    {
        if (_eventAggregator == null)
            return;
        Log.Debug("GooglePlayGamesDummyModel: Authenticate");
        _eventAggregator.Trigger(new GoogleLoginProcessedEvent { Success = true });
    }
    
    public void Dispose()
    {
        // A delayed Authenticate that fires after Dispose finds no aggregator and does nothing.
        _eventAggregator = null;
    }
}
