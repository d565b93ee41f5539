// Stand-in for the DeltaDNA analytics SDK: events are only written to the log, and an engagement request is answered with no parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DeltaDNA
{
    public class Logger
    {
        public enum Level
        {
            DEBUG,
            INFO,
            WARNING,
            ERROR
        }
    }

    public class AndroidNotifications
    {
        // No push service here: neither event is ever raised.
        public event Action<string> OnDidRegisterForPushNotifications;
        public event Action<string> OnDidFailToRegisterForPushNotifications;
    }

    public class GameEvent
    {
        public string Name { get; private set; }

        private readonly Dictionary<string, object> parameters = new Dictionary<string, object>();

        public GameEvent(string name) { Name = name; }

        public GameEvent AddParam(string key, object value)
        {
            parameters[key] = value;
            return this;
        }

        public override string ToString()
        {
            return Name + " {" + string.Join(", ", parameters.Select(kv => kv.Key + "=" + kv.Value)) + "}";
        }
    }

    // The products received or spent in a transaction event.
    public class Product
    {
        private readonly List<string> entries = new List<string>();

        public Product AddItem(string name, string type, int amount)
        {
            entries.Add("item " + name + "/" + type + " x" + amount);
            return this;
        }

        public Product AddVirtualCurrency(string name, string type, int amount)
        {
            entries.Add("virtualCurrency " + name + "/" + type + " x" + amount);
            return this;
        }

        public Product SetRealCurrency(string type, int amount)
        {
            entries.Add("realCurrency " + type + " " + amount);
            return this;
        }

        // Turns a price into the currency's minor units, e.g. 4.99 USD -> 499, 500 JPY -> 500.
        public static int ConvertCurrency(string code, decimal value)
        {
            int exponent = 2;
            switch (code)
            {
                case "JPY": case "KRW": case "CLP": case "ISK": case "VND": case "PYG": case "UGX": case "XAF": case "XOF":
                    exponent = 0;
                    break;
                case "BHD": case "KWD": case "OMR": case "JOD": case "TND": case "IQD": case "LYD":
                    exponent = 3;
                    break;
            }
            decimal factor = 1m;
            for (int i = 0; i < exponent; i++)
                factor *= 10m;
            return (int)Math.Round(value * factor);
        }

        public override string ToString()
        {
            return "[" + string.Join("; ", entries) + "]";
        }
    }

    public class Engagement
    {
        public string DecisionPoint { get; private set; }

        // The engage service's answer; filled in by DDNA.RequestEngagement.
        public Dictionary<string, object> JSON { get; set; }

        public Engagement(string decisionPoint)
        {
            DecisionPoint = decisionPoint;
        }
    }

    public class DDNA
    {
        private static readonly DDNA instance = new DDNA();

        public static DDNA Instance { get { return instance; } }

        public bool HasStarted { get; private set; }

        public string ClientVersion { get; set; }

        public string UserID { get; private set; }

        public AndroidNotifications AndroidNotifications { get; private set; }

        // Raised when StartSDK begins a session.
        public event Action OnNewSession;

        private Logger.Level loggingLevel = Logger.Level.INFO;

        private DDNA() { AndroidNotifications = new AndroidNotifications(); }

        public void SetLoggingLevel(Logger.Level level) { loggingLevel = level; }

        public void StartSDK(string envKey, string collectURL, string engageURL)
        {
            if (UserID == null)
                UserID = Guid.NewGuid().ToString();
            HasStarted = true;
            Log("SDK started, user " + UserID + ", client version " + ClientVersion);
            if (OnNewSession != null)
                OnNewSession();
        }

        public void StopSDK()
        {
            HasStarted = false;
            Log("SDK stopped");
        }

        public void RecordEvent(GameEvent gameEvent)
        {
            Log("event " + gameEvent);
        }

        public void Upload()
        {
            Log("upload");
        }

        // No engage service here: the engagement comes back at once with an empty parameters object.
        public void RequestEngagement(Engagement engagement, Action<Engagement> onCompleted, Action<Exception> onError)
        {
            Log("engagement " + engagement.DecisionPoint + " answered with no parameters");
            engagement.JSON = new Dictionary<string, object> { { "parameters", new Dictionary<string, object>() } };
            if (onCompleted != null)
                onCompleted(engagement);
        }

        private void Log(string message)
        {
            if (loggingLevel <= Logger.Level.INFO)
                Debug.Log("DDNA: " + message);
        }
    }
}
