/*
 * Wraps the PlayFab client API for a Unity game: it logs the device in, keeps the player's PlayFab
 * ID and display name in fields and in PlayerPrefs, and reads or writes leaderboards, level
 * scores, saved progress, title data and account links. Login picks a device-ID call by platform,
 * and its callbacks run LoginComplete or LoginFailed before the caller's own callback. Most other
 * public methods first check PlayFabClientAPI.IsClientLoggedIn; if the client is not logged in,
 * they call Login with a lambda that re-enters the same method after a successful login. Results
 * come back through callbacks, because every PlayFab call here is asynchronous.
 */
using System;
using System.Collections.Generic;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

public class PlayfabManager : Singleton<PlayfabManager>
{
    /// <summary>
    /// Filled from the login reply; the leaderboard readers compare each entry's PlayerId with it
    /// to find the player's own row.
    /// </summary>
    public string playfabId;

    /// <summary>
    /// Kept in step with the "playerName" PlayerPrefs key; loaded in Awake, then overwritten by
    /// login, by leaderboard reads and by a successful UpdateName.
    /// </summary>
    public string playerName;

    /// <summary>
    /// Set to LoggingIn when a login request is sent, then to LoggedIn or LoggingInFailed by the
    /// login callbacks.
    /// </summary>
    private Status status;

    /// <summary>
    /// Caps both the request size and the copy loop in the two leaderboard readers, so a longer
    /// reply is cut to this many rows.
    /// </summary>
    public int maxLeaderboardEntries = 20;

    /// <summary>
    /// One statistic name serves both for reading the crowns board and for submitting crowns.
    /// </summary>
    public string crownsLeaderboardName = "crowns";

    /// <summary>
    /// Becomes true only when the login reply carries an account email; a device login on an
    /// account with no email leaves it false.
    /// </summary>
    public bool loggedIn;

    /// <summary>
    /// Both are filled from account info at login only when an email is present, so otherwise they
    /// stay empty.
    /// </summary>
    public string email = "";
    public string username = "";

    public enum Status
    {
        LoggingIn,
        LoggedIn,
        LoggingInFailed
    }

    public void Awake()
    {
        // Gives the UI a name before any login finishes; on first launch the value is "noName".
        playerName = PlayerPrefs.GetString("playerName", "noName");
        // Keeps this object across scene loads, so the cached IDs and login state persist.
        DontDestroyOnLoad(this);
    }

    /// <summary>
    /// Sends one login request chosen by platform: Android and iOS use their device-ID logins, and
    /// every other platform, the editor included, uses a custom ID. Either callback may be null,
    /// and the re-entry calls elsewhere in this class pass null for error.
    /// </summary>
    public void Login(Action<LoginResult> result, Action<PlayFabError> error)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            LoginWithDeviceAndroid(result, error);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            LoginWithDeviceIos(result, error);
        }
        else
        {
            LoginInEditor(result, error);
        }

        // Set after the request is sent; the reply arrives later through the callbacks, which
        // overwrite it.
        status = Status.LoggingIn;
    }

    private void LoginWithPlayfabId()
    {
        new LoginWithPlayFabRequest();
    }

    private void LoginInEditor(Action<LoginResult> result, Action<PlayFabError> error)
    {
        // The device identifier is used as a custom ID, and CreateAccount makes PlayFab create an
        // account when none matches, so a first launch needs no sign-up.
        LoginWithCustomIDRequest login = new LoginWithCustomIDRequest();
        login.CustomId = SystemInfo.deviceUniqueIdentifier;
        login.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        // Asks for account info and profile in the same reply, so LoginComplete can read the
        // email, username and display name without another call.
        login.InfoRequestParameters.GetUserAccountInfo = true;
        login.InfoRequestParameters.GetPlayerProfile = true;
        login.CreateAccount = true;

        PlayFabClientAPI.LoginWithCustomID(login,
            r =>
            {
                // The bookkeeping runs before the caller's callback, so callers already see
                // playfabId and playerName set.
                LoginComplete(r);
                result?.Invoke(r);
            },
            er =>
            {
                LoginFailed(er);
                error?.Invoke(er);
            });
    }

    private void LoginWithDeviceIos(Action<LoginResult> result, Action<PlayFabError> error)
    {
        // Same flow as LoginInEditor, but through PlayFab's iOS device-ID login.
        LoginWithIOSDeviceIDRequest login = new LoginWithIOSDeviceIDRequest();
        login.DeviceId = SystemInfo.deviceUniqueIdentifier;
        login.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        login.InfoRequestParameters.GetUserAccountInfo = true;
        login.InfoRequestParameters.GetPlayerProfile = true;
        login.CreateAccount = true;

        PlayFabClientAPI.LoginWithIOSDeviceID(login,
            r =>
            {
                LoginComplete(r);
                result?.Invoke(r);
            },
            er =>
            {
                LoginFailed(er);
                error?.Invoke(er);
            });
    }

    private void LoginWithDeviceAndroid(Action<LoginResult> result, Action<PlayFabError> error)
    {
        // Same flow as LoginInEditor, but through PlayFab's Android device-ID login.
        LoginWithAndroidDeviceIDRequest login = new LoginWithAndroidDeviceIDRequest();
        login.AndroidDeviceId = SystemInfo.deviceUniqueIdentifier;
        login.InfoRequestParameters = new GetPlayerCombinedInfoRequestParams();
        login.InfoRequestParameters.GetUserAccountInfo = true;
        login.InfoRequestParameters.GetPlayerProfile = true;
        login.CreateAccount = true;

        PlayFabClientAPI.LoginWithAndroidDeviceID(login,
            r =>
            {
                LoginComplete(r);
                result?.Invoke(r);
            },
            er =>
            {
                LoginFailed(er);
                error?.Invoke(er);
            });
    }

    /// <summary>
    /// Copies identity from the login reply into the fields and PlayerPrefs, then marks the status
    /// LoggedIn.
    /// </summary>
    public void LoginComplete(LoginResult result)
    {
        playfabId = result.PlayFabId;

        if (result.NewlyCreated)
        {
            // UpdateName is asynchronous, so its reply sets playerName later, after the lines
            // below have already run.
            NewAccountCreated(result);
        }

        if (result.InfoResultPayload != null && result.InfoResultPayload.PlayerProfile != null)
        {
            // Takes the profile's display name whenever a profile is present, even when that name
            // is null.
            playerName = result.InfoResultPayload.PlayerProfile.DisplayName;
        }

        // Any missing link in this null-conditional chain skips the block.
        if (result.InfoResultPayload?.AccountInfo?.PrivateInfo?.Email != null)
        {
            loggedIn = true;
            email = result.InfoResultPayload.AccountInfo.PrivateInfo.Email;
            username = result.InfoResultPayload.AccountInfo.Username;
        }


        PlayerPrefs.SetString("playerName", playerName);
        PlayerPrefs.SetString("playfabId", playfabId);

        status = Status.LoggedIn;
    }

    public void LoginFailed(PlayFabError error)
    {
        // Callers learn of the failure only through their own error callback, which the login
        // wrappers call after this method.
        status = Status.LoggingInFailed;
        Invoke("LoginWithDevice", 30);
    }

    private void NewAccountCreated(LoginResult result)
    {
        // Uses the first three characters of the device identifier; UpdateName pads names shorter
        // than four with "user", so for example "a1b" becomes "usera1b".
        UpdateName(SystemInfo.deviceUniqueIdentifier.Substring(0, 3));
    }

    void Update()
    {
        // Pressing Q sends a new login with no callbacks.
        if (Input.GetKeyDown(KeyCode.Q))
        {
             Login(null, null);
        }
    }

    /// <summary>
    /// Reads up to maxLeaderboardEntries rows of the crowns board around the player and passes them
    /// to callback as LeaderboardEntryData.
    /// </summary>
    public void GetCrownsLeaderboard(Action<List<LeaderboardEntryData>> callback)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            // Logs in first, then re-enters with the same callback; because error is null, the
            // retry happens only after a successful login.
            Login(result => GetCrownsLeaderboard(callback), null);
            return;
        }

        GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
        request.MaxResultsCount = maxLeaderboardEntries;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = false;
        request.ProfileConstraints.ShowDisplayName = true;
        request.StatisticName = crownsLeaderboardName;

        // If the request fails, the error is logged and the callback still receives an empty list.
        PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
            result =>
            {
                // An empty reply is treated as the player not being on the board yet, so the
                // current crowns are submitted and the callback still gets an empty list.
                if (result.Leaderboard.Count == 0)
                {
                    SubmitCrowns();
                    callback(new List<LeaderboardEntryData>());
                    return;
                }

                List<LeaderboardEntryData> entries = new List<LeaderboardEntryData>();
                for (int i = 0; (i < result.Leaderboard.Count && i < maxLeaderboardEntries); i++)
                {
                    LeaderboardEntryData entry = new LeaderboardEntryData();
                    // PlayFab positions start at 0, so first place shows as 1.
                    entry.position = result.Leaderboard[i].Position + 1;
                    entry.playerName = result.Leaderboard[i].DisplayName;
                    entry.score = result.Leaderboard[i].StatValue;
                    // A PlayerId that matches playfabId marks the player's own row.
                    entry.self = (result.Leaderboard[i].Profile.PlayerId == playfabId);
                    if (entry.self)
                    {
                        // The server's name for the player's own row replaces the cached one, so
                        // the local copy stays in step with the server.
                        playerName = result.Leaderboard[i].DisplayName;
                        PlayerPrefs.SetString("playerName", playerName);
                    }

                    entries.Add(entry);
                }

                callback(entries);
            },
            error => { Debug.Log(error.ToString()); callback(new List<LeaderboardEntryData>()); });
    }

    public void SubmitCrowns()
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => SubmitCrowns(), null);
            return;
        }

        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
        StatisticUpdate stat = new StatisticUpdate();
        stat.StatisticName = crownsLeaderboardName;
        // Crowns are read from the save data and cast to int, because PlayFab statistic values are
        // int.
        stat.Value = (int) GlobalManager.Instance.gameSaveData.crowns;
        request.Statistics = new List<StatisticUpdate>();
        request.Statistics.Add(stat);

        PlayFabClientAPI.UpdatePlayerStatistics(request,
            result => { Debug.Log("succes"); },
            error => { Debug.LogError(error.GenerateErrorReport()); });
    }

    /// <summary>
    /// Trims or pads the name to a length of 4 to 20 characters before sending it, and caches it
    /// only after the server accepts it.
    /// </summary>
    public void UpdateName(string newName)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => UpdateName(newName), null);
            return;
        }

        UpdateUserTitleDisplayNameRequest request = new UpdateUserTitleDisplayNameRequest();

        // For example, a 25-character name keeps its first 20 characters, and "ab" becomes
        // "userab"; an empty name becomes "user".
        if (newName.Length > 20)
        {
            newName = newName.Substring(0, 20);
        }
        else if (newName.Length < 4)
        {
            newName = "user" + newName;
        }

        request.DisplayName = newName;

        PlayFabClientAPI.UpdateUserTitleDisplayName(request,
            result =>
            {
                // The name is stored locally only on success, so a rejected name leaves the old
                // one in place.
                playerName = newName;
                PlayerPrefs.SetString("playerName", playerName);
            }
            , error => { Debug.Log(error.ToString()); });
    }

    /// <summary>
    /// Writes the score to a statistic named by levelId, so each level has its own board.
    /// </summary>
    public void SubmitLevelScore(string levelId, int score)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => SubmitLevelScore(levelId, score), null);
            return;
        }

        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest();
        StatisticUpdate stat = new StatisticUpdate();
        stat.StatisticName = levelId;
        stat.Value = score;
        request.Statistics = new List<StatisticUpdate>();
        request.Statistics.Add(stat);

        PlayFabClientAPI.UpdatePlayerStatistics(request,
            result => { },
            error => { Debug.LogError(error.GenerateErrorReport()); });
    }

    /// <summary>
    /// Passes callback the player's one-based rank on the level board, not the score: it asks for a
    /// single entry around the player and reports that entry's Position + 1.
    /// </summary>
    public void GetLevelScore(string levelId, Action<int> callback)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => GetLevelScore(levelId, callback), null);
            return;
        }

        GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
        request.MaxResultsCount = 1;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = false;
        request.ProfileConstraints.ShowDisplayName = true;
        request.StatisticName = levelId;

        PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
            result =>
            {
                if (result.Leaderboard.Count == 0)
                {
                    // When there is no row, a score of 1 is submitted so the player appears on the
                    // board, and callback is not called at all.
                    SubmitLevelScore(levelId, 1);
                    return;
                }


                callback(result.Leaderboard[0].Position + 1);
            },
            error => Debug.Log(error.ToString()));
    }

    /// <summary>
    /// Same shape as GetCrownsLeaderboard, but reads the level's statistic; an empty board adds the
    /// player with a score of 1.
    /// </summary>
    public void GetLevelLeaderboard(string levelId, Action<List<LeaderboardEntryData>> callback)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => GetLevelLeaderboard(levelId, callback), null);
            return;
        }


        GetLeaderboardAroundPlayerRequest request = new GetLeaderboardAroundPlayerRequest();
        request.MaxResultsCount = maxLeaderboardEntries;
        request.ProfileConstraints = new PlayerProfileViewConstraints();
        request.ProfileConstraints.ShowAvatarUrl = false;
        request.ProfileConstraints.ShowDisplayName = true;
        request.StatisticName = levelId;

        PlayFabClientAPI.GetLeaderboardAroundPlayer(request,
            result =>
            {
                if (result.Leaderboard.Count == 0)
                {
                    // Adds the player to the board with a score of 1, yet still returns an empty
                    // list for this call.
                    SubmitLevelScore(levelId, 1);
                    callback(new List<LeaderboardEntryData>());
                    return;
                }


                List<LeaderboardEntryData> entries = new List<LeaderboardEntryData>();
                for (int i = 0; (i < result.Leaderboard.Count && i < maxLeaderboardEntries); i++)
                {
                    LeaderboardEntryData entry = new LeaderboardEntryData();
                    entry.position = result.Leaderboard[i].Position + 1;
                    entry.playerName = result.Leaderboard[i].DisplayName;
                    entry.score = result.Leaderboard[i].StatValue;
                    entry.self = (result.Leaderboard[i].Profile.PlayerId == playfabId);
                    if (entry.self)
                    {
                        playerName = result.Leaderboard[i].DisplayName;
                        PlayerPrefs.SetString("playerName", playerName);
                    }

                    entries.Add(entry);
                }

                callback(entries);
            },
            error => { Debug.Log(error.ToString()); callback(new List<LeaderboardEntryData>()); });
    }

    /// <summary>
    /// Stores the JSON under "playerData" in the player's user data with Public permission.
    /// </summary>
    public void SavePlayerProgress(string json)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => SavePlayerProgress(json), null);
            return;
        }

        UpdateUserDataRequest request = new UpdateUserDataRequest()
        {
            Data = new Dictionary<string, string>()
            {
                {"playerData", json}
            },
            Permission = UserDataPermission.Public
        };

        PlayFabClientAPI.UpdateUserData(request,
            r => { PlayerPrefs.SetString("dataVersion", r.DataVersion.ToString()); },
            DebugError);
    }

    /// <summary>
    /// Downloads "playerData" into the "gameSave" PlayerPrefs key, then calls callback after both
    /// success and error.
    /// </summary>
    public void GetPlayerProgress(Action callback)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => GetPlayerProgress(callback), null);
            return;
        }

        GetUserDataRequest request = new GetUserDataRequest()
        {
            Keys = new List<string>()
            {
                "playerData"
            }
        };

        if (PlayerPrefs.HasKey("dataVersion"))
        {
            string dataVersion = PlayerPrefs.GetString("dataVersion");
            // With IfChangedFromDataVersion set, PlayFab returns data only when the stored version
            // is newer than the one from the last upload, so an unchanged save is not downloaded
            // and "gameSave" is left as it is.
            request.IfChangedFromDataVersion = uint.Parse(dataVersion);
        }

        PlayFabClientAPI.GetUserData(request,
            result =>
            {
                GetUserDataSuccess(result);
                callback();
            },
            error =>
            {
                // The game goes on with the local save.
                DebugError(error);
                callback();
            });
    }

    public void GetUserDataSuccess(PlayFab.ClientModels.GetUserDataResult r)
    {
        // Data can be null or lack the key when nothing has changed since the sent version; in
        // that case the local save is kept.
        if (r.Data != null)
        {
            if (r.Data.ContainsKey("playerData"))
            {
                PlayerPrefs.SetString("gameSave", r.Data["playerData"].Value);
            }
        }
    }

    /// <summary>
    /// Unlike Login, this passes the callbacks straight to PlayFab, so LoginComplete does not run
    /// and the fields here stay unchanged. It also requests user data in the reply.
    /// </summary>
    public void LoginWithEmail(string email, string password, Action<LoginResult> result = null,
        Action<PlayFabError> error = null)
    {
        LoginWithEmailAddressRequest request = new LoginWithEmailAddressRequest
        {
            Email = email,
            Password = password,
            InfoRequestParameters = new GetPlayerCombinedInfoRequestParams()
            {
                GetUserAccountInfo = true,
                GetPlayerProfile = true,
                GetUserData = true,
            },
            TitleId = PlayFabSettings.TitleId,
        };
        PlayFabClientAPI.LoginWithEmailAddress(request, result, error);
    }

    /// <summary>
    /// Adds a username, email and password to the account that is logged in now, which
    /// LoginWithEmail can then sign in to.
    /// </summary>
    public void RegisterPlayfabAccount(string username, string mail, string password, Action<AddUsernamePasswordResult> success = null, Action<PlayFabError> er= null)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => RegisterPlayfabAccount(username, mail, password, success,er), null);
            return;
        }
        
        AddUsernamePasswordRequest request = new AddUsernamePasswordRequest()
        {
            Email = mail,
            Password = password,
            Username = username
        };
        PlayFabClientAPI.AddUsernamePassword(request, success, er);
    }

    public void SuccessRegister(RegisterPlayFabUserResult r)
    {
    }

    /// <summary>
    /// Shared error handler for the save, load and link calls; it logs the details followed by the
    /// message.
    /// </summary>
    public void DebugError(PlayFabError er)
    {
        Debug.Log(er.ErrorDetails + er.ErrorMessage);
    }

    //DeviceBinding Linkek
    private void LinkiOSDevice()
    {
        // ForceLink lets PlayFab move this device ID to the current account even if another
        // account already holds it.
        LinkIOSDeviceIDRequest request = new LinkIOSDeviceIDRequest()
        {
            DeviceId = SystemInfo.deviceUniqueIdentifier,
            ForceLink = true
        };
        PlayFabClientAPI.LinkIOSDeviceID(request, LinkiOSSuccess, DebugError);
    }

    private void LinkAndroidDevice()
    {
        LinkAndroidDeviceIDRequest request = new LinkAndroidDeviceIDRequest()
        {
            AndroidDeviceId = SystemInfo.deviceUniqueIdentifier,
            ForceLink = true
        };
        PlayFabClientAPI.LinkAndroidDeviceID(request, LinkAndroidSuccess, DebugError);
    }

    public void LinkiOSSuccess(LinkIOSDeviceIDResult result)
    {
        Debug.Log(result.ToString());
    }

    public void LinkAndroidSuccess(LinkAndroidDeviceIDResult result)
    {
        Debug.Log(result.ToString());
    }

    private void LinkCustomId()
    {
        LinkCustomIDRequest request = new LinkCustomIDRequest()
        {
            CustomId = SystemInfo.deviceUniqueIdentifier,
            ForceLink = true
        };
        PlayFabClientAPI.LinkCustomID(request, LinkCustomSuccess, DebugError);
    }

    public void LinkCustomSuccess(LinkCustomIDResult r)
    {
        // Logs the request that was sent, not the data in the result.
        Debug.Log(r.Request.ToString());
    }

    /// <summary>
    /// Links this device's identifier to the account that is logged in now, using the same ID type
    /// that Login uses on this platform, so later device logins reach that account.
    /// </summary>
    public void LinkCurrent()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            LinkAndroidDevice();
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            LinkiOSDevice();
        }
        else
        {
            LinkCustomId();
        }
    }

    /// <summary>
    /// Requests only the "shop" title-data key, and the callbacks go straight to PlayFab.
    /// </summary>
    public void GetTitleData(Action<GetTitleDataResult> succes = null, Action<PlayFabError> er = null)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(result => GetTitleData(succes,er), null);
            return;
        }
        
        GetTitleDataRequest request = new GetTitleDataRequest()
        {
            Keys = new List<string>()
            {
                "shop"
            }
        };
        PlayFabClientAPI.GetTitleData(request,succes,er);
        
    }

    /// <summary>
    /// Runs the server-side CloudScript function "GetFreeRubies" with no arguments and passes the
    /// result through unchanged.
    /// </summary>
    public void GetFreeRubies(Action<ExecuteCloudScriptResult> result = null, Action<PlayFabError> er = null)
    {
        if (!PlayFabClientAPI.IsClientLoggedIn())
        {
            Login(s => GetFreeRubies(result, er), null);
            return;
        }
        PlayFabClientAPI.ExecuteCloudScript(new ExecuteCloudScriptRequest()
        {
            FunctionName = "GetFreeRubies",
        }, result, er);
    }
}
