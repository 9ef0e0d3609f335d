/*
 * Sets local scale by clamped interpolation from start to end as the base tween's time advances.
 */
using UnityEngine;

public class UITweenScale : UITween {

	Transform tm;

	public Vector3 start = Vector3.one;
	public Vector3 end = Vector3.one;

	protected override void Awake () {
		tm = transform;
	}

	protected override void Update () {
		base.Update ();
		tm.localScale = Vector3.Lerp (start, end, time / duration);
	}
}
