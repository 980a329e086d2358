/*
 * Runs the emoji exchange: a button opens and closes the picker panel by growing or shrinking its
 * x scale each frame. Picking an emoji places its badge at the tapped slot, closes the picker and
 * pulses the badge toward the corner. Half the time it also queues a bot reply. A reply is queued
 * through two static fields that Update reads once per frame. GameController sets the same fields
 * to queue a taunt.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DG.Tweening;
using SnowplowTracker;

public class GameButtonHandler : MonoBehaviour
{
    public GameObject emojikBg;
    public Image emojiShow;
    public Image emojiShowBot;
    public Sprite defaultEmojiImg;
    public Sprite emoji1;
    public Sprite emoji2;
    public Sprite emoji3;
    public Sprite emoji4;
    public Sprite emoji5;
    public Sprite emoji6;
    public GameObject PlayerEmojiUsageArea;
    public Image PlayerEmojiUse;
    public GameObject BotEmojiUsageArea;
    public Image BotEmojiUse;

    /// <summary>
    /// Request flag for a bot emoji, read together with botEmojiNumber. Because both are static,
    /// any script can queue a reply, and Update clears the flag after one use.
    /// </summary>
    public static bool botShouldUseEmoji = false;
    public static int botEmojiNumber = 0 ;

    // The running roll of the picker panel and the running player and bot emoji shows, each
    // stopped when a new one starts so two never drive the same object.
    Coroutine emojikRoll, playerEmojiShow, botEmojiShow;

    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before the call, so each request starts exactly one bot show.
        if (botShouldUseEmoji)
        {
            botShouldUseEmoji = false;
            OnBotEmojiClicked(botEmojiNumber);
        }
    }

    /// <summary>
    /// Stops any running bot show, then moves the bot badge to a start x chosen by number: 500 for
    /// 1 and 2, then 550, 600, 650 and 700 for 3 to 6. It sets the sprite and starts the show. A
    /// number outside 1 to 6 only stops the old show and starts nothing.
    /// </summary>
    public void OnBotEmojiClicked(int emoji){
        if (botEmojiShow != null) StopCoroutine(botEmojiShow);

        if(emoji == 1){
            BotEmojiUsageArea.transform.localPosition = new Vector3(500, -437);
            BotEmojiUse.sprite = emoji1;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji1));
        }
        else if(emoji == 2){
            BotEmojiUsageArea.transform.localPosition = new Vector3(500, -437);
            BotEmojiUse.sprite = emoji2;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji2));
        }
        else if (emoji == 3)
        {
            BotEmojiUsageArea.transform.localPosition = new Vector3(550, -437);
            BotEmojiUse.sprite = emoji3;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji3));

        }
        else if (emoji == 4)
        {
            BotEmojiUsageArea.transform.localPosition = new Vector3(600, -437);
            BotEmojiUse.sprite = emoji4;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji4));

        }
        else if (emoji == 5)
        {
            BotEmojiUsageArea.transform.localPosition = new Vector3(650, -437);
            BotEmojiUse.sprite = emoji5;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji5));

        }
        else if (emoji == 6)
        {
            BotEmojiUsageArea.transform.localPosition = new Vector3(700, -437);
            BotEmojiUse.sprite = emoji6;
            botEmojiShow = StartCoroutine(ShowBotEmoji(emoji6));

        }
    }

    /// <summary>
    /// Runs for about 5.5 seconds in all. It waits 1.5 seconds so the reply follows the player's
    /// emoji, slides the badge to (975, -260) over 1 second, and then pulses the scale to 1.2, 1
    /// and 1.2 one second at a time. At the end it starts a 0.1 second return to scale 1 and hides
    /// the badge at once.
    /// </summary>
    IEnumerator ShowBotEmoji(Sprite emoji){
        yield return new WaitForSeconds(1.5f);
        BotEmojiUsageArea.SetActive(true);
        BotEmojiUsageArea.transform.DOLocalMove(new Vector3(975, -260), 1);
        yield return new WaitForSeconds(1);
        BotEmojiUsageArea.transform.DOScale(1.2f, 1);
        yield return new WaitForSeconds(1);
        BotEmojiUsageArea.transform.DOScale(1f, 1);
        yield return new WaitForSeconds(1);
        BotEmojiUsageArea.transform.DOScale(1.2f, 1);
        yield return new WaitForSeconds(1);
        BotEmojiUsageArea.transform.DOScale(1f, .1f);
        BotEmojiUsageArea.SetActive(false);
    }

    /// <summary>
    /// Stops the running player show and places the badge at the x of the tapped slot (-722, -455,
    /// -182, 77, 327, 577). It shows the badge and starts ShowEmoji. The bot reply depends on the
    /// emoji: 1 to 3 get 4 or 6, 4 gets 3 or 6, 5 gets 4 or 1, and 6 gets 1 or 4.
    /// </summary>
    public void OnEmojiClicked(int emoji){
        if (playerEmojiShow != null) StopCoroutine(playerEmojiShow);

        if (emoji == 1){

            PlayerEmojiUsageArea.transform.localPosition = new Vector3(-722, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji1;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji1));
            // The integer Random.Range excludes its upper bound, so (0, 2) gives 0 or 1. That
            // makes a reply a 50% chance, and the inner roll splits evenly between the two
            // candidates.
            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 4 : 6;
            }
        }
        else if (emoji == 2)
        {

            PlayerEmojiUsageArea.transform.localPosition = new Vector3(-455, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji2;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji2));

            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 4 : 6;
            }
        }
        else if (emoji == 3)
        {
            PlayerEmojiUsageArea.transform.localPosition = new Vector3(-182, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji3;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji3));

            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 4 : 6;
            }
        }
        else if (emoji == 4)
        {
            PlayerEmojiUsageArea.transform.localPosition = new Vector3(77, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji4;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji4));

            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 3 : 6;
            }
        }
        else if (emoji == 5)
        {
            PlayerEmojiUsageArea.transform.localPosition = new Vector3(327, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji5;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji5));

            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 4 : 1;
            }
        }
        else if (emoji == 6)
        {
            PlayerEmojiUsageArea.transform.localPosition = new Vector3(577, -437);
            PlayerEmojiUsageArea.SetActive(true);
            PlayerEmojiUse.sprite = emoji6;
            playerEmojiShow = StartCoroutine(ShowEmoji(emoji6));

            if (Random.Range(0, 2) == 0)
            {
                botShouldUseEmoji = true;
                botEmojiNumber = Random.Range(0, 2) == 0 ? 1 : 4;
            }
        }
    }

    //This method is called by its click button and starts one of two coroutines, which
    //are going to be used to contol state rollup-rolldown of emojik bg
    //And of course, it is controlling emojikBg's state
    public void OnEmojikClicked(){
        
        // Grow and shrink both step from the current scale, so stopping one midway and starting
        // the other reverses smoothly from where it stopped.
        if (emojikRoll != null) StopCoroutine(emojikRoll);
        if (emojikBg.activeInHierarchy)
        {
            emojikRoll = StartCoroutine(SendEmojiks());
        }
        else
        {
            emojikRoll = StartCoroutine(BringEmojiks());
        }
    }

    /// <summary>
    /// Before the badge animation it closes the picker through the shared emojikRoll handle,
    /// stopping any grow still running. It then follows the same pulse as the bot show with no
    /// initial delay, about 4 seconds in all.
    /// </summary>
    IEnumerator ShowEmoji(Sprite emoji){
        if (emojikRoll != null) StopCoroutine(emojikRoll);
        emojikRoll = StartCoroutine(SendEmojiks());
        PlayerEmojiUsageArea.transform.DOLocalMove(new Vector3(-975, -260), 1);
        yield return new WaitForSeconds(1);
        PlayerEmojiUsageArea.transform.DOScale(1.2f, 1);
        yield return new WaitForSeconds(1);
        PlayerEmojiUsageArea.transform.DOScale(1f, 1);
        yield return new WaitForSeconds(1);
        PlayerEmojiUsageArea.transform.DOScale(1.2f, 1);
        yield return new WaitForSeconds(1);
        PlayerEmojiUsageArea.transform.DOScale(1f, .1f);
        PlayerEmojiUsageArea.SetActive(false);
    }

    /// <summary>
    /// Activates the panel and adds 0.1 to x scale once per frame until x reaches 1, so opening
    /// from 0 takes about ten frames. The two-argument Vector3 holds y at 1 and sets z to 0.
    /// </summary>
    IEnumerator BringEmojiks(){
        
        emojikBg.SetActive(true);

        while (emojikBg.transform.localScale.x < 1f)
        {
            emojikBg.transform.localScale = new Vector3(emojikBg.transform.localScale.x + .1f, 1);
            yield return new WaitForEndOfFrame();
        }

        // Repeated float additions of 0.1 can stop just above 1, so the scale is snapped to
        // exactly one.
        if (emojikBg.transform.localScale.x > 1f)
        {
            emojikBg.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Mirror of BringEmojiks: it removes 0.1 per frame until x is at or below 0 and snaps any
    /// undershoot to zero. It deactivates the panel only after the scale has shrunk, so the next
    /// open starts from zero width.
    /// </summary>
    IEnumerator SendEmojiks(){

        while (emojikBg.transform.localScale.x > 0f)
        {
            emojikBg.transform.localScale = new Vector3(emojikBg.transform.localScale.x - .1f, 1);
            yield return new WaitForEndOfFrame();
        }

        if (emojikBg.transform.localScale.x < 0f)
        {
            emojikBg.transform.localScale = Vector3.zero;
        }

        emojikBg.SetActive(false);
    }
}
