/*
 * Fades an Image from startColor to endColor as the base tween's time advances; Color.Lerp clamps,
 * so Once holds endColor after duration.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class UITweenColor : UITween {

	Image image;

	public Color startColor = Color.white;
	public Color endColor = Color.white;

	protected override void Awake () {
		image = GetComponent<Image> ();
		image.color = startColor;
	}
	
	protected override void Update () {
		base.Update ();
		image.color = Color.Lerp (startColor, endColor, time / duration);
	}
}
