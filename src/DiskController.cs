/*
 * Turns a touch drag on a disk into a physics shot. A press on a "disk"-tagged object selects it
 * and one of six arrow sets, and each frame the arrow is turned and scaled to show direction and
 * strength. A shot then pushes the disk's Rigidbody. The touch count picks the mode each frame:
 * one finger pulls from the disk's screen point and fires on release, while two fingers pull from
 * where the second finger landed and fire once every finger lifts. The fields carry this state
 * between frames. A shot raises playerMadeShot, hides the glows and, outside tutorials, shows the
 * ceiling.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DiskController : MonoBehaviour
{

	private Vector3 initialDiskPosition;
	/// <summary>
	/// Set by a press on a disk and cleared after a shot; a release under 50 px leaves it set.
	/// </summary>
	private GameObject selectedDisk;
	private Vector3 startVertex;
	private Vector3 mousePos;
	/// <summary>
	/// True from a press on a disk until a shot fires or every finger lifts; all aiming runs only
	/// while it is set.
	/// </summary>
	private bool dragging;

	/// <summary>
	/// Six parallel arrow sets, picked by the digit in the disk's name. The arrow is the rotated
	/// root, the scaler's x sets its length, and each frame the head is moved onto its ref object.
	/// </summary>
	public GameObject arrowDisk1;
	public GameObject arrowDisk2;
	public GameObject arrowDisk3;
	public GameObject arrowDisk4;
	public GameObject arrowDisk5;
	public GameObject arrowDisk6;
	public GameObject arrowScaler1;
	public GameObject arrowScaler2;
	public GameObject arrowScaler3;
	public GameObject arrowScaler4;
	public GameObject arrowScaler5;
	public GameObject arrowScaler6;
	public GameObject arrowHead1;
	public GameObject arrowHead2;
	public GameObject arrowHead3;
	public GameObject arrowHead4;
	public GameObject arrowHead5;
	public GameObject arrowHead6;
	public GameObject arrowHeadRef1;
	public GameObject arrowHeadRef2;
	public GameObject arrowHeadRef3;
	public GameObject arrowHeadRef4;
	public GameObject arrowHeadRef5;
	public GameObject arrowHeadRef6;
	/// <summary>
	/// These hold the set chosen on the last press; a disk whose name has none of the digits 1 to 6
	/// keeps the previous set.
	/// </summary>
	private GameObject activeArrow;
	private GameObject activeArrowScaler;
	private GameObject activeArrowHead;
	private GameObject activeArrowHeadRef;
	/// <summary>
	/// Pull distance at the last scale write made under the cap; a later, shorter pull still
	/// shrinks the arrow after the cap is reached.
	/// </summary>
	private float tempDist;
	private Vector3 initialSecondTouchPosition;
	/// <summary>
	/// Every one-finger frame sets this flag and the first two-finger frame after it clears it, so
	/// the origin is where the second finger stands when it lands.
	/// </summary>
	private bool getInitialSecondTouchPos;
	/// <summary>
	/// Armed by a two-finger pull of 50 px or more. While it is set, the one-finger branch is
	/// skipped and the shot waits for every finger to lift.
	/// </summary>
	private bool shouldFireFromSecondTouch;
	private float secondTouchX;
	private float secondTouchZ;

	public GameObject ceiling;
	/// <summary>
	/// Set true after each shot; nothing in this class clears it.
	/// </summary>
	public static bool playerMadeShot = false;

	public GameObject[] glows;

	public GameObject animation;
	private int playerType;

	void Start ()
	{
		// PlayerPrefs.GetInt returns 0 for a key never saved. Type 0, or any value outside 1 to 4,
		// keeps the default cap of 2 and force of 200.
		playerType = PlayerPrefs.GetInt ("playerType");
		dragging = false;
		ceiling.SetActive (false);
		// This is an exact name match, while the press and shot code test for "Tutorial" anywhere
		// in the name.
		if (SceneManager.GetActiveScene ().name == "TutorialScene") {
			animation.GetComponent<Animator> ().enabled = true;
		} 
	}
	
	// Update is called once per frame
	void Update ()
	{
		RaycastHit hit;
		if (Input.GetMouseButtonDown (0) && Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit)) {

			if (hit.transform.gameObject != null) {
				if (hit.transform.tag == "disk") {
					selectedDisk = hit.transform.gameObject;
					// Digits are tested from 1 to 6 and the first match wins, so "disk12" takes
					// set 1.
					if (hit.transform.gameObject.name.Contains ("1")) {
						activeArrow = arrowDisk1;
						activeArrowScaler = arrowScaler1;
						activeArrowHead = arrowHead1;
						activeArrowHeadRef = arrowHeadRef1;
						if (SceneManager.GetActiveScene ().name.Contains ("Tutorial")) {
							animation.SetActive (false);
						}
					} else if (hit.transform.gameObject.name.Contains ("2")) {
						activeArrow = arrowDisk2;
						activeArrowScaler = arrowScaler2;
						activeArrowHead = arrowHead2;
						activeArrowHeadRef = arrowHeadRef2;
					} else if (hit.transform.gameObject.name.Contains ("3")) {
						activeArrow = arrowDisk3;
						activeArrowScaler = arrowScaler3;
						activeArrowHead = arrowHead3;
						activeArrowHeadRef = arrowHeadRef3;
					} else if (hit.transform.gameObject.name.Contains ("4")) {
						activeArrow = arrowDisk4;
						activeArrowScaler = arrowScaler4;
						activeArrowHead = arrowHead4;
						activeArrowHeadRef = arrowHeadRef4;
					} else if (hit.transform.gameObject.name.Contains ("5")) {
						activeArrow = arrowDisk5;
						activeArrowScaler = arrowScaler5;
						activeArrowHead = arrowHead5;
						activeArrowHeadRef = arrowHeadRef5;
					} else if (hit.transform.gameObject.name.Contains ("6")) {
						activeArrow = arrowDisk6;
						activeArrowScaler = arrowScaler6;
						activeArrowHead = arrowHead6;
						activeArrowHeadRef = arrowHeadRef6;
					}
					// A fresh drag clears the capture flag, so a two-finger origin is only taken
					// after at least one one-finger frame.
					if (!dragging) {
						getInitialSecondTouchPos = false;
					}
					dragging = true;
				}
			}

		}

		if (dragging) {
			Touch[] cTouches = Input.touches;
			if (cTouches.Length == 2) {
				if (getInitialSecondTouchPos) {
					initialSecondTouchPosition = new Vector3 (cTouches [1].position.x, cTouches [1].position.y, 0);
					getInitialSecondTouchPos = false;
				}
				Vector3 playerDiscScreenPos = Camera.main.WorldToScreenPoint (selectedDisk.transform.position);
				// This is the second finger's offset from its origin, not a mouse position. Both z
				// values are 0, so pullDistance equals its length.
				Vector3 mousePosition = new Vector3 (cTouches [1].position.x, cTouches [1].position.y, 0) - initialSecondTouchPosition;
				print ("diff vector:" + mousePosition);
				float pullDistance = Vector3.Distance (new Vector3 (cTouches [1].position.x, cTouches [1].position.y, 0), initialSecondTouchPosition);
				if (pullDistance < 40f) {
					activeArrow.SetActive (false);
					activeArrowScaler.transform.localScale = new Vector3 (1f, 1f, 0.6f);
					shouldFireFromSecondTouch = false;
				} else {
					activeArrow.SetActive (true);
					// maxArrowScale caps the scale growth per player type (default 2). Scale is distance *
					// 0.01, so 150 px gives 1.5; growth stops once x reaches maxArrowScale, after which only
					// a shorter pull rescales it.
					float maxArrowScale = 2f;
					if (this.playerType == 1) {
						maxArrowScale = 1f;
					} else if (this.playerType == 2) {
						maxArrowScale = 2f;
					} else if (this.playerType == 3) {
						maxArrowScale = 1f;
					} else if (this.playerType == 4) {
						maxArrowScale = 3f;
					}

					// The cap is checked before the write, so one frame can overshoot. With a cap
					// of 1, a pull jumping from 90 to 250 px sets x to 2.5, and it stays there
					// until the pull drops below 250.
					if (activeArrowScaler.transform.localScale.x < maxArrowScale) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
						tempDist = pullDistance;
					}
					if (pullDistance < tempDist) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
					}
					shouldFireFromSecondTouch = true;
					print ("made the boolean true");
				}


				activeArrowHead.transform.position = activeArrowHeadRef.transform.position;
				// This formula is 180 degrees from the one-finger one, matching this mode's push
				// against the drag.
				activeArrow.transform.rotation = Quaternion.Euler (new Vector3 (0, (Mathf.Atan2 (-mousePosition.y, mousePosition.x)) * 180 / Mathf.PI, 0));
				activeArrow.transform.localPosition = Vector3.zero;
				// Between 40 and 50 pixels the scale is updated but no shot is armed, as a one-finger
				// release within 50 pixels does not fire.
				if (pullDistance < 50f) {
					activeArrow.SetActive (false);
					shouldFireFromSecondTouch = false;
					return;
				}
				activeArrow.SetActive (true);
				float forcePerScale = 200;
				if (playerType == 1) {
					forcePerScale = 600f;
				} else if (playerType == 2) {
					forcePerScale = 600f;
				} else if (playerType == 3) {
					forcePerScale = 1800f;
				} else if (playerType == 4) {
					forcePerScale = 200;
				}
				float magnitude = Vector3.Magnitude (new Vector3 (mousePosition.x, mousePosition.y, 0));
				float shotForce = activeArrowScaler.transform.localScale.x * forcePerScale;
				print ("force vector2touch:" + mousePosition);
				print ("magni:" + magnitude);
				print ("THRM:" + shotForce);

				// The push is opposite the second finger's drag, with screen y mapped to world z.
				// A 100 px drag straight up at scale 1 for type 1 stores X 0 and Z -600. magnitude
				// is at least 50 here, so it never divides by zero.
				secondTouchX = (-mousePosition.x) / magnitude * shotForce;
				secondTouchZ = (-mousePosition.y) / magnitude * shotForce;
				return;
			} else if (cTouches.Length == 1 && !shouldFireFromSecondTouch) {
				getInitialSecondTouchPos = true;
				Vector3 playerDiscScreenPos = Camera.main.WorldToScreenPoint (selectedDisk.transform.position);
				// The disk's screen point is subtracted from the pointer; the shot pushes along
				// this direction.
				Vector3 mousePosition = Input.mousePosition - playerDiscScreenPos;
				// The pointer's z is 0 while the disk's screen z is its depth from the camera, so
				// that depth adds to this distance. magnitude uses only x and y.
				float pullDistance = Vector3.Distance (Input.mousePosition, playerDiscScreenPos);
				if (pullDistance < 50f) {
					activeArrow.SetActive (false);
					activeArrowScaler.transform.localScale = new Vector3 (1f, 1f, 0.6f);
				} else {
					activeArrow.SetActive (true);
					float maxArrowScale = 2f;
					if (this.playerType == 1) {
						maxArrowScale = 1f;
					} else if (this.playerType == 2) {
						maxArrowScale = 2f;
					} else if (this.playerType == 3) {
						maxArrowScale = 1f;
					} else if (this.playerType == 4) {
						maxArrowScale = 3f;
					}


					// Uses <= where the two-finger branch uses <, so a scale exactly at maxArrowScale still
					// follows the finger here.
					if (activeArrowScaler.transform.localScale.x <= maxArrowScale) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
						tempDist = pullDistance;
					}
					if (pullDistance < tempDist) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
					}
				}
				activeArrowHead.transform.position = activeArrowHeadRef.transform.position;
				activeArrow.transform.rotation = Quaternion.Euler (new Vector3 (0, (Mathf.Atan2 (mousePosition.y, -mousePosition.x)) * 180 / Mathf.PI, 0));
				activeArrow.transform.localPosition = Vector3.zero;
				// A release only counts in a frame with exactly one touch and no armed two-finger
				// shot.
				if (Input.GetMouseButtonUp (0)) {
					dragging = false;
					float magnitude = Vector3.Magnitude (new Vector3 (mousePosition.x, mousePosition.y, 0));
					float forcePerScale = 200;
					if (playerType == 1) {
						forcePerScale = 600f;
					} else if (playerType == 2) {
						forcePerScale = 600f;
					} else if (playerType == 3) {
						forcePerScale = 1800f;
					} else if (playerType == 4) {
						forcePerScale = 200;
					}
					float shotForce = activeArrowScaler.transform.localScale.x * forcePerScale;
					// Under 50 px the drag ends with no force, and selectedDisk and the active set
					// remain until the next press.
					if (pullDistance < 50f) {
						activeArrow.SetActive (false);
						
						return;
					}
					activeArrow.SetActive (true);
					print ("force vector:" + mousePosition);
					print ("magni:" + magnitude);
					print ("THRM:" + shotForce);
					// Example: a pointer 100 px right of the disk, at scale 1.5 for type 2, pushes
					// 900 along world x and 0 along z.
					selectedDisk.GetComponent<Rigidbody> ().AddForce (new Vector3 ((mousePosition.x) / magnitude * shotForce, 0, (mousePosition.y) / magnitude * shotForce));
					foreach (GameObject glow in glows) {
						if (glow != null) {
							glow.SetActive (false);
						}
					}
					playerMadeShot = true;
					selectedDisk = null;
					activeArrow.SetActive (false);
					if (!SceneManager.GetActiveScene ().name.Contains ("Tutorial")) {
						ceiling.SetActive (true);
					}
				}
			}

			//start second fire system
			else if (shouldFireFromSecondTouch && cTouches.Length == 0) {
				dragging = false;
				print ("last worked with force:" + secondTouchX + "," + secondTouchZ);
				shouldFireFromSecondTouch = false;
				selectedDisk.GetComponent<Rigidbody> ().AddForce (new Vector3 (secondTouchX, 0, secondTouchZ));
				foreach (GameObject glow in glows) {
					if (glow != null) {
						glow.SetActive (false);
					}
				}
				playerMadeShot = true;
				if (!SceneManager.GetActiveScene ().name.Contains ("Tutorial")) {
					ceiling.SetActive (true);
				}

				selectedDisk = null;
				activeArrow.SetActive (false);
			} else if (cTouches.Length == 0) {
				// Every finger lifted with no shot armed: the drag ends without a shot.
				dragging = false;
			}
		}
	}
}
