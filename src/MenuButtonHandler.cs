/*
 * Drives the main menu scene. Start sets up rewarded ads, applies the saved hero avatar, and then
 * either grants a return reward or begins a first-launch tutorial. Update copies gold, level and
 * the unopened chest count from PlayerPrefs every frame. The ad listener only sets static flags,
 * and Update consumes them. Button handlers bring one of four dialogs in with MainDialogBringer
 * while MainDialogSender moves the others out; they also gate matches and chest purchases on saved
 * gold and write settings, username and hero choice back to PlayerPrefs. Opening a chest runs
 * MainDialogBringerChest, then OpenChest, then OnCloseChestClicked, and the tutorial is a chain of
 * typing coroutines advanced by clicks through tutorialState.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Heyzap;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// In this class, all of the menu buttons are handled. It calls the play sound functions in the related classes.
///  It also saves input into playerprefs, and when the game is started, the input values are set.
/// </summary>
public class MenuButtonHandler : MonoBehaviour
{

    /// <summary>
    /// The four main dialogs. Each click handler brings in one dialog and sends the other three
    /// down and out of view.
    /// </summary>
    public GameObject profileDialog;
    public GameObject settingsDialog;
    public GameObject shopDialog;
    public GameObject templeDialog;

    /// <summary>
    /// Working copies of the saved sound, music and haptic settings, where 1 means on and 0 means
    /// off. The handlers reread them from PlayerPrefs before every use.
    /// </summary>
    private int sound;
    private int music;
    private int haptic;
    public Image soundBtn;
    public Image musicBtn;
    public Image hapticBtn;
    public Sprite soundOn;
    public Sprite soundOff;

    public Sprite musicOn;
    public Sprite musicOff;
    public Sprite hapticOn;
    public Sprite hapticOff;

    /// <summary>
    /// Profile dialog fields, refilled from PlayerPrefs every time the profile button is pressed.
    /// </summary>
    public InputField username;
    public Text matchPlayed;
    public Text matchLost;
    public Text matchWon;
    public Text averageMatchTime;
    public Text totalKilled;
    public Text turnsTaken;
    public Text bestWinStreak;
    public Text totalGoldEarned;
    public Text totalGoldSpent;

    public Text currentGold;
    public Text currentLevel;

    /// <summary>
    /// Indexed by playerType minus one, so saved types 1 to 4 select elements 0 to 3.
    /// </summary>
    public Sprite[] avatars;
    public Image playerAvatar;

    /// <summary>
    /// Temple panels for each hero: an image, an info panel and a selection tick. The temple
    /// handlers show one hero's image and info at a time.
    /// </summary>
    public GameObject cavemanImg;
    public GameObject spartanImg;
    public GameObject vikingImg;
    public GameObject amazonImg;

    public GameObject cavemanInfo;
    public GameObject spartanInfo;
    public GameObject vikingInfo;
    public GameObject amazonInfo;

    public GameObject cavemanTick;
    public GameObject spartanTick;
    public GameObject vikingTick;
    public GameObject amazonTick;

    /// <summary>
    /// Progress labels per hero, showing either "Unlocked" or a count such as "12/50 Found".
    /// </summary>
    public Text cavemanUnlockedText;
    public Text spartanUnlockedText;
    public Text vikingUnlockedText;
    public Text amazonUnlockedText;

    /// <summary>
    /// The daily reward dialog and its dimming overlay. Start opens them, and the gold reward
    /// handlers close them.
    /// </summary>
    public GameObject goldRewardOverlay;
    public GameObject goldRewardDialog;

    public GameObject chestDialog;
    public GameObject chestImg;

    /// <summary>
    /// Display objects for the three chest slots, as OpenChest uses them: the sd/si pairs for
    /// spartan fragments, vd/vi for viking and ad/ai for amazon, with the digit giving the slot.
    /// The first object of each pair grows in from zero scale and the second stretches in
    /// vertically.
    /// </summary>
    public GameObject vd1;
    public GameObject vd2;
    public GameObject vd3;     
    public GameObject vi1;
    public GameObject vi2;
    public GameObject vi3;
    public GameObject sd1;
    public GameObject sd2;
    public GameObject sd3;
    public GameObject si1;
    public GameObject si2;
    public GameObject si3;
    public GameObject ad1;
    public GameObject ad2;
    public GameObject ad3;
    public GameObject ai1;
    public GameObject ai2;
    public GameObject ai3;

    /// <summary>
    /// One label per chest slot, set to the progress of the hero rolled for that slot.
    /// </summary>
    public Text chestRewardText1;
    public Text chestRewardText2;
    public Text chestRewardText3;

    /// <summary>
    /// Update shows this button only while the saved unopened chest count is above zero.
    /// </summary>
    public GameObject chestOpenBtn;
    public Text unopenedChestNumber;

    /// <summary>
    /// Objects for the tutorial presenter, plus the highlight shown for each menu area while the
    /// tutorial describes it.
    /// </summary>
    public GameObject TutoBGOverlay;
    public GameObject spartanTeacher;
    public GameObject TextBg;
    public Text info;
    public GameObject tutorialProfile;
    public GameObject tutorialShop;
    public GameObject tutorialTemple;
    public GameObject tutorialSettings;
    public GameObject tutorialChest;
    public GameObject tutorialAmateur;
    public GameObject tutorialPro;
    public GameObject tutorialPractice;

    /// <summary>
    /// The tutorial step that is waiting for a click. The value -1 means no step is waiting, which
    /// also makes clicks do nothing while a line is still being typed.
    /// </summary>
    int tutorialState = -1;
    /// <summary>
    /// Seconds between characters when a tutorial line is typed out.
    /// </summary>
    float typeSpeed = 0.02f;
         
    public GameObject templeLockImg;

    /// <summary>
    /// Static flags raised by the rewarded ad listener and consumed by Update. doubleGold pays the
    /// doubled daily reward and giveChest adds a chest. fromChest records which button showed the
    /// ad, so the listener knows which flag to raise.
    /// </summary>
    private static bool doubleGold = false;
    private static bool giveChest = false;
    private static bool fromChest = false;

    /// <summary>
    /// Set true when Start finds no saved login time and starts the tutorial, and false otherwise.
    /// </summary>
    static bool initial = true;

    /// <summary>
    /// Registers the ad result listener and fetches ads first. It then loads settings and sets the
    /// avatar, and finally uses the saved lastLoginDt to choose between the first-launch tutorial
    /// and a return reward.
    /// </summary>
    void Start()
    {
        HeyzapAds.Start("YOUR_HEYZAP_PUBLISHER_ID", HeyzapAds.FLAG_NO_OPTIONS);
        // interstitial ads are cached automatically. we can also cache manually and handle callbacks.
        HZInterstitialAd.Fetch();
        // setting up incentive ad
        HZIncentivizedAd.Fetch();
        // SleepTimeout.NeverSleep keeps the screen awake while the menu is open.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        // The listener only sets flags, and the gold or chest itself is granted in Update. Both
        // result branches fetch a new rewarded ad, so the next Show has one loaded. Any other ad
        // state falls through both checks and changes nothing.
        HZIncentivizedAd.AdDisplayListener listener = delegate (string adState, string adTag)
        {
            if (adState.Equals("incentivized_result_complete"))
            {
                HZIncentivizedAd.Fetch();
                // OnRewardedGoldRewardClicked sets fromChest to false and OnChestWithAdClicked
                // sets it to true, each just before showing the ad.
                if (!fromChest)
                    doubleGold = true;
                else
                {
                    giveChest = true;
                    // Clearing doubleGold here stops a chest ad from also paying out gold.
                    doubleGold = false;
                }
            }
            // An ad that was not watched to the end grants nothing and clears any pending reward.
            if (adState.Equals("incentivized_result_incomplete"))
            {
                HZIncentivizedAd.Fetch();
                giveChest = false;
                doubleGold = false;
            }
        };
         
        HZIncentivizedAd.SetDisplayListener(listener);

        // GetInt returns 0 for a missing key, so on a fresh install all three settings read as
        // off.
        sound = PlayerPrefs.GetInt("sound");
        music = PlayerPrefs.GetInt("music");
        haptic = PlayerPrefs.GetInt("haptic");

        GameOfWhales.Init("GooglePlay");
         
        // playerType 0, which is what a missing key reads as, matches none of these checks, so the
        // avatar image keeps whatever the scene set.
        if (PlayerPrefs.GetInt("playerType") == 1)
        {
            playerAvatar.sprite = avatars[0];
        }
        if (PlayerPrefs.GetInt("playerType") == 2)
        {
            playerAvatar.sprite = avatars[1];
        }
        if (PlayerPrefs.GetInt("playerType") == 3)
        {
            playerAvatar.sprite = avatars[2];
        }
        if (PlayerPrefs.GetInt("playerType") == 4)
        {
            playerAvatar.sprite = avatars[3];
        }

        // The key is absent only until the first Start stores it, so its absence marks the first
        // launch.
        if (PlayerPrefs.HasKey("lastLoginDt"))
        {
            DateTime previous = DateTime.Parse(PlayerPrefs.GetString("lastLoginDt"));

            // A new date grants the gold dialog and also one free chest.
            if (previous.Date != DateTime.Now.Date)
            {
                // Storing the time again means a later Start on the same day goes to the hour
                // check instead of this branch.
                PlayerPrefs.SetString("lastLoginDt", DateTime.Now.ToString());

                goldRewardOverlay.SetActive(true);
                // The overlay fades to 80% alpha while the dialog grows from half to full size,
                // both over half a second.
                goldRewardOverlay.GetComponent<Image>().DOFade(0.8f, 0.5f);

                goldRewardDialog.transform.localScale = new Vector3(0.5f, 0.5f);
                goldRewardDialog.SetActive(true);
                goldRewardDialog.transform.DOScale(1f, 0.5f);

                // This is the only place a login adds a chest. The same-day branch below grants
                // the gold dialog only.
                PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") + 1);


            }
            else if((previous.Hour+1) < DateTime.Now.Hour)
            {
                // Reached on the same date when the current hour is at least two above the saved
                // hour. For example, saved 9:50 and now 11:05 gives 10 < 11, so a reward is shown.
                // Saved 10:59 and now 11:00 gives 11 < 11, so there is none.
                PlayerPrefs.SetString("lastLoginDt", DateTime.Now.ToString());

                goldRewardOverlay.SetActive(true);
                goldRewardOverlay.GetComponent<Image>().DOFade(0.8f, 0.5f);

                goldRewardDialog.transform.localScale = new Vector3(0.5f, 0.5f);
                goldRewardDialog.SetActive(true);
                goldRewardDialog.transform.DOScale(1f, 0.5f);
            }
            initial = false;
        }
        else
        {
            // First launch: start the tutorial and store the time, so the next Start takes the
            // reward path.
            initial = true;
            StartCoroutine(TutorialInitial());
            PlayerPrefs.SetString("lastLoginDt", DateTime.Now.ToString());
        }
    }

    /// <summary>
    /// Every frame this refreshes the gold, level and chest displays from PlayerPrefs, consumes the
    /// flags set by the ad listener, and on a click advances the tutorial.
    /// </summary>
    void Update()
    {
        currentGold.text = PlayerPrefs.GetInt("gold") + "";

        currentLevel.text = PlayerPrefs.GetInt("level") + "";

        if (PlayerPrefs.GetInt("unopenedChest") > 0)
        {
            chestOpenBtn.SetActive(true);
            unopenedChestNumber.text = PlayerPrefs.GetInt("unopenedChest") + "";
        }
        else
        {
            chestOpenBtn.SetActive(false);
        }

        // Each flag is cleared before its reward is applied, so one ad result pays once.
        if (doubleGold)
        {
            doubleGold = false;
            StartCoroutine(doubleGoldCoroutine());
        }

        if (giveChest)
        {
            giveChest = false;
            PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") + 1);
        }

        // Each click hides the current highlight and starts the coroutine for the next step.
        // tutorialState is set to -1 straight away so further clicks do nothing until that
        // coroutine finishes typing and sets the next state.
        if (Input.GetMouseButtonDown(0))
        {
            if(tutorialState == 1)
            {
                StartCoroutine(TutorialProfile());
                tutorialState = -1;

            }else if(tutorialState == 2)
            {
                tutorialProfile.SetActive(false);
                StartCoroutine(TutorialShop());
                tutorialState = -1;
            }else if(tutorialState == 3)
            {
                tutorialShop.SetActive(false);
                StartCoroutine(TutorialTemple());
                tutorialState = -1;
            }
            else if (tutorialState == 4)
            {
                tutorialTemple.SetActive(false);
                StartCoroutine(TutorialSettings());
                tutorialState = -1;
            }
            else if (tutorialState == 5)
            {
                tutorialSettings.SetActive(false);
                StartCoroutine(TutorialChest());
                tutorialState = -1;
            }
            else if (tutorialState == 6)
            {
                tutorialChest.SetActive(false);
                StartCoroutine(TutorialAmateur());
                tutorialState = -1;
            }
            else if (tutorialState == 7)
            {
                tutorialAmateur.SetActive(false);
                StartCoroutine(TutorialProfessional());
                tutorialState = -1;
            }
            else if (tutorialState == 8)
            {
                tutorialPro.SetActive(false);
                StartCoroutine(TutorialPractice());
                tutorialState = -1;
            }
            else if (tutorialState == 9)
            {
                tutorialPractice.SetActive(false);
                StartCoroutine(TutorialLetsTakeAShot());
                tutorialState = -1;
            }
            else if(tutorialState == 10)
            {
                // State 10 is set by the last coroutine after it has already asked for the
                // tutorial scene, so this branch loads that scene again on a click.
                tutorialState = -1;
                SceneManager.LoadScene("TutorialScene");

            }
             
        }

    }

    /// <summary>
    /// Fades in the overlay, slides the teacher in, shows the text background, then types the
    /// welcome line. At 0.02 seconds per character, its 42 characters take about 0.84 seconds
    /// before tutorialState becomes 1.
    /// </summary>
    IEnumerator TutorialInitial()
    {
        // Setting alpha to zero before activating makes the overlay fade in from transparent
        // instead of appearing at its scene alpha.
        TutoBGOverlay.GetComponent<Image>().DOFade(0f, 0.01f);
        TutoBGOverlay.SetActive(true);
        TutoBGOverlay.GetComponent<Image>().DOFade(0.7f, 0.3f);
        // Each wait matches the length of the tween just started, so the intro steps play one
        // after another.
        yield return new WaitForSeconds(0.3f);
        spartanTeacher.transform.DOLocalMoveX(950f,0.6f);
        yield return new WaitForSeconds(0.6f);
        TextBg.SetActive(true);
        TextBg.GetComponent<Image>().DOFade(0.8f, 0.2f);
        yield return new WaitForSeconds(0.2f);
        string line = "Welcome adventurer.Let me show you around!";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 1;

    }

    /// <summary>
    /// Shows this step's highlight, clears the text box, plays the speech sound, types the line,
    /// and only then sets the state the next click responds to. The following steps up to the
    /// practice area work the same way, each setting the next number.
    /// </summary>
    IEnumerator TutorialProfile()
    { 
        tutorialProfile.SetActive(true);
        info.text = "";
        string line ="This is where we keep splendid information about you";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 2;
    }

    /// <summary>
    /// Sets state 3 after typing, so the next click hides the shop highlight and moves on to the
    /// temple.
    /// </summary>
    IEnumerator TutorialShop()
    { 
        tutorialShop.SetActive(true);
        info.text = "";
        string line = "Aha! the marketplace. You can spent your well earned gold here";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 3;
    }

    IEnumerator TutorialTemple()
    {
        tutorialTemple.SetActive(true);
        info.text = "";
        string line = "Our heros hangs out in the temple. You can see your progress on recruting them";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 4;
    }

    /// <summary>
    /// Sets state 5, so the next click moves on to the chest button.
    /// </summary>
    IEnumerator TutorialSettings()
    {
        tutorialSettings.SetActive(true);
        info.text = "";
        string line = "You can change your settings of this adventure in here";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 5;
    }

    IEnumerator TutorialChest()
    {
        tutorialChest.SetActive(true);
        info.text = "";
        string line = "If you acquired a hero chest. This is where you can open it";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 6;
    }

    /// <summary>
    /// Sets state 7, so the next click moves on to the professional area.
    /// </summary>
    IEnumerator TutorialAmateur()
    {
        tutorialAmateur.SetActive(true);
        info.text = "";
        string line = "This land is for newbie adventurers and those who is low on gold.";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 7;
    }

    IEnumerator TutorialProfessional()
    {
        tutorialPro.SetActive(true);
        info.text = "";
        string line = "More elite heroes goes this land. But greater the risk, greater the reward!!";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 8;
    }

    /// <summary>
    /// Sets state 9, so the next click moves on to the closing line.
    /// </summary>
    IEnumerator TutorialPractice()
    {
        tutorialPractice.SetActive(true);
        info.text = "";
        string line = "In here you can grab a friend and battle against each other.";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        tutorialState = 9;
    }

    /// <summary>
    /// Shows no highlight and types the closing line. LoadScene takes effect on a later frame, so
    /// the state assignment after it still runs.
    /// </summary>
    IEnumerator TutorialLetsTakeAShot()
    {
        info.text = "";
        string line = "Enough of this. Let me show you how to do battle. Follow me!";
        GetComponent<SoundController>().PlaytutorialSpeech();
        foreach (char letter in line)
        {
            info.text += letter;
            yield return new WaitForSeconds(typeSpeed);
        }
        SceneManager.LoadScene("TutorialScene");
        tutorialState = 10;
    }

   

    /// <summary>
    /// Runs after a completed gold ad. It adds 200 gold, twice the regular reward, shrinks and
    /// hides the dialog, fades out the overlay, and deactivates the overlay 0.3 seconds later.
    /// </summary>
    IEnumerator doubleGoldCoroutine()
    {
        PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") + 200);

        goldRewardDialog.transform.DOScale(0.5f, 0.5f);
        goldRewardDialog.SetActive(false);
        goldRewardOverlay.GetComponent<Image>().DOFade(0f, 0.5f);

        yield return new WaitForSeconds(0.3f);
        goldRewardOverlay.SetActive(false);
         
    }

    /// <summary>
    /// Adds 100 gold and closes the daily reward dialog and overlay straight away.
    /// </summary>
    public void OnRegularGoldRewardClicked()
    {
        PlayerPrefs.SetInt("gold", PlayerPrefs.GetInt("gold") + 100);

        goldRewardDialog.transform.DOScale(0.5f, 0.5f);
        goldRewardDialog.SetActive(false);
        goldRewardOverlay.GetComponent<Image>().DOFade(0f, 0.5f);
        goldRewardOverlay.SetActive(false);

    }

    /// <summary>
    /// Shows a rewarded ad only if one is loaded; otherwise the click does nothing and the dialog
    /// stays open. The gold arrives later, through the listener and Update.
    /// </summary>
    public void OnRewardedGoldRewardClicked()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            fromChest = false;
            // show ad. user gets rewarded after the video finishes. implemented above
            HZIncentivizedAd.Show();
        }

    }

    /// <summary>
    /// Needs at least 25 gold. It then logs a 25 coin sink event labelled practice, sets the bet to
    /// zero and loads PracticeScene. With less gold, it goes to OnShopClicked instead.
    /// </summary>
    public void OnPractiseClicked()
    {
        if(PlayerPrefs.GetInt("gold") >= 25)
        {
            GetComponent<SoundController>().PlayMenuButtonClick();

            GameStarter.betAmount = 0;
            Logger.instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", 25f, "coin", "practice");
            SceneManager.LoadScene("PracticeScene");
        }
        else
        {
            OnShopClicked();
        }

    }

    public void OnPrivacyPolicyClicked()
    {
        Application.OpenURL("https://developer.example/privacy_policy/privacy_policy.html");
    }

    /// <summary>
    /// Needs 100 gold, which becomes the bet stored in GameStarter before GameScene loads. With
    /// less gold, it goes to the shop handler.
    /// </summary>
    public void OnDuelClicked()
    {
        if (PlayerPrefs.GetInt("gold") >= 100)
        {

            GetComponent<SoundController>().PlayMenuButtonClick();
            GameStarter.betAmount = 100;
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            OnShopClicked();
        }
    }

    /// <summary>
    /// Works like the duel button, but with a 500 gold bet.
    /// </summary>
    public void OnBattleClicked()
    {


        if (PlayerPrefs.GetInt("gold") >= 500)
        {
            GetComponent<SoundController>().PlayMenuButtonClick();
            GameStarter.betAmount = 500;
            SceneManager.LoadScene("GameScene");
        }
        else
        {
            OnShopClicked();
        }
    }

    /// <summary>
    /// Works like the gold ad button, but marks the result so the listener raises giveChest
    /// instead.
    /// </summary>
    public void OnChestWithAdClicked()
    {
        if (HZIncentivizedAd.IsAvailable())
        {
            fromChest = true;
            // show ad. user gets rewarded after the video finishes. implemented above
            HZIncentivizedAd.Show();
        }

    }
    /// <summary>
    /// Buys one chest for 5000 gold and records the spend both in analytics and in totalGoldSpent.
    /// With too little gold, it shakes the gold label instead.
    /// </summary>
    public void On1ChestClicked()
    {
        int current = PlayerPrefs.GetInt("gold");
        if (current >= 5000)
        {
            PlayerPrefs.SetInt("gold", current - 5000);
            Logger.instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", 5000, "1chest", "1chest");
            PlayerPrefs.SetInt("totalGoldSpent", PlayerPrefs.GetInt("totalGoldSpent") + 5000);

            PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") + 1);

        }
        else
        {
            // The shake lasts one second and CoinRotationCorrector resets the rotation after one
            // second, so the label ends upright.
            currentGold.gameObject.transform.DOShakeRotation(1f, 30f, 5, 0f);
            StartCoroutine(CoinRotationCorrector());
        }
    }

    /// <summary>
    /// Ten chests for 40000 gold, which is 4000 each against 5000 for a single chest.
    /// </summary>
    public void On10ChestClicked()
    {
        int current = PlayerPrefs.GetInt("gold");
        if (current >= 40000)
        {
            PlayerPrefs.SetInt("gold", current - 40000);
            Logger.instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", 40000, "10chest", "10chest");
            PlayerPrefs.SetInt("totalGoldSpent", PlayerPrefs.GetInt("totalGoldSpent") + 40000);

            PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") + 10);
        }
        else
        {
            currentGold.gameObject.transform.DOShakeRotation(1f, 30f, 5, 0f);
            StartCoroutine(CoinRotationCorrector());
        }
    }

    /// <summary>
    /// Fifty chests for 200000 gold, again 4000 each.
    /// </summary>
    public void On50ChestClicked()
    {
        int current = PlayerPrefs.GetInt("gold");
        if (current >= 200000)
        {
            PlayerPrefs.SetInt("gold", current - 200000);
            Logger.instance.NewResourceEvent(GameAnalyticsSDK.GAResourceFlowType.Sink, "coin", 200000, "50chest", "50chest");
            PlayerPrefs.SetInt("totalGoldSpent", PlayerPrefs.GetInt("totalGoldSpent") + 200000);

            PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") + 50);
        }
        else
        {
            currentGold.gameObject.transform.DOShakeRotation(1f, 30f, 5, 0f);
            StartCoroutine(CoinRotationCorrector());
        }
    }

    /// <summary>
    /// Fills the profile from the saved stats, then toggles it. If it is open it closes; otherwise
    /// the other three dialogs are sent away and the profile is brought in. The fields are filled
    /// even when the dialog is closing.
    /// </summary>
    public void OnProfileClicked()
    {
        GetComponent<SoundController>().PlayMenuButtonClick();

        username.text = PlayerPrefs.GetString("username");
        matchPlayed.text = PlayerPrefs.GetInt("matchPlayedCount") + "";
        matchLost.text = PlayerPrefs.GetInt("matchLostCount") + "";
        matchWon.text = PlayerPrefs.GetInt("matchWinCount") + "";
        averageMatchTime.text = PlayerPrefs.GetInt("averageMatchPlayTime") + "";
        totalKilled.text = PlayerPrefs.GetInt("totalKilledCount") + "";
        turnsTaken.text = PlayerPrefs.GetInt("totalTurnTaken") + "";
        bestWinStreak.text = PlayerPrefs.GetInt("bestWinStreak") + "";
        totalGoldEarned.text = PlayerPrefs.GetInt("totalGoldEarned") + "";
        totalGoldSpent.text = PlayerPrefs.GetInt("totalGoldSpent") + "";

        // activeInHierarchy stays true while a dialog is sliding out, because MainDialogSender
        // deactivates it only once it has fully left.
        if (profileDialog.activeInHierarchy)
        {
            OnCloseProfileClicked();
        }
        else
        {
            StartCoroutine(MainDialogSender(settingsDialog));
            StartCoroutine(MainDialogSender(shopDialog));
            StartCoroutine(MainDialogSender(templeDialog));

            StartCoroutine(MainDialogBringer(profileDialog));
        }
    }

    /// <summary>
    /// Updates the three toggle sprites from the saved values, then toggles the settings dialog the
    /// same way the profile is toggled.
    /// </summary>
    public void OnSettingsClicked()
    {
        GetComponent<SoundController>().PlayMenuButtonClick();
        sound = PlayerPrefs.GetInt("sound");
        music = PlayerPrefs.GetInt("music");
        haptic = PlayerPrefs.GetInt("haptic");

        soundBtn.sprite = sound == 1 ? soundOn : soundOff;
        musicBtn.sprite = music == 1 ? musicOn : musicOff;
        hapticBtn.sprite = haptic == 1 ? hapticOn : hapticOff;

        if (settingsDialog.activeInHierarchy)
        {
            OnCloseSettingsClicked();
        }
        else
        {
            StartCoroutine(MainDialogSender(profileDialog));
            StartCoroutine(MainDialogSender(shopDialog));
            StartCoroutine(MainDialogSender(templeDialog));

            StartCoroutine(MainDialogBringer(settingsDialog));
        }
    }
    /// <summary>
    /// Toggles the shop dialog. The match buttons also come here when gold is short.
    /// </summary>
    public void OnShopClicked()
    {
        GetComponent<SoundController>().PlayMenuButtonClick();

        if (shopDialog.activeInHierarchy)
        {
            OnCloseShopClicked();
        }
        else
        {
            StartCoroutine(MainDialogSender(profileDialog));
            StartCoroutine(MainDialogSender(settingsDialog));
            StartCoroutine(MainDialogSender(templeDialog));

            StartCoroutine(MainDialogBringer(shopDialog));
        }
    }
    /// <summary>
    /// Selects the panel for the saved hero before toggling the temple. For type 1 this goes
    /// through OnTempleCaveManClicked, which writes playerType 1 again. For type 0 the panels stay
    /// as they were.
    /// </summary>
    public void OnTempleClicked()
    {
        GetComponent<SoundController>().PlayMenuButtonClick();


        if (PlayerPrefs.GetInt("playerType") == 1)
        {
            OnTempleCaveManClicked();
        }
        else if (PlayerPrefs.GetInt("playerType") == 2)
        {
            OnTempleSpartanClicked();
        }
        else if (PlayerPrefs.GetInt("playerType") == 3)
        {
            OnTempleVikingClicked();
        }
        else if (PlayerPrefs.GetInt("playerType") == 4)
        {
            OnTempleAmazonClicked();
        }

        if (templeDialog.activeInHierarchy)
        {
            OnCloseTempleClicked();
        }
        else
        {
            StartCoroutine(MainDialogSender(profileDialog));
            StartCoroutine(MainDialogSender(shopDialog));
            StartCoroutine(MainDialogSender(settingsDialog));

            StartCoroutine(MainDialogBringer(templeDialog));
        }
    }

    public void OnCloseProfileClicked()
    {
        // The username is saved only on this path, which includes pressing the profile button
        // while the profile is open.
        PlayerPrefs.SetString("username", username.text);

        StartCoroutine(MainDialogSender(profileDialog));
    }

    public void OnCloseSettingsClicked()
    {
        StartCoroutine(MainDialogSender(settingsDialog));
    }
    public void OnCloseShopClicked()
    {
        StartCoroutine(MainDialogSender(shopDialog));
    }
    public void OnCloseTempleClicked()
    {
        StartCoroutine(MainDialogSender(templeDialog));
    }

    /// <summary>
    /// Slides the chest dialog away and turns the open button back on after OnChestClicked disabled
    /// it. It also restores the chest image and hides all eighteen slot objects, so the next
    /// opening starts blank.
    /// </summary>
    public void OnCloseChestClicked()
    {
        StartCoroutine(MainDialogSender(chestDialog));

        chestOpenBtn.GetComponent<Button>().enabled = true;
        chestImg.transform.localScale = Vector3.one;

        chestImg.SetActive(true);
        sd1.SetActive(false);
        sd2.SetActive(false);
        sd3.SetActive(false);
        si1.SetActive(false);
        si2.SetActive(false);
        si3.SetActive(false);
        vd1.SetActive(false);
        vd2.SetActive(false);
        vd3.SetActive(false);
        vi1.SetActive(false);
        vi2.SetActive(false);
        vi3.SetActive(false);
        ad1.SetActive(false);
        ad2.SetActive(false);
        ad3.SetActive(false);
        ai1.SetActive(false);
        ai2.SetActive(false);
        ai3.SetActive(false);

    }

    /// <summary>
    /// The caveman needs no fragments, so it is always selected and the lock image is hidden. Each
    /// of the four temple handlers refreshes all three progress labels, using thresholds of 50, 100
    /// and 150 fragments.
    /// </summary>
    public void OnTempleCaveManClicked()
    {
        PlayerPrefs.SetInt("playerType", 1);
        cavemanImg.SetActive(true);
        cavemanInfo.SetActive(true);
        cavemanTick.SetActive(true);
        spartanImg.SetActive(false);
        spartanInfo.SetActive(false);
        spartanTick.SetActive(false);
        vikingImg.SetActive(false);
        vikingInfo.SetActive(false);
        vikingTick.SetActive(false);
        amazonImg.SetActive(false);
        amazonInfo.SetActive(false);
        amazonTick.SetActive(false);
        templeLockImg.SetActive(false);

        GetComponent<SoundController>().PlaybuttonsInsideTemple();

        cavemanUnlockedText.text = "Unlocked";
        // For example, 12 spartan fragments shows "12/50 Found", while 50 or more shows
        // "Unlocked".
        if (PlayerPrefs.GetInt("spartanFragment") < 50)
        {
            spartanUnlockedText.text = PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        else
        {
            spartanUnlockedText.text = "Unlocked";
        }
        if (PlayerPrefs.GetInt("vikingFragment") < 100)
        {
            vikingUnlockedText.text = PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        else
        {
            vikingUnlockedText.text = "Unlocked";
        }
        if (PlayerPrefs.GetInt("amazonFragment") < 150)
        {
            amazonUnlockedText.text = PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }
        else
        {
            amazonUnlockedText.text = "Unlocked";
        }
    }

    /// <summary>
    /// Shows the spartan panel, with the lock visible below 50 fragments. The tick is set and
    /// playerType becomes 2 only once the hero is unlocked; until then the previous tick and saved
    /// type stay.
    /// </summary>
    public void OnTempleSpartanClicked()
    {
        cavemanImg.SetActive(false);
        cavemanInfo.SetActive(false);
        spartanImg.SetActive(true);
        spartanInfo.SetActive(true);
         
        vikingImg.SetActive(false);
        vikingInfo.SetActive(false);
        amazonImg.SetActive(false);
        amazonInfo.SetActive(false);

        GetComponent<SoundController>().PlaybuttonsInsideTemple();
        cavemanUnlockedText.text = "Unlocked";
        if (PlayerPrefs.GetInt("spartanFragment") < 50)
        {
            spartanUnlockedText.text = PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
            templeLockImg.SetActive(true);
        }
        else
        {
            spartanUnlockedText.text = "Unlocked";
            templeLockImg.SetActive(false);
        }
        if (PlayerPrefs.GetInt("vikingFragment") < 100)
        {
            vikingUnlockedText.text = PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        else
        {
            vikingUnlockedText.text = "Unlocked";
        }
        if (PlayerPrefs.GetInt("amazonFragment") < 150)
        {
            amazonUnlockedText.text = PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }
        else
        {
            amazonUnlockedText.text = "Unlocked";
        }

        if (PlayerPrefs.GetInt("spartanFragment") >= 50)
        {
            PlayerPrefs.SetInt("playerType", 2);
            spartanTick.SetActive(true);
            cavemanTick.SetActive(false);
            vikingTick.SetActive(false);
            amazonTick.SetActive(false);
        }
    }

    /// <summary>
    /// The viking version: the lock shows below 100 fragments, and unlocking selects playerType 3.
    /// </summary>
    public void OnTempleVikingClicked()
    {
        cavemanImg.SetActive(false);
        cavemanInfo.SetActive(false);
        spartanImg.SetActive(false);
        spartanInfo.SetActive(false);
        vikingImg.SetActive(true);
        vikingInfo.SetActive(true);
        amazonImg.SetActive(false);
        amazonInfo.SetActive(false);

        GetComponent<SoundController>().PlaybuttonsInsideTemple();


        cavemanUnlockedText.text = "Unlocked";
        if (PlayerPrefs.GetInt("spartanFragment") < 50)
        {
            spartanUnlockedText.text = PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        else
        {
            spartanUnlockedText.text = "Unlocked";
        }
        if (PlayerPrefs.GetInt("vikingFragment") < 100)
        {
            vikingUnlockedText.text = PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
            templeLockImg.SetActive(true);
        }
        else
        {
            vikingUnlockedText.text = "Unlocked";
            templeLockImg.SetActive(false);

        }
        if (PlayerPrefs.GetInt("amazonFragment") < 150)
        {
            amazonUnlockedText.text = PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }
        else
        {
            amazonUnlockedText.text = "Unlocked";
        }

        if (PlayerPrefs.GetInt("vikingFragment") >= 100)
        {
            PlayerPrefs.SetInt("playerType", 3);
            vikingTick.SetActive(true);
            cavemanTick.SetActive(false);
            spartanTick.SetActive(false);
            amazonTick.SetActive(false);
        }
    }

    /// <summary>
    /// The amazon version: the lock shows below 150 fragments, and unlocking selects playerType 4.
    /// </summary>
    public void OnTempleAmazonClicked()
    {
        cavemanImg.SetActive(false);
        cavemanInfo.SetActive(false);
        spartanImg.SetActive(false);
        spartanInfo.SetActive(false);
        vikingImg.SetActive(false);
        vikingInfo.SetActive(false);
        amazonImg.SetActive(true);
        amazonInfo.SetActive(true);

        GetComponent<SoundController>().PlaybuttonsInsideTemple();

        cavemanUnlockedText.text = "Unlocked";
        if (PlayerPrefs.GetInt("spartanFragment") < 50)
        {
            spartanUnlockedText.text = PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        else
        {
            spartanUnlockedText.text = "Unlocked";
        }
        if (PlayerPrefs.GetInt("vikingFragment") < 100)
        {
            vikingUnlockedText.text = PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        else
        {
            vikingUnlockedText.text = "Unlocked";

        }
        if (PlayerPrefs.GetInt("amazonFragment") < 150)
        {
            amazonUnlockedText.text = PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
            templeLockImg.SetActive(true);
        }
        else
        {
            amazonUnlockedText.text = "Unlocked";

            templeLockImg.SetActive(false);
        }

        if (PlayerPrefs.GetInt("amazonFragment") >= 150)
        {
            PlayerPrefs.SetInt("playerType", 4);
            amazonTick.SetActive(true);
            cavemanTick.SetActive(false);
            spartanTick.SetActive(false);
            vikingTick.SetActive(false);
        }
    }

    /// <summary>
    /// Flips the saved sound setting between 1 and 0 and swaps the button sprite. A saved value
    /// other than 0 or 1 is left unchanged. The music and haptic handlers below follow the same
    /// pattern for their own key.
    /// </summary>
    public void OnSoundClicked()
    {
        sound = PlayerPrefs.GetInt("sound");
        music = PlayerPrefs.GetInt("music");
        haptic = PlayerPrefs.GetInt("haptic");

        if (sound == 1)
        {
            PlayerPrefs.SetInt("sound", 0);
            soundBtn.sprite = soundOff;
        }
        else if (sound == 0)
        {
            soundBtn.sprite = soundOn;
            PlayerPrefs.SetInt("sound", 1);
        }
    }

    public void OnMusicClicked()
    {
        sound = PlayerPrefs.GetInt("sound");
        music = PlayerPrefs.GetInt("music");
        haptic = PlayerPrefs.GetInt("haptic");

        if (music == 1)
        {
            PlayerPrefs.SetInt("music", 0);
            musicBtn.sprite = musicOff;
        }
        else if (music == 0)
        {
            musicBtn.sprite = musicOn;
            PlayerPrefs.SetInt("music", 1);
        }
    }

    public void OnHapticClicked()
    {
        sound = PlayerPrefs.GetInt("sound");
        music = PlayerPrefs.GetInt("music");
        haptic = PlayerPrefs.GetInt("haptic");

        if (haptic == 1)
        {
            PlayerPrefs.SetInt("haptic", 0);
            hapticBtn.sprite = hapticOff;
        }
        else if (haptic == 0)
        {
            hapticBtn.sprite = hapticOn;
            PlayerPrefs.SetInt("haptic", 1);
        }
    }

    /// <summary>
    /// Starts opening one chest. It clears the slot labels and disables the open button, so another
    /// click cannot start a second opening. It then spends one chest from the saved count and
    /// brings in the chest dialog, which starts OpenChest once the dialog settles.
    /// </summary>
    public void OnChestClicked()
    {
        chestRewardText1.text = "";
        chestRewardText2.text = "";
        chestRewardText3.text = "";

        chestOpenBtn.GetComponent<Button>().enabled = false;
        // When this count reaches zero, Update hides the open button.
        PlayerPrefs.SetInt("unopenedChest", PlayerPrefs.GetInt("unopenedChest") - 1);


        GetComponent<SoundController>().PlayMenuButtonClick();

        StartCoroutine(MainDialogBringerChest(chestDialog));
    }

    /// <summary>
    /// Shakes the chest for 2 seconds with the open sound near the end, then shrinks it away and
    /// fills the three slots one after another. That is 2.5 seconds before the rolls, 1.5 seconds
    /// per slot and 1 final second, 8 seconds in all, before OnCloseChestClicked resets the dialog.
    /// </summary>
    IEnumerator OpenChest()
    {
        chestRewardText1.text = "";
        chestRewardText2.text = "";
        chestRewardText3.text = "";
        chestImg.transform.DOShakePosition(2f, 10f, 20, 90f, false, true);
        yield return new WaitForSeconds(1.5f);
        GetComponent<SoundController>().PlaychestOpened();
        yield return new WaitForSeconds(0.5f);
        chestImg.transform.DOScale(0f, 0.5f);
        yield return new WaitForSeconds(0.5f);

        // Random.Range with int arguments excludes the maximum, so each roll is 0, 1 or 2: 0 gives
        // spartan, 1 viking, 2 amazon. Each slot rolls independently, so one chest can give the
        // same hero up to three fragments.
        int randFor1 = UnityEngine.Random.Range(0, 3);
        int randFor2 = UnityEngine.Random.Range(0, 3);
        int randFor3 = UnityEngine.Random.Range(0, 3);

        // Each branch adds one fragment, grows the first object from zero over 1 second, then
        // stretches the second from zero height over half a second. It plays the item sound,
        // vibrates when haptic is 1, and writes the new progress to this slot's label. For
        // example, with 48 spartan fragments, rolls of 0, 2, 0 show "49/50 Found" in slot one,
        // amazon progress in slot two and "Unlocked" in slot three.
        if (randFor1 == 0)
        {
            PlayerPrefs.SetInt("spartanFragment", PlayerPrefs.GetInt("spartanFragment") + 1);
            sd1.transform.localScale = new Vector3(0f, 0f);
            sd1.SetActive(true);
            sd1.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            si1.transform.localScale = new Vector3(1f, 0f);
            si1.SetActive(true);
            si1.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText1.text = PlayerPrefs.GetInt("spartanFragment") >= 50 ? "Unlocked" : PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        if (randFor1 == 1)
        {
            PlayerPrefs.SetInt("vikingFragment", PlayerPrefs.GetInt("vikingFragment") + 1);
            vd1.transform.localScale = new Vector3(0f, 0f);
            vd1.SetActive(true);
            vd1.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            vi1.transform.localScale = new Vector3(1f, 0f);
            vi1.SetActive(true);
            vi1.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText1.text = PlayerPrefs.GetInt("vikingFragment") >= 100 ? "Unlocked" : PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        if (randFor1 == 2)
        {
            PlayerPrefs.SetInt("amazonFragment", PlayerPrefs.GetInt("amazonFragment") + 1);
            ad1.transform.localScale = new Vector3(0f, 0f);
            ad1.SetActive(true);
            ad1.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            ai1.transform.localScale = new Vector3(1f, 0f);
            ai1.SetActive(true);
            ai1.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText1.text = PlayerPrefs.GetInt("amazonFragment") >= 150 ? "Unlocked" : PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }

        // The second slot uses the same three branches, with its own objects and label.
        if (randFor2 == 0)
        {
            PlayerPrefs.SetInt("spartanFragment", PlayerPrefs.GetInt("spartanFragment") + 1);
            sd2.transform.localScale = new Vector3(0f, 0f);
            sd2.SetActive(true);
            sd2.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            si2.transform.localScale = new Vector3(1f, 0f);
            si2.SetActive(true);
            si2.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText2.text = PlayerPrefs.GetInt("spartanFragment") >= 50 ? "Unlocked" : PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        if (randFor2 == 1)
        {
            PlayerPrefs.SetInt("vikingFragment", PlayerPrefs.GetInt("vikingFragment") + 1);
            vd2.transform.localScale = new Vector3(0f, 0f);
            vd2.SetActive(true);
            vd2.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            vi2.transform.localScale = new Vector3(1f, 0f);
            vi2.SetActive(true);
            vi2.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText2.text = PlayerPrefs.GetInt("vikingFragment") >= 100 ? "Unlocked" : PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        if (randFor2 == 2)
        {
            PlayerPrefs.SetInt("amazonFragment", PlayerPrefs.GetInt("amazonFragment") + 1);
            ad2.transform.localScale = new Vector3(0f, 0f);
            ad2.SetActive(true);
            ad2.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            ai2.transform.localScale = new Vector3(1f, 0f);
            ai2.SetActive(true);
            ai2.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText2.text = PlayerPrefs.GetInt("amazonFragment") >= 150 ? "Unlocked" : PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }

        // The third slot works the same way. The one-second wait after it keeps the results on
        // screen before the dialog closes.
        if (randFor3 == 0)
        {
            PlayerPrefs.SetInt("spartanFragment", PlayerPrefs.GetInt("spartanFragment") + 1);
            sd3.transform.localScale = new Vector3(0f, 0f);
            sd3.SetActive(true);
            sd3.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            si3.transform.localScale = new Vector3(1f, 0f);
            si3.SetActive(true);
            si3.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText3.text = PlayerPrefs.GetInt("spartanFragment") >= 50 ? "Unlocked" : PlayerPrefs.GetInt("spartanFragment") + "/50 Found";
        }
        if (randFor3 == 1)
        {
            PlayerPrefs.SetInt("vikingFragment", PlayerPrefs.GetInt("vikingFragment") + 1);
            vd3.transform.localScale = new Vector3(0f, 0f);
            vd3.SetActive(true);
            vd3.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            vi3.transform.localScale = new Vector3(1f, 0f);
            vi3.SetActive(true);
            vi3.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText3.text = PlayerPrefs.GetInt("vikingFragment") >= 100 ? "Unlocked" : PlayerPrefs.GetInt("vikingFragment") + "/100 Found";
        }
        if (randFor3 == 2)
        {
            PlayerPrefs.SetInt("amazonFragment", PlayerPrefs.GetInt("amazonFragment") + 1);
            ad3.transform.localScale = new Vector3(0f, 0f);
            ad3.SetActive(true);
            ad3.transform.DOScale(1f, 1f);
            yield return new WaitForSeconds(1f);
            ai3.transform.localScale = new Vector3(1f, 0f);
            ai3.SetActive(true);
            ai3.transform.DOScaleY(1f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            GetComponent<SoundController>().PlayChestInsideItems();
            if (PlayerPrefs.GetInt("haptic") == 1)
                Handheld.Vibrate();
            chestRewardText3.text = PlayerPrefs.GetInt("amazonFragment") >= 150 ? "Unlocked" : PlayerPrefs.GetInt("amazonFragment") + "/150 Found";
        }
        yield return new WaitForSeconds(1f);

        OnCloseChestClicked();
    }


    /// <summary>
    /// Waits out the one-second shake, then sets the gold label upright again.
    /// </summary>
    IEnumerator CoinRotationCorrector()
    {
        yield return new WaitForSeconds(1f);
        currentGold.gameObject.transform.rotation = Quaternion.identity;
    }

    #region Animation Of Dialogs
    /// <summary>
    /// Activates the dialog and raises it one unit per frame until its local y reaches -85. It then
    /// lowers it 0.2 per frame until y is at or below -100, snapping to -100 if it went past. A
    /// dialog parked low by MainDialogSender therefore rises just above its resting point and
    /// settles back down.
    /// </summary>
    private IEnumerator MainDialogBringer(GameObject obj)
    {
        obj.SetActive(true);
        if (obj.transform.localPosition.y < -85)
        {
            while (obj.transform.localPosition.y < -85)
            {

                obj.transform.Translate(new Vector3(0, 1));
                yield return new WaitForEndOfFrame();
            }
        }
        while (obj.transform.localPosition.y > -100)
        {

            obj.transform.Translate(new Vector3(0, -.2f));
            yield return new WaitForEndOfFrame();

        }
        if (obj.transform.localPosition.y < -100)
        {
            // The snap keeps the resting height exactly at -100 whatever the step sizes left over.
            obj.transform.localPosition = new Vector3(0, -100);
        }

    }

    /// <summary>
    /// Performs the same slide as MainDialogBringer, then starts OpenChest once the dialog has
    /// settled, so the chest animation never plays while the dialog is still moving.
    /// </summary>
    private IEnumerator MainDialogBringerChest(GameObject obj)
    {
        obj.SetActive(true);
        if (obj.transform.localPosition.y < -85)
        {
            while (obj.transform.localPosition.y < -85)
            {

                obj.transform.Translate(new Vector3(0, 1));
                yield return new WaitForEndOfFrame();
            }
        }
        while (obj.transform.localPosition.y > -100)
        {

            obj.transform.Translate(new Vector3(0, -.2f));
            yield return new WaitForEndOfFrame();

        }
        if (obj.transform.localPosition.y < -100)
        {
            obj.transform.localPosition = new Vector3(0, -100);
        }

        StartCoroutine(OpenChest());
    }

    /// <summary>
    /// Lowers the dialog one unit per frame until its local y is -1500 or lower, then deactivates
    /// it. A dialog already that low is deactivated without moving.
    /// </summary>
    private IEnumerator MainDialogSender(GameObject obj)
    {
        while (obj.transform.localPosition.y > -1500)
        {

            obj.transform.Translate(new Vector3(0, -1));


            yield return new WaitForEndOfFrame();
        }

        obj.SetActive(false);
    }


    #endregion
}
