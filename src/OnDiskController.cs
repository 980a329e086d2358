/*
 * Watches one disk each frame and reacts once it has dropped below y = 0. It decides what to do by
 * whether its name contains "Bot", whether the active scene name contains "Tutorial", and which
 * digit 1 to 6 its name contains. In the tutorial, a fallen bot disk 1 plays confetti and sets
 * TutorialController.tutorialCompleted after a second, while a fallen player disk reloads the
 * tutorial scene after three seconds unless that flag is set by then. Outside the tutorial, the
 * fall may ask GameButtonHandler for a bot emoji, records the matching slot in
 * GameOverHandler.playerWon or playerLost, and shows the matching dead marker through
 * DropTheSkull. Update keeps running while the disk stays below zero, so the per-instance flags
 * limit the emoji roll, the sound and vibration, and the tutorial flag to one pass each.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class OnDiskController : MonoBehaviour
{
    public Image playerDisk1;
    public Image playerDisk2;
    public Image playerDisk3;
    public Image playerDisk4;
    public Image playerDisk5;
    public Image playerDisk6;

    /// <summary>
    /// The digit in this object's name picks which of these markers DropTheSkull shows, digit 1
    /// mapping to the first.
    /// </summary>
    public GameObject playerDisk1Dead;
    public GameObject playerDisk2Dead;
    public GameObject playerDisk3Dead;
    public GameObject playerDisk4Dead;
    public GameObject playerDisk5Dead;
    public GameObject playerDisk6Dead;

    public Image botDisk1;
    public Image botDisk2;
    public Image botDisk3;
    public Image botDisk4;
    public Image botDisk5;
    public Image botDisk6;

    public GameObject botDisk1Dead;
    public GameObject botDisk2Dead;
    public GameObject botDisk3Dead;
    public GameObject botDisk4Dead;
    public GameObject botDisk5Dead;
    public GameObject botDisk6Dead;
    public GameObject confetti;
    /// <summary>
    /// Cleared after the first emoji roll, so a disk lying below zero rolls only once, even when
    /// that roll picks no emoji.
    /// </summary>
    bool botEmoji=true;
    /// <summary>
    /// Cleared by the first DropTheSkull call, so vibration and the death sound happen once per
    /// disk although Update starts a new coroutine each frame.
    /// </summary>
    bool oneTimeHaptic = true;
    /// <summary>
    /// Keeps the many WaitAndChangeScene coroutines started from Update from setting the tutorial
    /// flag more than once.
    /// </summary>
    bool oneTimer = true;


    // Start is called before the first frame update
    void Start()
    {
        
    }

    IEnumerator WaitAndChangeScene()
    {
        yield return new WaitForSeconds(1);

        // Update starts this coroutine every frame the bot disk stays down, and each one waits a
        // second; only the first to finish passes this check.
        if (oneTimer)
        {
            oneTimer = false;
            TutorialController.tutorialCompleted = true;
        }
    }

    IEnumerator WaitAndReloadScene()
    {
        print("WaitAndReloadScene");
        // Started every frame a player disk is down in the tutorial, so several may be waiting;
        // each reloads only if no fallen bot disk 1 has set the tutorial flag by the time its
        // three seconds end.
        yield return new WaitForSeconds(3);

        if (!TutorialController.tutorialCompleted)
        {
            print("if");
            SceneManager.LoadScene("TutorialScene");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Being below zero counts as having fallen off, and every check below repeats each frame
        // while it holds.
        if (transform.position.y < 0)
        {
            if (gameObject.name.Contains("Bot"))
            {
                if (SceneManager.GetActiveScene().name.Contains("Tutorial"))
                {
                    // Only bot disk 1 ends the tutorial; other bot disks falling there have no
                    // effect in this code.
                    if(gameObject.name.Contains("1"))
                    {
                        confetti.SetActive(true);

                        // Play is called only when the system is not already playing, so later
                        // frames do not restart the burst.
                        if (!confetti.GetComponent<ParticleSystem>().isPlaying)
                        {
                            confetti.GetComponent<ParticleSystem>().Play();
                        }
                        

                        StartCoroutine(WaitAndChangeScene());
                        return;
                    }
                }
                else
                {
                    if (botEmoji)
                    {
                        // With int bounds the upper bound is excluded, so this is 0 or 1, a 50%
                        // chance of an emoji; turnNotifier 0 asks for emoji 6, 1 asks for emoji 5,
                        // and any other value asks for none.
                        int randomValue = Random.Range(0, 2);

                        if (randomValue == 0)
                        {
                            if (GameController.turnNotifier == 0)
                            {
                                GameButtonHandler.botShouldUseEmoji = true;
                                GameButtonHandler.botEmojiNumber = 6;
                            }
                            else if (GameController.turnNotifier == 1)
                            {
                                GameButtonHandler.botShouldUseEmoji = true;
                                GameButtonHandler.botEmojiNumber = 5;
                            }
                        }

                        botEmoji = false;
                    }


                    // Digits are tested from 1 upward, so a name holding several digits maps to
                    // the lowest one tested; a name with both "1" and "2" sets slot 0. The slot
                    // index is the digit minus one.
                    if (gameObject.name.Contains("1"))
                    {
                        StartCoroutine(DropTheSkull(botDisk1Dead));
                        GameOverHandler.playerWon[0] = true;
                    }
                    else if (gameObject.name.Contains("2"))
                    {
                        StartCoroutine(DropTheSkull(botDisk2Dead));
                        GameOverHandler.playerWon[1] = true;
                    }
                    else if (gameObject.name.Contains("3"))
                    {
                        StartCoroutine(DropTheSkull(botDisk3Dead));
                        GameOverHandler.playerWon[2] = true;
                    }
                    else if (gameObject.name.Contains("4"))
                    {
                        StartCoroutine(DropTheSkull(botDisk4Dead));
                        GameOverHandler.playerWon[3] = true;
                    }
                    else if (gameObject.name.Contains("5"))
                    {
                        StartCoroutine(DropTheSkull(botDisk5Dead));
                        GameOverHandler.playerWon[4] = true;
                    }
                    else if (gameObject.name.Contains("6"))
                    {
                        StartCoroutine(DropTheSkull(botDisk6Dead));
                        GameOverHandler.playerWon[5] = true;
                    }
                }

            }
            else
            {
                if (SceneManager.GetActiveScene().name.Contains("Tutorial"))
                {
                    print("hehee");
                    // In the tutorial a fallen player disk records no result and shows no marker;
                    // the delayed reload is its only outcome.
                    StartCoroutine(WaitAndReloadScene());
                }
                else
                {
                    if (botEmoji)
                    {

                        int randomValue = Random.Range(0, 2);

                        if (randomValue == 0)
                        {
                            if (GameController.turnNotifier == 0)
                            {
                                GameButtonHandler.botShouldUseEmoji = true;
                                GameButtonHandler.botEmojiNumber = 1;
                            }
                            else if (GameController.turnNotifier == 1)
                            {
                                // A second 0-or-1 roll picks emoji 2 or emoji 4, each half the
                                // time.
                                int randomValue2 = Random.Range(0, 2);

                                GameButtonHandler.botShouldUseEmoji = true;

                                if (randomValue2 == 0)
                                    GameButtonHandler.botEmojiNumber = 2;
                                else
                                    GameButtonHandler.botEmojiNumber = 4;


                            }
                        }


                        botEmoji = false;


                    }

                    if (gameObject.name.Contains("1"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk1Dead));
                        GameOverHandler.playerLost[0] = true;
                    }
                    else if (gameObject.name.Contains("2"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk2Dead));
                        GameOverHandler.playerLost[1] = true;
                    }
                    else if (gameObject.name.Contains("3"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk3Dead));
                        GameOverHandler.playerLost[2] = true;
                    }
                    else if (gameObject.name.Contains("4"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk4Dead));
                        GameOverHandler.playerLost[3] = true;
                    }
                    else if (gameObject.name.Contains("5"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk5Dead));
                        GameOverHandler.playerLost[4] = true;
                    }
                    else if (gameObject.name.Contains("6"))
                    {
                        StartCoroutine(DropTheSkull(playerDisk6Dead));
                        GameOverHandler.playerLost[5] = true;
                    }
                }

                // Only player disks outside the tutorial are destroyed here, and bot disks never
                // are. Coroutines on this object stop when it is destroyed, so the one-second
                // delay leaves time for the marker shrink.
                if (!SceneManager.GetActiveScene().name.Contains("Tutorial"))
                {
                    Destroy(gameObject, 1f);
                }
            }
            


        }
    }


    private void OnCollisionEnter(Collision collision)
    {
        // Only contacts with objects whose name contains "Disk" play the click; any other contact
        // is silent.
        if (collision.gameObject.name.Contains("Disk"))
        {
            Camera.main.GetComponent<SoundController>().PlaymetallicClick();
        }
    }


    /// <summary>
    /// The marker shrinks by 1 on x and y every 0.15 s until x is 1 or less, and z is set to 1. A
    /// marker starting at scale 4 goes 4, 3, 2, 1 in three steps, about 0.45 s. Update starts one
    /// each frame the disk is down; the later ones find the marker shown and stop.
    /// </summary>
    IEnumerator DropTheSkull(GameObject droppedOn)
    {
        if (oneTimeHaptic)
        {
            oneTimeHaptic = false;

            // PlayerPrefs.GetInt returns 0 for a missing key, so vibration stays off until
            // "haptic" has been stored as 1.
            if (PlayerPrefs.GetInt("haptic") == 1)
            {
                Handheld.Vibrate();
            }

            Camera.main.GetComponent<SoundController>().Playdead();
        }

        // Only the coroutine that first shows the marker shrinks it.
        if (droppedOn.activeSelf) yield break;
        // Shrinking starts from the marker's scale as set in the scene; a marker whose x is
        // already 1 or less is shown without any shrinking.
        droppedOn.SetActive(true);
        while (droppedOn.transform.localScale.x > 1)
        {
            droppedOn.transform.localScale = new Vector3(droppedOn.transform.localScale.x - 1, droppedOn.transform.localScale.y - 1, 1);
            yield return new WaitForSeconds(.15f);
        }
        yield return null;
    }
}
