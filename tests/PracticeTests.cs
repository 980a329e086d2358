/*
 * Plays practice mode through the harness: each test boots, opens Practice from the menu and keeps
 * its GameControllerPractice, then drives pulls and touches on discs and waits on game time. The
 * side on turn is read from which timer object is active, with the player's timer as side 0 and
 * the bot's as side 1. A side's discs are found by tag and height. Shot credit is read from static
 * flags on DiskControllerPractice, which outlive a turn, so tests clear them. The tests cover
 * setup, turn order, shot gestures and the end of a match.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PracticeTests
{
    /// <summary>
    /// Set by OpenPractice; every helper below reads it, so OpenPractice must run first.
    /// </summary>
    static GameControllerPractice game;

    /// <summary>Menu, then Practice; returns the game time at which PracticeScene was built.</summary>
    static float OpenPractice()
    {
        Harness.Wait(1);
        Harness.Click("OnPractiseClicked");
        Assert.Equal("PracticeScene", Harness.Scene);
        game = Harness.Find<GameControllerPractice>();
        // The returned time lets a test measure how long setup took before the first turn.
        return Time.time;
    }

    /// <summary>
    /// False between turns, when neither timer is shown.
    /// </summary>
    static bool OnTurn => game.playerTimer.gameObject.activeSelf || game.botTimer.gameObject.activeSelf;
    static int Side => game.playerTimer.gameObject.activeSelf ? 0 : 1;
    /// <summary>
    /// Only non-null discs above y 0 count. The tag picks the side: "disk" for side 0 and "diskBot"
    /// for side 1.
    /// </summary>
    static GameObject[] DiscsOf(int side) => game.discs.Where(d => d != null && d.transform.position.y > 0 && d.tag == (side == 0 ? "disk" : "diskBot")).ToArray();
    static Vector3[] Positions() => game.discs.Where(d => d != null).Select(d => d.transform.position).ToArray();
    /// <summary>
    /// Only horizontal velocity is checked, and only for bodies above y 0.
    /// </summary>
    static bool Moving() => game.Alldiscs.Any(r => r != null && r.transform.position.y > 0 && (r.velocity.x != 0 || r.velocity.z != 0));
    static bool Credited(int side) => side == 0 ? DiskControllerPractice.playerMadeShot : DiskControllerPractice.botMadeShot;
    /// <summary>
    /// The credit flags are static, so a shot from one turn stays set until it is cleared here.
    /// </summary>
    static void Uncredit(int side) { if (side == 0) DiskControllerPractice.playerMadeShot = false; else DiskControllerPractice.botMadeShot = false; }

    [Theory]
    [InlineData(1, "caveman")]
    [InlineData(2, "spartan")]
    [InlineData(3, "viking")]
    [InlineData(4, "amazon")]
    public void SetupShowsTheStoredHeroOnBothSidesAndStartsAfterZoomAndCoinFlip(int playerType, string hero)
    {
        Harness.Fresh(1);
        // The hero is chosen before Boot so the practice setup reads it.
        PlayerPrefs.SetInt("playerType", playerType);
        Program.Boot();
        float loaded = OpenPractice();
        var starter = Harness.Find<GameStarterPractice>();
        // Reads a public field of the starter by name, so each hero's sprite and textures are
        // found from its name string.
        T Of<T>(string field) => (T)typeof(GameStarterPractice).GetField(field).GetValue(starter);

        // At 0.9 s the rematch screen is still up; by 1.1 s it is gone.
        Harness.Wait(0.9f);
        Assert.True(starter.RematchScreen.activeSelf);
        Assert.Equal("Player 1", starter.playerUsername.text);
        Assert.Equal("Player 2", starter.botUsername.text);
        var sprite = Of<Sprite>(hero + "Sprite");
        for (int i = 1; i <= 6; i++)
        {
            Assert.Same(sprite, Harness.Find("playerSoldier" + i).GetComponent<Image>().sprite);
            Assert.Same(sprite, Harness.Find("botSoldier" + i).GetComponent<Image>().sprite);
        }
        // Avatars are indexed from zero: playerType 3 (viking) uses avatars[2]. Both sides show
        // the same hero.
        var avatar = starter.avatars[playerType - 1];
        foreach (var image in new[] { starter.userImage, starter.botImage, starter.playerBannerAvatar, starter.botBannerAvatar })
            Assert.Same(avatar, image.sprite);
        Assert.Same(Of<Texture>(hero), starter.discMat.mainTexture);
        Assert.Same(Of<Texture>(hero + "Bot"), starter.botDiscMat.mainTexture);

        Harness.Wait(0.2f);
        Assert.False(starter.RematchScreen.activeSelf);

        // 1 s overlay + 3 s zoom + 1 s coin flip + 2 s "Goes First" banner
        Assert.True(Harness.WaitUntil(() => OnTurn, 10));
        // The phases total 1 + 3 + 1 + 2 = 7 s.
        Assert.True(Time.time - loaded >= 7f);
        // The camera must have finished its zoom at this end point, within 0.01.
        Assert.True(Vector3.Distance(new Vector3(-0.08f, 7.1f, -0.1f), game.mainCam.transform.position) < 0.01f);
        bool first = GameControllerPractice.playerStarts;
        Assert.Equal(first ? "Player 1 Goes First" : "Player 2 Goes First", game.yourTurnText.text);
        Assert.Equal(first ? 0 : 1, Side);
        // turnNotifier holds the index of the side on turn.
        Assert.Equal(Side, GameControllerPractice.turnNotifier);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TurnsAlternateAndOnlyTheSideOnTurnCanShoot()
    {
        Harness.Start(1);
        OpenPractice();
        int previous = -1;
        // Three turns with a shot each: the side must change from each turn to the next.
        for (int turn = 0; turn < 3; turn++)
        {
            Assert.True(Harness.WaitUntil(() => OnTurn, 10));
            int side = Side;
            if (previous >= 0)
            {
                Assert.NotEqual(previous, side);
                Assert.Equal(side == 0 ? "Player 1's Turn" : "Player 2's Turn", game.yourTurnText.text);
            }
            // the banner holds the turn for 2.5 s before it is handed over
            Assert.True(Harness.WaitUntil(() => GameControllerPractice.turnNotifier == side, 3));
            // Clears the flag set by the previous turn's shot, so the check below starts from no
            // credit on either side.
            Uncredit(1 - side);

            var before = Positions();
            // Pulling an opponent's disc moves nothing and credits nobody.
            Harness.Pull(DiscsOf(1 - side)[0], new Vector3(0, 100));
            Assert.Equal(before, Positions());
            Assert.False(Credited(0) || Credited(1));

            var own = DiscsOf(side)[0];
            Harness.Pull(own, new Vector3(0, 100));
            Assert.NotEqual(Vector3.zero, own.GetComponent<Rigidbody>().velocity);
            Assert.True(Credited(side));
            Assert.False(Credited(1 - side));

            // The turn ends once the shot has played out, and no disc is still sliding then.
            Assert.True(Harness.WaitUntil(() => !OnTurn, 15));
            Assert.False(Moving());
            previous = side;
        }
        // a turn with no shot ends as its bar empties, about 21 s, on either side
        for (int turn = 0; turn < 2; turn++)
        {
            Assert.True(Harness.WaitUntil(() => OnTurn, 10));
            int side = Side;
            float start = Time.time;
            Assert.True(Harness.WaitUntil(() => !OnTurn, 30));
            // A turn with no shot lasts its full bar of about 21 s, so the wait falls between 20.5
            // and 21.5.
            Assert.InRange(Time.time - start, 20.5f, 21.5f);
            Assert.True(Harness.WaitUntil(() => OnTurn, 10));
            Assert.NotEqual(side, Side);
        }
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AShortPullShootsNothingAndATwoFingerShotIsCreditedToTheSideOnTurn()
    {
        Harness.Start(1);
        OpenPractice();
        Assert.True(Harness.WaitUntil(() => OnTurn, 10));
        int side = Side;
        var own = DiscsOf(side)[0];
        var before = Positions();

        // A 30 px pull is too short: nothing moves, no credit is given, and the turn stays with
        // the same side.
        Harness.Pull(own, new Vector3(0, 30));
        Harness.Wait(1);
        Assert.Equal(before, Positions());
        Assert.False(Credited(side));
        Assert.True(OnTurn);
        Assert.Equal(side, Side);

        // a second finger pulled 45 px arms no shot; after both lift at once a pull elsewhere aims nothing
        var at = Harness.ScreenOf(own);
        // Finger 0 holds the disc while finger 1 drags elsewhere. Lifting both and running one
        // frame releases the gesture before the next pull.
        Harness.Touch(0, at);
        Harness.Touch(1, new Vector3(200, 200));
        Harness.Touch(1, new Vector3(200, 245));
        Engine.Lift(1);
        Harness.Lift(0);
        Engine.Frame();
        Harness.Touch(0, new Vector3(300, 300));
        Harness.Touch(0, new Vector3(300, 500));
        Harness.Lift(0);
        Harness.Wait(1);
        Assert.Equal(before, Positions());
        Assert.False(Credited(side));

        // a second finger pulled 100 px up the screen shoots the held disc the other way: world -z
        Harness.Touch(0, at);
        Harness.Touch(1, new Vector3(200, 200));
        Harness.Touch(1, new Vector3(200, 300));
        Harness.Lift(1);
        Harness.Lift(0);
        Engine.Frame();
        // Dragging the second finger up the screen sends the held disc toward negative world z.
        Assert.True(own.GetComponent<Rigidbody>().velocity.z < 0);
        Assert.True(Credited(side));
        Assert.False(Credited(1 - side));
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void AllSixDiscsDownEndsThePracticeWithoutRewards(bool player1Wins)
    {
        Harness.Start(1);
        OpenPractice();
        Assert.True(Harness.WaitUntil(() => OnTurn, 10));
        var over = Harness.Find<GameOverHandler>();
        // The prefs are saved as sorted "key=value" strings so the comparison after the match
        // catches any change.
        var prefs = PlayerPrefs.All.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value).ToList();
        var console = Console.Out;
        var output = new StringWriter();
        // Console output is captured to check for analytics calls. It is restored in finally, so a
        // failed assert still leaves the console as it was.
        Console.SetOut(output);
        try
        {
            // Putting six of the losing side's discs over six holes, keeping their height and
            // using only the holes' x and z, ends the match.
            var holes = Engine.Objects.Where(o => o.tag == "hole").ToArray();
            var losers = DiscsOf(player1Wins ? 1 : 0);
            for (int i = 0; i < 6; i++)
                losers[i].transform.position = new Vector3(holes[i].transform.position.x, losers[i].transform.position.y, holes[i].transform.position.z);
            Assert.True(Harness.WaitUntil(() => over.menuBtn.activeSelf, 5));
            Harness.Wait(1);
        }
        finally { Console.SetOut(console); }

        Assert.Equal(player1Wins ? "Player 1 Won" : "Player 2 Won", over.whoWon.text);
        // The test expects the caveman sprite for both sides.
        var hero = Harness.Find<GameStarterPractice>().cavemanSprite;
        for (int i = 1; i <= 6; i++)
        {
            // The winner's soldiers keep the hero sprite, and the loser's show the dead sprite.
            Assert.Same(player1Wins ? hero : over.dead, Harness.Find("playerSoldier" + i).GetComponent<Image>().sprite);
            Assert.Same(player1Wins ? over.dead : hero, Harness.Find("botSoldier" + i).GetComponent<Image>().sprite);
        }
        Assert.True(over.menuBtn.activeSelf);
        Assert.False(over.newMatchBtn.activeSelf);
        // No pref changed, so practice gives no rewards. No analytics call is printed either.
        Assert.Equal(prefs, PlayerPrefs.All.OrderBy(p => p.Key).Select(p => p.Key + "=" + p.Value).ToList());
        Assert.DoesNotContain("GameAnalytics.", output.ToString());

        Harness.Click("OnMenuClicked");
        Assert.Equal("MainMenu", Harness.Scene);
        Assert.Empty(Engine.Errors);
    }
}
