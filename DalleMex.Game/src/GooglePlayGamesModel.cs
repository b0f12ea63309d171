/*
 * Signs the player into Google Play Games and stores the resulting ID token. Start configures the
 * platform to request an ID token, activates it and tries a silent sign-in; a silent failure or a
 * missing token retries interactively, and an interactive success without a token polls for it up
 * to ten times, half a second apart, before DoGoogleLogin saves it and triggers
 * GoogleLoginProcessedEvent. The constructor subscribes to login and logout aggregator events, and
 * Dispose removes those subscriptions.
 */
using System;
using System.Collections;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.Multiplayer;
using DalleMex.CatsApplication;
using DalleMex.Common;
using UnityEngine;
using Debug = UnityEngine.Debug;

public class GooglePlayGamesModel : IGooglePlayGamesModel, IDisposable
{
	#region Fields 

	private readonly EventAggregator _eventAggregator;
	private readonly GoogleTokenStorage _googleTokenStorage;
	private readonly ILoginTokenStorage _loginTokenStorage;
	private readonly ICoroutineStarter _coroutineStarter;

	#endregion

	#region Properties

	#endregion

	#region Constructors

	public GooglePlayGamesModel
	(
		EventAggregator eventAggregator,
		GoogleTokenStorage googleTokenStorage,
		ILoginTokenStorage loginTokenStorage,
		ICoroutineStarter coroutineStarter
	)
	{
		_eventAggregator = eventAggregator;
		// These subscriptions are released only by Dispose.
		_eventAggregator.Register<GPGSLoginEvent>(OnGPGSLoginHandler);
		_eventAggregator.Register<GPGSLogoutEvent>(OnGPGSLogoutHandler);
		_googleTokenStorage = googleTokenStorage;
		_loginTokenStorage = loginTokenStorage;
		_coroutineStarter = coroutineStarter;
	}

	#endregion

	#region Methods	

	#region Public

	public void Dispose
	( )
	{
		_eventAggregator.Unregister<GPGSLoginEvent>(OnGPGSLoginHandler);
		_eventAggregator.Unregister<GPGSLogoutEvent>(OnGPGSLogoutHandler);
	}
	
	public void Start()
	{
		Log.Debug("GooglePlayGamesModel: Start");
		PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
			.RequestServerAuthCode(false)
			.RequestIdToken()
			.Build();
				
		PlayGamesPlatform.DebugLogEnabled = true;
		// The ID-token configuration is installed before Activate and before the first
		// Authenticate call in DoAuth.
		PlayGamesPlatform.InitializeInstance(config);
		PlayGamesPlatform.Activate();
		
		DoAuth(true);
	}

	private void DoAuth(bool silent)
	{
		Log.Debug("GOOGLE start authenticate silent?=" + silent);
		PlayGamesPlatform.Instance.Authenticate((success, error) =>
		{
			AuthCallback(success, error, silent);
		}, silent);
	}

	private void AuthCallback(bool success, string error, bool silent)
	{
		Log.Debug("GOOGLE Authenticate success=" + success + ", error=" + error + ", silent=" + silent);
		
		if (success == false)
		{
			if (silent == true)
			{
				// The retry passes silent false, and the non-silent branches never call DoAuth, so
				// there is at most one retry.
				DoAuth(false);//try login again
			}
			else
			{
				Log.Warning("Failed google login");
			}
			return;
		}
		
		// The cast throws InvalidCastException if Social.localUser is not a PlayGamesLocalUser.
		string token = ((PlayGamesLocalUser)Social.localUser).GetIdToken();
		if (string.IsNullOrEmpty(token) == true)
		{
			if (silent == true)
			{
				DoAuth(false);//try login again
			}
			else
			{
				// An interactive sign-in can succeed before the token is ready, so the coroutine
				// waits for it.
				_coroutineStarter.StartCoroutine(WaitForTokens(DoGoogleLogin));
			}
			return;
		}
		_googleTokenStorage.SaveGoogleToken(token);
		// Success is true here, since failures returned above.
		_eventAggregator.Trigger(new GoogleLoginProcessedEvent(){Success = success});
	}

	private void DoGoogleLogin()
	{
		string token = ((PlayGamesLocalUser)Social.localUser).GetIdToken();
		if (string.IsNullOrEmpty(token) == true)
		{
			// Reached when polling ended without a token; no GoogleLoginProcessedEvent is
			// triggered in that case.
			Log.Warning("Very sad no token");
			return;
		}
		_googleTokenStorage.SaveGoogleToken(token);
			
		_eventAggregator.Trigger(new GoogleLoginProcessedEvent(){Success = true});
	}

	public void SignIn()
	{
		// SignIn toggles: it authenticates a user who is not signed in and signs out one who is.
		if (PlayGamesPlatform.Instance.localUser.authenticated == false)
		{
			PlayGamesPlatform.Instance.Authenticate(SignInCallback);
		}
		else
		{
			PlayGamesPlatform.Instance.SignOut();
		}
	}

	// Handle sign-in result
	private void SignInCallback(bool success, string message)
	{
		// The result is only logged; no token is saved and no event is triggered.
		Debug.Log("GooglePlayGamesModel: SignInCallback = " + message);
	}

	/// <summary>
	/// Returns an empty string when the cast or GetIdToken throws; the catch handles every
	/// exception, not only a failed cast.
	/// </summary>
	private string GetPlayerIdToken()
	{
		PlayGamesLocalUser googleUser = null;
		try
		{
			googleUser = (PlayGamesLocalUser)Social.localUser;
			return googleUser.GetIdToken();
		}
		catch
		{
			Log.Warning("Social.localUser nie je typu PlayGamesLocalUser");
		}
		
		return string.Empty;
	}

	// Sending request for player stats
	public void GetPlayerStats()
	{
		((PlayGamesLocalUser)Social.localUser).GetStats((rc, stats) =>
		{
			// Logs only when rc is zero or negative and the stats carry a days-since-last-played
			// value.
			if (rc <= 0 && stats.HasDaysSinceLastPlayed())
			{
				Log.Debug("GooglePlayGamesModel: It has been " + stats.DaysSinceLastPlayed + " days");
			}
		});
	}

	public void SignOut()
	{
		PlayGamesPlatform.Instance.SignOut();
	}
	
	private void OnMatch(TurnBasedMatch match, bool shouldAutoLaunch)
	{
	}

	private void OnInvitation(Invitation invitation, bool shouldAutoAccept)
	{
	}

	#endregion

	#region Private

	#region EventHandlers

    private void OnGPGSLoginHandler(GPGSLoginEvent evt)
	{
	}

	private void OnGPGSLogoutHandler(GPGSLogoutEvent evt)
	{
		// Logout events sign the user out, while login events are received but ignored.
		SignOut();
	}

	#endregion

	/// <summary>
	/// Example: a token found on the third check (i = 2) comes after two 0.5 s waits, about one
	/// second; if none appears, ten waits take about five seconds before the callback runs.
	/// </summary>
	private IEnumerator WaitForTokens(Action callback)
	{
		for (var i = 0; i < 10; ++i)
		{
			var token = ((PlayGamesLocalUser)Social.localUser).GetIdToken();
			if (string.IsNullOrEmpty(token))
			{
				Log.Debug("No token yet. Retry=" + i);
				yield return new WaitForSeconds(.5f);
			}
			else
			{
				Log.Debug("Finally we got token.");
				break;
			}
		}

		// The callback runs whether or not a token arrived, so it has to check the token itself,
		// as DoGoogleLogin does.
		callback();
	}
	

	#endregion

	#endregion
}
