/*
 * Drives the computer opponent in a disc game. When other code raises the static shouldBotFire
 * flag, Update starts the Shoot coroutine, which waits about one average turn and then calls
 * CheckIfCanHitPlayerDisk. That method lists the bot and player disc pairs with an unblocked line
 * between them and passes them to ChooseWhichDisktoWhichDisk. The chooser picks the pair and hole
 * with the widest bot-to-player-to-hole angle, stores them in shared fields and raises
 * canShootDirectlyToPlayerDisk. Shoot then pushes the chosen bot disc at a point just behind the
 * player disc, or, with no such choice, straight at the first player disc still on the table.
 * Targets stay in fields between turns, and botMadeShot is raised when a shot is taken.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SnowplowTracker;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;

public class BotController : MonoBehaviour
{
    /// <summary>
    /// Bot discs by slot. ChooseWhichDisktoWhichDisk maps a digit 1 to 6 in a bot disc's name to
    /// slot 0 to 5 here, so the names and slots have to match.
    /// </summary>
    public GameObject[] botDiscs;
    /// <summary>
    /// Player discs, indexed the same way: a digit 1 to 6 in a player disc's name selects
    /// discsPlayer[digit - 1]. Shoot's fallback treats a disc as on the table only while its y is
    /// above 0.
    /// </summary>
    public GameObject[] discsPlayer;
    /// <summary>
    /// Hole points that ChooseWhichDisktoWhichDisk tests one by one; slot 0 is Shoot's target when
    /// no hole has ever been chosen.
    /// </summary>
    public GameObject[] referencePoints;
    int discToThrow = -1;

    // Reference holes
    public GameObject upperLeftHole;
    public GameObject upperMiddleHole;
    public GameObject upperRightHole;
    public GameObject lowerLeftHole;
    public GameObject lowerMiddleHole;
    public GameObject lowerRightHole;

    /// <summary>
    /// holeToThrow and playerDiskToThrow are written only when ChooseWhichDisktoWhichDisk finds a
    /// qualifying hole. Otherwise they keep the values from an earlier turn.
    /// </summary>
    GameObject holeToThrow;
    GameObject playerDiskToThrow;
    /// <summary>
    /// Bot disc to push. ChooseWhichDisktoWhichDisk uses it as a scratch slot for each pair and
    /// leaves it equal to botDiskSecond when it finishes.
    /// </summary>
    GameObject botDiskToThrow;
    Vector3 goalVector;
    /// <summary>
    /// Bot disc of the best pair found so far. It is never cleared, so a turn with no qualifying
    /// hole hands an earlier turn's pick, or null, back to botDiskToThrow.
    /// </summary>
    GameObject botDiskSecond;
    /// <summary>
    /// Raised by other code to request a shot. Update lowers it before starting Shoot, so each
    /// request starts one coroutine.
    /// </summary>
    public static bool shouldBotFire;
    /// <summary>
    /// Entries have the form player disc name, a dash, then bot disc name. There is one entry for
    /// each bot disc with an unblocked line to a player disc.
    /// </summary>
    List<string> cleanHitPlayerDisks;
    /// <summary>
    /// Raised only by ChooseWhichDisktoWhichDisk and lowered by Shoot after a direct shot. Because
    /// of this it is always false when a new check begins, and each direct shot needs its own fresh
    /// positive check.
    /// </summary>
    bool canShootDirectlyToPlayerDisk;

    /// <summary>
    /// Raised when the bot takes a shot; this class never lowers it.
    /// </summary>
    public static bool botMadeShot = false;
    void Start()
    {
        cleanHitPlayerDisks = new List<string>();
        canShootDirectlyToPlayerDisk = false;
    }

    // Update is called once per frame
    void Update()
    {
        // The flag is cleared before the coroutine starts so that later frames do not start a
        // second shot while this one is still waiting.
        if (shouldBotFire)
        {
            shouldBotFire = false;
            StartCoroutine(Shoot());
        }
    }

    IEnumerator Shoot()
    {
        // Average turn length from totals stored in PlayerPrefs. Example: 30 seconds over 4 turns
        // gives a 7.5 second wait. With both totals at their default 0, 0/0 is NaN, which fails
        // the > 0 test, so a random 5 to 10 seconds is used instead.
        float turntime = PlayerPrefs.GetFloat("totalTurnTime") / PlayerPrefs.GetInt("totalTurnTaken");
        float waitTime = turntime > 0 ? turntime : UnityEngine.Random.Range(5f, 10f);
        yield return new WaitForSeconds(waitTime);
        // Runs after the wait so targets come from disc positions at shot time. If no pair is
        // found, the targets chosen on an earlier turn stay in place; one never chosen or gone
        // gives way to the first still there, since the fallback below needs a bot disc on the table.
        CheckIfCanHitPlayerDisk();
        if (botDiskToThrow == null || botDiskToThrow.transform.position.y <= 0) botDiskToThrow = botDiscs.FirstOrDefault(d => d != null && d.transform.position.y > 0);
        if (playerDiskToThrow == null) playerDiskToThrow = discsPlayer.FirstOrDefault(d => d != null);
        if (holeToThrow == null) holeToThrow = referencePoints[0];
        print("botdisktothrow:" + botDiskToThrow.name);
        print("playerdisktothrow:" + playerDiskToThrow.name);
        print("holetothrow:" + holeToThrow.name);
        // The aim point lies 0.3 units from the player disc's centre, on the side away from the
        // hole, along the hole-to-disc line. Striking that point drives the player disc toward the
        // hole. Example: hole at (0, 0, 4) and player disc at (0, 0, 1) give z = 3, x = 0, c = 3,
        // so newZ = 0.7 and newX = 0. Only x and z are used.
        float z = holeToThrow.transform.position.z - playerDiskToThrow.transform.position.z;
        float x = holeToThrow.transform.position.x - playerDiskToThrow.transform.position.x;
        float c = Mathf.Sqrt(z * z + x * x);
        float newZ = playerDiskToThrow.transform.position.z - z * 0.3f / c;
        float newX = playerDiskToThrow.transform.position.x - x * 0.3f / c;
        // Both factors are 500 over the distance, so the force has magnitude 500 whatever the
        // range, until the handicap below scales it. Example: an aim point 2 units away along x gives diff (2, 0, 0) and
        // force (500, 0, 0).
        float xNorm = 500 / Vector3.Distance(new Vector3(newX, 0, newZ), botDiskToThrow.transform.position);
        float zNorm = 500 / Vector3.Distance(new Vector3(newX, 0, newZ), botDiskToThrow.transform.position);
        // The aim point has y 0, so the distance above also counts the disc's height. Only diff's
        // x and z become force, so a raised disc gets slightly less than 500 across the table.
        Vector3 diff = new Vector3(newX, 0, newZ) - botDiskToThrow.transform.position;
        float forceX = diff.x;
        float forceZ = diff.z;
        float x2 = forceX * xNorm;
        float z2 = forceZ * zNorm;

        // These count the set flags in the first six slots of GameOverHandler.playerWon and
        // GameOverHandler.playerLost.
        int wonPlayerDisksCount = (GameOverHandler.playerWon[0] ? 1 : 0) +
                                       (GameOverHandler.playerWon[1] ? 1 : 0) +
                                       (GameOverHandler.playerWon[2] ? 1 : 0) +
                                       (GameOverHandler.playerWon[3] ? 1 : 0) +
                                       (GameOverHandler.playerWon[4] ? 1 : 0) +
                                       (GameOverHandler.playerWon[5] ? 1 : 0);
        int lostPlayerDisksCount = (GameOverHandler.playerLost[0] ? 1 : 0) +
                                       (GameOverHandler.playerLost[1] ? 1 : 0) +
                                       (GameOverHandler.playerLost[2] ? 1 : 0) +
                                       (GameOverHandler.playerLost[3] ? 1 : 0) +
                                       (GameOverHandler.playerLost[4] ? 1 : 0) +
                                       (GameOverHandler.playerLost[5] ? 1 : 0);
        // When more playerLost than playerWon flags are set, the force is scaled by a random
        // integer from -15 to 14, since the int overload excludes its upper bound. A draw of 0 is
        // replaced by 1. Example: -3 reverses the shot and triples its strength. Only the direct
        // shot below uses these scaled values.
        if (lostPlayerDisksCount > wonPlayerDisksCount)
        {
            int value = UnityEngine.Random.Range(-15, 15);
            x2 = x2 * (value != 0 ? value : 1);
            z2 = z2 * (value != 0 ? value : 1);
        }
        // A direct shot along the planned line, taken only when this turn's check found a
        // qualifying hole.
        if (canShootDirectlyToPlayerDisk)
        {
            if (botDiskToThrow != null)
            {
                botDiskToThrow.GetComponent<Rigidbody>().AddForce(new Vector3(x2, 0, z2));
            }

            botMadeShot = true;
            // Lowered so that the next turn shoots directly only if its own check succeeds again.
            canShootDirectlyToPlayerDisk = false;
        }
        else
        {
            // Fallback: push the bot disc straight at the first player disc still above y 0, using
            // the plain 500 scaling with no aim offset and no handicap. If no player disc is above
            // y 0, no force is applied and botMadeShot keeps its value.
            foreach (GameObject aimedToPlace in discsPlayer)
            {
                if (aimedToPlace != null)
                {
                    if (aimedToPlace.transform.position.y > 0)
                    {
                        // Same 500-over-distance scaling as the direct shot, measured centre to
                        // centre, so the push points at the player disc itself.
                        float xNormNew = 500 / Vector3.Distance(aimedToPlace.transform.position, botDiskToThrow.transform.position);
                        float zNormNew = 500 / Vector3.Distance(aimedToPlace.transform.position, botDiskToThrow.transform.position);
                        Vector3 diffNew = aimedToPlace.transform.position - botDiskToThrow.transform.position;
                        if (botDiskToThrow != null)
                        {
                            botDiskToThrow.GetComponent<Rigidbody>().AddForce(new Vector3(xNormNew * diffNew.x, 0, zNormNew * diffNew.z));    
                        }

                        botMadeShot = true;
                        // Stops after the first disc found, so only one shot is made per turn.
                        break;
                    }
                }
            }
        }
    }

    // oyuncunun diskine vurabiliyor mu diye kontrol ediliyor 
    void CheckIfCanHitPlayerDisk()
    {
        // Rebuilt on every call, so pairs from earlier turns never carry over.
        cleanHitPlayerDisks = new List<string>();
        foreach (GameObject botDisk in botDiscs)
        {
            // Only discs whose y lies strictly between 0 and 0.8 take part; the same band is
            // applied to the player discs below.
            if (botDisk != null && botDisk.transform.position.y > 0 && botDisk.transform.position.y < 0.8f)
            {
                foreach (GameObject playerDisk in discsPlayer)
                {
                    if (playerDisk != null && playerDisk.transform.position.y > 0 && playerDisk.transform.position.y < 0.8f)
                    {
                        RaycastHit hit;
                        // The centre-to-centre line counts as clear when the first collider it
                        // meets belongs to an object with the player disc's name; any other object
                        // in between drops the pair. Matching is by name, so disc names need to be
                        // distinct.
                        if (Physics.Linecast(botDisk.transform.position, playerDisk.transform.position, out hit))
                        {
                            if (hit.transform.gameObject.name == playerDisk.name)
                            {
                                print(playerDisk.name + "-" + botDisk.name);
                                // This "player-bot" format is what ChooseWhichDisktoWhichDisk
                                // splits on the dash.
                                cleanHitPlayerDisks.Add(playerDisk.name + "-" + botDisk.name);
                            }
                        }
                    }
                }
            }
        }

        // With no clear pair the chooser is skipped, canShootDirectlyToPlayerDisk stays false, and
        // Shoot takes the fallback shot at whatever targets remain.
        if (cleanHitPlayerDisks.Count > 0)
            ChooseWhichDisktoWhichDisk();
    }

    /// <summary>
    /// Among the clear pairs, finds the player disc and hole where bot disc, player disc and hole
    /// line up best. A candidate wins when the angle at the player disc, between the bot disc and
    /// the hole, is larger than every earlier candidate's angle and than 90 degrees; 180 is a
    /// straight line. Each winner overwrites holeToThrow, playerDiskToThrow and botDiskSecond and
    /// raises canShootDirectlyToPlayerDisk.
    /// </summary>
    void ChooseWhichDisktoWhichDisk()
    {
        // Starting at 90 lets only holes that lie beyond the player disc, as seen from the bot
        // disc, win.
        float angle = 90; // Temp value for base angle
        for (int i = 0; i < cleanHitPlayerDisks.Count; i++)
        {
            botDiskToThrow = null;
            
            string pair = cleanHitPlayerDisks[i];
            // Part 0 is the player disc's name and part 1 the bot disc's name, as
            // CheckIfCanHitPlayerDisk wrote them.
            if (pair.Contains("-"))
            {
                string[] discNames = pair.Split(new[] { '-' });
                // The digit tests run from 1 to 6 with no else, so the last digit found wins. For
                // example, a bot disc name containing both 1 and 2 maps to botDiscs[1].
                if (discNames[1].Contains("1"))
                {
                    botDiskToThrow = botDiscs[0];
                }

                if (discNames[1].Contains("2"))
                {
                    botDiskToThrow = botDiscs[1];
                }

                if (discNames[1].Contains("3"))
                {
                    botDiskToThrow = botDiscs[2];
                }

                if (discNames[1].Contains("4"))
                {
                    botDiskToThrow = botDiscs[3];
                }

                if (discNames[1].Contains("5"))
                {
                    botDiskToThrow = botDiscs[4];
                }

                if (discNames[1].Contains("6"))
                {
                    botDiskToThrow = botDiscs[5];
                }

                // Each of the six blocks tests one player disc slot against every hole, and a
                // player name with several of these digits runs several blocks. This block, for
                // slot 0, is described in full; the later blocks differ only in the slot.
                if (discNames[0].Contains("1"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[0] != null)
                        {
                            // First test: the hole is farther from the bot disc than from the
                            // player disc.
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[0].transform.position))
                            {
                                // Second test: on x or on z, the player disc lies strictly between
                                // the hole and the bot disc. Example: hole x 3, player x 1 and bot
                                // x 0 pass on the second clause.
                                if ((hole.transform.position.x < discsPlayer[0].transform.position.x
                                                          && discsPlayer[0].transform.position.x < botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.x > discsPlayer[0].transform.position.x
                                                          && discsPlayer[0].transform.position.x > botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.z < discsPlayer[0].transform.position.z
                                                          && discsPlayer[0].transform.position.z < botDiskToThrow.transform.position.z) ||
                                                         (hole.transform.position.z > discsPlayer[0].transform.position.z
                                                          && discsPlayer[0].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    // Third test: the first collider on the line from the player
                                    // disc to the hole is tagged "hole", so nothing stands between
                                    // them.
                                    if (Physics.Linecast(discsPlayer[0].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            // Last test: the angle must beat the best so far.
                                            // Example: bot (0,0,0), player (1,0,0) and hole
                                            // (3,0,0) pass every test above and give 180 degrees,
                                            // beating any earlier candidate.
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[0].transform.position, hole.transform.position) > angle)
                                            {
                                                // Kept separately because botDiskToThrow is reset
                                                // for the next pair.
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[0].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[0];
                                                canShootDirectlyToPlayerDisk = true;
                                                print("/*" + botDiskToThrow.name + "/*" + playerDiskToThrow.name + "/*" + hole.name + "/*angle:" + angle);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Same tests for slot 1.
                if (discNames[0].Contains("2"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[1] != null)
                        {
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[1].transform.position))
                            {
                                if ((hole.transform.position.x < discsPlayer[1].transform.position.x
                                                          && discsPlayer[1].transform.position.x < botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.x > discsPlayer[1].transform.position.x
                                                          && discsPlayer[1].transform.position.x > botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.z < discsPlayer[1].transform.position.z
                                                          && discsPlayer[1].transform.position.z < botDiskToThrow.transform.position.z) ||
                                                         (hole.transform.position.z > discsPlayer[1].transform.position.z
                                                          && discsPlayer[1].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    // Draws the tested line in the Scene view for one frame; it
                                    // has no effect on the choice.
                                    Debug.DrawRay(discsPlayer[1].transform.position, hole.transform.position - discsPlayer[1].transform.position);
                                    if (Physics.Linecast(discsPlayer[1].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[1].transform.position, hole.transform.position) > angle)
                                            {
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[1].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[1];
                                                canShootDirectlyToPlayerDisk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Same tests for slot 2.
                if (discNames[0].Contains("3"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[2] != null)
                        {
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[2].transform.position))
                            {
                                if ((hole.transform.position.x < discsPlayer[2].transform.position.x
                                                          && discsPlayer[2].transform.position.x < botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.x > discsPlayer[2].transform.position.x
                                                          && discsPlayer[2].transform.position.x > botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.z < discsPlayer[2].transform.position.z
                                                          && discsPlayer[2].transform.position.z < botDiskToThrow.transform.position.z) ||
                                                         (hole.transform.position.z > discsPlayer[2].transform.position.z
                                                          && discsPlayer[2].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    if (Physics.Linecast(discsPlayer[2].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[2].transform.position, hole.transform.position) > angle)
                                            {
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[2].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[2];
                                                canShootDirectlyToPlayerDisk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Same tests for slot 3.
                if (discNames[0].Contains("4"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[3] != null)
                        {
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[3].transform.position))
                            {
                                if ((hole.transform.position.x < discsPlayer[3].transform.position.x
                                                          && discsPlayer[3].transform.position.x < botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.x > discsPlayer[3].transform.position.x
                                                          && discsPlayer[3].transform.position.x > botDiskToThrow.transform.position.x) ||
                                                         (hole.transform.position.z < discsPlayer[3].transform.position.z
                                                          && discsPlayer[3].transform.position.z < botDiskToThrow.transform.position.z) ||
                                                         (hole.transform.position.z > discsPlayer[3].transform.position.z
                                                          && discsPlayer[3].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    if (Physics.Linecast(discsPlayer[3].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[3].transform.position, hole.transform.position) > angle)
                                            {
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[3].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[3];
                                                canShootDirectlyToPlayerDisk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Same tests for slot 4.
                if (discNames[0].Contains("5"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[4] != null)
                        {
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[4].transform.position))
                            {
                                if ((hole.transform.position.x < discsPlayer[4].transform.position.x
                                                         && discsPlayer[4].transform.position.x < botDiskToThrow.transform.position.x) ||
                                                        (hole.transform.position.x > discsPlayer[4].transform.position.x
                                                         && discsPlayer[4].transform.position.x > botDiskToThrow.transform.position.x) ||
                                                        (hole.transform.position.z < discsPlayer[4].transform.position.z
                                                         && discsPlayer[4].transform.position.z < botDiskToThrow.transform.position.z) ||
                                                        (hole.transform.position.z > discsPlayer[4].transform.position.z
                                                         && discsPlayer[4].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    if (Physics.Linecast(discsPlayer[4].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[4].transform.position, hole.transform.position) > angle)
                                            {
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[4].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[4];
                                                canShootDirectlyToPlayerDisk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                // Same tests for slot 5.
                if (discNames[0].Contains("6"))
                {
                    foreach (GameObject hole in referencePoints)
                    {
                        if (discsPlayer[5] != null)
                        {
                            if (Vector3.Distance(hole.transform.position, botDiskToThrow.transform.position) > Vector3.Distance(hole.transform.position, discsPlayer[5].transform.position))
                            {
                                if ((hole.transform.position.x < discsPlayer[5].transform.position.x
                                     && discsPlayer[5].transform.position.x < botDiskToThrow.transform.position.x) ||
                                    (hole.transform.position.x > discsPlayer[5].transform.position.x
                                     && discsPlayer[5].transform.position.x > botDiskToThrow.transform.position.x) ||
                                    (hole.transform.position.z < discsPlayer[5].transform.position.z
                                     && discsPlayer[5].transform.position.z < botDiskToThrow.transform.position.z) ||
                                    (hole.transform.position.z > discsPlayer[5].transform.position.z
                                     && discsPlayer[5].transform.position.z > botDiskToThrow.transform.position.z))
                                {
                                    RaycastHit hit;
                                    if (Physics.Linecast(discsPlayer[5].transform.position, hole.transform.position, out hit))
                                    {
                                        if (hit.transform.tag == "hole")
                                        {
                                            if (GetAngle(botDiskToThrow.transform.position, discsPlayer[5].transform.position, hole.transform.position) > angle)
                                            {
                                                botDiskSecond = botDiskToThrow;
                                                angle = GetAngle(botDiskToThrow.transform.position, discsPlayer[5].transform.position, hole.transform.position);
                                                holeToThrow = hole;
                                                playerDiskToThrow = discsPlayer[5];
                                                canShootDirectlyToPlayerDisk = true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        // Leaves botDiskToThrow equal to botDiskSecond in every case. That is the winning bot
        // disc, or, if no hole qualified this turn, an earlier turn's pick or null, which Shoot
        // then replaces.
        if (botDiskToThrow != botDiskSecond)
        {
            botDiskToThrow = botDiskSecond;
        }
    }

    /// <summary>
    /// Angle in degrees at vec2 between vec1 and vec3 on the x-z plane, by the law of cosines. y is
    /// ignored.
    /// Example: (0,0,0), (1,0,0), (2,0,0) give a = 1, b = 1, c = 2, cosine -1, so 180 degrees, a
    /// straight line. If vec2 coincides with either other point, a or b is zero and the result is
    /// NaN, which fails every greater-than test in the caller.
    /// </summary>
    public static float GetAngle(Vector3 vec1, Vector3 vec2, Vector3 vec3)
    {
        // As the caller passes them, a is bot to player, b is player to hole, and c is bot to
        // hole, the side opposite the angle.
        float a = Mathf.Sqrt(Mathf.Pow(vec2.x - vec1.x, 2) + Mathf.Pow(vec2.z - vec1.z, 2));
        float b = Mathf.Sqrt(Mathf.Pow(vec3.x - vec2.x, 2) + Mathf.Pow(vec3.z - vec2.z, 2));
        float c = Mathf.Sqrt(Mathf.Pow(vec3.x - vec1.x, 2) + Mathf.Pow(vec3.z - vec1.z, 2));
        float angle = Mathf.Acos((a * a + b * b - c * c) / (2 * a * b)) * Mathf.Rad2Deg;
        return angle;
    }
}
