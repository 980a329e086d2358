/*
 * Builds the three match scenes on top of the helpers in the other half of SceneBuilder. Table
 * lays out the physical board and returns a Board holding its pieces. Each scene function then
 * creates a camera carrying that scene's scripts and wires the Board's discs, holes, soldier
 * images and hidden effect objects into the scripts' fields by name. Every script gets its named
 * fields through Set or direct assignment first, and Fill comes last so only fields still empty
 * receive blanks. Practice adds GameController and BotController but disables them, and the
 * tutorial uses one disc per side at fixed spots.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static partial class SceneBuilder
{
    /// <summary>
    /// The height shared by every disc spot and every hole, so the discs start on the same plane as
    /// the hole triggers.
    /// </summary>
    const float TableY = 0.3714166f;

    /// <summary>GameController's twelve start spots, in its order.</summary>
    static readonly Vector3[] Spots =
    {
        new Vector3(0, TableY, -1.1f), new Vector3(0.7f, TableY, 0), new Vector3(0.4f, TableY, -0.6f), new Vector3(-0.4f, TableY, -0.6f),
        new Vector3(-0.7f, TableY, 0), new Vector3(1.1f, TableY, -0.6f), new Vector3(-0.4f, TableY, 0.6f), new Vector3(0.4f, TableY, 0.6f),
        new Vector3(0, TableY, 1.1f), new Vector3(-1.1f, TableY, -0.6f), new Vector3(1.1f, TableY, 0.6f), new Vector3(-1.1f, TableY, 0.6f),
    };

    /// <summary>
    /// Seen from the zoomed camera (rolled 180°), screen left is world +x and screen up is world -z:
    /// upper left, middle, right, then lower left, middle, right.
    /// </summary>
    static readonly Vector3[] HoleSpots =
    {
        new Vector3(1.45f, TableY, -1.45f), new Vector3(0, TableY, -1.5f), new Vector3(-1.45f, TableY, -1.45f),
        new Vector3(1.45f, TableY, 1.45f), new Vector3(0, TableY, 1.5f), new Vector3(-1.45f, TableY, 1.45f),
    };

    /// <summary>
    /// What Table hands to the scene functions; All and Bodies are rebuilt on each access.
    /// </summary>
    class Board
    {
        public GameObject[] holes, player, bot;
        public GameObject ceiling;
        public Image[] playerSoldiers, botSoldiers;
        /// <summary>
        /// Player discs come first, then bot discs, so with six a side indexes 0 to 5 are the
        /// player's and 6 to 11 the bot's.
        /// </summary>
        public List<GameObject> All => player.Concat(bot).ToList();
        /// <summary>
        /// Parallel to All: Bodies[i] is the Rigidbody of All[i].
        /// </summary>
        public Rigidbody[] Bodies => All.Select(d => d.GetComponent<Rigidbody>()).ToArray();
    }

    /// <summary>
    /// The table: four rails around a 3.4 × 3.4 playing field, six trigger holes tagged "hole",
    /// the ceiling collider over it, the soldier images with their dead markers, and the discs of
    /// each side on the start spots, each with its OnDiskController wired.
    /// </summary>
    static Board Table(int discsPerSide, GameObject confetti)
    {
        var board = new Board();
        Obj("Table");
        // Each tuple holds the rail centre's x and z and its collider's x and z size. The rails
        // stand at ±1.9 and are 0.4 thick, so their inner faces sit at 1.9 - 0.2 = 1.7, which
        // encloses a field from -1.7 to 1.7, that is, 3.4 across.
        foreach (var (x, z, sx, sz) in new[] { (0f, 1.9f, 4.2f, 0.4f), (0f, -1.9f, 4.2f, 0.4f), (1.9f, 0f, 0.4f, 4.2f), (-1.9f, 0f, 0.4f, 4.2f) })
        {
            var rail = Obj("Rail", typeof(BoxCollider));
            rail.transform.position = new Vector3(x, 0.4f, z);
            rail.GetComponent<BoxCollider>().size = new Vector3(sx, 0.8f, sz);
        }
        // The names are in HoleSpots' order, so the i-th name gets the i-th position.
        string[] holeNames = { "upperLeftHole", "upperMiddleHole", "upperRightHole", "lowerLeftHole", "lowerMiddleHole", "lowerRightHole" };
        board.holes = holeNames.Select((name, i) =>
        {
            var hole = Obj(name, typeof(SphereCollider));
            hole.tag = "hole";
            hole.transform.position = HoleSpots[i];
            var collider = hole.GetComponent<SphereCollider>();
            // A trigger, so a disc passes into the hole instead of bouncing off it.
            collider.isTrigger = true;
            collider.radius = 0.25f;
            return hole;
        }).ToArray();
        // A thin lid at height 1.2, 6 across, wider than the rails' 4.2 span.
        board.ceiling = Obj("ceiling", typeof(BoxCollider));
        board.ceiling.transform.position = new Vector3(0, 1.2f, 0);
        board.ceiling.GetComponent<BoxCollider>().size = new Vector3(6, 0.1f, 6);

        // Always six soldier images per side, whatever discsPerSide is, because the marker map
        // below reaches index 6.
        board.playerSoldiers = Enumerable.Range(1, 6).Select(i => Obj("playerSoldier" + i, typeof(Image)).GetComponent<Image>()).ToArray();
        board.botSoldiers = Enumerable.Range(1, 6).Select(i => Obj("botSoldier" + i, typeof(Image)).GetComponent<Image>()).ToArray();
        // A name-to-value map applied to every disc's OnDiskController: each side's soldier image,
        // two hidden dead markers per index, and confetti, which is null except in the tutorial.
        var markers = new Dictionary<string, object>();
        for (int i = 1; i <= 6; i++)
        {
            markers["playerDisk" + i] = board.playerSoldiers[i - 1];
            markers["botDisk" + i] = board.botSoldiers[i - 1];
            foreach (var side in new[] { "playerDisk", "botDisk" })
            {
                var dead = Hidden(side + i + "Dead");
                dead.transform.localScale = new Vector3(4, 4, 1);
                markers[side + i + "Dead"] = dead;
            }
        }
        markers["confetti"] = confetti;

        // Captures markers, so every disc's controller, player and bot alike, gets the same full
        // set of shared objects.
        GameObject Disc(string name, string tag, Vector3 spot)
        {
            var disc = Obj(name, typeof(SphereCollider), typeof(Rigidbody), typeof(OnDiskController));
            disc.tag = tag;
            disc.transform.position = spot;
            disc.GetComponent<SphereCollider>().radius = 0.2f;
            disc.GetComponent<Rigidbody>().mass = 2;
            disc.GetComponent<Rigidbody>().drag = 1.5f;
            foreach (var marker in markers) Set(disc.GetComponent<OnDiskController>(), marker.Key, marker.Value);
            return disc;
        }
        // Disc i takes Spots[2i-2] for the player and Spots[2i-1] for the bot, so Disk1 is on
        // Spots[0] and DiskBot1 on Spots[1]. With twelve spots, discsPerSide can be at most 6.
        board.player = Enumerable.Range(1, discsPerSide).Select(i => Disc("Disk" + i, "disk", Spots[2 * i - 2])).ToArray();
        board.bot = Enumerable.Range(1, discsPerSide).Select(i => Disc("DiskBot" + i, "diskBot", Spots[2 * i - 1])).ToArray();
        return board;
    }

    /// <summary>The main camera at the match's opening pose, with its sound wired.</summary>
    static GameObject MatchCamera(params Type[] scripts)
    {
        // SoundController is added first, then the scene's scripts in the order given.
        var cam = MainCamera(new[] { typeof(SoundController) }.Concat(scripts).ToArray());
        cam.transform.position = new Vector3(-10.64f, 4.08f, 8.12f);
        cam.transform.rotation = Quaternion.Euler(new Vector3(153.227f, -48, 180));
        // Set before Fill; otherwise Fill would give this field a bare object without an
        // AudioSource.
        cam.GetComponent<SoundController>().bgMusicHolder = Obj("bgMusicHolder", typeof(AudioSource));
        Fill(cam.GetComponent<SoundController>());
        return cam;
    }

    /// <summary>
    /// Sets playerSoldier1-6 and botSoldier1-6 by name, so the script must declare all twelve
    /// fields.
    /// </summary>
    static void Soldiers(Component script, Board board)
    {
        for (int i = 1; i <= 6; i++)
        {
            Set(script, "playerSoldier" + i, board.playerSoldiers[i - 1]);
            Set(script, "botSoldier" + i, board.botSoldiers[i - 1]);
        }
    }

    /// <summary>Wires a match controller (GameController or GameControllerPractice): camera, discs, ceiling, glows, timers.</summary>
    static void Controller(Component game, Board board, GameObject[] glows)
    {
        // The controller sits on the camera object, so its own Camera component is the main
        // camera.
        Set(game, "mainCam", game.GetComponent<Camera>());
        // discs receives a List of objects and Alldiscs an array of Rigidbodies; the fields must
        // accept those types or SetValue throws.
        Set(game, "discs", board.All);
        Set(game, "Alldiscs", board.Bodies);
        Set(game, "ceiling", board.ceiling);
        Set(game, "glows", glows);
        foreach (var timer in new[] { "playerTimer", "botTimer" })
            Set(game, timer, Hidden(timer, typeof(Image)).GetComponent<Image>());
        // Fill comes after the explicit Sets, so only fields still null get blanks.
        Fill(game);
    }

    /// <summary>
    /// The pot comes from the caller, so GameScene can give GameOverHandler the same Image that
    /// GameStarter uses.
    /// </summary>
    static void GameOver(GameOverHandler over, Board board, Image pot)
    {
        Soldiers(over, board);
        over.pot = pot;
        over.overlay = Hidden("overlay", typeof(Image));
        over.victoryParticle = Hidden("victoryParticle", typeof(ParticleSystem));
        over.victoryText = Hidden("victoryText", typeof(Image));
        foreach (var name in new[] { "gameOverDialog", "playerGoldStack", "botGoldStack", "menuBtn", "newMatchBtn" })
            Set(over, name, Hidden(name));
        over.coins = HiddenSet("coin", 10);
        Fill(over);
    }

    static void GameScene()
    {
        var board = Table(6, null);
        // One camera object carries every script of the match, added in this order after
        // SoundController.
        var cam = MatchCamera(typeof(GameStarter), typeof(NameGenerator), typeof(GameController), typeof(BotController),
            typeof(DiskController), typeof(GameButtonHandler), typeof(GameOverHandler));
        var pot = Obj("pot", typeof(Image)).GetComponent<Image>();
        // The same six glow objects go to both GameController and DiskController.
        var glows = HiddenSet("glow", 6);

        var starter = cam.GetComponent<GameStarter>();
        // These Text objects are created active, not hidden.
        foreach (var name in new[] { "playerLevelBanner", "botLevelBanner", "playerCoinText", "botCoinText" })
            Set(starter, name, Obj(name, typeof(Text)));
        starter.potImage = pot;
        starter.avatars = Blanks<Sprite>("avatar", 4);
        starter.playerCoinsToMove = HiddenSet("playerStakeCoin", 10);
        starter.botCoinsToMove = HiddenSet("botStakeCoin", 10);
        Soldiers(starter, board);
        Fill(starter);

        Controller(cam.GetComponent<GameController>(), board, glows);

        var bot = cam.GetComponent<BotController>();
        bot.botDiscs = board.bot;
        bot.discsPlayer = board.player;
        // The holes serve as the bot's reference points and also fill its fields named after each
        // hole, so BotController must declare a field for each hole name.
        bot.referencePoints = board.holes;
        foreach (var hole in board.holes) Set(bot, hole.name, hole);

        var disk = cam.GetComponent<DiskController>();
        disk.ceiling = board.ceiling;
        disk.glows = glows;
        Fill(disk);

        var buttons = cam.GetComponent<GameButtonHandler>();
        buttons.emojikBg = Hidden("emojikBg");
        // An x scale of 0 starts the emoji background collapsed sideways.
        buttons.emojikBg.transform.localScale = new Vector3(0, 1, 1);
        buttons.PlayerEmojiUsageArea = Hidden("PlayerEmojiUsageArea");
        buttons.BotEmojiUsageArea = Hidden("BotEmojiUsageArea");
        Fill(buttons);

        GameOver(cam.GetComponent<GameOverHandler>(), board, pot);
    }

    static void PracticeScene()
    {
        var board = Table(6, null);
        var cam = MatchCamera(typeof(GameStarterPractice), typeof(GameControllerPractice), typeof(DiskControllerPractice),
            typeof(GameOverHandler), typeof(BotController), typeof(GameController));
        // Both are present on the camera next to the practice scripts but disabled.
        cam.GetComponent<BotController>().enabled = false;
        cam.GetComponent<GameController>().enabled = false;
        var glows = HiddenSet("glow", 6);
        var botGlows = HiddenSet("botGlow", 6);

        var starter = cam.GetComponent<GameStarterPractice>();
        starter.avatars = Blanks<Sprite>("avatar", 4);
        Soldiers(starter, board);
        Fill(starter);

        // Set before Controller, so the Fill inside Controller finds it already assigned.
        cam.GetComponent<GameControllerPractice>().botglows = botGlows;
        Controller(cam.GetComponent<GameControllerPractice>(), board, glows);

        var disk = cam.GetComponent<DiskControllerPractice>();
        disk.ceiling = board.ceiling;
        disk.glows = glows;
        disk.botglows = botGlows;
        Fill(disk);

        // Unlike GameScene, this pot is a separate Image that only GameOverHandler gets.
        GameOver(cam.GetComponent<GameOverHandler>(), board, Obj("pot", typeof(Image)).GetComponent<Image>());
    }

    static void TutorialScene()
    {
        // One disc per side; the confetti goes into the disc controllers' marker map.
        var board = Table(1, Hidden("confetti", typeof(ParticleSystem)));
        // Both discs move off their start spots onto x = 0, the player's at z -0.3 and the bot's
        // at z 0.9.
        board.player[0].transform.position = new Vector3(0, TableY, -0.3f);
        board.bot[0].transform.position = new Vector3(0, TableY, 0.9f);
        var cam = MainCamera(typeof(SoundController), typeof(TutorialController), typeof(DiskController));
        // The camera sits high above, looking straight down (x rotation 90) and rolled 180 about
        // z.
        cam.transform.position = new Vector3(-0.08f, 7.1f, -0.1f);
        cam.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 180));
        Fill(cam.GetComponent<SoundController>());

        var hint = Hidden("hintAnimation", typeof(Animator));
        // The animator is disabled as well as its object hidden.
        hint.GetComponent<Animator>().enabled = false;
        var tutorial = cam.GetComponent<TutorialController>();
        tutorial.TextBg = Hidden("TextBg", typeof(Image));
        tutorial.animator = hint;
        Fill(tutorial);

        var disk = cam.GetComponent<DiskController>();
        // The same hint object is shared by TutorialController and DiskController.
        disk.animation = hint;
        disk.ceiling = board.ceiling;
        // A single glow, unlike the six of the full matches.
        disk.glows = HiddenSet("glow", 1);
        Fill(disk);
    }
}
