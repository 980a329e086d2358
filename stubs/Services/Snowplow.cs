// Stand-in for the Snowplow tracker library (event tracking): its collector server is not here and
// nothing is sent anywhere; the tracker logs each event and keeps the list of events it tracked.
using System.Collections.Generic;
using System.Globalization;
using SnowplowTracker.Emitters;
using SnowplowTracker.Enums;
using SnowplowTracker.Events;
using SnowplowTracker.Payloads.Contexts;
using UnityEngine;

namespace SnowplowTracker
{
    public class Tracker
    {
        private readonly string trackerNamespace;
        private readonly string appId;
        private readonly List<Structured> tracked = new List<Structured>();
        private bool started;

        /// <summary>
        /// The emitter, subject, session, platform and encoding flag are all ignored and nothing
        /// leaves the process, whereas the Snowplow tracker hands each event to its emitter to send
        /// to the collector.
        /// </summary>
        public Tracker(AsyncEmitter emitter, string trackerNamespace, string appId, Subject subject, Session session,
            DevicePlatforms? platform, bool base64Encoded)
        {
            this.trackerNamespace = trackerNamespace;
            this.appId = appId;
        }

        /// <summary>The events tracked after StartEventTracking, in order.</summary>
        public IReadOnlyList<Structured> Tracked => tracked;

        public void StartEventTracking()
        {
            started = true;
            Debug.Log("Snowplow: tracker '" + trackerNamespace + "' (app " + appId + ") started event tracking");
        }

        public void Track(Structured structured)
        {
            if (!started)
            {
                Debug.Log("Snowplow: tracking not started, event dropped: " + structured);
                return;
            }
            tracked.Add(structured);
            Debug.Log("Snowplow.Track " + structured);
        }
    }

    /// <summary>A session kept in a file; nothing is written to it.</summary>
    public class Session
    {
        public Session(string path) { }
    }

    public class Subject
    {
    }
}

namespace SnowplowTracker.Enums
{
    public enum HttpProtocol
    {
        HTTP,
        HTTPS
    }

    public enum DevicePlatforms
    {
        Mobile
    }
}

namespace SnowplowTracker.Emitters
{
    /// <summary>The emitter toward the collector; sends nothing.</summary>
    public class AsyncEmitter
    {
        public AsyncEmitter(string endpoint, HttpProtocol protocol) { }
    }
}

namespace SnowplowTracker.Events
{
    /// <summary>A structured event. Fields never set stay null and are left out of the log line.</summary>
    public class Structured
    {
        public string Category { get; private set; }
        public string Action { get; private set; }
        public string Label { get; private set; }
        public string Property { get; private set; }
        public double? Value { get; private set; }
        /// <summary>A copy of the contexts list as it was when set.</summary>
        public IReadOnlyList<IContext> Contexts { get; private set; }

        public Structured SetCategory(string category) { Category = category; return this; }
        public Structured SetAction(string action) { Action = action; return this; }
        public Structured SetLabel(string label) { Label = label; return this; }
        public Structured SetProperty(string property) { Property = property; return this; }
        public Structured SetValue(double value) { Value = value; return this; }

        public Structured SetCustomContext(List<IContext> contexts)
        {
            Contexts = contexts == null ? null : new List<IContext>(contexts);
            return this;
        }

        public Structured Build() => this;

        public override string ToString()
        {
            string text = "structured";
            if (Category != null) text += " category=" + Category;
            if (Action != null) text += " action=" + Action;
            if (Label != null) text += " label=" + Label;
            if (Property != null) text += " property=" + Property;
            if (Value != null) text += " value=" + Value.Value.ToString(CultureInfo.InvariantCulture);
            if (Contexts != null)
            {
                foreach (IContext context in Contexts)
                {
                    text += " context=" + context;
                }
            }
            return text;
        }
    }
}

namespace SnowplowTracker.Payloads.Contexts
{
    public interface IContext
    {
        Dictionary<string, object> GetData();
    }

    public class MobileContext : IContext
    {
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();

        public MobileContext SetOsType(string osType) => Set("osType", osType);
        public MobileContext SetOsVersion(string osVersion) => Set("osVersion", osVersion);
        public MobileContext SetDeviceModel(string deviceModel) => Set("deviceModel", deviceModel);
        public MobileContext SetDeviceManufacturer(string deviceManufacturer) => Set("deviceManufacturer", deviceManufacturer);
        public MobileContext SetAndroidIdfa(string androidIdfa) => Set("androidIdfa", androidIdfa);

        public MobileContext Build() => this;

        public Dictionary<string, object> GetData() => new Dictionary<string, object>(data);

        public override string ToString()
        {
            List<string> fields = new List<string>();
            foreach (KeyValuePair<string, object> field in data)
            {
                fields.Add(field.Key + "=" + field.Value);
            }
            return "MobileContext(" + string.Join(", ", fields) + ")";
        }

        private MobileContext Set(string key, string value)
        {
            data[key] = value;
            return this;
        }
    }
}
