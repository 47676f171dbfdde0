// Stand-in for the PlayFab Unity SDK (PlayFab, PlayFab.ClientModels, PlayFab.Json): a game server kept in a file beside the
// PlayerPrefs file; callbacks arrive on a later frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab.Json
{
    // The namespace is imported by PlayFabSharedApi.cs; nothing in it is used.
    internal static class JsonNamespace
    {
    }
}

namespace PlayFab
{
    public interface ITransportPlugin
    {
    }

    public interface IPlayFabPlugin
    {
    }

    public static class PlayFabSettings
    {
        /// <summary>
        /// TitleId is never read in this stub, so calls go ahead without it; the SDK refuses client
        /// calls until a title id is set.
        /// </summary>
        public static string TitleId;
    }

    public class PlayFabError
    {
        internal string apiEndpoint;
        /// <summary>
        /// No error code or HTTP status is carried here, unlike the SDK's PlayFabError, which has
        /// both, so callers of this stub can tell failures apart only by ErrorMessage.
        /// </summary>
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(apiEndpoint).Append(": ").Append(ErrorMessage);
            if (ErrorDetails != null)
            {
                foreach (KeyValuePair<string, List<string>> detail in ErrorDetails)
                {
                    sb.Append('\n').Append(detail.Key).Append(": ").Append(string.Join(", ", detail.Value));
                }
            }
            return sb.ToString();
        }

        public override string ToString()
        {
            return GenerateErrorReport();
        }
    }

    // The server the client talks to: accounts, user data, statistics and display names, and the device ids linked to
    // them, kept in server.json in the data folder. Host-facing: Load() reads the file back, as a server keeps its
    // accounts between runs; Reset() forgets everything, the file included; freeRubies is a grant the GetFreeRubies
    // cloud script hands out once.
    public static class PlayFabStandInServer
    {
        internal class Account
        {
            public string playFabId;
            public string displayName;
            public string username;
            public string email;
            public string password;
            public uint dataVersion;
            public Dictionary<string, string> userData = new Dictionary<string, string>();
            public Dictionary<string, int> statistics = new Dictionary<string, int>();
        }

        private class Saved
        {
            public List<Account> accounts;
            public Dictionary<string, string> customIds;
            public Dictionary<string, string> androidIds;
            public Dictionary<string, string> iosIds;
        }

        public static long freeRubies;

        internal static readonly List<Account> accounts = new List<Account>();
        internal static readonly Dictionary<string, Account> customIds = new Dictionary<string, Account>();
        internal static readonly Dictionary<string, Account> androidIds = new Dictionary<string, Account>();
        internal static readonly Dictionary<string, Account> iosIds = new Dictionary<string, Account>();
        internal static Account session;
        private static readonly System.Random random = new System.Random();

        private static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };

        private static string FilePath
        {
            get { return Path.Combine(Application.DataDir, "server.json"); }
        }

        public static void Reset()
        {
            Clear();
            File.Delete(FilePath);
            freeRubies = 0;
        }

        public static void Load()
        {
            Clear();
            if (!File.Exists(FilePath))
            {
                return;
            }
            Saved saved = JsonSerializer.Deserialize<Saved>(File.ReadAllText(FilePath), json);
            accounts.AddRange(saved.accounts);
            Restore(customIds, saved.customIds);
            Restore(androidIds, saved.androidIds);
            Restore(iosIds, saved.iosIds);
        }

        internal static void Save()
        {
            Saved saved = new Saved { accounts = accounts, customIds = Ids(customIds), androidIds = Ids(androidIds), iosIds = Ids(iosIds) };
            File.WriteAllText(FilePath, JsonSerializer.Serialize(saved, json));
        }

        private static void Clear()
        {
            accounts.Clear();
            customIds.Clear();
            androidIds.Clear();
            iosIds.Clear();
            session = null;
            PlayFabCallbackRunner.Clear();
        }

        // In the file a device id names its account by the account's PlayFab id.
        private static Dictionary<string, string> Ids(Dictionary<string, Account> ids)
        {
            return ids.ToDictionary(pair => pair.Key, pair => pair.Value.playFabId);
        }

        private static void Restore(Dictionary<string, Account> ids, Dictionary<string, string> saved)
        {
            foreach (KeyValuePair<string, string> pair in saved)
            {
                ids[pair.Key] = accounts.Find(a => a.playFabId == pair.Value);
            }
        }

        internal static Account CreateAccount()
        {
            byte[] bytes = new byte[8];
            string id;
            do
            {
                random.NextBytes(bytes);
                id = Convert.ToHexString(bytes);
            }
            while (accounts.Any(a => a.playFabId == id));
            Account account = new Account { playFabId = id };
            accounts.Add(account);
            return account;
        }
    }

    // Hidden runner that delivers the server's answers one frame or more after the call.
    internal class PlayFabCallbackRunner : MonoBehaviour
    {
        private struct Pending
        {
            public int frame;
            public Action action;
        }

        private static readonly Queue<Pending> queue = new Queue<Pending>();
        private static int frame;
        private static PlayFabCallbackRunner instance;

        internal static void Enqueue(Action action)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("PlayFabCallbackRunner");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<PlayFabCallbackRunner>();
            }
            queue.Enqueue(new Pending { frame = frame, action = action });
        }

        internal static void Clear()
        {
            queue.Clear();
        }

        private void Update()
        {
            while (queue.Count > 0 && queue.Peek().frame < frame)
            {
                Action action = queue.Dequeue().action;
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void LateUpdate()
        {
            frame++;
        }
    }

    public static class PlayFabClientAPI
    {
        private static void Answer<TResult>(Action<TResult> resultCallback, TResult result)
        {
            PlayFabCallbackRunner.Enqueue(() => resultCallback?.Invoke(result));
        }

        private static void Fail(Action<PlayFabError> errorCallback, string api, string message, string field = null)
        {
            PlayFabError error = new PlayFabError { apiEndpoint = "/Client/" + api, ErrorMessage = message };
            if (field != null)
            {
                error.ErrorDetails = new Dictionary<string, List<string>> { { field, new List<string> { message } } };
            }
            PlayFabCallbackRunner.Enqueue(() => errorCallback?.Invoke(error));
        }

        private static bool RequireLogin(Action<PlayFabError> errorCallback, string api)
        {
            if (PlayFabStandInServer.session != null)
            {
                return true;
            }
            Fail(errorCallback, api, "Must be logged in to call this method");
            return false;
        }

        public static bool IsClientLoggedIn()
        {
            return PlayFabStandInServer.session != null;
        }

        private static void LoginWithDevice(Dictionary<string, PlayFabStandInServer.Account> ids, string id, bool? createAccount,
            GetPlayerCombinedInfoRequestParams info, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, string api, string field)
        {
            if (string.IsNullOrEmpty(id))
            {
                Fail(errorCallback, api, "Invalid input parameters", field);
                return;
            }
            bool created = false;
            if (!ids.TryGetValue(id, out PlayFabStandInServer.Account account))
            {
                if (createAccount != true)
                {
                    Fail(errorCallback, api, "User not found");
                    return;
                }
                account = PlayFabStandInServer.CreateAccount();
                ids[id] = account;
                created = true;
                PlayFabStandInServer.Save();
            }
            SignIn(account, created, info, resultCallback);
        }

        private static void SignIn(PlayFabStandInServer.Account account, bool created, GetPlayerCombinedInfoRequestParams info,
            Action<LoginResult> resultCallback)
        {
            LoginResult result = new LoginResult { PlayFabId = account.playFabId, NewlyCreated = created };
            // GetUserData in the request parameters is ignored and the payload has no user data,
            // whereas PlayFab fills InfoResultPayload.UserData when it is asked for.
            if (info != null)
            {
                result.InfoResultPayload = new GetPlayerCombinedInfoResultPayload();
                if (info.GetUserAccountInfo)
                {
                    result.InfoResultPayload.AccountInfo = new UserAccountInfo
                    {
                        Username = account.username,
                        PrivateInfo = new UserPrivateAccountInfo { Email = account.email }
                    };
                }
                if (info.GetPlayerProfile)
                {
                    result.InfoResultPayload.PlayerProfile = Profile(account);
                }
            }
            PlayFabCallbackRunner.Enqueue(() =>
            {
                PlayFabStandInServer.session = account;
                resultCallback?.Invoke(result);
            });
        }

        private static PlayerProfileModel Profile(PlayFabStandInServer.Account account)
        {
            return new PlayerProfileModel { PlayerId = account.playFabId, DisplayName = account.displayName };
        }

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LoginWithDevice(PlayFabStandInServer.customIds, request.CustomId, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback, "LoginWithCustomID", "CustomId");
        }

        public static void LoginWithAndroidDeviceID(LoginWithAndroidDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LoginWithDevice(PlayFabStandInServer.androidIds, request.AndroidDeviceId, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback, "LoginWithAndroidDeviceID", "AndroidDeviceId");
        }

        public static void LoginWithIOSDeviceID(LoginWithIOSDeviceIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            LoginWithDevice(PlayFabStandInServer.iosIds, request.DeviceId, request.CreateAccount, request.InfoRequestParameters,
                resultCallback, errorCallback, "LoginWithIOSDeviceID", "DeviceId");
        }

        public static void LoginWithEmailAddress(LoginWithEmailAddressRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            PlayFabStandInServer.Account account = PlayFabStandInServer.accounts.Find(a =>
                a.email != null && string.Equals(a.email, request.Email, StringComparison.OrdinalIgnoreCase));
            if (account == null || account.password != request.Password)
            {
                Fail(errorCallback, "LoginWithEmailAddress", "Invalid email address or password");
                return;
            }
            SignIn(account, false, request.InfoRequestParameters, resultCallback);
        }

        public static void AddUsernamePassword(AddUsernamePasswordRequest request, Action<AddUsernamePasswordResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "AddUsernamePassword";
            if (!RequireLogin(errorCallback, api))
            {
                return;
            }
            PlayFabStandInServer.Account account = PlayFabStandInServer.session;
            if (request.Username == null || request.Username.Length < 3 || request.Username.Length > 20)
            {
                Fail(errorCallback, api, "Username must be between 3 and 20 characters", "Username");
                return;
            }
            if (request.Password == null || request.Password.Length < 6 || request.Password.Length > 100)
            {
                Fail(errorCallback, api, "Password must be between 6 and 100 characters", "Password");
                return;
            }
            if (request.Email == null || !request.Email.Contains('@'))
            {
                Fail(errorCallback, api, "Email address is not valid", "Email");
                return;
            }
            if (account.username != null)
            {
                Fail(errorCallback, api, "The account already has a username and password");
                return;
            }
            if (PlayFabStandInServer.accounts.Any(a => string.Equals(a.username, request.Username, StringComparison.OrdinalIgnoreCase)))
            {
                Fail(errorCallback, api, "Username not available", "Username");
                return;
            }
            if (PlayFabStandInServer.accounts.Any(a => string.Equals(a.email, request.Email, StringComparison.OrdinalIgnoreCase)))
            {
                Fail(errorCallback, api, "Email address not available", "Email");
                return;
            }
            account.username = request.Username;
            account.email = request.Email;
            account.password = request.Password;
            PlayFabStandInServer.Save();
            Answer(resultCallback, new AddUsernamePasswordResult());
        }

        private static bool Link(Dictionary<string, PlayFabStandInServer.Account> ids, string id, bool? forceLink,
            Action<PlayFabError> errorCallback, string api, string field)
        {
            if (!RequireLogin(errorCallback, api))
            {
                return false;
            }
            if (string.IsNullOrEmpty(id))
            {
                Fail(errorCallback, api, "Invalid input parameters", field);
                return false;
            }
            if (ids.TryGetValue(id, out PlayFabStandInServer.Account owner) && owner != PlayFabStandInServer.session && forceLink != true)
            {
                Fail(errorCallback, api, "The device is already linked to another account");
                return false;
            }
            ids[id] = PlayFabStandInServer.session;
            PlayFabStandInServer.Save();
            return true;
        }

        public static void LinkCustomID(LinkCustomIDRequest request, Action<LinkCustomIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (Link(PlayFabStandInServer.customIds, request.CustomId, request.ForceLink, errorCallback, "LinkCustomID", "CustomId"))
            {
                Answer(resultCallback, new LinkCustomIDResult { Request = request });
            }
        }

        public static void LinkAndroidDeviceID(LinkAndroidDeviceIDRequest request, Action<LinkAndroidDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (Link(PlayFabStandInServer.androidIds, request.AndroidDeviceId, request.ForceLink, errorCallback, "LinkAndroidDeviceID", "AndroidDeviceId"))
            {
                Answer(resultCallback, new LinkAndroidDeviceIDResult());
            }
        }

        public static void LinkIOSDeviceID(LinkIOSDeviceIDRequest request, Action<LinkIOSDeviceIDResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (Link(PlayFabStandInServer.iosIds, request.DeviceId, request.ForceLink, errorCallback, "LinkIOSDeviceID", "DeviceId"))
            {
                Answer(resultCallback, new LinkIOSDeviceIDResult());
            }
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "UpdateUserTitleDisplayName";
            if (!RequireLogin(errorCallback, api))
            {
                return;
            }
            string name = request.DisplayName;
            if (name == null || name.Length < 3 || name.Length > 25)
            {
                Fail(errorCallback, api, "DisplayName must be between 3 and 25 characters", "DisplayName");
                return;
            }
            // No check is made that another player already uses the name; PlayFab refuses a
            // display name that is already taken in the title.
            PlayFabStandInServer.session.displayName = name;
            PlayFabStandInServer.Save();
            Answer(resultCallback, new UpdateUserTitleDisplayNameResult());
        }

        public static void UpdateUserData(UpdateUserDataRequest request, Action<UpdateUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "UpdateUserData";
            if (!RequireLogin(errorCallback, api))
            {
                return;
            }
            if (request.Data == null || request.Data.Count == 0)
            {
                Fail(errorCallback, api, "Invalid input parameters", "Data");
                return;
            }
            PlayFabStandInServer.Account account = PlayFabStandInServer.session;
            // request.Permission is never read and any number of keys is accepted; PlayFab stores
            // a permission with each key, private by default, and takes at most ten keys in one
            // call.
            foreach (KeyValuePair<string, string> pair in request.Data)
            {
                if (pair.Value == null)
                {
                    account.userData.Remove(pair.Key);
                }
                else
                {
                    account.userData[pair.Key] = pair.Value;
                }
            }
            account.dataVersion++;
            PlayFabStandInServer.Save();
            Answer(resultCallback, new UpdateUserDataResult { DataVersion = account.dataVersion });
        }

        public static void GetUserData(GetUserDataRequest request, Action<GetUserDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!RequireLogin(errorCallback, "GetUserData"))
            {
                return;
            }
            PlayFabStandInServer.Account account = PlayFabStandInServer.session;
            // The result carries no DataVersion, unlike PlayFab's GetUserDataResult, and records
            // have only their value, without the permission or last-update time PlayFab includes.
            GetUserDataResult result = new GetUserDataResult { Data = new Dictionary<string, UserDataRecord>() };
            // Data comes only when the server's version is newer than the one the caller holds.
            if (request.IfChangedFromDataVersion == null || account.dataVersion > request.IfChangedFromDataVersion.Value)
            {
                foreach (KeyValuePair<string, string> pair in account.userData)
                {
                    if (request.Keys == null || request.Keys.Contains(pair.Key))
                    {
                        result.Data[pair.Key] = new UserDataRecord { Value = pair.Value };
                    }
                }
            }
            Answer(resultCallback, result);
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "UpdatePlayerStatistics";
            if (!RequireLogin(errorCallback, api))
            {
                return;
            }
            if (request.Statistics == null || request.Statistics.Count == 0 || request.Statistics.Any(s => string.IsNullOrEmpty(s.StatisticName)))
            {
                Fail(errorCallback, api, "Invalid input parameters", "Statistics");
                return;
            }
            foreach (StatisticUpdate update in request.Statistics)
            {
                // The client's value always overwrites the stored one here; on PlayFab clients may
                // post statistics only if the title allows it, and a statistic's aggregation
                // method (last, minimum, maximum or sum) decides what is kept.
                PlayFabStandInServer.session.statistics[update.StatisticName] = update.Value;
            }
            PlayFabStandInServer.Save();
            Answer(resultCallback, new UpdatePlayerStatisticsResult());
        }

        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            const string api = "GetLeaderboardAroundPlayer";
            if (!RequireLogin(errorCallback, api))
            {
                return;
            }
            if (string.IsNullOrEmpty(request.StatisticName))
            {
                Fail(errorCallback, api, "Invalid input parameters", "StatisticName");
                return;
            }
            string stat = request.StatisticName;
            int max = Math.Clamp(request.MaxResultsCount ?? 10, 1, 100);
            // Highest value first; equal values keep the order in which the accounts were created.
            List<PlayFabStandInServer.Account> ranked = PlayFabStandInServer.accounts
                .Where(a => a.statistics.ContainsKey(stat))
                .OrderByDescending(a => a.statistics[stat])
                .ToList();
            GetLeaderboardAroundPlayerResult result = new GetLeaderboardAroundPlayerResult { Leaderboard = new List<PlayerLeaderboardEntry>() };
            int self = ranked.IndexOf(PlayFabStandInServer.session);
            if (self >= 0)
            {
                int start = Math.Max(0, Math.Min(self - max / 2, ranked.Count - max));
                for (int position = start; position < ranked.Count && position < start + max; position++)
                {
                    PlayFabStandInServer.Account account = ranked[position];
                    result.Leaderboard.Add(new PlayerLeaderboardEntry
                    {
                        Position = position,
                        DisplayName = account.displayName,
                        StatValue = account.statistics[stat],
                        Profile = Profile(account)
                    });
                }
            }
            Answer(resultCallback, result);
        }

        public static void GetTitleData(GetTitleDataRequest request, Action<GetTitleDataResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!RequireLogin(errorCallback, "GetTitleData"))
            {
                return;
            }
            // The stand-in holds no title data: the request fails, as for a title with none set up.
            Fail(errorCallback, "GetTitleData", "The stand-in holds no title data");
        }

        // GetFreeRubies hands out the server's free-ruby grant once; with none, and for any other function, the
        // answer is an empty JSON object.
        public static void ExecuteCloudScript(ExecuteCloudScriptRequest request, Action<ExecuteCloudScriptResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            if (!RequireLogin(errorCallback, "ExecuteCloudScript"))
            {
                return;
            }
            string answer = "{}";
            if (request.FunctionName == "GetFreeRubies" && PlayFabStandInServer.freeRubies > 0)
            {
                answer = "{\"Data\":{\"freeRubies\":{\"Value\":\"" + PlayFabStandInServer.freeRubies + "\"}}}";
                PlayFabStandInServer.freeRubies = 0;
            }
            // FunctionResult is the JSON text itself in this stub, where the SDK returns the
            // function's value already parsed into objects; an unknown function name also gives {}
            // here rather than a result whose Error reports the missing function.
            Answer(resultCallback, new ExecuteCloudScriptResult { FunctionResult = answer });
        }
    }
}

namespace PlayFab.ClientModels
{
    public enum UserDataPermission
    {
        Private,
        Public
    }

    public class GetPlayerCombinedInfoRequestParams
    {
        public bool GetUserAccountInfo;
        public bool GetPlayerProfile;
        public bool GetUserData;
    }

    public class GetPlayerCombinedInfoResultPayload
    {
        public UserAccountInfo AccountInfo;
        public PlayerProfileModel PlayerProfile;
    }

    public class UserAccountInfo
    {
        public string Username;
        public UserPrivateAccountInfo PrivateInfo;
    }

    public class UserPrivateAccountInfo
    {
        public string Email;
    }

    public class PlayerProfileModel
    {
        public string PlayerId;
        public string DisplayName;
    }

    public class PlayerProfileViewConstraints
    {
        public bool ShowAvatarUrl;
        public bool ShowDisplayName;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public GetPlayerCombinedInfoResultPayload InfoResultPayload;
    }

    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithIOSDeviceIDRequest
    {
        public string DeviceId;
        public bool? CreateAccount;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithEmailAddressRequest
    {
        public string Email;
        public string Password;
        public string TitleId;
        public GetPlayerCombinedInfoRequestParams InfoRequestParameters;
    }

    public class LoginWithPlayFabRequest
    {
    }

    public class RegisterPlayFabUserResult
    {
    }

    public class AddUsernamePasswordRequest
    {
        public string Email;
        public string Password;
        public string Username;
    }

    public class AddUsernamePasswordResult
    {
    }

    public class LinkCustomIDRequest
    {
        public string CustomId;
        public bool? ForceLink;
    }

    public class LinkCustomIDResult
    {
        public LinkCustomIDRequest Request;
    }

    public class LinkAndroidDeviceIDRequest
    {
        public string AndroidDeviceId;
        public bool? ForceLink;
    }

    public class LinkAndroidDeviceIDResult
    {
    }

    public class LinkIOSDeviceIDRequest
    {
        public string DeviceId;
        public bool? ForceLink;
    }

    public class LinkIOSDeviceIDResult
    {
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
    }

    public class UpdateUserDataRequest
    {
        public Dictionary<string, string> Data;
        public UserDataPermission? Permission;
    }

    public class UpdateUserDataResult
    {
        public uint DataVersion;
    }

    public class GetUserDataRequest
    {
        public List<string> Keys;
        public uint? IfChangedFromDataVersion;
    }

    public class GetUserDataResult
    {
        public Dictionary<string, UserDataRecord> Data;
    }

    public class UserDataRecord
    {
        public string Value;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult
    {
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public PlayerProfileViewConstraints ProfileConstraints;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class PlayerLeaderboardEntry
    {
        public int Position;
        public string DisplayName;
        public int StatValue;
        public PlayerProfileModel Profile;
    }

    public class GetTitleDataRequest
    {
        public List<string> Keys;
    }

    public class GetTitleDataResult
    {
        public Dictionary<string, string> Data;
    }

    public class ExecuteCloudScriptRequest
    {
        public string FunctionName;
    }

    public class ExecuteCloudScriptResult
    {
        public object FunctionResult;
    }
}
