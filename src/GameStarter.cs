/*
 * Runs the pre-match intro for a wagered game against a bot. Start skins the player's side from
 * saved preferences, then hands off to the ChangeBotImage coroutine. That coroutine deducts the
 * bet, plays a search animation, picks the bot's faction, level and name, and launches FillThePot
 * and FillThePotBot together. Only the bot coroutine goes on past its coin loop, so the full pot,
 * the rematch-screen tween, the music fade, the analytics start event and the
 * GameController.gameShouldStart flag all wait on the bot coins alone. Faction numbers 1 to 4 map
 * to avatars indices 0 to 3 throughout.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameStarter : MonoBehaviour
{
    public GameObject playerLevelBanner;
    public GameObject botLevelBanner;
    public GameObject playerCoin;
    public GameObject botCoin;
    public GameObject playerCoinText;
    public GameObject botCoinText;

    public Text playerUsername;
    public Text botUsername;
    public Image userImage;
    public Image botImage;
    public Image potImage;
    public Sprite fullPot;
    public GameObject RematchScreen;

    /// <summary>
    /// Indexed 0 to 3 in faction order caveman, spartan, viking, amazon, and both the player and
    /// bot code index it that way, so it needs at least four entries.
    /// </summary>
    public Sprite[] avatars;

    public GameObject[] playerCoinsToMove;
    public GameObject[] botCoinsToMove;

    /// <summary>
    /// Static, so it is read here without a reference to whatever set it; it is both shown on the
    /// coin labels and subtracted from saved gold.
    /// </summary>
    public static int betAmount;

    public Image playerSoldier1;
    public Image playerSoldier2;
    public Image playerSoldier3;
    public Image playerSoldier4;
    public Image playerSoldier5;
    public Image playerSoldier6;

    public Image botSoldier1;
    public Image botSoldier2;
    public Image botSoldier3;
    public Image botSoldier4;
    public Image botSoldier5;
    public Image botSoldier6;

    public Material discMat;
    public Material botDiscMat;

    public Texture caveman;
    public Texture spartan;
    public Texture viking;
    public Texture amazon;

    /// <summary>
    /// Bot variants of the disc textures and sprites, used for the bot only when its faction equals
    /// the player's.
    /// </summary>
    public Texture cavemanBot;
    public Texture spartanBot;
    public Texture vikingBot;
    public Texture amazonBot;

    public Sprite cavemanSprite;
    public Sprite spartanSprite;
    public Sprite vikingSprite;
    public Sprite amazonSprite;

    public Sprite cavemanSpriteBot;
    public Sprite spartanSpriteBot;
    public Sprite vikingSpriteBot;
    public Sprite amazonSpriteBot;

    /// <summary>
    /// Saved faction number, 1 caveman through 4 amazon; any other value leaves the player's disc,
    /// soldiers and avatars as set in the scene.
    /// </summary>
    int playerType;

    public Image playerBannerAvatar;
    public Image botBannerAvatar;


    [Header("--TEST MODE--")]
    public static float gameStartTime;



    void Start()
    {

        // SleepTimeout.NeverSleep keeps the screen on through the search animation and the match.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Time.time at scene start, held statically so it can be read without this component.
        gameStartTime = Time.time;

        playerType = PlayerPrefs.GetInt("playerType");

        playerLevelBanner.GetComponent<Text>().text = "" + PlayerPrefs.GetInt("level");

        playerUsername.text = PlayerPrefs.GetString("username");

        if (playerType == 1)
        {
            discMat.mainTexture = caveman;

            playerSoldier1.sprite = cavemanSprite;
            playerSoldier2.sprite = cavemanSprite;
            playerSoldier3.sprite = cavemanSprite;
            playerSoldier4.sprite = cavemanSprite;
            playerSoldier5.sprite = cavemanSprite;
            playerSoldier6.sprite = cavemanSprite;

            userImage.sprite = avatars[0];
            playerBannerAvatar.sprite = avatars[0];

        }
        else if (playerType == 2)
        {
            discMat.mainTexture = spartan;

            playerSoldier1.sprite = spartanSprite;
            playerSoldier2.sprite = spartanSprite;
            playerSoldier3.sprite = spartanSprite;
            playerSoldier4.sprite = spartanSprite;
            playerSoldier5.sprite = spartanSprite;
            playerSoldier6.sprite = spartanSprite;

            userImage.sprite = avatars[1];
            playerBannerAvatar.sprite = avatars[1];

        }
        else if (playerType == 3)
        {
            discMat.mainTexture = viking;

            playerSoldier1.sprite = vikingSprite;
            playerSoldier2.sprite = vikingSprite;
            playerSoldier3.sprite = vikingSprite;
            playerSoldier4.sprite = vikingSprite;
            playerSoldier5.sprite = vikingSprite;
            playerSoldier6.sprite = vikingSprite;

            userImage.sprite = avatars[2];
            playerBannerAvatar.sprite = avatars[2];
        }
        else if (playerType == 4)
        {
            discMat.mainTexture = amazon;

            playerSoldier1.sprite = amazonSprite;
            playerSoldier2.sprite = amazonSprite;
            playerSoldier3.sprite = amazonSprite;
            playerSoldier4.sprite = amazonSprite;
            playerSoldier5.sprite = amazonSprite;
            playerSoldier6.sprite = amazonSprite;

            userImage.sprite = avatars[3];
            playerBannerAvatar.sprite = avatars[3];
        }



        // StartCoroutine runs ChangeBotImage up to its first yield at once, so the bet is already
        // deducted when Start returns.
        StartCoroutine(ChangeBotImage());

    }


    // Update is called once per frame
    void Update()
    {

    }

    IEnumerator FillThePot()
    {
        foreach (var coin in playerCoinsToMove)
        {
            coin.SetActive(true);
            // Each coin first tweens to (0,-250,0) over 0.15 s, but the drop to Y -343 starts
            // after only 0.1 s, overlapping the first tween's last 0.05 s.
            coin.transform.DOLocalMove(new Vector3(0, -250, 0), 0.15f);

            yield return new WaitForSeconds(0.1f);

            coin.transform.DOLocalMoveY(-343, 0.1f);

            // Rebuilds the color as white with alpha lowered by 0.1 per coin; from full opacity,
            // four coins leave alpha 0.6 and ten reach 0.
            playerCoinText.GetComponent<Text>().color = new Color(1, 1, 1, playerCoinText.GetComponent<Text>().color.a - 0.1f);
            // The 0.1 s delay matches the drop tween, and the next loop pass starts right after
            // this line.
            Destroy(coin, 0.1f);
        }
        playerCoin.SetActive(false);
    }
    IEnumerator FillThePotBot()
    {



        foreach (var coin in botCoinsToMove)
        {
            coin.SetActive(true);
            coin.transform.DOLocalMove(new Vector3(0, -250, 0), 0.15f);

            yield return new WaitForSeconds(0.1f);
            coin.transform.DOLocalMoveY(-343, 0.1f);
            botCoinText.GetComponent<Text>().color = new Color(1, 1, 1, botCoinText.GetComponent<Text>().color.a - 0.1f);
            Destroy(coin, 0.1f);
        }

        botCoin.SetActive(false);

        potImage.sprite = fullPot;
        GetComponent<SoundController>().PlaypotFilled();
        yield return new WaitForSeconds(1.5f);
        // RematchScreen rises to Y 100 over 0.2 s, then slides to Y -1500 over 0.6 s; each wait
        // equals its tween length.
        RematchScreen.transform.DOLocalMoveY(100, 0.2f);
        yield return new WaitForSeconds(0.2f);
        RematchScreen.transform.DOLocalMoveY(-1500, 0.6f);
        yield return new WaitForSeconds(0.6f);
        GetComponent<SoundController>().bgMusicHolder.GetComponent<AudioSource>().DOFade(0, 0.4f);
        // Logger.instance must already be set here; the progression name is "match" plus the saved
        // matchPlayedCount, for example "match7".
        Logger.instance.NewProgressionEvent(GameAnalyticsSDK.GAProgressionStatus.Start, "match" + PlayerPrefs.GetInt("matchPlayedCount"));


        GameController.gameShouldStart = true;



    }
    IEnumerator ChangeBotImage()
    {
        botCoin.SetActive(false);
        botCoinText.SetActive(false);
        playerCoin.SetActive(false);
        playerCoinText.SetActive(false);





        botCoinText.GetComponent<Text>().text = "" + betAmount;
        // The bet leaves saved gold here, before the search animation starts, and a matching Sink
        // resource event is logged.
        PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") - betAmount);
        Logger.instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", betAmount, "coin", "game");
        playerCoinText.GetComponent<Text>().text = "" + betAmount;

        botUsername.text = "Searching...";

        // Random.Range with int arguments excludes the upper bound, so rand is 10 to 44 and the
        // search lasts 1.5 to 6.6 s at 0.15 s per step.
        int rand = Random.Range(10, 45);

        for (int i = 0; i < rand; i++)
        {


            // Avatar and dot count cycle together with period four: i 0 shows avatars[0] and
            // "Searching", i 3 shows avatars[3] and "Searching...".
            botImage.sprite = avatars[i % 4];

            if (i % 4 == 0)
            {
                botUsername.text = "Searching";
            }
            else if (i % 4 == 1)
            {
                botUsername.text = "Searching.";
            }
            else if (i % 4 == 2)
            {
                botUsername.text = "Searching..";
            }
            else if (i % 4 == 3)
            {
                botUsername.text = "Searching...";
            }

            yield return new WaitForSeconds(0.15f);
        }

        // Bot level is drawn from level-5 (at least 1) up to level+4, since the int upper bound is
        // exclusive; level 8 gives 3 to 12, level 3 gives 1 to 7.
        var level = Random.Range(PlayerPrefs.GetInt("level") > 5 ? PlayerPrefs.GetInt("level") - 5 : 1, PlayerPrefs.GetInt("level") + 5);
        botLevelBanner.GetComponent<Text>().text = "" + level;
        // The final avatar uses rand % 4, one step past the last one shown in the loop, which was
        // (rand-1) % 4; rand 17 gives 1, the spartan avatar.
        botImage.sprite = avatars[rand % 4];

        // The bot's faction follows rand % 4 as well; when it equals the player's faction, the Bot
        // sprite and texture variants are used instead.
        if (rand % 4 == 0)
        {
            botSoldier1.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;
            botSoldier2.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;
            botSoldier3.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;
            botSoldier4.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;
            botSoldier5.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;
            botSoldier6.sprite = (playerType == 1) ? cavemanSpriteBot : cavemanSprite;


            botDiscMat.mainTexture = (playerType == 1) ? cavemanBot : caveman;
            botBannerAvatar.sprite = avatars[0];
        }
        else if (rand % 4 == 1)
        {
            botSoldier1.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;
            botSoldier2.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;
            botSoldier3.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;
            botSoldier4.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;
            botSoldier5.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;
            botSoldier6.sprite = (playerType == 2) ? spartanSpriteBot : spartanSprite;

            botDiscMat.mainTexture = (playerType == 2) ? spartanBot : spartan;
            botBannerAvatar.sprite = avatars[1];


        }
        else if (rand % 4 == 2)
        {
            botSoldier1.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;
            botSoldier2.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;
            botSoldier3.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;
            botSoldier4.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;
            botSoldier5.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;
            botSoldier6.sprite = (playerType == 3) ? vikingSpriteBot : vikingSprite;

            botDiscMat.mainTexture = (playerType == 3) ? vikingBot : viking;
            botBannerAvatar.sprite = avatars[2];

        }
        else if (rand % 4 == 3)
        {
            botSoldier1.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;
            botSoldier2.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;
            botSoldier3.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;
            botSoldier4.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;
            botSoldier5.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;
            botSoldier6.sprite = (playerType == 4) ? amazonSpriteBot : amazonSprite;

            botDiscMat.mainTexture = (playerType == 4) ? amazonBot : amazon;
            botBannerAvatar.sprite = avatars[3];
        }


        // The generated name is also saved under "botUsername" in PlayerPrefs, beyond this scene's
        // Text.
        botUsername.text = GetComponent<NameGenerator>().GiveMeRandomName();
        PlayerPrefs.SetString("botUsername", botUsername.text);


        botCoin.SetActive(true);
        botCoinText.SetActive(true);
        playerCoin.SetActive(true);
        playerCoinText.SetActive(true);

        // The pot slides to Y -450 over 1 s; the 2 s wait then starts both coin coroutines at
        // once.
        potImage.gameObject.transform.DOLocalMoveY(-450, 1f);
        yield return new WaitForSeconds(2f);
        StartCoroutine(FillThePot());
        StartCoroutine(FillThePotBot());
    }
}
