/*
 * Each frame, the image follows the pointer: the mouse position is mapped into the canvas's local
 * space through its world camera, then turned back into a world position.
 */
using UnityEngine;
using UnityEngine.UI;

public class FingerTracerUI : MonoBehaviour {
	public Image fingerImage;
	public Canvas parentCanvas;
	// Use this for initialization
	void Start () {
		fingerImage.enabled = true;
		Vector2 localPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, Input.mousePosition, parentCanvas.worldCamera, out localPos);
	}
	
	// Update is called once per frame
	void Update () {
		Vector2 localPos;
		RectTransformUtility.ScreenPointToLocalPointInRectangle(parentCanvas.transform as RectTransform, Input.mousePosition, parentCanvas.worldCamera, out localPos);
		fingerImage.transform.position = parentCanvas.transform.TransformPoint (localPos);
	}
}
