/*
 * Keeps one persistent analytics object that sends game events through the Snowplow tracker
 * library. Awake keeps a single instance alive across scene loads. Start builds the tracker with
 * an asynchronous HTTPS emitter and a file-backed session, then waits for the advertising
 * identifier before adding a mobile context and starting event tracking. On Android, the install
 * referrer is read through a native plugin and polled by ControlInstallReferrer. SendEvent lets
 * other code send structured events that carry the shared contexts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SnowplowTracker;
using SnowplowTracker.Emitters;
using SnowplowTracker.Enums;
using SnowplowTracker.Events;
using SnowplowTracker.Payloads.Contexts;
using UnityEngine;

public class PrismaTrackerManager : MonoBehaviour
{
    /// <summary>
    /// Attached to every event sent from here. It is filled by the advertising-ID callback in
    /// Start, so events sent before that callback runs carry no mobile context.
    /// </summary>
    public static List<IContext> defaultContexts = new List<IContext>();
    public static PrismaTrackerManager instance;
    /// <summary>
    /// Null until Start runs, so SendEvent depends on Start having run first.
    /// </summary>
    static SnowplowTracker.Tracker tracker;

    void Awake()
    {
        //Singleton kurulumu
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            // A later copy destroys its own object, leaving the first instance in place.
            Destroy(gameObject);
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        AsyncEmitter emitter = new AsyncEmitter("collector.tracking.example", HttpProtocol.HTTPS);
        Subject subject = null;
        // Session state is kept in a file under persistentDataPath so that it lasts across app
        // restarts.
        Session session = new Session(Application.persistentDataPath + "/snowplow_session.dict");
        tracker = new SnowplowTracker.Tracker(emitter, "Disc Pool", "YOUR_APP_ID", subject, session, null, true);


        MobileContext context = null;
        // Everything below runs inside this callback, so event tracking starts only once the
        // advertising identifier request answers.
        Application.RequestAdvertisingIdentifierAsync(delegate (string advertisingId, bool trackingEnabled, string errorMsg) 
        {

            context = new MobileContext()
            .SetOsType("android")
            .SetOsVersion(AndroidVersion.RELEASE)
            .SetDeviceModel(AndroidDevice.MODEL)
            .SetDeviceManufacturer(AndroidDevice.MANUFACTURER)
            .SetAndroidIdfa(advertisingId)
            .Build();
            defaultContexts.Add(context);
            tracker.StartEventTracking();

            // The PlayerPrefs flag becomes 1 only after a successful read, so every launch repeats
            // the lookup until one succeeds.
            if (Application.platform == RuntimePlatform.Android && PlayerPrefs.GetInt("InstallReferrerRetrieved",0) == 0)
            {
                AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
                AndroidJavaObject installPlugin = new AndroidJavaObject("tr.com.apps.installreferrer.Referrer");
                installPlugin.Call("init", currentActivity);
                StartCoroutine(ControlInstallReferrer(installPlugin));
            }
        });

    }

    IEnumerator ControlInstallReferrer(AndroidJavaObject installPlugin)
    {
        yield return new WaitForSeconds(1);
        string referrer = installPlugin.Get<string>("referrer");
        int responseCode = installPlugin.Get<int>("responseCode");
        // A response code of -3 waits one more second and then starts a new coroutine, which waits
        // another second before reading again. This repeats with no limit.
        if (responseCode == -3)
        {
            yield return new WaitForSeconds(1);
            StartCoroutine(ControlInstallReferrer(installPlugin));
        }
        else if (responseCode == 0) 
        {
            tracker.Track(new Structured().SetCategory("referrer").SetAction("campaign").SetLabel(referrer).SetCustomContext(defaultContexts).Build());
            System.Collections.Specialized.NameValueCollection referrerParams = System.Web.HttpUtility.ParseQueryString(referrer);
            string campaignName = "";
            // The campaign name comes from utm_campaign, or else campaignid; the install event is
            // sent only if one of them is present.
            if(referrerParams != null && !String.IsNullOrEmpty(referrerParams.Get("utm_campaign")))
            {
                campaignName = referrerParams.Get("utm_campaign");
            }else if (referrerParams != null && !String.IsNullOrEmpty(referrerParams.Get("campaignid")))
            {
                campaignName = referrerParams.Get("campaignid");
            }
            if (!campaignName.Equals(""))
                tracker.Track(new Structured().SetCategory("install").SetAction("campaign").SetLabel(campaignName).SetCustomContext(defaultContexts).Build());

            PlayerPrefs.SetInt("InstallReferrerRetrieved",1);
        }
        else
        {
            // Any other code stops polling without setting the flag, so the next launch tries
            // again.
            Debug.Log("Install referrer couldn't retrieved, respCode: " + responseCode);
        }
    }

    /// <summary>
    /// Null or empty strings are left unset on the event; value is always set and defaults to 1.
    /// </summary>
    public void SendEvent(string category, string action, string label, string property = null, double value = 1)
    {
        Structured event_ = new Structured();
        if (!String.IsNullOrEmpty(category))
        {
            event_.SetCategory(category);
        }

        if (!String.IsNullOrEmpty(action))
        {
            event_.SetAction(action);
        }

        if (!String.IsNullOrEmpty(label))
        {
            event_.SetLabel(label);
        }

        if (!String.IsNullOrEmpty(property))
        {
            event_.SetProperty(property);
        }

        event_.SetValue(value);

        event_.SetCustomContext(defaultContexts);
        tracker.Track(event_);
    }
}
