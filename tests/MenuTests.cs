/*
 * Drives the main menu through a harness that boots the program, advances game time, taps the
 * screen and calls handler methods by name, then checks PlayerPrefs, UI text and logged engine
 * calls. Most tests start from Returning, which clears state, stamps a login time of now, applies
 * the given prefs and boots. The first-launch tests use Harness.Start instead. Captured returns
 * the log of an action, Lines counts matching entries in it, and NextStart boots again on the same
 * day. Every test ends by requiring Engine.Errors to be empty.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static ServicesTests; // Captured, Lines, NextStart

public class MenuTests
{
    // A dialog parked at y -1500 climbs a unit a frame, then settles at -100: about 30 s.
    const float DialogTime = 31;
    /// <summary>
    /// The exact final text of the first tip; comparing info.text with it is how the tests know
    /// that the typing has ended.
    /// </summary>
    const string Welcome = "Welcome adventurer.Let me show you around!";

    /// <summary>
    /// Looked up again on every use, so after a reboot it returns the new scene's handler. Tests
    /// copy it into a local only after booting.
    /// </summary>
    static MenuButtonHandler Menu => Harness.Find<MenuButtonHandler>();

    /// <summary>
    /// Order matters. Fresh clears everything, and the now-stamp is written before the prefs so a
    /// lastLoginDt passed in overrides it (the new-day test passes yesterday). Boot comes last so
    /// startup reads the final prefs. Only int and string values work: anything else hits the
    /// string cast.
    /// </summary>
    static void Returning(params (string key, object value)[] prefs)
    {
        Harness.Fresh();
        PlayerPrefs.SetString("lastLoginDt", DateTime.Now.ToString());
        foreach (var (key, value) in prefs)
            if (value is int i) PlayerPrefs.SetInt(key, i); else PlayerPrefs.SetString(key, (string)value);
        Program.Boot();
    }

    static int Pref(string key) => PlayerPrefs.GetInt(key);

    [Fact]
    public void FirstLaunchSetsTheDefaultsAndTheTutorialLeadsToTheTutorialScene()
    {
        Harness.Start();
        var menu = Menu;
        // Select(Pref) maps each key to its int, so the two arrays match position by position:
        // sound, music, haptic, level, chests and hero all start at 1, and gold starts at 1000.
        Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1000 }, new[] { "sound", "music", "haptic", "level", "unopenedChest", "playerType", "gold" }.Select(Pref));
        Assert.StartsWith("Guest", PlayerPrefs.GetString("username"));
        Harness.Wait(0.1f);
        // The short wait gives the labels a frame to be filled from the prefs before they are
        // read.
        Assert.Equal(("1000", "1", "1"), (menu.currentGold.text, menu.currentLevel.text, menu.unopenedChestNumber.text));

        Assert.True(Harness.WaitUntil(() => menu.info.text == Welcome, 5));
        string tip = Welcome, typed;
        // Each tap shows the next tutorial panel and types its tip. The trailing null is the final
        // tap, which shows no panel and leads to the scene change checked after the loop.
        foreach (var next in new[] { menu.tutorialProfile, menu.tutorialShop, menu.tutorialTemple, menu.tutorialSettings,
            menu.tutorialChest, menu.tutorialAmateur, menu.tutorialPro, menu.tutorialPractice, null })
        {
            Harness.Wait(0.1f);
            Harness.Tap();
            if (next != null) Assert.True(next.activeSelf);
            // Reads the text, waits 0.1 s and reads again; two equal reads mean the tip has
            // stopped typing.
            do { typed = menu.info.text; Harness.Wait(0.1f); } while (menu.info.text != typed); // typed to its end
            Assert.NotEqual(tip, typed);
            tip = typed;
        }
        Assert.True(Harness.WaitUntil(() => Harness.Scene == "TutorialScene", 3));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TapsWhileATipIsTypingAreIgnored()
    {
        Harness.Start();
        var menu = Menu;
        // Tapping once more than 10 characters are typed lands the tap in the middle of the
        // welcome tip.
        Assert.True(Harness.WaitUntil(() => menu.info.text.Length > 10, 5));
        Harness.Tap();
        Assert.True(Harness.WaitUntil(() => menu.info.text == Welcome, 3));
        Harness.Wait(0.5f);
        // The earlier tap did not advance the tutorial, so the profile panel is still hidden after
        // the typing ends. Only a tap after the typing shows it.
        Assert.False(menu.tutorialProfile.activeSelf);
        Harness.Tap();
        Assert.True(menu.tutorialProfile.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ANewDayShowsTheGoldRewardAndGivesAChestOnceADay()
    {
        // Each button gets its own fresh boot: the regular button pays 100 and the rewarded one
        // pays 200.
        foreach (var (button, reward) in new[] { ("OnRegularGoldRewardClicked", 100), ("OnRewardedGoldRewardClicked", 200) })
        {
            // Yesterday's login time makes this boot a new day, which brings up the reward dialog.
            Returning(("lastLoginDt", DateTime.Now.AddDays(-1).ToString()), ("gold", 1000), ("unopenedChest", 2));
            Harness.Wait(1);
            var menu = Menu;
            // The daily chest is granted at login, before any button is pressed: 2 becomes 3.
            Assert.Equal((true, true, 3), (menu.goldRewardDialog.activeSelf, menu.goldRewardOverlay.activeSelf, Pref("unopenedChest")));
            Assert.Equal(DateTime.Now.Date, DateTime.Parse(PlayerPrefs.GetString("lastLoginDt")).Date);

            Harness.Click(button);
            Harness.Wait(0.5f);
            // For the rewarded button, 1000 + 200 = 1200 appears in both the pref and the label,
            // and the chest count stays at 3.
            Assert.Equal((1000 + reward, (1000 + reward).ToString(), 3), (Pref("gold"), menu.currentGold.text, Pref("unopenedChest")));
            Assert.Equal((false, false), (menu.goldRewardDialog.activeSelf, menu.goldRewardOverlay.activeSelf));
        }
        NextStart(); // the same day again: no reward
        Harness.Wait(1);
        Assert.False(Menu.goldRewardDialog.activeSelf);
        Assert.Equal(3, Pref("unopenedChest"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AnAdRewardGoesToAChestOrToGoldByTheButtonThatShowedIt()
    {
        // The reward depends on which button showed the ad: the chest button adds a chest and no
        // gold, and the gold button adds 200 gold and no chest.
        Returning(("gold", 1000), ("unopenedChest", 0));
        Harness.Click("OnChestWithAdClicked");
        Assert.Equal((1, 1000), (Pref("unopenedChest"), Pref("gold")));
        Harness.Click("OnRewardedGoldRewardClicked");
        Assert.Equal((1, 1200), (Pref("unopenedChest"), Pref("gold")));
        Harness.Click("OnChestWithAdClicked");
        Harness.Wait(1);
        Assert.Equal((2, 1200), (Pref("unopenedChest"), Pref("gold")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheProfileShowsTheStatsAndSavesATypedNameWhenItCloses()
    {
        // Each stat has a distinct value, so a label wired to the wrong pref shows up in the
        // comparison.
        Returning(("username", "Ayla"), ("matchPlayedCount", 7), ("matchLostCount", 3), ("matchWinCount", 4),
            ("averageMatchPlayTime", 95), ("totalKilledCount", 21), ("totalTurnTaken", 40), ("totalGoldEarned", 800), ("totalGoldSpent", 5000));
        var menu = Menu;
        Harness.Click("OnProfileClicked");
        Harness.Wait(DialogTime);
        // The dialog ends its slide at y -100, compared to one decimal place.
        Assert.Equal(-100, menu.profileDialog.transform.localPosition.y, 1);
        Assert.Equal("Ayla", menu.username.text);
        Assert.Equal(new[] { "7", "3", "4", "95", "21", "40", "800", "5000" }, new[] { menu.matchPlayed, menu.matchLost, menu.matchWon,
            menu.averageMatchTime, menu.totalKilled, menu.turnsTaken, menu.totalGoldEarned, menu.totalGoldSpent }.Select(t => t.text));

        // The typed name is not stored while it is typed (the pref still holds the old name). It
        // is saved when the dialog's close handler runs.
        Program.Type("Brave Ayla");
        Assert.Equal("Ayla", PlayerPrefs.GetString("username"));
        Harness.Click("OnCloseProfileClicked");
        Assert.Equal("Brave Ayla", PlayerPrefs.GetString("username"));
        Harness.Wait(DialogTime);
        Assert.False(menu.profileDialog.activeSelf);
        Assert.Empty(Engine.Errors);
    }

    /// <summary>
    /// Shown, Settings and Toggles all use the order sound, music, haptic, so their arrays compare
    /// index by index.
    /// </summary>
    static Sprite[] Shown(MenuButtonHandler m) => new[] { m.soundBtn.sprite, m.musicBtn.sprite, m.hapticBtn.sprite };
    static int[] Settings() => new[] { Pref("sound"), Pref("music"), Pref("haptic") };
    static readonly string[] Toggles = { "OnSoundClicked", "OnMusicClicked", "OnHapticClicked" };

    [Fact]
    public void SettingsToggleShowTheirSpritesAndAreKeptForTheNextStart()
    {
        Returning();
        var menu = Menu;
        Harness.Click("OnSettingsClicked");
        Harness.Wait(DialogTime);
        Assert.Equal(-100, menu.settingsDialog.transform.localPosition.y, 1);
        Assert.Equal(new[] { menu.soundOn, menu.musicOn, menu.hapticOn }, Shown(menu));
        // One click on each toggle turns all three from 1 to 0 and swaps each button to its off
        // sprite.
        foreach (var toggle in Toggles) Harness.Click(toggle);
        Assert.Equal(new[] { 0, 0, 0 }, Settings());
        Assert.Equal(new[] { menu.soundOff, menu.musicOff, menu.hapticOff }, Shown(menu));
        // With sound off, opening the dialog again plays no click.
        Assert.DoesNotContain("PlayOneShot", Captured(() => Harness.Click("OnSettingsClicked")));

        // After a restart with music off, the background music holder stays inactive. Turning the
        // toggles back on and restarting brings it back.
        NextStart();
        Assert.False(Harness.Find("bgMusicHolder").activeSelf);
        menu = Menu;
        foreach (var toggle in Toggles) Harness.Click(toggle);
        Assert.Equal(new[] { menu.soundOn, menu.musicOn, menu.hapticOn }, Shown(menu));
        Assert.Equal(new[] { 1, 1, 1 }, Settings());
        NextStart();
        Assert.True(Harness.Find("bgMusicHolder").activeSelf);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void EachSoundPlaysOnlyWhileSoundIsOn()
    {
        Returning();
        var sounds = Harness.Find<SoundController>();
        // Every public method declared on SoundController whose name starts with Play is
        // collected, so a new Play method is tested without editing this test. Each must take no
        // parameters, because Invoke passes none.
        var plays = typeof(SoundController).GetMethods().Where(m => m.Name.StartsWith("Play") && m.DeclaringType == typeof(SoundController)).ToArray();
        foreach (var on in new[] { 1, 0 })
        {
            // The pref changes between calls with no reboot, so the test expects each play call to
            // read the sound setting again.
            PlayerPrefs.SetInt("sound", on);
            foreach (var play in plays)
                Assert.True(Captured(() => play.Invoke(sounds, null)).Contains("PlayOneShot") == (on == 1), play.Name + " with sound " + on);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheShopSellsChestsForGoldOrAnAdAndSendsGoldPacksToTheStore()
    {
        Returning(("unopenedChest", 0));
        var menu = Menu;
        Harness.Click("OnShopClicked");
        Harness.Wait(DialogTime);
        Assert.Equal(-100, menu.shopDialog.transform.localPosition.y, 1);
        // Pack prices: 5000 gold for 1 chest, 40000 for 10 and 200000 for 50.
        foreach (var (button, price, chests) in new[] { ("On1ChestClicked", 5000, 1), ("On10ChestClicked", 40000, 10), ("On50ChestClicked", 200000, 50) })
        {
            // These are reset on each pass, so the counts belong to one pack rather than adding
            // up.
            PlayerPrefs.SetInt("unopenedChest", 0);
            PlayerPrefs.SetInt("totalGoldSpent", 0);
            // One gold short, the purchase is refused: gold and chests are unchanged, and the gold
            // counter briefly rotates.
            PlayerPrefs.SetInt("gold", price - 1);
            Harness.Click(button);
            Assert.Equal((price - 1, 0), (Pref("gold"), Pref("unopenedChest")));
            // rotation.z is a quaternion component, so a nonzero value means the counter is turned
            // about z. It must start within 0.5 s.
            Assert.True(Harness.WaitUntil(() => Math.Abs(menu.currentGold.transform.rotation.z) > 1e-3f, 0.5f), "the gold counter shakes");
            Harness.Wait(1.2f);
            Assert.Equal(0, menu.currentGold.transform.rotation.z, 4);
            // At the exact price the pack is bought: gold drops to 0, the chests arrive, and
            // totalGoldSpent records the price.
            PlayerPrefs.SetInt("gold", price);
            Harness.Click(button);
            Assert.Equal((0, chests, price), (Pref("gold"), Pref("unopenedChest"), Pref("totalGoldSpent")));
        }
        Harness.Click("OnChestWithAdClicked");
        // The last pass left 50 chests. The ad chest costs nothing, so the count goes from 50 to
        // 51 with gold still 0.
        Assert.Equal((0, 51), (Pref("gold"), Pref("unopenedChest")));

        // In the harness each of the four gold packs logs a failed purchase, and no gold is
        // credited.
        var log = Captured(() => { for (int pack = 1; pack <= 4; pack++) Harness.Click("BuyConsumable" + pack); });
        Assert.Equal(4, Lines(log, "OnPurchaseFailed: FAIL"));
        Assert.Equal(0, Pref("gold"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void OpeningAChestGivesThreeFragmentsShowsTheirCountsAndCloses()
    {
        // Runs once with haptics on and once off, so the expected vibration count is 3 × haptic:
        // 3, then 0.
        foreach (var haptic in new[] { 1, 0 })
        {
            Returning(("unopenedChest", 1), ("haptic", haptic));
            var menu = Menu;
            var texts = new[] { menu.chestRewardText1, menu.chestRewardText2, menu.chestRewardText3 };
            var log = Captured(() =>
            {
                Harness.Click("OnChestClicked");
                Assert.Equal(0, Pref("unopenedChest"));
                // The open button is disabled while the chest opens, so a second click cannot
                // start another opening.
                Assert.False(menu.chestOpenBtn.GetComponent<Button>().enabled);
                // The third reward text filling in marks the last of the three fragments as shown.
                Assert.True(Harness.WaitUntil(() => texts[2].text != "", DialogTime + 10));
            });
            // The three fragments can be split across the heroes in any way; only their total is
            // fixed.
            Assert.Equal(3, Pref("spartanFragment") + Pref("vikingFragment") + Pref("amazonFragment"));
            // Each text shows a count over that hero's threshold of 50, 100 or 150.
            Assert.All(texts, t => Assert.Matches(@"^\d+/(50|100|150) Found$", t.text));
            Assert.Equal(3, Lines(log, "PlayOneShot chestInsideItems"));
            Assert.Equal(3 * haptic, Lines(log, "Handheld.Vibrate"));

            // The dialog closes by itself. Afterwards the button is enabled again but hidden, and
            // none of the nine listed objects is left active.
            Assert.True(Harness.WaitUntil(() => !menu.chestDialog.activeSelf, DialogTime + 2));
            Assert.Equal((true, false), (menu.chestOpenBtn.GetComponent<Button>().enabled, menu.chestOpenBtn.activeSelf));
            Assert.DoesNotContain(new[] { menu.sd1, menu.sd2, menu.sd3, menu.vd1, menu.vd2, menu.vd3, menu.ad1, menu.ad2, menu.ad3 }, o => o.activeSelf);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void TheTempleShowsEachHeroAndOnlyAnUnlockedOneCanBeChosen()
    {
        // Spartan is exactly at its threshold of 50, viking is one short of 100, and amazon is far
        // below. Caveman is expected as unlocked without any fragments.
        Returning(("spartanFragment", 50), ("vikingFragment", 99), ("amazonFragment", 10));
        var menu = Menu;
        Harness.Click("OnTempleClicked");
        Harness.Wait(DialogTime);
        Assert.Equal(-100, menu.templeDialog.transform.localPosition.y, 1);
        Assert.Equal((true, false), (menu.cavemanImg.activeSelf, menu.templeLockImg.activeSelf));
        Assert.Equal(new[] { "Unlocked", "Unlocked", "99/100 Found", "10/150 Found" }, new[] { menu.cavemanUnlockedText,
            menu.spartanUnlockedText, menu.vikingUnlockedText, menu.amazonUnlockedText }.Select(t => t.text));

        Harness.Click("OnTempleVikingClicked");
        // Viewing a locked hero shows the lock and keeps playerType at 1, the caveman.
        Assert.Equal((true, false, true, 1), (menu.vikingImg.activeSelf, menu.cavemanImg.activeSelf, menu.templeLockImg.activeSelf, Pref("playerType")));

        Harness.Click("OnTempleSpartanClicked");
        // Viewing an unlocked hero selects it: playerType becomes 2, and the tick moves from the
        // caveman to the spartan.
        Assert.Equal((true, false, true, false, 2), (menu.spartanImg.activeSelf, menu.templeLockImg.activeSelf,
            menu.spartanTick.activeSelf, menu.cavemanTick.activeSelf, Pref("playerType")));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HeroesUnlockAtFiftyAHundredAndAHundredAndFiftyFragments()
    {
        // Each entry gives a hero, its threshold and its playerType. One fragment short the hero
        // stays locked and reads, for example, "49/50 Found". At the threshold, clicking again
        // selects it and reads "Unlocked".
        foreach (var (page, hero, need, type) in new[] { ("OnTempleSpartanClicked", "spartan", 50, 2), ("OnTempleVikingClicked", "viking", 100, 3), ("OnTempleAmazonClicked", "amazon", 150, 4) })
        {
            Returning((hero + "Fragment", need - 1));
            var menu = Menu;
            // The text field is read by name through reflection, built from the hero's name.
            var text = (Text)typeof(MenuButtonHandler).GetField(hero + "UnlockedText").GetValue(menu);
            Harness.Click(page);
            Assert.Equal((1, true, (need - 1) + "/" + need + " Found"), (Pref("playerType"), menu.templeLockImg.activeSelf, text.text));
            PlayerPrefs.SetInt(hero + "Fragment", need);
            Harness.Click(page);
            Assert.Equal((type, false, "Unlocked"), (Pref("playerType"), menu.templeLockImg.activeSelf, text.text));
        }
        // One short of each: a chest's fragment, whichever hero, completes it.
        Returning(("unopenedChest", 1), ("spartanFragment", 49), ("vikingFragment", 99), ("amazonFragment", 149));
        var chest = Menu;
        Harness.Click("OnChestClicked");
        Assert.True(Harness.WaitUntil(() => chest.chestRewardText3.text != "", DialogTime + 10));
        Assert.All(new[] { chest.chestRewardText1, chest.chestRewardText2, chest.chestRewardText3 }, t => Assert.Equal("Unlocked", t.text));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void MatchesSetTheirStakeAndLoadTheirSceneOrOpenTheShop()
    {
        // Each button needs some gold and sets a stake. Practice needs 25 gold but stakes 0.
        foreach (var (button, need, stake, scene) in new[] { ("OnDuelClicked", 100, 100, "GameScene"), ("OnBattleClicked", 500, 500, "GameScene"), ("OnPractiseClicked", 25, 0, "PracticeScene") })
        {
            Returning(("gold", need - 1));
            // -1 is a marker, so a click that never sets the stake can be detected.
            GameStarter.betAmount = -1;
            Harness.Click(button);
            // One gold short: the scene stays MainMenu, the stake is untouched, and the shop opens
            // instead.
            Assert.Equal(("MainMenu", -1), (Harness.Scene, GameStarter.betAmount));
            Assert.True(Menu.shopDialog.activeSelf);

            Returning(("gold", need));
            var log = Captured(() => Harness.Click(button));
            Assert.Equal((scene, stake), (Harness.Scene, GameStarter.betAmount));
            // Practice stakes nothing; only its analytics sink names 25 gold.
            if (scene == "PracticeScene") Assert.Contains("GameAnalytics.NewResourceEvent Sink coin 25 coin practice", log);
            Harness.Wait(0.5f);
            Assert.Empty(Engine.Errors);
        }
    }

    [Fact]
    public void ThePrivacyPolicyOpensItsAddress()
    {
        Returning();
        // The click is checked only through the entry it logs.
        var log = Captured(() => Harness.Click("OnPrivacyPolicyClicked"));
        Assert.Contains("Application.OpenURL https://developer.example/privacy_policy/privacy_policy.html", log);
        Assert.Empty(Engine.Errors);
    }
}
