/*
 * Sets local Euler angles by clamped interpolation from start to end as the base tween's time
 * advances.
 */
using UnityEngine;

public class UITweenRotate : UITween {

	Transform tm;

	public Vector3 start = Vector3.zero;
	public Vector3 end = Vector3.zero;

	protected override void Awake () {
		tm = transform;
	}

	protected override void Update () {
		base.Update ();
		tm.localEulerAngles = Vector3.Lerp (start, end, time / duration);
	}
}
