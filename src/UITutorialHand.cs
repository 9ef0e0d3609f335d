/*
 * Bobs a UI hand back and forth along its own up axis, 10 units either side of a set position. Set
 * moves that center, and the overload also rotates first so the axis follows the new angle.
 */
using UnityEngine;

public class UITutorialHand : MonoBehaviour {

	const float DISTANCE = 10f;

	Vector2 posTo;
	Vector2 posFrom;

	RectTransform rtm;

	float time;

	void Awake () {
		rtm = transform as RectTransform;
		Set (rtm.anchoredPosition, rtm.eulerAngles);
	}

	void Update () {
		// The absolute sine repeats every π/2 seconds, sweeping from posTo to posFrom and back.
		rtm.anchoredPosition = Vector2.Lerp (posTo, posFrom, Mathf.Abs (Mathf.Sin (Time.time * 2)));
	}

	public void Set (Vector2 anchoredPosition) {
		rtm.anchoredPosition = anchoredPosition;
		posFrom = rtm.anchoredPosition3D - rtm.up * DISTANCE;
		posTo = rtm.anchoredPosition3D + rtm.up * DISTANCE;
	}

	public void Set (Vector2 anchoredPosition, Vector3 angle) {
		rtm.eulerAngles = angle;
		rtm.anchoredPosition = anchoredPosition;
		posFrom = rtm.anchoredPosition3D - rtm.up * DISTANCE;
		posTo = rtm.anchoredPosition3D + rtm.up * DISTANCE;
	}
}
