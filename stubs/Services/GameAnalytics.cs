// Stand-in for the GameAnalytics SDK (analytics events): nothing is sent; each call logs one line,
// "GameAnalytics.<Method> <arguments>".
using System;
using System.Globalization;
using UnityEngine;

namespace GameAnalyticsSDK
{
    public enum GAResourceFlowType
    {
        Source = 1,
        Sink = 2
    }

    public enum GAProgressionStatus
    {
        Undefined = 0,
        Start = 1,
        Complete = 2,
        Fail = 3
    }

    public static class GameAnalytics
    {
        public static void Initialize() => Log(nameof(Initialize));

        public static void SetFacebookId(string facebookId) => Log(nameof(SetFacebookId), facebookId);

        public static void SetCustomId(string customId) => Log(nameof(SetCustomId), customId);

        public static void NewDesignEvent(string eventName) => Log(nameof(NewDesignEvent), eventName);

        public static void NewDesignEvent(string eventName, float eventValue) =>
            Log(nameof(NewDesignEvent), eventName, eventValue);

        public static void NewBusinessEvent(string currency, int amount, string itemType, string itemId, string cartType) =>
            Log(nameof(NewBusinessEvent), currency, amount, itemType, itemId, cartType);

        public static void NewResourceEvent(GAResourceFlowType flowType, string currency, float amount, string itemType, string itemId) =>
            Log(nameof(NewResourceEvent), flowType, currency, amount, itemType, itemId);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01) =>
            Log(nameof(NewProgressionEvent), progressionStatus, progression01);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, int score) =>
            Log(nameof(NewProgressionEvent), progressionStatus, progression01, score);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02) =>
            Log(nameof(NewProgressionEvent), progressionStatus, progression01, progression02);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, int score) =>
            Log(nameof(NewProgressionEvent), progressionStatus, progression01, progression02, score);

        public static void NewProgressionEvent(GAProgressionStatus progressionStatus, string progression01, string progression02, string progression03, int score) =>
            Log(nameof(NewProgressionEvent), progressionStatus, progression01, progression02, progression03, score);

        private static void Log(string method, params object[] args)
        {
            string line = "GameAnalytics." + method;
            foreach (object arg in args)
            {
                line += " " + (arg == null ? "null" : Convert.ToString(arg, CultureInfo.InvariantCulture));
            }
            Debug.Log(line);
        }
    }
}
