/*
 * Runs a two-side turn loop for a disc-flicking board. Start scatters twelve discs across fixed
 * spots, and once the static gameShouldStart flag is raised, Update starts a chain of coroutines:
 * CamZoomIn, then FlipTheCoin, then BringTheStarterText, then PlayerTurn or BotTurn. Each turn
 * drains its timer until time runs out or a static shot flag in DiskControllerPractice is set,
 * then calls WaitAndChangeTurn, which waits until every disc on the board is still and starts the
 * other side's turn. Shared state is the static turnNotifier, playerStarts and gameShouldStart
 * fields plus BotController.shouldBotFire.
 */
using System.Collections;
using System.Collections.Generic;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class GameControllerPractice : MonoBehaviour
{
    public Camera mainCam;

    public List<GameObject> discs;

    /// <summary>
    /// Working copy drained by Start's placement loop; afterwards it holds only the discs that were
    /// not placed.
    /// </summary>
    List<GameObject> unplacedDiscs;


    /// <summary>
    /// Spots in fill order, built in Start; index i receives the i-th randomly chosen disc.
    /// </summary>
    List<Vector3> positions;

    /// <summary>
    /// Twelve fixed starting spots, all at the same height so discs rest on the board. Their order
    /// in positions, not their numbering, decides which spot is filled first.
    /// </summary>
    Vector3 pos1 = new Vector3(0f, 0.3714166f, -1.1f);
    Vector3 pos9 = new Vector3(0f, 0.3714166f, 1.1f);

    Vector3 pos2 = new Vector3(0.7f, 0.3714166f, 0f);
    Vector3 pos5 = new Vector3(-0.7f, 0.3714166f, 0f);

    Vector3 pos3 = new Vector3(0.4f, 0.3714166f, -0.6f);
    Vector3 pos4 = new Vector3(-0.4f, 0.3714166f, -0.6f);
    Vector3 pos7 = new Vector3(-0.4f, 0.3714166f, 0.6f);
    Vector3 pos8 = new Vector3(0.4f, 0.3714166f, 0.6f);

    Vector3 pos6 = new Vector3(1.1f, 0.3714166f, -0.6f);
    Vector3 pos10 = new Vector3(-1.1f, 0.3714166f, -0.6f);
    Vector3 pos11 = new Vector3(1.1f, 0.3714166f, 0.6f);
    Vector3 pos12 = new Vector3(-1.1f, 0.3714166f, 0.6f);

    public Image playerTimer, botTimer;

    public GameObject ceiling;

    /// <summary>
    /// Set to 0 when the player's timer starts and to 1 when the bot's does; WaitAndChangeTurn
    /// reads it to hand the next turn to the other side.
    /// </summary>
    public static int turnNotifier;

    public static bool playerStarts;
    public GameObject yourTurnTextParent;
    public Text yourTurnText;
 
 

    /// <summary>
    /// Rigidbodies checked by WaitAndChangeTurn for settling; discs that fall below y = -1 are
    /// destroyed, and the null check then skips their entries on later passes.
    /// </summary>
    public Rigidbody[] Alldiscs;
    /// <summary>
    /// Suppresses the turn banner on the opening turn, because BringTheStarterText has just shown
    /// one; the first WaitAndChangeTurn call clears it.
    /// </summary>
    bool firstTurn = true;
    /// <summary>
    /// Update consumes this flag once each time it is raised.
    /// </summary>
    public static bool gameShouldStart;

    /// <summary>
    /// glows mark the player's turn and botglows the bot's; each set is shown while its timer runs
    /// and hidden a second after it stops, with null entries skipped.
    /// </summary>
    public GameObject[] glows;
    public GameObject[] botglows;
    // Start is called before the first frame update
    void Start()
    {
        firstTurn = true;
        // unplacedDiscs is a copy because placement removes entries, and the public discs list
        // must stay whole.
        unplacedDiscs = new List<GameObject>();

        foreach (var item in discs)
        {
            unplacedDiscs.Add(item);
        }

        positions = new List<Vector3>();

        positions.Add(pos1);
        positions.Add(pos2);
        positions.Add(pos3);
        positions.Add(pos4);
        positions.Add(pos5);
        positions.Add(pos6);
        positions.Add(pos7);
        positions.Add(pos8);
        positions.Add(pos9);
        positions.Add(pos10);
        positions.Add(pos11);
        positions.Add(pos12);

        // Picks a random remaining disc for each of the twelve spots, so no disc is placed twice.
        // discs needs at least twelve entries, or the working list runs empty and indexing it
        // throws; any extra discs stay where they were.
        for (int i = 0; i < 12; i++)
        {
            // The int overload excludes the upper bound, so rnd is always a valid index; with 5
            // discs left it is 0 to 4.
            int rnd = Random.Range(0, unplacedDiscs.Count);

            unplacedDiscs[rnd].transform.position = positions[i];

            unplacedDiscs.Remove(unplacedDiscs[rnd]);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (gameShouldStart)
        {
            // Cleared before the coroutine starts so the intro runs only once per raise of the
            // flag.
            gameShouldStart = false;
            StartCoroutine(CamZoomIn());
        }
    }

    IEnumerator FlipTheCoin()
    {
        // Range(0, 2) yields 0 or 1, an even chance for either side to start.
        if (Random.Range(0, 2) == 0)
        {
            playerStarts = true;
        }
        else
        {
            playerStarts = false;
        }

        yield return new WaitForSeconds(1);

        StartCoroutine(BringTheStarterText());
    }

    IEnumerator BringTheStarterText()
    {
        yourTurnText.text = playerStarts ? "Player 1 Goes First" : "Player 2 Goes First";

        // Slides the banner to local y = 400 and, after the one-second tween, back to 750; each
        // wait matches its tween's length.
        yourTurnTextParent.transform.DOLocalMoveY(400f, 1f);

        yield return new WaitForSeconds(1);

        yourTurnTextParent.transform.DOLocalMoveY(750f, 1f);

        yield return new WaitForSeconds(1);

        if (playerStarts)
        {
            StartCoroutine(PlayerTurn());
        }
        else
        {
            StartCoroutine(BotTurn());
        }
    }

    IEnumerator CamZoomIn()
    {
        // Snaps the camera to a fixed start pose, then tweens position and rotation together over
        // 3 s to a top-down view; the 3 s wait lets both finish before the coin flip.
        mainCam.transform.position = new Vector3(-10.64f, 4.08f, 8.12f);
        mainCam.transform.rotation = Quaternion.Euler(new Vector3(153.227f, -48f, 180));

        mainCam.transform.DOMove(new Vector3(-0.08f, 7.1f, -.1f), 3);
        mainCam.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(90f, 0f, 180f)), 3);

        yield return new WaitForSeconds(3f);

        StartCoroutine(FlipTheCoin());
    }

    IEnumerator PlayerTurn()
    {
        // Skipped on the opening turn; later turns show the banner, hold it 1.5 s and slide it
        // back before the timer starts.
        if (!firstTurn)
        {
            //Text transition player 1's turn

            yourTurnText.text = "Player 1's Turn";

            yourTurnTextParent.transform.DOLocalMoveY(400f, 1f);

            yield return new WaitForSeconds(1.5f);

            yourTurnTextParent.transform.DOLocalMoveY(750f, 1f);

            yield return new WaitForSeconds(1f);
        }

        float time = 50f;

        playerTimer.gameObject.SetActive(true);

        // Stops the bot from firing and marks this as the player's turn before the timer runs.
        BotController.shouldBotFire = false;

        playerTimer.fillAmount = 1f;

        turnNotifier = 0;

        // Only the player's turn disables the ceiling object; BotTurn leaves it as it is.
        ceiling.SetActive(false);

        foreach (var item in glows)
        {
            if(item != null)
                item.SetActive(true);
        }

        // Each pass drains 5 × 0.002 = 0.01 of the bar over about 0.2 s, so a full bar empties in
        // about 100 passes, near 20 s. time drops by 0.5 per pass, so the turn ends with the bar.
        while (time > 0)
        {
            // The shot flag is checked once per five-step pass, so a shot ends the loop up to
            // about 0.2 s later.
            if (DiskControllerPractice.playerMadeShot)
            {
                break;
            }

            playerTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            playerTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            playerTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            playerTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            playerTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            time -= 0.5f;

            // Bands: 0.6 and above is green, 0.3 up to 0.6 yellow, below 0.3 red. Each red pass
            // has an even chance of setting GameButtonHandler.botEmojiNumber to 3.
            if (playerTimer.fillAmount >= 0.6f)
            {
                playerTimer.color = Color.green;
            }
            else if (playerTimer.fillAmount >= 0.3f && playerTimer.fillAmount < 0.6f)
            {
                playerTimer.color = Color.yellow;
            }
            else
            {
                playerTimer.color = Color.red;

                if (Random.Range(0, 2) == 0)
                {
                    GameButtonHandler.botEmojiNumber = 3;
                }
            }
        }

        // The one-second pause runs whether the turn ended by a shot or by timeout, before the
        // glows go off and the settle check begins.
        yield return new WaitForSeconds(1);

        foreach (var item in glows)
        {
            if(item != null)
                item.SetActive(false);
        }

        WaitAndChangeTurn();
    }

    IEnumerator BotTurn()
    {
        if (!firstTurn)
        {
            //Text transition player 2's turn

            yourTurnText.text = "Player 2's Turn";

            yourTurnTextParent.transform.DOLocalMoveY(400f, 1f);

            yield return new WaitForSeconds(1.5f);

            yourTurnTextParent.transform.DOLocalMoveY(750f, 1f);

            yield return new WaitForSeconds(1f);
        }

        // Same timing and colour bands as PlayerTurn, but it lets the bot fire, sets turnNotifier
        // to 1 and has no emoji roll.
        float time = 50f;

        botTimer.gameObject.SetActive(true);
        foreach (var item in botglows)
        {
            if (item != null)
                item.SetActive(true);
        }
        botTimer.fillAmount = 1f;

        BotController.shouldBotFire = true;

        turnNotifier = 1;

        while (time > 0)
        {
            if (DiskControllerPractice.botMadeShot)
            {
                break;
            }

            botTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            botTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            botTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            botTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            botTimer.fillAmount -= 0.002f;

            yield return new WaitForSeconds(0.04f);

            time -= 0.5f;

            if (botTimer.fillAmount >= 0.6f)
            {
                botTimer.color = Color.green;
            }
            else if (botTimer.fillAmount >= 0.3f && botTimer.fillAmount < 0.6f)
            {
                botTimer.color = Color.yellow;
            }
            else
            {
                botTimer.color = Color.red;
            }
        }

        yield return new WaitForSeconds(1);

        foreach (var item in botglows)
        {
            if (item != null)
                item.SetActive(false);
        }

        WaitAndChangeTurn();
    }
    /// <summary>
    /// Called at the end of each turn and again every 2 s by WaitAFewSecondsAndCheckAgain until the
    /// board settles.
    /// </summary>
    private void WaitAndChangeTurn()
    {
        if (firstTurn)
        {
            firstTurn = false;
        }

        int howManyOnTheBoard = 0;
        int howManyStopped = 0;

        // Only discs above y = 0 count. A disc is still when its x and z velocities are exactly 0;
        // vertical velocity is ignored. The first moving disc ends the scan with howManyStopped
        // below howManyOnTheBoard, so the check repeats. Example: first disc still, second moving
        // gives on board 2, stopped 1, so it waits 2 s.
        foreach (var item in Alldiscs)
        {
            if (item != null && item.gameObject != null)
            {
                if (item.transform.position.y > 0)
                {
                    howManyOnTheBoard++;

                    if (item.velocity.x == 0 && item.velocity.z == 0)
                    {
                        howManyStopped++;
                    }
                    else if (item.velocity.z != 0 || item.velocity.x != 0)
                    {
                        break;
                    } 
                }
                else if (item.transform.position.y < -1f)
                {
                    // Discs below y = -1 are removed; those between -1 and 0 are neither counted
                    // nor destroyed.
                    Destroy(item.gameObject);
                }
            }
        }

        // Advances only when at least one disc is on the board and every counted disc is still; an
        // empty board keeps the check polling.
        if(howManyStopped == howManyOnTheBoard && howManyStopped != 0 && howManyOnTheBoard != 0)
        { 
            playerTimer.gameObject.SetActive(false);
            botTimer.gameObject.SetActive(false);

            // turnNotifier still names the side that just played, so 1 hands over to the player.
            // The incoming side's shot flag is cleared first so its timer loop does not break at
            // once.
            if (turnNotifier == 1)
            {
                DiskControllerPractice.playerMadeShot = false;
                StartCoroutine(PlayerTurn());
            }
            else
            {
                DiskControllerPractice.botMadeShot = false;
                StartCoroutine(BotTurn());
            }
        }
        else
        {
            StartCoroutine(WaitAFewSecondsAndCheckAgain());
        }
    }
    IEnumerator WaitAFewSecondsAndCheckAgain()
    {
        yield return new WaitForSeconds(2f);

        WaitAndChangeTurn();
    }
}
