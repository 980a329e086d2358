/*
 * On the first frame, writes a default for each listed PlayerPrefs key that is not yet stored, so
 * later reads of settings, gold, progress, match statistics, fragments, chests and the username
 * find a value. Existing keys are never overwritten, so on later launches nothing already saved
 * changes. The first time gold is created, the 1000 starting coins are also passed to
 * Logger.instance.NewResourceEvent as a source event.
 */
using GameAnalyticsSDK;
using UnityEngine;

public class PlayerPrefsInitializer : MonoBehaviour
{
    void Start()
    {
        // The toggles default to 1; SoundController treats exactly 1 as on and anything else,
        // including a missing key read as 0, as off.
        if (!PlayerPrefs.HasKey("sound"))
        {
            PlayerPrefs.SetInt("sound", 1);
        }

        if (!PlayerPrefs.HasKey("music"))
        {
            PlayerPrefs.SetInt("music", 1);
        }

        if (!PlayerPrefs.HasKey("haptic"))
        {
            PlayerPrefs.SetInt("haptic", 1);
        }

        if (!PlayerPrefs.HasKey("gold"))
        {
            PlayerPrefs.SetInt("gold", 1000);

            // Sits inside the HasKey branch, so the starting grant is reported once, when the gold
            // key is first created, not on every launch.
            Logger.instance.NewResourceEvent(GAResourceFlowType.Source, "coin", 1000, "coin", "initial");
        }

        if (!PlayerPrefs.HasKey("level"))
        {
            PlayerPrefs.SetInt("level", 1);
        }

        if (!PlayerPrefs.HasKey("winRemainToLevelUp"))
        {
            PlayerPrefs.SetInt("winRemainToLevelUp", 5);
        }

        if (!PlayerPrefs.HasKey("matchPlayedCount"))
        {
            PlayerPrefs.SetInt("matchPlayedCount", 0);
        }

        if (!PlayerPrefs.HasKey("matchLostCount"))
        {
            PlayerPrefs.SetInt("matchLostCount", 0);
        }

        if (!PlayerPrefs.HasKey("matchWinCount"))
        {
            PlayerPrefs.SetInt("matchWinCount", 0);
        }

        if (!PlayerPrefs.HasKey("averageMatchPlayTime"))
        {
            PlayerPrefs.SetInt("averageMatchPlayTime", 0);
        }
        
        // Stored as a float, unlike the other counters; HasKey ignores the type, so this value
        // must be read back with GetFloat to get what was saved.
        if (!PlayerPrefs.HasKey("totalTurnTime"))
        {
            PlayerPrefs.SetFloat("totalTurnTime", 0);
        }
        
        if (!PlayerPrefs.HasKey("totalMatchPlayTime"))
        {
            PlayerPrefs.SetInt("totalMatchPlayTime", 0);
        }

        if (!PlayerPrefs.HasKey("totalKilledCount"))
        {
            PlayerPrefs.SetInt("totalKilledCount", 0);
        }

        if (!PlayerPrefs.HasKey("totalTurnTaken"))
        {
            PlayerPrefs.SetInt("totalTurnTaken", 0);
        }

        if (!PlayerPrefs.HasKey("bestWinStreak"))
        {
            PlayerPrefs.SetInt("bestWinStreak", 0);
        }

        if (!PlayerPrefs.HasKey("totalGoldEarned"))
        {
            PlayerPrefs.SetInt("totalGoldEarned", 0);
        }
        if (!PlayerPrefs.HasKey("totalGoldSpent"))
        {
            PlayerPrefs.SetInt("totalGoldSpent", 0);
        }
        
        if (!PlayerPrefs.HasKey("playerType"))
        {
            PlayerPrefs.SetInt("playerType", 1);
        }

        if (!PlayerPrefs.HasKey("amazonFragment"))
        {
            PlayerPrefs.SetInt("amazonFragment", 0);
        }

        if (!PlayerPrefs.HasKey("spartanFragment"))
        {
            PlayerPrefs.SetInt("spartanFragment", 0);
        }

        if (!PlayerPrefs.HasKey("vikingFragment"))
        {
            PlayerPrefs.SetInt("vikingFragment", 0);
        }

        if (!PlayerPrefs.HasKey("unopenedChest"))
        {
            PlayerPrefs.SetInt("unopenedChest", 1);
        }
        
        if (!PlayerPrefs.HasKey("username"))
        {
            // Random.Range with int arguments excludes its upper bound, so names run from Guest20
            // to Guest999999; no check is made that the name is unique.
            PlayerPrefs.SetString("username", "Guest" + UnityEngine.Random.Range(20, 1000000));
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
