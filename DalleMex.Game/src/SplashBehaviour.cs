/*
 * Plays the splash sequence while the preloader scene loads in the background, and switches over
 * only when both are done. The logo fades in, stays, then fades out, after which the preloader
 * canvas fades in. Meanwhile the preloader scene loads additively with its activation held back.
 * Once both finish, activation is allowed; on completion the preloader becomes the active scene
 * and the splash scene is unloaded.
 */
using DG.Tweening;
using DalleMex.CatsApplication;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SplashBehaviour : MonoBehaviour
{
	private const string SPLASH_SCENE_NAME = "SplashScene";
	private const string PRELOADER_SCENE_NAME = "PreloaderScene";

	private const float LOGO_FADE_IN_TIME = 0.5f;
	private const float LOGO_STAY_TIME = 0.2f;
	private const float LOGO_FADE_OUT_TIME = 0.3f;
	private const float SPLASH_FADE_IN_TIME = 0.3f;

	public CanvasGroup splashCanvasGroup;
	public CanvasGroup preloaderCanvasGroup;

	private AsyncOperation nextSceneLoading;
	private bool splashFinished;
	private bool loadingFinished;
	private bool unloadCalled;

	private void Start()
	{
		LoadTimeTracker.StartCounting(LoadAction.Splash, LoadStep.ShowSplash, false);
		LoadTimeTracker.StopCounting(LoadStep.ShowSplash);

		LoadTimeTracker.StartCounting(LoadAction.Splash, LoadStep.ShowPreloader, false);
		DOTween.Init(useSafeMode: false, logBehaviour: LogBehaviour.ErrorsOnly);

		splashCanvasGroup.alpha = 0;
		preloaderCanvasGroup.alpha = 0;
		nextSceneLoading = SceneManager.LoadSceneAsync(PRELOADER_SCENE_NAME, LoadSceneMode.Additive);
		// With activation off, Unity holds the async load at progress 0.9, which is why Update
		// treats 0.9 as loaded.
		nextSceneLoading.allowSceneActivation = false;

		splashCanvasGroup.DOFade(1, LOGO_FADE_IN_TIME).SetEase(Ease.OutExpo).OnComplete(() =>
		{
			// SetDelay keeps the logo at full opacity for LOGO_STAY_TIME before it fades. The
			// whole sequence takes 0.5 + 0.2 + 0.3 + 0.3 = 1.3 seconds before splashFinished is
			// set.
			splashCanvasGroup.DOFade(0, LOGO_FADE_OUT_TIME).SetEase(Ease.OutExpo).SetDelay(LOGO_STAY_TIME).OnComplete(() =>
			{
				preloaderCanvasGroup.DOFade(1, SPLASH_FADE_IN_TIME).SetEase(Ease.OutExpo).OnComplete(() =>
				{
					splashFinished = true;
				});
			});
		});
	}

	private void Update()
	{
		if (nextSceneLoading.progress >= 0.9f)
		{
			loadingFinished = true;
		}

		if (loadingFinished && splashFinished && !unloadCalled)
		{
			nextSceneLoading.allowSceneActivation = true;
			nextSceneLoading.completed += UnloadSplashScene;
			// Makes sure activation and the completed handler are set up only once, even though
			// Update keeps running.
			unloadCalled = true;
		}
	}

	private void UnloadSplashScene(AsyncOperation asyncOperation)
	{
		// Detaches the handler so that it runs only for this load.
		nextSceneLoading.completed -= UnloadSplashScene;

		var scene = SceneManager.GetSceneByName(PRELOADER_SCENE_NAME);
		// SetActiveScene is called only on a scene that is valid and already loaded.
		if (scene.IsValid() && scene.isLoaded)
		{
			SceneManager.SetActiveScene(scene);
		}

		SceneManager.UnloadSceneAsync(SPLASH_SCENE_NAME);
	}
	
	private void OnDestroy()
	{
	}
}
