/*
 * Tests the game's services: the logger that forwards to GameAnalytics, the tracker with its
 * install referrer handling, the in-app purchaser and the two finger tracer components. Each test
 * drives the Harness through starts, clicks, touches and waits. It then checks console output,
 * PlayerPrefs, the tracker's recorded events and Engine.Errors. Captured swaps Console.Out around
 * an action so log lines can be asserted, and NextStart reboots the program on the same save
 * folder so saved prefs carry into the next run. Private static state, meaning the tracker and the
 * store controller, is reached by reflection.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SnowplowTracker.Payloads.Contexts;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class ServicesTests
{
    /// <summary>
    /// Keys into AndroidJavaObject.Fields; setting one before the referrer is read changes the
    /// referrer string or the response code the tracker gets.
    /// </summary>
    const string ReferrerField = "tr.com.apps.installreferrer.Referrer.referrer";
    const string ResponseField = "tr.com.apps.installreferrer.Referrer.responseCode";

    /// <summary>
    /// Reads PrismaTrackerManager's private static tracker field by reflection; GetValue(null)
    /// works only because the field is static, and if it is renamed GetField returns null and this
    /// throws.
    /// </summary>
    static SnowplowTracker.Tracker Tracker() => (SnowplowTracker.Tracker)typeof(PrismaTrackerManager)
        .GetField("tracker", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    /// <summary>What the action writes to the console (Debug.Log, the stand-ins' logs).</summary>
    internal static string Captured(Action action)
    {
        // The old writer is saved before redirecting so the finally block restores it even when
        // the action throws; otherwise later tests would keep writing into a discarded
        // StringWriter.
        var (old, output) = (Console.Out, new StringWriter());
        Console.SetOut(output);
        try { action(); } finally { Console.SetOut(old); }
        return output.ToString();
    }

    /// <summary>
    /// Splits only on '\n' and counts lines beginning with start; for example, four failed
    /// purchases give four lines starting "OnPurchaseFailed: FAIL", so this returns 4.
    /// </summary>
    internal static int Lines(string log, string start) => log.Split('\n').Count(l => l.StartsWith(start));

    /// <summary>The next start on the same save folder (helpers shared with MenuTests).</summary>
    internal static void NextStart()
    {
        // Flushes the prefs first so the rebooted program reads what this run wrote.
        PlayerPrefs.Save();
        // The folder is read before Harness.Fresh and set again afterwards, so Program.Boot starts
        // on the same save folder as the run before.
        var folder = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
        Harness.Fresh();
        Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", folder);
        Program.Boot();
    }

    /// <summary>
    /// Counts live engine objects carrying a T component, which shows that a service object was not
    /// duplicated by a scene load.
    /// </summary>
    static int Count<T>() where T : Component => Engine.Objects.Count(o => o.GetComponent<T>() != null);

    [Fact]
    public void TheLoggerForwardsToGameAnalyticsAndStaysOneAcrossSceneLoads()
    {
        var log = Captured(() =>
        {
            Harness.Start();
            Harness.Click("OnDuelClicked");
            Harness.Wait(10);
        });
        Assert.Equal("GameScene", Harness.Scene);
        Assert.Contains("GameAnalytics.Initialize", log);
        Assert.Contains("GameAnalytics.NewResourceEvent Source coin 1000 coin initial", log);
        Assert.Contains("GameAnalytics.NewResourceEvent Sink coin 100 coin game", log);
        Assert.Contains("GameAnalytics.NewProgressionEvent Start match", log);

        var logger = Logger.instance;
        var tracker = PrismaTrackerManager.instance;
        Harness.Click("OnMenuClicked"); // the menu builds a second Services object, which must go
        Harness.Wait(0.5f);
        Assert.Equal("MainMenu", Harness.Scene);
        // Assert.Same checks reference identity, so the instances after the menu loads must be the
        // ones created in the first scene, and exactly one object of each exists.
        Assert.Same(logger, Logger.instance);
        Assert.Same(tracker, PrismaTrackerManager.instance);
        Assert.Equal((1, 1), (Count<Logger>(), Count<PrismaTrackerManager>()));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheTrackerStartsWithTheMobileContextAndTracksTheReferrerOnce()
    {
        Harness.Start();
        Harness.Wait(3);
        // The same tracked collection is checked again after five more seconds, to show the
        // referrer is not tracked a second time within one run.
        var tracked = Tracker().Tracked;
        var referrer = Assert.Single(tracked);
        Assert.Equal(("referrer", "campaign", "utm_source=google-play&utm_medium=organic"), (referrer.Category, referrer.Action, referrer.Label));
        // The referrer event carries exactly one context, a MobileContext, whose data dictionary
        // is then checked key by key.
        var context = Assert.IsType<MobileContext>(Assert.Single(referrer.Contexts)).GetData();
        Assert.Equal(new object[] { "android", "14", "Stand-in Phone", "Stand-in" },
            new[] { "osType", "osVersion", "deviceModel", "deviceManufacturer" }.Select(k => context[k]));
        Assert.False(string.IsNullOrEmpty((string)context["androidIdfa"]));
        // This saved flag survives NextStart, and on that next start nothing is tracked, so the
        // referrer is tracked once per save folder.
        Assert.Equal(1, PlayerPrefs.GetInt("InstallReferrerRetrieved"));
        Harness.Wait(5);
        Assert.Single(tracked);

        NextStart();
        Harness.Wait(3);
        Assert.Empty(Tracker().Tracked);
        // A restart still leaves a single default context, so booting again does not add the
        // mobile context twice.
        Assert.Single(PrismaTrackerManager.defaultContexts);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData("utm_source=ads&utm_campaign=summer&campaignid=42", "summer")]
    [InlineData("utm_source=ads&campaignid=42", "42")]
    [InlineData("utm_campaign=&campaignid=42", "42")]
    [InlineData("utm_source=google-play&utm_medium=organic", null)]
    public void TheCampaignEventNamesUtmCampaignBeforeCampaignid(string referrer, string campaign)
    {
        Harness.Start();
        AndroidJavaObject.Fields[ReferrerField] = referrer; // read one second after the start
        Harness.Wait(2);
        var tracked = Tracker().Tracked;
        Assert.Equal(referrer, tracked[0].Label);
        // With a null expected campaign only the referrer event exists; otherwise an install event
        // follows it. For example, "utm_campaign=&campaignid=42" has an empty utm_campaign, so the
        // label falls back to "42".
        if (campaign == null) Assert.Single(tracked);
        else
        {
            Assert.Equal(2, tracked.Count);
            Assert.Equal(("install", "campaign", campaign), (tracked[1].Category, tracked[1].Action, tracked[1].Label));
            Assert.Single(tracked[1].Contexts);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void APendingReferrerIsAskedAgainAndAFailedOneIsNotSaved()
    {
        Harness.Start();
        // Response code -3 leaves nothing tracked after four seconds; once it is set to 0, a later
        // attempt within three seconds tracks the referrer and saves the flag.
        AndroidJavaObject.Fields[ResponseField] = -3;
        Harness.Wait(4);
        Assert.Empty(Tracker().Tracked);
        AndroidJavaObject.Fields[ResponseField] = 0;
        Harness.Wait(3);
        Assert.Single(Tracker().Tracked);
        Assert.Equal(1, PlayerPrefs.GetInt("InstallReferrerRetrieved"));

        // The HasKey check below relies on this new start beginning without the flag saved above.
        Harness.Start();
        // Code 2 is logged with its code, tracks nothing and does not write the retrieved flag.
        AndroidJavaObject.Fields[ResponseField] = 2;
        Assert.Contains("respCode: 2", Captured(() => Harness.Wait(5)));
        Assert.Empty(Tracker().Tracked);
        Assert.False(PlayerPrefs.HasKey("InstallReferrerRetrieved"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SendEventLeavesEmptyFieldsUnset()
    {
        Harness.Start();
        Harness.Wait(2);
        // An empty action and a null label must both end up null on the tracked event, and the
        // value is 1.0 when none is passed.
        PrismaTrackerManager.instance.SendEvent("menu", "", null);
        PrismaTrackerManager.instance.SendEvent("shop", "buy", "chest", "gold", 5000);
        var tracked = Tracker().Tracked;
        // Three events: the referrer event from the start plus the two sent here, hence indexes 1
        // and 2.
        Assert.Equal(3, tracked.Count);
        Assert.Equal(("menu", null, null, null, 1.0), (tracked[1].Category, tracked[1].Action, tracked[1].Label, tracked[1].Property, tracked[1].Value));
        Assert.Equal(("shop", "buy", "chest", "gold", 5000.0), (tracked[2].Category, tracked[2].Action, tracked[2].Label, tracked[2].Property, tracked[2].Value));
        Assert.All(tracked, e => Assert.IsType<MobileContext>(Assert.Single(e.Contexts)));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheStoreOffersFourPacksAndAnUnpaidPurchaseGrantsNothing()
    {
        Assert.Contains("UnityPurchasing.Initialize: 4 products", Captured(() => Harness.Start()));
        // The private static store controller is read by reflection to check that each of the four
        // product IDs was registered.
        var store = (IStoreController)typeof(Purchaser).GetField("m_StoreController", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
        Assert.All(new[] { "1000gold", "5000gold", "25000gold", "250000gold" }, id => Assert.NotNull(store.products.WithID(id)));

        // Buy buttons 1 to 4 are clicked without a completed payment; every purchase must fail,
        // gold stays at the starting 1000 and ProcessPurchase is never logged.
        var log = Captured(() => { for (int pack = 1; pack <= 4; pack++) Harness.Click("BuyConsumable" + pack); });
        Assert.Equal(1000, PlayerPrefs.GetInt("gold"));
        Assert.Equal(4, Lines(log, "OnPurchaseFailed: FAIL"));
        Assert.Contains("OnPurchaseFailed: FAIL. Product: '250000gold'", log);
        Assert.DoesNotContain("ProcessPurchase", log);

        Assert.Contains("RestorePurchases FAIL. Not supported on this platform. Current = Android", Captured(() => Harness.Click("RestorePurchases")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachPaidPackAddsItsGoldWithItsEvents()
    {
        Harness.Start();
        // Each tuple pairs a product ID with the gold it grants and the price in cents logged in
        // the business event; for example, 5000gold adds 5000 gold and logs USD 199 for item
        // coin5000.
        foreach (var (id, gold, cents) in new[] { ("1000gold", 1000, 99), ("5000gold", 5000, 199), ("25000gold", 25000, 499), ("250000gold", 250000, 999) })
        {
            int before = PlayerPrefs.GetInt("gold");
            // Gold is read before each purchase so the increase can be checked, and the completed
            // purchase must report Complete.
            var log = Captured(() => Assert.Equal(PurchaseProcessingResult.Complete, UnityPurchasing.CompletePaidPurchase(id)));
            Assert.Equal(before + gold, PlayerPrefs.GetInt("gold"));
            // The trailing space requires the item name to end right after the gold amount, not
            // merely begin with it.
            Assert.Contains($"GameAnalytics.NewBusinessEvent USD {cents} coin coin{gold} ", log);
            Assert.Contains($"GameAnalytics.NewResourceEvent Source coin {gold} coin iapcoin{gold}", log);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FingerTracerUIPutsTheImageUnderThePointerOnACameraCanvas()
    {
        Harness.Fresh();
        // The camera sits ten units in front of the canvas plane at z = 0, scaled by 0.01, which
        // is where the tracer must place the image.
        var cam = new GameObject("cam", typeof(Camera)).GetComponent<Camera>();
        cam.transform.position = new Vector3(0, 0, -10);
        var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
        canvas.transform.position = new Vector3(1, 2, 0);
        canvas.transform.localScale = new Vector3(0.01f, 0.01f, 0.01f);
        canvas.GetComponent<Canvas>().worldCamera = cam;
        var finger = new GameObject("finger", typeof(Image));
        var image = finger.GetComponent<Image>();
        image.enabled = false;
        var tracer = finger.AddComponent<FingerTracerUI>();
        tracer.fingerImage = image;
        tracer.parentCanvas = canvas.GetComponent<Canvas>();

        foreach (var point in new[] { new Vector3(200, 300), new Vector3(900, 1500) })
        {
            Harness.Touch(0, point);
            Assert.True(image.enabled);
            // Projecting the image's world position back through the camera must give the touched
            // screen point to one decimal, and the image must lie on the canvas plane at z = 0.
            var seen = cam.WorldToScreenPoint(finger.transform.position);
            Assert.Equal((point.x, point.y), ((float)Math.Round(seen.x, 1), (float)Math.Round(seen.y, 1)));
            Assert.Equal(0, finger.transform.position.z, 3);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FingerTracerUI1FollowsTheRawPointerAndSkipsFramesWithoutItsImage()
    {
        Harness.Fresh();
        var finger = new GameObject("finger", typeof(Image));
        var image = finger.GetComponent<Image>();
        image.enabled = false;
        var tracer = finger.AddComponent<FingerTracerUI1>();
        tracer.fingerImage = image;

        // This tracer uses the raw pointer position as the transform position, with no canvas
        // conversion, so touching (300, 400) puts the image at (300, 400).
        Harness.Touch(0, new Vector3(300, 400));
        Assert.True(image.enabled);
        // Unity's Vector3 == compares approximately, which tolerates tiny float error that exact
        // equality would not.
        Assert.True(finger.transform.position == new Vector3(300, 400));
        // With fingerImage null the frame is skipped: the position stays at (300, 400), and the
        // final Engine.Errors check shows nothing was logged as an error.
        tracer.fingerImage = null;
        Harness.Touch(0, new Vector3(500, 600));
        Harness.Wait(0.1f);
        Assert.True(finger.transform.position == new Vector3(300, 400));
        tracer.fingerImage = image;
        Harness.Touch(0, new Vector3(700, 800));
        Assert.True(finger.transform.position == new Vector3(700, 800));
        Assert.Empty(Engine.Errors);
    }
}
