using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Places the image at raw screen coordinates, which matches the pointer only on a screen-space
/// overlay canvas.
/// </summary>
public class FingerTracerUI1 : MonoBehaviour {
	public Image fingerImage;
	// Use this for initialization
	void Start () {
		fingerImage.enabled = true;

	}
	
	// Update is called once per frame
	void Update () {
        // Skips frames while the image reference is missing.
        if (fingerImage == null)
        {
            return;
        }
		fingerImage.transform.position  = Input.mousePosition;
	}
}
