/*
 * Sets the main camera's orthographic size once from the screen aspect; 1080x1920 gives 5 × 1.78 ×
 * 0.5625 = 5.
 */
using UnityEngine;

public class CameraRatio : MonoBehaviour {

	const float RATIO = 9f / 16f;

	void Start () {
		float ratio = (float)Screen.height / (float)Screen.width;
        Camera.main.orthographicSize = 5f * ratio * RATIO;
    }
}
