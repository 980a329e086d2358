/*
 * Drives shots for both sides of a practice match from one touch input. On each press
 * GameControllerPractice.turnNotifier decides whether a "disk" or a "diskBot" object can be picked
 * and which of two groups of six arrow sets is used. At the shot it also decides whether
 * playerMadeShot or botMadeShot is raised. Aiming otherwise matches DiskController: one finger
 * pulls from the disk's screen point and fires on release, and two fingers pull from where the
 * second finger landed and fire once every finger lifts. Unlike DiskController, it never shows the
 * ceiling after a shot and has no tutorial handling.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class DiskControllerPractice : MonoBehaviour
{

	private Vector3 initialDiskPosition;
	/// <summary>
	/// Set by a press on the current side's disk, and cleared only after a shot fires.
	/// </summary>
	private GameObject selectedDisk;
	private Vector3 startVertex;
	private Vector3 mousePos;
	/// <summary>
	/// True from a valid press until a shot fires or every finger lifts; it gates all aiming.
	/// </summary>
	private bool dragging;

	/// <summary>
	/// Arrow sets for "disk" objects, used when turnNotifier is 0. Each set has a rotated root, a
	/// scaler whose x gives length, and a head moved onto its ref object every frame.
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
	/// Arrow sets for "diskBot" objects, used when turnNotifier is anything other than 0.
	/// </summary>
	public GameObject botarrowDisk1;
	public GameObject botarrowDisk2;
	public GameObject botarrowDisk3;
	public GameObject botarrowDisk4;
	public GameObject botarrowDisk5;
	public GameObject botarrowDisk6;
	public GameObject botarrowScaler1;
	public GameObject botarrowScaler2;
	public GameObject botarrowScaler3;
	public GameObject botarrowScaler4;
	public GameObject botarrowScaler5;
	public GameObject botarrowScaler6;
	public GameObject botarrowHead1;
	public GameObject botarrowHead2;
	public GameObject botarrowHead3;
	public GameObject botarrowHead4;
	public GameObject botarrowHead5;
	public GameObject botarrowHead6;
	public GameObject botarrowHeadRef1;
	public GameObject botarrowHeadRef2;
	public GameObject botarrowHeadRef3;
	public GameObject botarrowHeadRef4;
	public GameObject botarrowHeadRef5;
	public GameObject botarrowHeadRef6;
	/// <summary>
	/// These hold the set from the last valid press; a name without a digit 1 to 6 keeps the
	/// previous set.
	/// </summary>
	private GameObject activeArrow;
	private GameObject activeArrowScaler;
	private GameObject activeArrowHead;
	private GameObject activeArrowHeadRef;
	/// <summary>
	/// Pull distance at the last scale write made under the cap; shorter pulls still shrink the
	/// arrow after that.
	/// </summary>
	private float tempDist;
	private Vector3 initialSecondTouchPosition;
	/// <summary>
	/// Every one-finger frame sets this flag and the next two-finger frame clears it, so the second
	/// finger's origin is where it landed.
	/// </summary>
	private bool getInitialSecondTouchPos;
	/// <summary>
	/// While armed, one-finger frames are skipped and the shot waits until no touches remain.
	/// </summary>
	private bool shouldFireFromSecondTouch;
	private float secondTouchX;
	private float secondTouchZ;

	public GameObject ceiling;
	/// <summary>
	/// Both flags are only ever set true here. Which one is raised depends on turnNotifier at the
	/// moment the force is applied.
	/// </summary>
	public static bool playerMadeShot = false;
	public static bool botMadeShot = false;

	public GameObject[] glows;
	/// <summary>
	/// Hidden together with glows on every shot, whichever side fired.
	/// </summary>
	public GameObject[] botglows;
	private int playerType;

	void Start ()
	{
		// PlayerPrefs.GetInt gives 0 for an unsaved key. The same playerType caps and scales shots
		// for both sides.
		playerType = PlayerPrefs.GetInt ("playerType");
		dragging = false;
		// Nothing else in this class touches the ceiling, so it stays hidden.
		ceiling.SetActive (false);
	}
	
	// Update is called once per frame
	void Update ()
	{
		RaycastHit hit;
		if (Input.GetMouseButtonDown (0) && Physics.Raycast (Camera.main.ScreenPointToRay (Input.mousePosition), out hit)) {

			// A value of 0 allows only "disk" objects with the player arrows; any other value
			// allows only "diskBot" objects with the bot arrows. A press on the other side's disk
			// is ignored and leaves a drag under way untouched.
			if (GameControllerPractice.turnNotifier == 0) {

				if (hit.transform.gameObject != null && hit.transform.tag == "disk") {
					selectedDisk = hit.transform.gameObject;
					// Digits are tested from 1 to 6 and the first match wins, so "disk21" takes
					// set 1.
					if (hit.transform.gameObject.name.Contains ("1")) {
						activeArrow = arrowDisk1;
						activeArrowScaler = arrowScaler1;
						activeArrowHead = arrowHead1;
						activeArrowHeadRef = arrowHeadRef1;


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
					// A new drag clears the capture flag, so a two-finger origin needs at least
					// one one-finger frame first.
					if (!dragging) {
						getInitialSecondTouchPos = false;
					}
					dragging = true;
				}
			} else {
				if (hit.transform.gameObject != null && hit.transform.tag == "diskBot") {
				selectedDisk = hit.transform.gameObject;
				if (hit.transform.gameObject.name.Contains ("1")) {
					activeArrow = botarrowDisk1;
					activeArrowScaler = botarrowScaler1;
					activeArrowHead = botarrowHead1;
					activeArrowHeadRef = botarrowHeadRef1;
				} else if (hit.transform.gameObject.name.Contains ("2")) {
					activeArrow = botarrowDisk2;
					activeArrowScaler = botarrowScaler2;
					activeArrowHead = botarrowHead2;
					activeArrowHeadRef = botarrowHeadRef2;
				} else if (hit.transform.gameObject.name.Contains ("3")) {
					activeArrow = botarrowDisk3;
					activeArrowScaler = botarrowScaler3;
					activeArrowHead = botarrowHead3;
					activeArrowHeadRef = botarrowHeadRef3;
				} else if (hit.transform.gameObject.name.Contains ("4")) {
					activeArrow = botarrowDisk4;
					activeArrowScaler = botarrowScaler4;
					activeArrowHead = botarrowHead4;
					activeArrowHeadRef = botarrowHeadRef4;
				} else if (hit.transform.gameObject.name.Contains ("5")) {
					activeArrow = botarrowDisk5;
					activeArrowScaler = botarrowScaler5;
					activeArrowHead = botarrowHead5;
					activeArrowHeadRef = botarrowHeadRef5;
				} else if (hit.transform.gameObject.name.Contains ("6")) {
					activeArrow = botarrowDisk6;
					activeArrowScaler = botarrowScaler6;
					activeArrowHead = botarrowHead6;
					activeArrowHeadRef = botarrowHeadRef6;
				}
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
				// This is the second finger's offset from its landing point; with both z values 0,
				// pullDistance is its exact length.
				Vector3 mousePosition = new Vector3 (cTouches [1].position.x, cTouches [1].position.y, 0) - initialSecondTouchPosition;
				float pullDistance = Vector3.Distance (new Vector3 (cTouches [1].position.x, cTouches [1].position.y, 0), initialSecondTouchPosition);
				// Two-finger aiming follows the same thresholds as DiskController: under 40 px
				// cancels, 40-50 px hides the arrow and arms no shot.
				if (pullDistance < 40f) {
					activeArrow.SetActive (false);
					activeArrowScaler.transform.localScale = new Vector3 (1f, 1f, 0.6f);
					shouldFireFromSecondTouch = false;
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

					// The cap is tested before writing, so a jump can pass it. For type 4 (cap 3),
					// a pull going from 290 to 400 px in one frame leaves x at 4.0 until the pull
					// drops below 400.
					if (activeArrowScaler.transform.localScale.x < maxArrowScale) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
						tempDist = pullDistance;
					}
					if (pullDistance < tempDist) {
						activeArrowScaler.transform.localScale = new Vector3 (pullDistance * 0.01f, 1f, 0.6f);
					}
					shouldFireFromSecondTouch = true;
				}


				activeArrowHead.transform.position = activeArrowHeadRef.transform.position;
				// This is turned 180 degrees from the one-finger formula, because this mode pushes
				// against the drag.
				activeArrow.transform.rotation = Quaternion.Euler (new Vector3 (0, (Mathf.Atan2 (-mousePosition.y, mousePosition.x)) * 180 / Mathf.PI, 0));
				activeArrow.transform.localPosition = Vector3.zero;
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
				// Example: type 1 at its cap of 1 gives 600, and type 3 at scale 1 gives 1800.
				float shotForce = activeArrowScaler.transform.localScale.x * forcePerScale;

				// The stored push points opposite the drag, with screen y becoming world z.
				// magnitude is at least 50 here, so it never divides by zero. The return ends this
				// frame's Update.
				secondTouchX = (-mousePosition.x) / magnitude * shotForce;
				secondTouchZ = (-mousePosition.y) / magnitude * shotForce;
				return;
			} else if (cTouches.Length == 1 && !shouldFireFromSecondTouch) {
				getInitialSecondTouchPos = true;
				Vector3 playerDiscScreenPos = Camera.main.WorldToScreenPoint (selectedDisk.transform.position);
				// The disk's screen point is subtracted from the pointer, and the shot pushes
				// along this vector.
				Vector3 mousePosition = Input.mousePosition - playerDiscScreenPos;
				// The disk's screen z, its depth from the camera, counts in this distance because
				// the pointer's z is 0. magnitude below ignores z.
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
				// A release is seen only in a frame with one touch and no armed two-finger shot.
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
					// Under 50 px no force is applied; the drag ends but the selection stays.
					if (pullDistance < 50f) {
						activeArrow.SetActive (false);

						return;
					}
					activeArrow.SetActive (true);
					// Example: pointer 80 px above the disk, at scale 2 for type 4, pushes 400
					// along world z.
					selectedDisk.GetComponent<Rigidbody> ().AddForce (new Vector3 ((mousePosition.x) / magnitude * shotForce, 0, (mousePosition.y) / magnitude * shotForce));
					foreach (GameObject glow in glows) {
						if (glow != null) {
							glow.SetActive (false);
						}
					}
					foreach (GameObject glow in botglows) {
						if (glow != null) {
							glow.SetActive (false);
						}
					}
					// turnNotifier is read again here, so a change during the drag credits the
					// shot to the new side.
					if (GameControllerPractice.turnNotifier == 0) {
						playerMadeShot = true;
					} else {
						botMadeShot = true;
					}
					selectedDisk = null;
					activeArrow.SetActive (false);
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
				foreach (GameObject glow in botglows) {
					if (glow != null) {
						glow.SetActive (false);
					}
				}
				if (GameControllerPractice.turnNotifier == 0) {
					playerMadeShot = true;
				} else {
					botMadeShot = true;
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
