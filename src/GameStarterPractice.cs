/*
 * Sets up a practice match with no bet, no search and no random bot. Start labels the sides and
 * applies the saved faction to the player's disc, soldiers and avatars, then starts
 * ChangeBotImage. That coroutine gives the second side the same faction, waits one second, hides
 * RematchScreen and sets GameControllerPractice.gameShouldStart. Faction numbers 1 to 4 map to
 * avatars indices 0 to 3.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class GameStarterPractice : MonoBehaviour
{
  

    public Text playerUsername;
    public Text botUsername;
    public Image userImage;
    public Image botImage;
    public GameObject RematchScreen;

    /// <summary>
    /// Needs at least four entries, indexed by faction number minus one.
    /// </summary>
    public Sprite[] avatars;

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

    public Texture cavemanBot;
    public Texture spartanBot;
    public Texture vikingBot;
    public Texture amazonBot;

    public Sprite cavemanSprite;
    public Sprite spartanSprite;
    public Sprite vikingSprite;
    public Sprite amazonSprite;

    /// <summary>
    /// Saved faction number 1 to 4; any other value leaves both sides' skins as set in the scene,
    /// since Start and ChangeBotImage branch on the same value.
    /// </summary>
    int playerType;

    public Image playerBannerAvatar;
    public Image botBannerAvatar;

    [Header("--TEST MODE--")]
    public static float gameStartTime;



    void Start()
    {
      

        // Time.time at scene start, held statically so it can be read without this component.
        gameStartTime = Time.time;

        playerType = PlayerPrefs.GetInt("playerType");

        // Fixed labels replace the saved username, with "Player 2" set for the other side in
        // ChangeBotImage.
        playerUsername.text = "Player 1";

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



        // The coroutine runs up to its one-second wait before Start returns, so the player's
        // banner avatar must already be set above.
        StartCoroutine(ChangeBotImage());

    }

    // Update is called once per frame
    void Update()
    {

    }



    IEnumerator ChangeBotImage()
    {
        botUsername.text = "Player 2";
        // Copies the player's banner avatar, assigned in Start, so both sides show the same face.
        botImage.sprite = playerBannerAvatar.sprite;


        // Both sides share one faction; only the disc texture switches to the Bot variant, while
        // the soldier sprites are the player's own, since this class has no Bot sprite fields.
        if (playerType == 1)
        {
            botSoldier1.sprite = cavemanSprite;
            botSoldier2.sprite = cavemanSprite;
            botSoldier3.sprite = cavemanSprite;
            botSoldier4.sprite = cavemanSprite;
            botSoldier5.sprite = cavemanSprite;
            botSoldier6.sprite = cavemanSprite;

            botDiscMat.mainTexture = cavemanBot;
            botBannerAvatar.sprite = avatars[0];
        }
        else if (playerType == 2)
        {
            botSoldier1.sprite = spartanSprite;
            botSoldier2.sprite = spartanSprite;
            botSoldier3.sprite = spartanSprite;
            botSoldier4.sprite = spartanSprite;
            botSoldier5.sprite = spartanSprite;
            botSoldier6.sprite = spartanSprite;

            botDiscMat.mainTexture = spartanBot;
            botBannerAvatar.sprite = avatars[1];


        }
        else if (playerType == 3)
        {
            botSoldier1.sprite =  vikingSprite;
            botSoldier2.sprite =  vikingSprite;
            botSoldier3.sprite =  vikingSprite;
            botSoldier4.sprite =  vikingSprite;
            botSoldier5.sprite =  vikingSprite;
            botSoldier6.sprite =  vikingSprite;

            botDiscMat.mainTexture =  vikingBot;
            botBannerAvatar.sprite = avatars[2];

        }
        else if (playerType == 4)
        {
            botSoldier1.sprite =  amazonSprite;
            botSoldier2.sprite =  amazonSprite;
            botSoldier3.sprite =  amazonSprite;
            botSoldier4.sprite =  amazonSprite;
            botSoldier5.sprite =  amazonSprite;
            botSoldier6.sprite =  amazonSprite;

            botDiscMat.mainTexture =  amazonBot;
            botBannerAvatar.sprite = avatars[3];
        }

        // After one second the rematch screen is hidden outright rather than tweened, and the
        // static flag hands control to GameControllerPractice.
        yield return new WaitForSeconds(1f);
        RematchScreen.SetActive(false);

        GameControllerPractice.gameShouldStart = true;
    }
}
