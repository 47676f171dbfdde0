// Stand-in for UnityEngine.Advertisements (Unity Ads): no ad network; an initialized service is ready and every ad shown finishes.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        // Unity reads the game id from the project's services settings; the stand-in has one fixed id.
        public static string gameId { get; private set; } = "stand-in";

        public static bool isSupported
        {
            get { return true; }
        }

        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId)
        {
            if (string.IsNullOrEmpty(gameId))
            {
                Debug.LogError("Advertisement.Initialize: no game id");
                return;
            }
            Advertisement.gameId = gameId;
            isInitialized = true;
        }

        public static bool IsReady()
        {
            return isInitialized;
        }

        // The ad plays to its end at once and reports Finished.
        public static void Show(ShowOptions showOptions)
        {
            if (!isInitialized)
            {
                showOptions?.resultCallback?.Invoke(ShowResult.Failed);
                return;
            }
            showOptions?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
