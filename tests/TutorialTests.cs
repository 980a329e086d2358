/*
 * Tests the tutorial flow. A first launch taps through the menu tips into TutorialScene, and the
 * teacher then types three tips, each advanced by a tap only once fully typed. After that, the
 * player's disc and the hint are enabled. Pushing the rival disc into the hole shows confetti,
 * types the last tip and loads GameScene with a stake of 100. Losing your own disc reloads the
 * tutorial about three seconds later. OpenTutorial sets the shared static tutorial field that the
 * other helpers read, so it must run first.
 */
using UnityEngine;
using Xunit;

public class TutorialTests
{
    const string Tip1 = "This is one of your discs a.k.a. your soldiers.";
    const string Tip2 = "This is one of your rival's discs.";
    const string Tip3 = "You should aim and drop your Opponent's disc down the hole.";
    const string LastTip = "You are ready for a real battle. Let me find you a worthy opponent";
    /// <summary>
    /// Disk1's position in a freshly loaded TutorialScene, compared exactly after the reload.
    /// </summary>
    static readonly Vector3 Disk1Start = new Vector3(0, 0.3714166f, -0.3f);

    static TutorialController tutorial;

    /// <summary>A first launch, the menu's tips tapped through (each once typed) until TutorialScene loads.</summary>
    static void OpenTutorial()
    {
        // Starts a first launch, then taps through the menu tips, waiting two seconds before each
        // tap; after ten rounds the loop gives up and the assert fails.
        Harness.Start(1);
        for (int taps = 0; taps < 10 && Harness.Scene != "TutorialScene"; taps++)
        {
            Harness.Wait(2);
            if (Harness.Scene != "TutorialScene") Harness.Tap();
        }
        Assert.Equal("TutorialScene", Harness.Scene);
        tutorial = Harness.Find<TutorialController>();
    }

    /// <summary>Waits until the tip is typed in full; a tap counts from the frame after its last letter.</summary>
    static void Typed(string tip)
    {
        // WaitUntil returns false after three seconds if the text never matches, which fails the
        // test.
        Assert.True(Harness.WaitUntil(() => tutorial.info.text == tip, 3));
        Harness.Wait(0.1f);
    }

    static void PastTheTips()
    {
        Typed(Tip1);
        Harness.Tap();
        Typed(Tip2);
        Harness.Tap();
        Typed(Tip3);
    }

    [Fact]
    public void TheTeacherTypesThreeTipsAndThenGivesControlWithTheHint()
    {
        OpenTutorial();
        var disk = Harness.Find<DiskController>();
        var hint = tutorial.animator;

        // More than ten characters shown but not the whole of Tip1 means the tip is still typing;
        // StartsWith checks that Tip1 begins with the partial text.
        Assert.True(Harness.WaitUntil(() => tutorial.info.text.Length > 10, 3));
        Assert.StartsWith(tutorial.info.text, Tip1);
        Assert.NotEqual(Tip1, tutorial.info.text);
        // a tap while a tip is still typing is ignored
        Harness.Tap();
        // Typed(Tip1) still succeeding after the tap shows the tap did not skip ahead to Tip2.
        Typed(Tip1);
        Assert.Equal(950, tutorial.spartanTeacher.transform.localPosition.x, 1);
        Assert.True(tutorial.TextBg.activeSelf);
        Assert.True(tutorial.hand1.activeSelf);
        Assert.False(disk.enabled);

        Harness.Tap();
        Typed(Tip2);
        Assert.False(tutorial.hand1.activeSelf);
        Assert.True(tutorial.hand2.activeSelf);
        Assert.False(disk.enabled);
        Assert.False(hint.activeSelf);

        Harness.Tap();
        Typed(Tip3);
        Assert.False(tutorial.hand2.activeSelf);
        // The disc and the hint become active only after the third tip.
        Assert.True(disk.enabled);
        Assert.True(hint.activeSelf);
        Assert.True(hint.GetComponent<Animator>().enabled);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void DrivingTheRivalDiscIntoTheHoleLoadsGameSceneWithAStakeOf100()
    {
        OpenTutorial();
        PastTheTips();
        var disc = Harness.Find("Disk1");
        var rival = Harness.Find("DiskBot1");
        var confetti = Harness.Find("confetti");

        // force z = screen dy, so pulling up the screen pushes Disk1 along +z into DiskBot1
        Harness.Pull(disc, new Vector3(0, 150));
        Assert.False(tutorial.animator.activeSelf);
        // The rival counts as fallen once its y drops below 0; the 0.1 s wait lets the confetti
        // start, and Disk1 must still be above ground.
        Assert.True(Harness.WaitUntil(() => rival.transform.position.y < 0, 3));
        Harness.Wait(0.1f);
        Assert.True(confetti.activeSelf);
        Assert.True(confetti.GetComponent<ParticleSystem>().isPlaying);
        Assert.True(disc.transform.position.y > 0);

        Typed(LastTip);
        Assert.True(tutorial.TextBg.activeSelf);
        Assert.True(tutorial.spartanTeacher.activeSelf);
        Assert.True(Harness.WaitUntil(() => Harness.Scene == "GameScene", 3));
        Assert.Equal(100, GameStarter.betAmount);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void LosingYourDiscReloadsTheTutorialThreeSecondsLater()
    {
        OpenTutorial();
        PastTheTips();
        var disc = Harness.Find("Disk1");

        // pulling down the screen sends Disk1 along -z into the upper middle hole
        Harness.Pull(disc, new Vector3(0, -150));
        Assert.True(Harness.WaitUntil(() => disc.transform.position.y < 0, 3));
        // The time of the fall is taken when Disk1 drops below 0. The reload destroys it, and
        // Unity's overloaded == makes a destroyed object equal null, marking the reload 2.9 to 3.1
        // s later.
        float fell = Time.time;
        Assert.True(Harness.WaitUntil(() => disc == null, 5));
        Assert.InRange(Time.time - fell, 2.9f, 3.1f);

        Assert.Equal("TutorialScene", Harness.Scene);
        // The reloaded scene has a new Disk1, found again by name, which must be back at
        // Disk1Start.
        var fresh = Harness.Find("Disk1");
        Assert.Equal(Disk1Start, fresh.transform.position);
        Assert.Empty(Engine.Errors);
    }
}
