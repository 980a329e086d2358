/*
 * Plays whole matches through Harness and checks the results in PlayerPrefs, disc bodies, UI
 * sprites and the captured console. Each test calls StartMatch, which gives a fresh world and save
 * folder, lets the test store prefs before Program.Boot reads them, and clicks a menu button that
 * starts the match. After that, game time advances through waits, touch frames or clicks. Helpers
 * put discs straight onto the table plane, move unused discs off the table, or drop a whole side
 * into a hole. The seed fixes random choices such as which side starts. Every test ends by
 * expecting Engine.Errors to be empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
    // Captures the console, where sounds, vibration and ads are logged.
    sealed class Log : IDisposable
    {
        /// <summary>
        /// The previous writer is kept so that Dispose can put it back; with `using`, this also
        /// happens when an assertion throws.
        /// </summary>
        readonly TextWriter old = Console.Out;
        readonly StringWriter text = new StringWriter();
        public Log() => Console.SetOut(text);
        /// <summary>
        /// Only whole lines count, compared after trailing whitespace (such as a '\r') is trimmed,
        /// so a line that merely contains the text does not match.
        /// </summary>
        public int Count(string line) => text.ToString().Split('\n').Count(l => l.TrimEnd() == line);
        public void Dispose() => Console.SetOut(old);
    }

    /// <summary>
    /// The order matters. Fresh resets statics and the save folder, prefs then writes the values
    /// that Boot reads at launch, and only then does the click start a duel or a battle.
    /// </summary>
    static void StartMatch(int seed = 1, string button = "OnDuelClicked", Action prefs = null)
    {
        Harness.Fresh(seed);
        prefs?.Invoke();
        Program.Boot();
        Harness.Click(button);
    }

    static GameObject Disc(string name) => Harness.Find(name);
    static Rigidbody Body(string name) => Disc(name).GetComponent<Rigidbody>();
    /// <summary>
    /// The ceiling is active only during the bot's turn, as WaitTurn requires.
    /// </summary>
    static bool Ceiling => Harness.Find("ceiling").activeSelf;
    /// <summary>
    /// Positions of every object whose tag starts with "disk", from both sides, in Engine.Objects
    /// order.
    /// </summary>
    static Vector3[] Spots() => Engine.Objects.Where(o => o.tag.StartsWith("disk")).Select(o => o.transform.position).ToArray();
    /// <summary>
    /// Velocity is compared exactly, so even a tiny leftover drift counts as moving.
    /// </summary>
    static string[] Moving => Engine.Objects.Where(o => o.GetComponent<Rigidbody>() is { } rb && rb.velocity != Vector3.zero).Select(o => o.name).ToArray();

    static int Pref(string key) => PlayerPrefs.GetInt(key);
    /// <summary>
    /// The bot's shot must come within 30 seconds of game time.
    /// </summary>
    static void WaitShot() => Assert.True(Harness.WaitUntil(() => BotController.botMadeShot, 30));

    /// <summary>
    /// Side 0 is the player's turn and side 1 the bot's; the notifier and the ceiling must agree
    /// within 60 seconds.
    /// </summary>
    static void WaitTurn(int side) =>
        Assert.True(Harness.WaitUntil(() => GameController.turnNotifier == side && Ceiling == (side == 1), 60));

    static void Place(string name, float x, float z)
    {
        Disc(name).transform.position = new Vector3(x, 0.3714166f, z);
        // Zeroing velocity leaves the placed disc at rest, so it is not listed in Moving.
        Body(name).velocity = Vector3.zero;
    }

    // Moves the other discs beyond the rails (x ≥ 10), out of every line on the table.
    static void ParkAllBut(params string[] keep)
    {
        int i = 0;
        foreach (var d in Engine.Objects.Where(o => o.tag.StartsWith("disk") && !keep.Contains(o.name)).ToList())
            Place(d.name, 10 + 0.6f * i++, 0);
    }

    // Drops one side's six discs into lowerMiddleHole and lets the game-over sequence run for the given time.
    static void AllDown(string side, float wait = 8)
    {
        // All six discs land on exactly one point; Bounce skips pairs less than 1e-6 apart, so
        // none is pushed aside before the hole takes them.
        for (int i = 1; i <= 6; i++) Place(side + i, 0, 1.5f);
        Harness.Wait(wait);
    }

    [Fact]
    public void A_SearchTakesTheStakeAndFindsALevelledNamedBot()
    {
        StartMatch(3, "OnBattleClicked", () => { PlayerPrefs.SetInt("level", 10); PlayerPrefs.SetInt("playerType", 3); });
        var s = Harness.Find<GameStarter>();
        // One frame is enough for the battle stake to be taken, which leaves 500 gold.
        Harness.Wait(0.02f);
        Assert.Equal(500, Pref("gold"));
        var shown = new HashSet<string>();
        // Records each distinct text shown while the search runs, until the text stops starting
        // with "Searching".
        Harness.WaitUntil(() => { shown.Add(s.botUsername.text); return !s.botUsername.text.StartsWith("Searching"); }, 10);
        Assert.Equal(4, shown.Count(t => t.StartsWith("Searching")));
        Assert.Contains(s.botUsername.text, s.GetComponent<NameGenerator>().names);
        Assert.Equal(s.botUsername.text, PlayerPrefs.GetString("botUsername"));
        // The bot's level should be within 5 below and 4 above the player's level of 10.
        Assert.InRange(int.Parse(s.botLevelBanner.GetComponent<Text>().text), 5, 14);
        int faction = Array.IndexOf(s.avatars, s.botBannerAvatar.sprite);
        bool own = faction == 2; // seed 3: the bot rolls the player's faction (viking), so wears the bot skins
        Assert.Same((own ? new[] { s.cavemanSpriteBot, s.spartanSpriteBot, s.vikingSpriteBot, s.amazonSpriteBot }
            : new[] { s.cavemanSprite, s.spartanSprite, s.vikingSprite, s.amazonSprite })[faction], s.botSoldier1.sprite);
        // The pot fills, and then turnNotifier moves off 2 as the first turn begins.
        Assert.True(Harness.WaitUntil(() => s.potImage.sprite == s.fullPot, 5));
        Assert.True(Harness.WaitUntil(() => GameController.turnNotifier != 2, 10));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void B_DiscsAreShuffledAndTimedTurnsAlternate()
    {
        StartMatch();
        var before = Spots();
        Harness.Wait(0.02f);
        var after = Spots();
        // One frame later the set of positions is the same but their order differs, so the discs
        // have swapped spots.
        Assert.Equal(before.OrderBy(p => p.x).ThenBy(p => p.z), after.OrderBy(p => p.x).ThenBy(p => p.z));
        Assert.NotEqual(before, after);

        var game = Harness.Find<GameController>();
        Assert.True(Harness.WaitUntil(() => GameController.turnNotifier != 2, 30));
        Assert.Equal(GameController.playerStarts ? 0 : 1, GameController.turnNotifier);
        Assert.True(Vector3.Distance(new Vector3(-0.08f, 7.1f, -0.1f), Camera.main.transform.position) < 0.01f);
        WaitTurn(0);
        float start = Time.time;
        var colours = new List<Color>();
        // Collects each new timer colour until the timer hides.
        Harness.WaitUntil(() => { if (!colours.Contains(game.playerTimer.color)) colours.Add(game.playerTimer.color); return !game.playerTimer.gameObject.activeSelf; }, 30);
        // 100 passes of 0.2 s, then a 1 s pause.
        Assert.InRange(Time.time - start, 20.5f, 21.5f);
        // The last three colours seen must be green, then yellow, then red.
        Assert.Equal(new[] { Color.green, Color.yellow, Color.red }, colours.Skip(colours.Count - 3));
        // The recorded total turn time includes this timeout of at least 20.5 seconds.
        Assert.InRange(PlayerPrefs.GetFloat("totalTurnTime"), 20.5f, 45f);
        int taken = Pref("totalTurnTaken");
        WaitShot();
        WaitTurn(0);
        // The timed-out turn counts as taken by the time the player's next turn begins.
        Assert.Equal(taken + 1, Pref("totalTurnTaken"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void C_PullingAPlayerDiscShootsItScaledByTheHeroAndTheTurnEndsOnceAllRest()
    {
        StartMatch(1, prefs: () => PlayerPrefs.SetInt("playerType", 3));
        WaitTurn(0);
        Harness.Pull(Disc("Disk3"), new Vector3(-72, 96));
        // Scale 120 px × 0.01 times the viking's 1800, over one 0.02 s step on mass 2.
        Assert.True(Vector3.Distance(new Vector3(-0.6f, 0, 0.8f) * 21.6f, Body("Disk3").velocity) < 0.1f);
        Assert.True(DiskController.playerMadeShot);
        Assert.True(Ceiling);
        // The turn waits while a disc still moves (DiskBot6, jiggled off the table), and passes once it rests.
        Place("DiskBot6", 10, 0);
        var timer = Harness.Find<GameController>().playerTimer.gameObject;
        for (int i = 0; i < 400; i++)
        {
            // The velocity is set anew each frame with alternating sign, so drag never brings it
            // below the rest speed. 400 frames of 0.02 seconds give 8 seconds with the timer still
            // shown.
            Body("DiskBot6").velocity = new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0, 0);
            Engine.Frame();
            Assert.True(timer.activeSelf);
        }
        Body("DiskBot6").velocity = Vector3.zero;
        // Once the disc stops, the turn ends within 2.1 seconds.
        Assert.True(Harness.WaitUntil(() => !timer.activeSelf, 2.1f));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void D_BotWaitsThePlayersAverageTurnAndShoots()
    {
        StartMatch(2, prefs: () => { PlayerPrefs.SetFloat("totalTurnTime", 12); PlayerPrefs.SetInt("totalTurnTaken", 4); });
        WaitTurn(1);
        // 12 ÷ 4 = 3 seconds, the player's average turn.
        float expected = PlayerPrefs.GetFloat("totalTurnTime") / Pref("totalTurnTaken"), start = Time.time;
        WaitShot();
        Assert.InRange(Time.time - start, expected, expected + 0.1f);
        // Exactly one disc moves after the bot's shot, and it is one of the bot's.
        Assert.Single(Moving);
        Assert.StartsWith("DiskBot", Moving[0]);
        WaitTurn(0);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void E_FallenDiscsAreMarkedDeadAndPlayerDiscsRemoved()
    {
        StartMatch();
        WaitTurn(0);
        ParkAllBut("Disk1", "DiskBot1");
        Place("Disk1", 0.5f, -0.5f);
        Place("DiskBot1", 1f, -1f);
        using var log = new Log();
        // A pull right and down pushes Disk1 to world +x, -z, into DiskBot1 and on to upperLeftHole.
        Harness.Pull(Disc("Disk1"), new Vector3(100, -100));
        // DiskBot1 must drop below the table within 3 seconds.
        Assert.True(Harness.WaitUntil(() => Disc("DiskBot1").transform.position.y < 0, 3));
        // The flags are indexed by disc number less one: DiskBot1 sets playerWon[0], and Disk2
        // later sets playerLost[1].
        Assert.True(GameOverHandler.playerWon[0]);
        var dead = Harness.Find("botDisk1Dead");
        // The dead marker shows, and its scale settles to 1 or below within a second.
        Assert.True(Harness.WaitUntil(() => dead.activeSelf && dead.transform.localScale.x <= 1, 1));
        Assert.Equal(1, log.Count("PlayOneShot dead"));
        Assert.Equal(1, log.Count("Handheld.Vibrate"));

        // With haptics off, the second fall plays its sound but does not vibrate, so the vibrate
        // count stays at 1.
        PlayerPrefs.SetInt("haptic", 0);
        // A random state whose next coin flip is heads: the bot answers the fall with emoji 1.
        int k = 0;
        // Tries seeds 1, 2, 3 and so on until the first Range(0, 2) draw is 0, then reseeds with
        // that k so that the draw is next in line.
        do UnityEngine.Random.InitState(++k); while (UnityEngine.Random.Range(0, 2) != 0);
        UnityEngine.Random.InitState(k);
        // Disk2 is placed over a hole and falls within a second.
        Place("Disk2", 1.45f, 1.45f);
        Assert.True(Harness.WaitUntil(() => Disc("Disk2").transform.position.y < 0, 1));
        Harness.Wait(0.9f);
        Assert.True(GameOverHandler.playerLost[1]);
        Assert.True(Harness.Find("playerDisk2Dead").activeSelf);
        // Disk2 is still there 0.9 seconds after the fall and gone 0.2 seconds later.
        Assert.NotNull(Disc("Disk2"));
        Harness.Wait(0.2f);
        Assert.Null(Disc("Disk2"));
        var h = Harness.Find<GameButtonHandler>();
        Assert.Same(h.emoji1, h.BotEmojiUse.sprite);
        Assert.Equal(2, log.Count("PlayOneShot dead"));
        Assert.Equal(1, log.Count("Handheld.Vibrate"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void F_EmojiPanelRollsAndEmojisShowWithBotReplies()
    {
        StartMatch();
        var h = Harness.Find<GameButtonHandler>();
        Harness.Click("OnEmojikClicked");
        // Half a second is enough for the panel to finish rolling out, at full x scale.
        Harness.Wait(0.5f);
        Assert.True(h.emojikBg.activeSelf);
        Assert.Equal(1f, h.emojikBg.transform.localScale.x);
        Harness.Click("OnEmojikClicked");
        Harness.Wait(0.5f);
        Assert.False(h.emojikBg.activeSelf);
        // toggled again while it rolls out, the panel rolls back up
        Harness.Click("OnEmojikClicked");
        Harness.Wait(0.1f);
        Harness.Click("OnEmojikClicked");
        Harness.Wait(0.5f);
        Assert.False(h.emojikBg.activeSelf);

        var sprites = new[] { h.emoji1, h.emoji2, h.emoji3, h.emoji4, h.emoji5, h.emoji6 };
        // Emojis the bot may reply with, by player emoji 1 to 6.
        var replies = new[] { new[] { 4, 6 }, new[] { 4, 6 }, new[] { 4, 6 }, new[] { 3, 6 }, new[] { 4, 1 }, new[] { 1, 4 } };
        int replied = 0;
        for (int i = 1; i <= 6; i++)
        {
            // Reset before each click, so a set flag belongs to this click alone.
            GameButtonHandler.botShouldUseEmoji = false;
            // Program.Click runs no frame, so the player's emoji is checked in the very frame it
            // is clicked.
            Program.Click("OnEmojiClicked", i);
            Assert.True(h.PlayerEmojiUsageArea.activeSelf);
            Assert.Same(sprites[i - 1], h.PlayerEmojiUse.sprite);
            if (GameButtonHandler.botShouldUseEmoji)
            {
                int n = GameButtonHandler.botEmojiNumber;
                Assert.Contains(n, replies[i - 1]);
                // The bot's reply shows 1.6 seconds later.
                Harness.Wait(1.6f);
                Assert.Same(sprites[n - 1], h.BotEmojiUse.sprite);
                Assert.True(h.BotEmojiUsageArea.activeSelf);
                replied++;
            }
            // By 4.2 seconds later the player's emoji has hidden.
            Harness.Wait(4.2f);
            Assert.False(h.PlayerEmojiUsageArea.activeSelf);
        }
        // At least one of the six emojis must draw a reply.
        Assert.NotEqual(0, replied);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void G_VictoryPaysTwiceTheStakeAndMenuReturns()
    {
        using var log = new Log();
        StartMatch();
        WaitTurn(0);
        AllDown("DiskBot", 0);
        var over = Harness.Find<GameOverHandler>();
        // read, and left, as soon as the buttons show
        Assert.True(Harness.WaitUntil(() => over.menuBtn.activeSelf, 8));
        // 200 is twice a 100 stake, added to the 900 left after the stake.
        Assert.Equal(900 + 200, Pref("gold"));
        Assert.Equal(1, Pref("matchWinCount"));
        Assert.Equal(1, Pref("matchPlayedCount"));
        Assert.Equal(6, Pref("totalKilledCount"));
        // One win counts down from the 5 that a level-up resets the counter to.
        Assert.Equal(4, Pref("winRemainToLevelUp"));
        Assert.InRange(Pref("averageMatchPlayTime"), 10, 40);
        // Uses == rather than Assert.Null, so the Object's own equality operator decides whether
        // each coin is null.
        Assert.All(over.coins, c => Assert.True(c == null));
        Assert.True(over.playerGoldStack.activeSelf);
        Harness.Click("OnMenuClicked");
        Assert.Equal("MainMenu", Harness.Scene);
        // Leaving for the menu shows one interstitial ad.
        Assert.Equal(1, log.Count("HZInterstitialAd.Show: interstitial shown"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FifthWinLevelsUpThenDefeatCountsALossAndNewMatchNeedsTheStake()
    {
        StartMatch(1, "OnBattleClicked", () => { PlayerPrefs.SetInt("winRemainToLevelUp", 1); PlayerPrefs.SetInt("level", 3); });
        WaitTurn(0);
        AllDown("DiskBot");
        // 1000, twice the 500 stake, plus 2000 more in the match that takes the level from 3 to 4,
        // added to the 500 left after the stake.
        Assert.Equal(500 + 1000 + 2000, Pref("gold"));
        Assert.Equal(4, Pref("level"));
        Assert.Equal(5, Pref("winRemainToLevelUp"));

        Harness.Click("OnNewMatchClicked");
        Assert.Equal("GameScene", Harness.Scene);
        WaitTurn(0);
        // 3500 less the new match's 500 stake.
        Assert.Equal(3000, Pref("gold"));
        AllDown("Disk");
        // A loss pays nothing back.
        Assert.Equal(3000, Pref("gold"));
        Assert.Equal(1, Pref("matchLostCount"));
        Assert.Equal(2, Pref("matchPlayedCount"));
        // 499 is one below the 500 stake, so a new match sends the player back to the menu.
        PlayerPrefs.SetInt("gold", 499);
        Harness.Click("OnNewMatchClicked");
        Assert.Equal("MainMenu", Harness.Scene);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotNeedsFiftyPixelsAndThePlayersTurnAndTwoFingersAimToo()
    {
        StartMatch(2, prefs: () => PlayerPrefs.SetInt("playerType", 2));
        // Seed 2: the bot starts, so only its turn has raised the ceiling.
        WaitTurn(1);
        // A pull during the bot's turn does nothing.
        Harness.Pull(Disc("Disk2"), new Vector3(120, 0));
        Assert.Equal(Vector3.zero, Body("Disk2").velocity);
        Assert.False(DiskController.playerMadeShot);

        WaitTurn(0);
        // 48 pixels is below the 50 needed, and the failed pull leaves the ceiling down.
        Harness.Pull(Disc("Disk1"), new Vector3(0, 48));
        Assert.Equal(Vector3.zero, Body("Disk1").velocity);
        Assert.False(DiskController.playerMadeShot);
        Assert.False(Ceiling);
        Harness.Pull(Disc("Disk1"), new Vector3(0, 52));
        Assert.NotEqual(Vector3.zero, Body("Disk1").velocity);
        Assert.True(DiskController.playerMadeShot);

        WaitTurn(1);
        WaitTurn(0);
        // The first player disc still above the table.
        var disc = Engine.Objects.First(o => o.tag == "disk" && o.transform.position.y > 0);
        var p = new Vector3(300, 300);
        // 45 px arms no shot; both fingers lift in one frame, and a later pull elsewhere aims nothing.
        Harness.Touch(0, Harness.ScreenOf(disc));
        Harness.Touch(1, p);
        Harness.Touch(1, p + new Vector3(45, 0));
        // Lifting finger 1 without a frame lets both fingers end in the same frame; the extra
        // frame after that clears the Ended touches.
        Engine.Lift(1);
        Harness.Lift(0);
        Engine.Frame();
        Harness.Touch(0, p);
        Harness.Touch(0, p + new Vector3(0, 200));
        Harness.Lift(0);
        Engine.Frame();
        Assert.Empty(Moving);
        Assert.False(DiskController.playerMadeShot);
        Harness.Touch(0, Harness.ScreenOf(disc));
        Harness.Touch(1, p);
        Harness.Touch(1, p + new Vector3(120, 0));
        Harness.Lift(1);
        Harness.Lift(0);
        // The shot is applied one frame after the lift.
        Assert.Equal(Vector3.zero, Body(disc.name).velocity);
        Engine.Frame();
        // Second finger 120 px right: scale 1.2 × the spartan's 600, against the pull in world x.
        Assert.True(Vector3.Distance(new Vector3(-7.2f, 0, 0), Body(disc.name).velocity) < 0.01f);
        Assert.True(DiskController.playerMadeShot);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    // DiskBot3, Disk2 and upperMiddleHole (0, -1.5) about in line: the bot aims 0.3 behind Disk2, at (0, -0.4).
    [InlineData("DiskBot3", 0.05f, 0.3f, -0.05f, -0.7f)]
    // No line: upperMiddleHole lies between the discs, so the bot strikes Disk2 (Disk1 has fallen) head on.
    [InlineData("DiskBot1", -0.6f, -1.45f, 1.2f, 0f)]
    public void BotTakesAClearPocketingLineElseStrikesTheFirstPlayerDisc(string bot, float x, float z, float dx, float dz)
    {
        StartMatch(2);
        WaitTurn(1);
        ParkAllBut("Disk1", "Disk2", bot);
        // Disk1 falls and so does DiskBot6, so the losing player's handicap stays off.
        Disc("Disk1").transform.position = Disc("DiskBot6").transform.position = new Vector3(-10, -5, 0);
        // Disk2 goes to (0, -0.7) for the in-line case and to (0.6, -1.45) for DiskBot1 at (-0.6,
        // -1.45), which gives direction (1.2, 0).
        Place("Disk2", bot == "DiskBot1" ? 0.6f : 0, z < 0 ? -1.45f : -0.7f);
        Place(bot, x, z);
        WaitShot();
        Assert.Null(Disc("Disk1"));
        Assert.Equal(new[] { bot }, Moving);
        var v = Body(bot).velocity;
        // The velocity must point forward along (dx, dz), and its cross product with that
        // direction must be under 1e-3, so the two are parallel. For example, from (0.05, 0.3) to
        // the aim point (0, -0.4) the direction is (-0.05, -0.7).
        Assert.True(v.x * dx + v.z * dz > 0 && Math.Abs(v.x * dz - v.z * dx) < 1e-3f);
        Assert.Empty(Engine.Errors);
    }
}
