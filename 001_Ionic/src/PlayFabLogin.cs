/*
 * Signs the player into PlayFab with the current Facebook access token. It then keeps the PlayFab
 * display name and avatar in step with the Facebook profile. It also moves a saved player-data
 * JSON string and a per-level wave statistic to and from PlayFab. The upload, download and score
 * methods each return early unless the client is logged in, so Login must succeed first. A new
 * account copies the Facebook name and avatar and submits the score, while a returning account
 * only refreshes the name if it changed. Upload and download share one status panel found through
 * UIReferences, and HideSavingText hides it two seconds after each result.
 */
using System.Collections.Generic;
using System.Timers;
using Facebook.Unity;
using PlayFab;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PlayFabLogin : MonoBehaviour
{
	public string playerId;

	public UnityEvent OnLogin;

	public void Start()
	{
		// Login calls the client API, so the title ID has to be set here before Login runs.
		PlayFabSettings.TitleId = "YOUR_TITLE_ID";
	}

	public void Login()
	{
		// If Facebook is not initialized or logged in, or there is no token, nothing happens: no
		// error is logged and OnLogin is not raised.
		if (FB.IsInitialized && FB.IsLoggedIn)
		{
			AccessToken currentAccessToken = AccessToken.CurrentAccessToken;

			if (currentAccessToken != null)
			{
				// With CreateAccount set, an unknown Facebook account gets a new PlayFab account,
				// and the result reports it through NewlyCreated.
				var request = new LoginWithFacebookRequest
				{
					AccessToken = currentAccessToken.TokenString,
					CreateAccount = true,
				};

				PlayFabClientAPI.LoginWithFacebook(request, OnLoginSuccess, OnLoginFailure);
			}
		}
	}

	private void OnLoginSuccess(LoginResult result)
	{
		var refs = FindObjectOfType<UIReferences>();
		refs.cloudSaveButton.SetActive(true);

		playerId = result.PlayFabId;
		// Only new accounts get the full name and avatar copy and a first score submission;
		// existing accounts just compare names.
		if (result.NewlyCreated)
		{
			UpdateDisplayName();
			SaveScore();
		}
		else
		{
			GetPlayerProfileRequest profileRequest = new GetPlayerProfileRequest();
			profileRequest.PlayFabId = result.PlayFabId;

			// The failure callback is null, so a failed profile fetch is dropped without a log.
			PlayFabClientAPI.GetPlayerProfile(profileRequest, (r) =>
			{
				CheckAndUpdate(r.PlayerProfile.DisplayName);
			}, null);
		}

		// This is raised right away, before the name, avatar, profile or score requests above have
		// finished.
		OnLogin.Invoke();
	}

	/// <summary>
	/// Fetches the Facebook name and pushes it only when it differs from the PlayFab name, with
	/// none of the length adjustment UpdateDisplayName applies.
	/// </summary>
	private void CheckAndUpdate(string current)
	{
		FB.API("me?fields=name", HttpMethod.GET, r =>
		{
			if (string.IsNullOrEmpty(r.Error))
			{
				string name = r.ResultDictionary["name"] as string;

				if (name != current)
				{
					var req = new UpdateUserTitleDisplayNameRequest();
					req.DisplayName = name;
					PlayFabClientAPI.UpdateUserTitleDisplayName(req, null, null);
				}
			}
		});
	}

	private void UpdateDisplayName()
	{
		FB.API("me?fields=name,picture", HttpMethod.GET, r =>
		{
			if (string.IsNullOrEmpty(r.Error))
			{
				string name = r.ResultDictionary["name"] as string;
				// The avatar URL sits nested under picture, then data, then url in the Graph
				// response.
				string avatarUrl = (((r.ResultDictionary["picture"] as Dictionary<string, object>)["data"] as Dictionary<string, object>)["url"] as string);

				if (!string.IsNullOrEmpty(name))
				{
					var req = new UpdateUserTitleDisplayNameRequest();

					// Names over 25 characters are cut to their first 24, and names under 4 get a
					// "user" prefix, so "Al" becomes "userAl".
					if (name.Length > 25)
					{
						name = name.Substring(0, 24);
					}
					else if (name.Length < 4)
					{
						name = "user" + name;
					}

					req.DisplayName = name;
					PlayFabClientAPI.UpdateUserTitleDisplayName(req, null, null);
				}

				if (!string.IsNullOrEmpty(avatarUrl))
				{
					var req = new UpdateAvatarUrlRequest();
					req.ImageUrl = avatarUrl;
					PlayFabClientAPI.UpdateAvatarUrl(req, null, null);
				}
			}
		});
	}

	private void OnLoginFailure(PlayFabError error)
	{
		Debug.LogError(error.GenerateErrorReport());
	}

	public void UploadPlayerData()
	{
		if (!PlayFabClientAPI.IsClientLoggedIn())
		{
			return;
		}

		var refs = FindObjectOfType<UIReferences>();

		// Saving locally first makes the uploaded JSON match the current in-memory state.
		PlayerData.Instance.Save();

		// With public permission, other players can read the uploaded data.
		var request = new UpdateUserDataRequest
		{
			Data = new Dictionary<string, string>()
			{
				{"playerData", PlayerData.Instance.GetPlayerDataJson()}
			},
			Permission = UserDataPermission.Public,
		};

		refs.cloudSaveWorking.SetActive(true);
		refs.cloudSavingText.text = "Saving...";

		PlayFabClientAPI.UpdateUserData(request, r =>
		{
			refs.cloudSavingText.text = "Saving complete!";
			refs.saveResult.color = Color.green;
			refs.saveResult.text = "V";
			// Invoke calls the method by its name string, so renaming HideSavingText silently
			// stops the panel from hiding.
			Invoke("HideSavingText", 2f);
		}, error =>
		{
			refs.cloudSavingText.text = "Saving failed!";
			refs.saveResult.color = Color.red;
			refs.saveResult.text = string.Empty;
			Invoke("HideSavingText", 2f);
		});
	}

	private void HideSavingText()
	{
		var refs = FindObjectOfType<UIReferences>();
		refs.cloudSaveWorking.SetActive(false);
	}

	public void DownloadPlayerData()
	{
		if (!PlayFabClientAPI.IsClientLoggedIn())
		{
			return;
		}
		var request = new GetUserDataRequest()
		{
			Keys = new List<string> { "playerData" }
		};
		var refs = FindObjectOfType<UIReferences>();

		refs.cloudSaveWorking.SetActive(true);
		refs.cloudSavingText.text = "Restoring...";

		PlayFabClientAPI.GetUserData(request, r =>
		{
			// A player who never uploaded has no "playerData" key, so there is nothing to restore.
			if (r.Data == null || !r.Data.ContainsKey("playerData"))
			{
				refs.cloudSavingText.text = "Restoring failed!";
				Invoke("HideSavingText", 2f);
				return;
			}
			Debug.Log(r.Data["playerData"].Value.ToString());
			PlayerData.Instance.LoadPlayerDataFromJson(r.Data["playerData"].Value.ToString());

			// Skills reload from the restored data first, then the managers reinitialize so the UI
			// and tap damage reflect it.
			FindObjectOfType<SkillsController>().skills.ForEach(sc => sc.Load());

			var gameManager = FindObjectOfType<GameManager>();
			var globalManager = FindObjectOfType<GlobalManager>();
			var tapManager = FindObjectOfType<TapManager>();

			gameManager.Init();
			globalManager.GoToSettings();
			tapManager.UpdateTapData();
			tapManager.UpdateDamage();

			Invoke("HideSavingText", 2f);

		}, error =>
		{
			refs.cloudSavingText.text = "Restoring failed!";
			Invoke("HideSavingText", 2f);
		});
	}

	public void SaveScore()
	{
		if (!PlayFabClientAPI.IsClientLoggedIn())
		{
			return;
		}
		// One result is requested around the player, and entry 0 is then treated as the player's
		// own stored value for this level's statistic.
		var request = new GetLeaderboardAroundPlayerRequest
		{
			MaxResultsCount = 1,
			ProfileConstraints = new PlayerProfileViewConstraints()
			{
				ShowAvatarUrl = true,
				ShowDisplayName = true
			},
			StatisticName = PlayerData.Instance.LevelName
		};
		PlayFabClientAPI.GetLeaderboardAroundPlayer(request, result =>
		{
			// The score is written only if no entry exists or the current wave is higher: a stored
			// 12 with a current wave of 15 updates, and a stored 15 with a current wave of 12 does
			// nothing.
			if(result.Leaderboard.Count == 0 || result.Leaderboard[0].StatValue < PlayerData.Instance.WaveLevel)
			{
				var updateRequest = new UpdatePlayerStatisticsRequest()
				{					
					Statistics = new List<StatisticUpdate>()
					{
						new StatisticUpdate()
						{
							// The statistic name is the level name, so each level has its own
							// leaderboard.
							StatisticName = PlayerData.Instance.LevelName,
							Value = (int)PlayerData.Instance.WaveLevel
						}
					}
				};
				PlayFabClientAPI.UpdatePlayerStatistics(updateRequest, (updateResult) => {
					Debug.Log("succes");
				}, (error) => {
					Debug.LogError(error.GenerateErrorReport());
				});
			}
			
		}, error => Debug.Log(error));
	}
}
