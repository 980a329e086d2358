/*
 * Runs a clickable tutorial: a teacher figure slides in and messages are typed out one character
 * at a time while pointer hands highlight discs. tutorialState gates progress: Update starts the
 * next step on a click only after a coroutine has finished typing and set the state to 1 or 2,
 * then resets it to -1. Player control through the DiskController on the same GameObject is off
 * until the third step. Setting the static tutorialCompleted flag makes Update run the final step,
 * which loads GameScene with a bet of 100.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialController : MonoBehaviour
{
    /// <summary>
    /// Seconds waited per character; the 47-character first message takes at least 0.94 s to
    /// appear.
    /// </summary>
    private float typeSpeed = 0.02f;
    /// <summary>
    /// -1 ignores clicks; 1 and 2 mean a typed message is waiting for a click to advance.
    /// </summary>
    private int tutorialState = -1;
    public GameObject spartanTeacher;
    public GameObject TextBg;
    public Text info;
    public GameObject animator;
    public GameObject hand1;
    public GameObject hand2;

    /// <summary>
    /// Update resets it to false before starting the final step, so each time it is set the step
    /// runs only once.
    /// </summary>
    public static bool tutorialCompleted;

    void Start()
    {
        StartCoroutine(TutorialInitial());
    }

    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (tutorialState == 1)
            {
                StartCoroutine(TutorialRivalDisc());
                // Cleared at once, so further clicks while the next message types do not start it
                // again.
                tutorialState = -1;
            }
            else if (tutorialState == 2)
            {
                StartCoroutine(TutorialAimAndDrop());
                tutorialState = -1;
            }
        }

        if (tutorialCompleted)
        {
            tutorialCompleted = false;
            StartCoroutine(TutorialLastOne());
        }
    }
    IEnumerator TutorialInitial()
    {
        GetComponent<DiskController>().enabled = false; //NO CONTROL
        hand1.SetActive(false);
        hand2.SetActive(false);

        // The wait matches the 0.6 s tween, so the text box appears only after the slide ends.
        spartanTeacher.transform.DOLocalMoveX(950, 0.6f);
        yield return new WaitForSeconds(0.6f);
        TextBg.SetActive(true);
        TextBg.GetComponent<Image>().DOFade(0.8f, 0.2f);
        yield return new WaitForSeconds(0.2f);
        info.text = "";
        string s = "This is one of your discs a.k.a. your soldiers.";
        hand1.SetActive(true);
        foreach (var c in s)
        {
            info.text += c;
            yield return new WaitForSeconds(typeSpeed);
        }



        tutorialState = 1; //click the info text
    }
    IEnumerator TutorialRivalDisc()
    {
        hand1.SetActive(false);
        hand2.SetActive(true);

        string s = "This is one of your rival's discs.";
        info.text = "";
        foreach (var c in s)
        {
            info.text += c;
            yield return new WaitForSeconds(typeSpeed);
        }

        tutorialState = 2; //click the info text
    }
    IEnumerator TutorialAimAndDrop()
    {
        hand1.SetActive(false);
        hand2.SetActive(false);

        animator.SetActive(true);
        string s = "You should aim and drop your Opponent's disc down the hole.";
        info.text = "";
        // Control is given before the text finishes typing, so the player can already act while it
        // appears.
        GetComponent<DiskController>().enabled = true; // GIVE CONTROL
        foreach (var c in s)
        {
            info.text += c;
            yield return new WaitForSeconds(typeSpeed);
        }
        yield return new WaitForSeconds(1f);
        TextBg.SetActive(false);
        // The hands were hidden at the start of this step, so after this only the animator object
        // stays visible.
        spartanTeacher.SetActive(false);

    }
    IEnumerator TutorialLastOne()
    {
        TextBg.SetActive(true);
        spartanTeacher.SetActive(true);

        string s = "You are ready for a real battle. Let me find you a worthy opponent";
        info.text = "";
        foreach (var c in s)
        {
            info.text += c;
            yield return new WaitForSeconds(typeSpeed);
        }
        yield return new WaitForSeconds(1f);

        // Set before LoadScene so the bet is in place when GameScene starts.
        GameStarter.betAmount = 100;
        SceneManager.LoadScene("GameScene");


    }
}
