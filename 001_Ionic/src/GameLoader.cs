/*
 * Runs the loading screen: Start logs in through PlayfabManager, a successful login loads player
 * progress, and only then is the WorldMap scene loaded in the background. While the login waits, a
 * slow placeholder tween moves the bar; once loading starts, tweens that follow the real load
 * progress take over.
 */
using DG.Tweening;
using PlayFab.ClientModels;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DoozyUI;

public class GameLoader : MonoBehaviour {

	public TextMeshProUGUI loadText;
	public Image progressFill;
	AsyncOperation loadWorldMap;
	public TextMeshProUGUI debugText;

	public UIElement loginFailed;

	private int tweenId;
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Login ();
		debugText.text = "loading cannons";
	}

	public void Login ()
	{
		Singleton<PlayfabManager>.Instance.Login (LoginComplete, LoginFailed);

		progressFill.fillAmount = 0;
		loadText.text = "0%";
		// The bar fills over 60 seconds so it creeps forward while the network calls are pending;
		// calling Login again restarts it from zero.
		tweenId = DOTween.To (() => progressFill.fillAmount, x => {progressFill.fillAmount = x ; loadText.text = ((int)(x * 100)).ToString() + "%"; }, 1, 60).intId;
	}

	IEnumerator LoadingWorldProgress ()
	{
		yield return new WaitForSeconds(1f);
		loadWorldMap = SceneManager.LoadSceneAsync ("WorldMap");
		// With activation held back, Unity stops reporting progress at 0.9 and isDone stays false,
		// so the 0.9 check below is what ends the loop.
		loadWorldMap.allowSceneActivation = false;
		while (!loadWorldMap.isDone)
		{
			if(loadWorldMap.progress > progressFill.fillAmount)
			{
				DOTween.Kill (tweenId);
				tweenId = DOTween.To (() => progressFill.fillAmount, x => { progressFill.fillAmount = x; loadText.text = ((int)(x * 100)).ToString() + "%"; }, loadWorldMap.progress, 1).intId;
			}

			if (loadWorldMap.progress >= 0.5f) {
				debugText.text = "spawning creeps";
			}
			if (loadWorldMap.progress >= 0.7f) {
				debugText.text = "generating coins";
			}

			if (loadWorldMap.progress >= 0.9f)
			{
				DOTween.Kill (tweenId);
				// The scene is shown only after the bar has tweened to 100%.
				DOTween.To (() => progressFill.fillAmount, x => { progressFill.fillAmount = x; loadText.text = ((int)(x * 100)).ToString() + "%"; }, 1, 0.5f).OnComplete (() => loadWorldMap.allowSceneActivation = true);
				break;
			}
			yield return null;
		}
	}

	public void LoginComplete (LoginResult result)
	{
		Singleton<PlayfabManager>.Instance.GetPlayerProgress (LoadProgressComplete);

	}

	public void LoadProgressComplete ()
	{
		StartCoroutine ("LoadingWorldProgress");
	}

	public void LoginFailed (PlayFab.PlayFabError error)
	{
		loginFailed.Show (false);

		DOTween.Kill (tweenId);
	}

	public void Quit ()
	{
		Application.Quit ();
	}
}
