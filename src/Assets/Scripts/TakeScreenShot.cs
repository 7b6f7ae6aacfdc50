using UnityEngine;

public class TakeScreenShot : MonoBehaviour {
	// Update is called once per frame
    void Update() {
        // Fires on key release, and the fixed file name means each capture overwrites the previous
        // one.
        if (Input.GetKeyUp(KeyCode.T)) {
            Debug.Log("Take Screenshot");
			Application.CaptureScreenshot("Screenshot.png");
        }
	}
}
