/*
 * Ends a match when one of two static six-flag arrays, playerWon or playerLost, becomes all true,
 * then plays the result screen. Update watches the arrays, disables the BotController and
 * GameController on the same object, and starts EndGame once, guarded by oneTimeShow. EndGame has
 * a short path for the scene named PracticeScene; in other scenes it updates lifetime stats in
 * PlayerPrefs, logs analytics through Logger, handles level-ups and animates the pot and coins,
 * crediting the bet winnings on victory. The two button handlers load the next scene and show an
 * interstitial ad when one is available.
 */
using DG.Tweening;
using GameAnalyticsSDK;
using Heyzap;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GameOverHandler : MonoBehaviour
{
    public GameObject overlay;
    public GameObject gameOverDialog;
    public GameObject	victoryParticle;
    public GameObject	victoryText;
    /// <summary>
    /// Six portraits per side; EndGame swaps in the dead sprite for each one whose flag is set.
    /// </summary>
    public Image botSoldier1, botSoldier2, botSoldier3, botSoldier4, botSoldier5, botSoldier6;
    public Image playerSoldier1, playerSoldier2, playerSoldier3, playerSoldier4, playerSoldier5, playerSoldier6;
    public Sprite dead;
    public Sprite victorySpr;
    public Sprite defeatSpr;
    public Image pot;
    public GameObject playerGoldStack, botGoldStack;
    public Text username, botName, whoWon;

	/// <summary>
	/// Public static flags: entry i true makes EndGame show bot soldier i+1 as dead, and all six
	/// true ends the match as a win; playerLost does the same for the player's soldiers and a
	/// defeat. Being static, they outlive a scene load and are reset in Start.
	/// </summary>
	public static bool[] playerWon = new bool[6];
	public static bool[] playerLost = new bool[6];

	int playerType = 0;

    public GameObject menuBtn, newMatchBtn;
    /// <summary>
    /// Each coin is flown toward one side and destroyed in EndGame, so the array serves a single
    /// end sequence.
    /// </summary>
    public GameObject[] coins;
    public Sprite emptyPot;
    void Start()
    {
        // Reset here as well as at its declaration so the end screen can fire once per scene load.
        oneTimeShow = true;
        // Requests an interstitial early so that IsAvailable can be true when a result button is
        // pressed.
        HZInterstitialAd.Fetch();
        username.text = PlayerPrefs.GetString("username");
        botName.text = PlayerPrefs.GetString("botUsername");

        // The static flags survive scene loads, so they are cleared at each start; otherwise a
        // finished match would end the next one at once.
        playerWon[0] = false;  playerWon[1] = false;   playerWon[2] = false;  playerWon[3] = false;  playerWon[4] = false;  playerWon[5] = false;
        playerLost[0] = false; playerLost[1] = false;  playerLost[2] = false; playerLost[3] = false; playerLost[4] = false; playerLost[5] = false;
    }
    // Update is called once per frame
    void Update()
    {
		// Loss is checked first; if both arrays fill in the same frame, oneTimeShow is already
		// false at the win check, so the match ends as a defeat.
		if (playerLost[0] && playerLost[1] && playerLost[2] && playerLost[3] && playerLost[4] && playerLost[5] && oneTimeShow)
		{
            oneTimeShow = false;
            // Stops bot and turn logic on this object before the end sequence runs.
            GetComponent<BotController>().enabled = false;
            GetComponent<GameController>().enabled = false;
            StartCoroutine(EndGame(false));
		}

		if (playerWon[0] && playerWon[1] && playerWon[2] && playerWon[3] && playerWon[4] && playerWon[5] && oneTimeShow)
		{
			oneTimeShow = false;
            GetComponent<BotController>().enabled = false;
            GetComponent<GameController>().enabled = false;
            StartCoroutine(EndGame(true));
		}
    }
    bool oneTimeShow = true;
    IEnumerator EndGame(bool victory)
    {
        GetComponent<GameController>().enabled = false;
        // The practice scene only shows who won and the marked soldiers; no stats, gold or
        // analytics change on this path.
        if (SceneManager.GetActiveScene().name == "PracticeScene")
        {
            menuBtn.SetActive(true);
            newMatchBtn.SetActive(false);
            whoWon.text = victory ? "Player 1 Won" : "Player 2 Won";
            pot.gameObject.SetActive(false);

            playerSoldier1.sprite = playerLost[0] ? dead : playerSoldier1.sprite;
            playerSoldier2.sprite = playerLost[1] ? dead : playerSoldier2.sprite;
            playerSoldier3.sprite = playerLost[2] ? dead : playerSoldier3.sprite;
            playerSoldier4.sprite = playerLost[3] ? dead : playerSoldier4.sprite;
            playerSoldier5.sprite = playerLost[4] ? dead : playerSoldier5.sprite;
            playerSoldier6.sprite = playerLost[5] ? dead : playerSoldier6.sprite;

            botSoldier1.sprite = playerWon[0] ? dead : botSoldier1.sprite;
            botSoldier2.sprite = playerWon[1] ? dead : botSoldier2.sprite;
            botSoldier3.sprite = playerWon[2] ? dead : botSoldier3.sprite;
            botSoldier4.sprite = playerWon[3] ? dead : botSoldier4.sprite;
            botSoldier5.sprite = playerWon[4] ? dead : botSoldier5.sprite;
            botSoldier6.sprite = playerWon[5] ? dead : botSoldier6.sprite;

            // A fade toward 0 is started, the overlay is activated, then a 0.5 s fade to 0.9 alpha
            // runs, matched by the wait.
            overlay.transform.GetComponent<Image>().DOFade(0, 0.1f);
            overlay.SetActive(true);
            overlay.transform.GetComponent<Image>().DOFade(0.9f, 0.5f);
            yield return new WaitForSeconds(0.5f);

            // Moves the dialog toward y = 400 and, after 0.15 s, before that 0.2 s tween has
            // ended, starts a tween down to 0, giving a short overshoot before it settles.
            gameOverDialog.transform.DOLocalMoveY(400, 0.2f);
            yield return new WaitForSeconds(0.15f);
            gameOverDialog.transform.DOLocalMoveY(0, 0.2f);
            yield return new WaitForSeconds(0.2f);
        }
        else
        {
            // The average is the new total divided by the matches played, this one included.
            // Example: total 300 s after 2 earlier matches gives an average of 100.
            float playTime = Time.time - GameStarter.gameStartTime;
            // The cast drops the fraction, so 59.9 s adds 59 to the total.
            PlayerPrefs.SetInt("totalMatchPlayTime", PlayerPrefs.GetInt("totalMatchPlayTime") + (int)playTime);
            PlayerPrefs.SetInt("averageMatchPlayTime", PlayerPrefs.GetInt("totalMatchPlayTime") / (PlayerPrefs.GetInt("matchPlayedCount") + 1));
            // The label uses matchPlayedCount before this match is counted, with 0 shown as 1: a
            // count of 0 gives match:match1:Time, a count of 3 gives match:match3:Time.
            Logger.instance.NewDesignEvent("match:match" + (PlayerPrefs.GetInt("matchPlayedCount") > 0 ? PlayerPrefs.GetInt("matchPlayedCount") : 1) + ":Time", playTime);


            if (victory)
            {
                GetComponent<SoundController>().Playvictory();
                // One win is taken off the level counter; reaching exactly 0 resets it to 5 and
                // grants a level plus 2000 gold, added to totalGoldEarned and logged. Example: 1
                // remaining becomes 0 and triggers the level-up.
                PlayerPrefs.SetInt("winRemainToLevelUp", PlayerPrefs.GetInt("winRemainToLevelUp") - 1);
                if (PlayerPrefs.GetInt("winRemainToLevelUp") == 0)
                {
                    PlayerPrefs.SetInt("winRemainToLevelUp", 5);
                    PlayerPrefs.SetInt("level", PlayerPrefs.GetInt("level") + 1);
                    PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") + 2000);
                    PlayerPrefs.SetInt("totalGoldEarned", PlayerPrefs.GetInt("totalGoldEarned") + 2000);
                    Logger.instance.NewResourceEvent(GAResourceFlowType.Source, "coin", 2000, "coin", "levelup");
                }
                // Logged with the pre-increment matchPlayedCount; the win and played counters rise
                // just after.
                Logger.instance.NewDesignEvent("match:match" + PlayerPrefs.GetInt("matchPlayedCount") + ":Status", victory ? 1f : 0f);
                Logger.instance.NewProgressionEvent(GAProgressionStatus.Complete, "match" + PlayerPrefs.GetInt("matchPlayedCount"));
                PlayerPrefs.SetInt("matchWinCount", PlayerPrefs.GetInt("matchWinCount") + 1);
                PlayerPrefs.SetInt("matchPlayedCount", PlayerPrefs.GetInt("matchPlayedCount") + 1);
                // Particles and the victory sprite appear first; the text scales from zero to full
                // size during the 1 s wait.
                victoryParticle.SetActive(true);
                victoryParticle.GetComponent<ParticleSystem>().Play();
                victoryText.transform.localScale = Vector3.zero;
                victoryText.SetActive(true);
                victoryText.GetComponent<Image>().sprite = victorySpr;
                victoryText.transform.DOScale(1f, 1f);
                yield return new WaitForSeconds(1f);

                overlay.transform.GetComponent<Image>().DOFade(0, 0.1f);
                overlay.SetActive(true);
                overlay.transform.GetComponent<Image>().DOFade(0.9f, 0.5f);
                yield return new WaitForSeconds(0.5f);

                playerSoldier1.sprite = playerLost[0] ? dead : playerSoldier1.sprite;
                playerSoldier2.sprite = playerLost[1] ? dead : playerSoldier2.sprite;
                playerSoldier3.sprite = playerLost[2] ? dead : playerSoldier3.sprite;
                playerSoldier4.sprite = playerLost[3] ? dead : playerSoldier4.sprite;
                playerSoldier5.sprite = playerLost[4] ? dead : playerSoldier5.sprite;
                playerSoldier6.sprite = playerLost[5] ? dead : playerSoldier6.sprite;

                botSoldier1.sprite = playerWon[0] ? dead : botSoldier1.sprite;
                botSoldier2.sprite = playerWon[1] ? dead : botSoldier2.sprite;
                botSoldier3.sprite = playerWon[2] ? dead : botSoldier3.sprite;
                botSoldier4.sprite = playerWon[3] ? dead : botSoldier4.sprite;
                botSoldier5.sprite = playerWon[4] ? dead : botSoldier5.sprite;
                botSoldier6.sprite = playerWon[5] ? dead : botSoldier6.sprite;

                // Counts the set playerWon flags; Update starts EndGame(true) only when all six
                // are set, so this path adds 6.
                int killedCount = 0;
                killedCount += playerWon[0] ? 1 : 0;
                killedCount += playerWon[1] ? 1 : 0;
                killedCount += playerWon[2] ? 1 : 0;
                killedCount += playerWon[3] ? 1 : 0;
                killedCount += playerWon[4] ? 1 : 0;
                killedCount += playerWon[5] ? 1 : 0;

                PlayerPrefs.SetInt("totalKilledCount", PlayerPrefs.GetInt("totalKilledCount") + killedCount);

                // The pot is hidden and moved down to -750 so that, after the dialog lands, it can
                // be shown and rise to -375.
                pot.gameObject.SetActive(false);
                pot.gameObject.transform.DOLocalMoveY(-750f, 0.2f);

                // Buttons stay hidden until the coin animation finishes.
                menuBtn.SetActive(false);
                newMatchBtn.SetActive(false);
                gameOverDialog.SetActive(true);
                gameOverDialog.transform.DOLocalMoveY(400, 0.2f);
                yield return new WaitForSeconds(0.15f);

                gameOverDialog.transform.DOLocalMoveY(0, 0.2f);
                yield return new WaitForSeconds(0.2f);

                pot.gameObject.SetActive(true);
                pot.gameObject.transform.DOLocalMoveY(-375f, 0.5f);
                yield return new WaitForSeconds(0.5f);

                // Coins start 0.1 s apart; each flies to local (-550, 45) in 0.15 s and is
                // destroyed 0.2 s after it starts. The player's gold stack appears once the pot
                // shows empty.
                foreach (var item in coins)
                {
                    item.SetActive(true);
                    item.transform.DOLocalMove(new Vector3(-550f, 45f), 0.15f);
                    Destroy(item, 0.2f);
                    yield return new WaitForSeconds(0.1f);
                }

                pot.sprite = emptyPot;
                GetComponent<SoundController>().PlaypotEmptied();
                yield return new WaitForSeconds(0.2f);

                playerGoldStack.SetActive(true);

                // Buttons are set to zero scale before activation so they grow in over 1 s.
                menuBtn.transform.localScale = Vector3.zero;
                newMatchBtn.transform.localScale = Vector3.zero;
                menuBtn.SetActive(true);
                newMatchBtn.SetActive(true);
                newMatchBtn.transform.DOScale(1f, 1f);
                menuBtn.transform.DOScale(1f, 1f);

                // The payout is twice the bet, that is, the stake plus the bot's matching stake.
                // It is credited as the buttons appear, before one can leave the scene.
                PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") + GameStarter.betAmount + GameStarter.betAmount);
                Logger.instance.NewResourceEvent(GAResourceFlowType.Source, "coin", GameStarter.betAmount + GameStarter.betAmount, "coin", "win");
                PlayerPrefs.SetInt("totalGoldEarned", PlayerPrefs.GetInt("totalGoldEarned") + GameStarter.betAmount + GameStarter.betAmount);
                yield return new WaitForSeconds(1f);
            }
            else
            {
                // On defeat the loss counter and matchPlayedCount rise, the status is logged as 0
                // with a failed progression, and neither the level counter nor gold changes.
                GetComponent<SoundController>().Playdefeat();
                PlayerPrefs.SetInt("matchLostCount", PlayerPrefs.GetInt("matchLostCount") + 1);
                Logger.instance.NewDesignEvent("match:match" + PlayerPrefs.GetInt("matchPlayedCount") + ":Status", victory ? 1f : 0f);
                Logger.instance.NewProgressionEvent(GAProgressionStatus.Fail, "match" + PlayerPrefs.GetInt("matchPlayedCount"));
                PlayerPrefs.SetInt("matchPlayedCount", PlayerPrefs.GetInt("matchPlayedCount") + 1);
                // The same victoryText object shows defeatSpr here, and no particles play.
                victoryText.transform.localScale = Vector3.zero;
                victoryText.GetComponent<Image>().sprite = defeatSpr;
                victoryText.SetActive(true);
                victoryText.transform.DOScale(1f, 1f);
                yield return new WaitForSeconds(1f);

                overlay.transform.GetComponent<Image>().DOFade(0, 0.1f);
                overlay.SetActive(true);
                overlay.transform.GetComponent<Image>().DOFade(0.9f, 0.5f);
                yield return new WaitForSeconds(0.5f);


                playerSoldier1.sprite = playerLost[0] ? dead : playerSoldier1.sprite;
                playerSoldier2.sprite = playerLost[1] ? dead : playerSoldier2.sprite;
                playerSoldier3.sprite = playerLost[2] ? dead : playerSoldier3.sprite;
                playerSoldier4.sprite = playerLost[3] ? dead : playerSoldier4.sprite;
                playerSoldier5.sprite = playerLost[4] ? dead : playerSoldier5.sprite;
                playerSoldier6.sprite = playerLost[5] ? dead : playerSoldier6.sprite;

                botSoldier1.sprite = playerWon[0] ? dead : botSoldier1.sprite;
                botSoldier2.sprite = playerWon[1] ? dead : botSoldier2.sprite;
                botSoldier3.sprite = playerWon[2] ? dead : botSoldier3.sprite;
                botSoldier4.sprite = playerWon[3] ? dead : botSoldier4.sprite;
                botSoldier5.sprite = playerWon[4] ? dead : botSoldier5.sprite;
                botSoldier6.sprite = playerWon[5] ? dead : botSoldier6.sprite;

                // Counts the bot soldiers the player did kill, 0 to 6, and adds them to the
                // lifetime total.
                int killedCount = 0;
                killedCount += playerWon[0] ? 1 : 0;
                killedCount += playerWon[1] ? 1 : 0;
                killedCount += playerWon[2] ? 1 : 0;
                killedCount += playerWon[3] ? 1 : 0;
                killedCount += playerWon[4] ? 1 : 0;
                killedCount += playerWon[5] ? 1 : 0;

                PlayerPrefs.SetInt("totalKilledCount", PlayerPrefs.GetInt("totalKilledCount") + killedCount);

                pot.gameObject.SetActive(false);
                pot.gameObject.transform.DOLocalMoveY(-750f, 0.2f);

                menuBtn.SetActive(false);
                newMatchBtn.SetActive(false);
                gameOverDialog.SetActive(true);
                // A single 0.6 s slide to 0 with no overshoot, matched by the wait.
                gameOverDialog.transform.DOLocalMoveY(0, 0.6f);
                yield return new WaitForSeconds(0.6f);


                pot.gameObject.SetActive(true);
                pot.gameObject.transform.DOLocalMoveY(-375f, 0.5f);
                yield return new WaitForSeconds(0.5f);

                // Coins fly the other way, to local (550, 45), and botGoldStack is shown
                // afterwards; the pot-emptied sound is not played on this path.
                foreach (var item in coins)
                {
                    item.SetActive(true);
                    item.transform.DOLocalMove(new Vector3(550f, 45f), 0.15f);
                    Destroy(item, 0.2f);
                    yield return new WaitForSeconds(0.1f);
                }
                pot.sprite = emptyPot;
                yield return new WaitForSeconds(0.2f);


                botGoldStack.SetActive(true);

                menuBtn.transform.localScale = Vector3.zero;
                newMatchBtn.transform.localScale = Vector3.zero;
                menuBtn.SetActive(true);
                newMatchBtn.SetActive(true);
                newMatchBtn.transform.DOScale(1f, 1f);
                menuBtn.transform.DOScale(1f, 1f);
                yield return new WaitForSeconds(1f);
            }
        }
        yield return null;
    }

	/// <summary>
	/// Unity completes LoadScene on the next frame, so the ad check after it still runs in this
	/// frame.
	/// </summary>
	public void OnMenuClicked()
	{
		SceneManager.LoadScene("MainMenu");
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
        }
    }
	public void OnNewMatchClicked()
	{
        // A new match needs gold at least equal to GameStarter.betAmount; with less, the player is
        // sent to the main menu instead.
        if (PlayerPrefs.GetInt("gold") >= GameStarter.betAmount){
            // These static flags survive the scene load, so they are cleared to keep the reloaded
            // scene from starting with the bot firing or the intro already requested.
            BotController.shouldBotFire = false;
            GameController.gameShouldStart = false;
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
        // The ad is shown on either branch whenever one is available.
        if (HZInterstitialAd.IsAvailable())
        {
            HZInterstitialAd.Show();
        }
    }
}
