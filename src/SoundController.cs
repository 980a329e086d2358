/*
 * Plays one-shot sound effects and switches background music on the "music" and "sound"
 * PlayerPrefs flags. Start reads "music" once and shows or hides bgMusicHolder, so changing the
 * flag later has no effect until the component starts again. Each Play method rereads "sound" on
 * every call and, only when it equals exactly 1, plays its clip once through the AudioSource on
 * the same GameObject with PlayOneShot, so overlapping calls mix rather than cut each other off.
 */
using UnityEngine;

public class SoundController : MonoBehaviour
{
    public AudioClip playerTurnLoop;
    public AudioClip chestInsideItems;
    public AudioClip chestOpened;
    public AudioClip chestCharacterUnlocked;
    public AudioClip defeat;
    public AudioClip victory;
    public AudioClip buttonsInsideTemple;
    public AudioClip tutorialSpeech;
    public AudioClip potFilled;
    public AudioClip potEmptied;
    public AudioClip notEnoughGold;
    public AudioClip MenuButtonClick;
    public AudioClip metallicClick;
    public AudioClip dead;
    /// <summary>
    /// Only its active state is changed here, in Start; the Play methods never touch it.
    /// </summary>
    public GameObject bgMusicHolder;


    // Start is called before the first frame update
    void Start()
    {
        // Only the value 1 turns music on; 0, any other number, or an absent key, which reads as
        // 0, deactivates the holder.
        if (PlayerPrefs.GetInt("music") == 1)
        {
            bgMusicHolder.SetActive(true);
        }
        else
        {
            bgMusicHolder.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
    public void PlaymetallicClick()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            // The AudioSource is looked up on every call, so the GameObject must carry one; the
            // clip field must also be assigned in the Inspector.
            GetComponent<AudioSource>().PlayOneShot(metallicClick);
        }
    }
    public void Playdead()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(dead);
        }
    }
    public void PlayPlayerTurn()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            // PlayOneShot plays the clip a single time regardless of the field name; nothing here
            // loops it or stops it.
            GetComponent<AudioSource>().PlayOneShot(playerTurnLoop);
        }
    }
    public void PlayChestInsideItems()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(chestInsideItems);
        }
    }
    public void PlaychestOpened()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(chestOpened);
        }
    }
    public void Playdefeat()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(defeat);
        }
    }
    public void Playvictory()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(victory);
        }
    }
    public void PlaybuttonsInsideTemple()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(buttonsInsideTemple);
        }
    }
    public void PlaytutorialSpeech()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(tutorialSpeech);
        }
    }
    public void PlaypotFilled()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(potFilled);
        }
    }
    public void PlaypotEmptied()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(potEmptied);
        }
    }
    public void PlaynotEnoughGold()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            GetComponent<AudioSource>().PlayOneShot(notEnoughGold);
        }
    }
    public void PlayMenuButtonClick()
    {
        if (PlayerPrefs.GetInt("sound") == 1)
        {
            // Same gate as the other effects, so menu clicks are silenced together with all other
            // sounds by one "sound" flag.
            GetComponent<AudioSource>().PlayOneShot(MenuButtonClick);
        }
    }
}
