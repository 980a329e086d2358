/*
 * Runs one match between the player and a bot. Start shuffles the discs onto twelve fixed board
 * points. When the static gameShouldStart is set, the camera sweeps to a top view, a coin flip
 * picks who starts, and a banner announces it. Turns then alternate: each turn shows a timer and
 * ends on a shot flag from DiskController or BotController, or on timeout. WaitAndChangeTurn then
 * polls every 2 seconds until all board discs are still, and uses turnNotifier to start the other
 * side's turn. Player turns also store a turn count and total turn time in PlayerPrefs.
 */
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;
using SnowplowTracker;

public class GameController : MonoBehaviour
{
    public Camera mainCam;
    
    public List<GameObject> discs;
    private List<GameObject> unplacedDiscs;
    private List<Vector3> positions;
    public Image playerTimer;
    public Image botTimer;
    public GameObject ceiling;

    /// <summary>
    /// 0 during the player's turn and 1 during the bot's turn. WaitAndChangeTurn reads it to choose
    /// who plays next.
    /// </summary>
    public static int turnNotifier = 2;
    public static bool playerStarts;
    public GameObject yourTurnTextParent;
    public Text yourTurnText;
    public Rigidbody[] Alldiscs;

    Vector3 pos1 = new Vector3(0, .3714166f, -1.1f);
    Vector3 pos9 = new Vector3(0, .3714166f, 1.1f);
    Vector3 pos2 = new Vector3(0.7f, .3714166f, 0);
    Vector3 pos5 = new Vector3(-0.7f, .3714166f, 0);
    Vector3 pos3 = new Vector3(0.4f, .3714166f, -0.6f);
    Vector3 pos4 = new Vector3(-0.4f, .3714166f, -0.6f);
    Vector3 pos7 = new Vector3(-.4f, .3714166f, 0.6f);
    Vector3 pos8 = new Vector3(0.4f, .3714166f, 0.6f);
    Vector3 pos6 = new Vector3(1.1f, .3714166f, -0.6f);
    Vector3 pos10 = new Vector3(-1.1f, .3714166f, -0.6f);
    Vector3 pos11 = new Vector3(1.1f, .3714166f, 0.6f);
    Vector3 pos12 = new Vector3(-1.1f, .3714166f, 0.6f);

    public static bool gameShouldStart = false;

    //We need this variables in order to decide Bot's emoji actions
    bool botEmojiOneTime = true;
    /// <summary>
    /// True until the first WaitAndChangeTurn, so the opening turn skips its "Your Turn" banner
    /// because the starter banner has just been shown.
    /// </summary>
    bool firstTurn = true;

    public GameObject[] glows;
    float turnStartTime;

    // Start is called before the first frame update
    void Start()
    {
        // The same pose CamZoomIn starts from, so the sweep begins without a jump.
        mainCam.transform.position = new Vector3(-10.64f, 4.08f, 8.12f);   
        mainCam.transform.rotation = Quaternion.Euler(new Vector3(153.227f, -48, 180));
        
        firstTurn = true;

        //Randomize disk positions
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

        // Each pass places a random remaining disc on positions[i] and removes it, giving a random
        // arrangement on the twelve points. The discs list needs at least twelve entries; any
        // extras keep their editor positions.
        for (int i = 0; i < 12; i++)
        {
            int d = Random.Range(0, unplacedDiscs.Count);
            unplacedDiscs[d].transform.position = positions[i];
            unplacedDiscs.Remove(unplacedDiscs[d]);
        }

        botEmojiOneTime = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (gameShouldStart)
        {
            // Clearing the flag first makes one request start exactly one zoom-in.
            gameShouldStart = false;
            StartCoroutine(CamZoomIn());
        }
    }

    IEnumerator FlipTheCoin(){

        
        // Random.Range(0, 2) returns 0 or 1, so each side starts half the time.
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

    //Fancy text animations to indicate turns
    IEnumerator BringTheStarterText(){
        // The banner drops to y 400, and after 1 second rises back to 750 before the first turn
        // begins.
        yourTurnText.text = playerStarts ? "You Go First" : "Opponent Goes First";
        yourTurnTextParent.transform.DOLocalMoveY(400, 1);
        yield return new WaitForSeconds(1);
        yourTurnTextParent.transform.DOLocalMoveY(750, 1);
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

    IEnumerator CamZoomIn(){
        mainCam.transform.position = new Vector3(-10.64f, 4.08f, 8.12f);   
        mainCam.transform.rotation = Quaternion.Euler(new Vector3(153.227f, -48, 180));
        mainCam.transform.DOMove(new Vector3(-0.08f, 7.1f, -0.1f), 3);
        mainCam.transform.DORotateQuaternion(Quaternion.Euler(new Vector3(90, 0, 180)), 3);
        yield return new WaitForSeconds(3);

        StartCoroutine(FlipTheCoin());

    }

    //This method, manages Player's turn.
    // In order to make gameplay more lively, sound play, turn bringer text,
    //turn indicators, shuffling some stuffs happens here
    IEnumerator PlayerTurn(){
        
        // Resets the shot flag so a stale shot cannot end this turn at once, and re-arms the
        // one-time bot taunt.
        DiskController.playerMadeShot = false;
        botEmojiOneTime = true;
        GetComponent<SoundController>().PlayPlayerTurn();

        // GetInt returns 0 for a missing key, so the first turn stores 1.
        PlayerPrefs.SetInt("totalTurnTaken", PlayerPrefs.GetInt("totalTurnTaken") + 1);

        if (!firstTurn)
        {
            yourTurnText.text = "Your Turn";
            yourTurnTextParent.transform.DOLocalMoveY(400, 1);
            yield return new WaitForSeconds(1.5f);
            yourTurnTextParent.transform.DOLocalMoveY(750, 1);
            yield return new WaitForSeconds(1);
        }

        if (PlayerPrefs.GetInt("haptic") == 1){
            Handheld.Vibrate();
        }

        // Each loop pass takes 5 × 0.002 = 0.01 off the fill over 0.2 seconds and 0.5 off time.
        // Starting at 50, that makes 100 passes, about 20 seconds, with the fill ending near 0.
        float time = 50;
        playerTimer.gameObject.SetActive(true);
        BotController.shouldBotFire = false;
        playerTimer.fillAmount = 1;
        turnNotifier = 0;
        // The ceiling is off during player turns and on during bot turns.
        ceiling.SetActive(false);

        foreach (var item in glows)
        {
            if(item != null)
                item.SetActive(true);
        }

        turnStartTime = Time.time;
        //This is the normal counter, after following loop breaks, we understand that player has not made a shot.
        //Because player made shot, triggers something that stops the following loop to continue count.
        while (time > 0 )
        {
            // The shot flag is checked only once per pass, so a shot can take up to 0.2 seconds to
            // end the loop.
            if (DiskController.playerMadeShot )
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

            time -= .5f;

            // The bar is green while fill is at least 0.6 (about the first 40 passes, 8 seconds),
            // yellow down to 0.3 (about 14 seconds in), then red.
            if(playerTimer.fillAmount >= .6f){
                playerTimer.color = Color.green;
            }
            else if (playerTimer.fillAmount >= .3f && playerTimer.fillAmount < .6f)
            {
                playerTimer.color = Color.yellow;
            }
            else{
                playerTimer.color = Color.red;

                //This is little joke, since bot makes shot automaticly if player does not do any shot
                //it sends a negative emoji 50/50 to player. This is not the emoji action of bot,
                //in order to make more lively game atmosphere, we developed this joke.
                if(botEmojiOneTime){
                    botEmojiOneTime = false;
                    if(Random.Range(0, 2) == 0){
                        GameButtonHandler.botShouldUseEmoji = true;
                        GameButtonHandler.botEmojiNumber = 3;
                    }
                }
            }

        }

        yield return new WaitForSeconds(1);

        foreach (var item in glows)
        {
            if(item != null)
                item.SetActive(false);
        }

        // The elapsed time runs from turnStartTime, so it includes the timer wait and the 1 second
        // pause after it, but not the turn banner.
        PlayerPrefs.SetFloat("totalTurnTime", PlayerPrefs.GetFloat("totalTurnTime") + (Time.time - turnStartTime));
        WaitAndChangeTurn();
    }

    //In here, similar to player turn manages bot turn
    IEnumerator BotTurn(){

        if (!firstTurn)
        {
            yourTurnText.text = "Opponent's Turn";
            yourTurnTextParent.transform.DOLocalMoveY(400, 1);
            yield return new WaitForSeconds(1.5f);
            yourTurnTextParent.transform.DOLocalMoveY(750, 1);
            yield return new WaitForSeconds(1);
        }

        float time = 50;
        botTimer.gameObject.SetActive(true);
        ceiling.SetActive(true);
        botTimer.fillAmount = 1;
        // Setting shouldBotFire and turnNotifier = 1 is what tells BotController to fire.
        // botMadeShot ends the wait early, like playerMadeShot does for the player.
        BotController.shouldBotFire = true;
        turnNotifier = 1;

        while (time > 0)
        {
            if (BotController.botMadeShot)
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

            time -= .5f;

            if (botTimer.fillAmount >= .6f)
            {
                botTimer.color = Color.green;
            }
            else if (botTimer.fillAmount >= .3f && botTimer.fillAmount < .6f)
            {
                botTimer.color = Color.yellow;
            }
            else
            {
                botTimer.color = Color.red;
            }
        }

        // The 1 second pause gives the last shot time to move the discs before the stillness
        // check.
        yield return new WaitForSeconds(1);
        WaitAndChangeTurn();
    }


    //This is the brain of turn managment.
    //This function tests discs velocity, counts # of slow speed discs, if some of them exceeds speed
    //rule, loop goes out (wait a few seconds and check again). Also this function checks
    //when together counters get equal numbers, it is switching sides.
    private void WaitAndChangeTurn(){

        if(firstTurn){
            firstTurn = false;
        }

        // numberOfDisk counts discs above y 0 and numberOfSlow counts those with x and z velocity
        // of exactly zero. The first moving disc breaks the scan, so the counts differ and a
        // recheck is scheduled.
        int numberOfDisk = 0, numberOfSlow = 0;

        foreach (var item in Alldiscs)
        {
            if(item != null){
                if (item.gameObject != null)
                {
                    if (item.transform.position.y > 0)
                    {
                        numberOfDisk++;
                        if(item.velocity.x != 0 || item.velocity.z != 0){
                            break;
                        }
                        else{
                            if(item.velocity.z == 0 && item.velocity.x == 0){
                                numberOfSlow++;
                            }
                        }
                    }
                    else if (item.transform.position.y < -1)
                    {
                        Destroy(item.gameObject);
                    }
                } 
            }
        }

        // The turn changes only when every counted disc is still and at least one was counted.
        // Example: 9 discs on the board with all still gives 9 == 9.
        if (numberOfSlow == numberOfDisk && numberOfSlow != 0 && numberOfDisk != 0){

            playerTimer.gameObject.SetActive(false);
            botTimer.gameObject.SetActive(false);

            // turnNotifier 1 means the bot has just played, so the player goes next. Each branch
            // clears the shot flag of the side about to play before starting its turn.
            if (turnNotifier == 1)
            {
                DiskController.playerMadeShot = false;
                StartCoroutine(PlayerTurn());
            }
            else
            {
                BotController.botMadeShot = false;
                StartCoroutine(BotTurn());
            }
        }
        else{
            StartCoroutine(WaitAFewSecondsAndCheckAgain());
        }
    }

    /// <summary>
    /// Keeps rechecking every 2 seconds through a new coroutine until the discs settle.
    /// </summary>
    IEnumerator WaitAFewSecondsAndCheckAgain(){
        yield return new WaitForSeconds(2);
        WaitAndChangeTurn();
    }
}
