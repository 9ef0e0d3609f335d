/*
 * Steps an Image through its sprites at fps after a delay. At the end it either loops, waiting out
 * the delay again, or hides the image; Play restarts it.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent (typeof(Image))]
public class UISpriteAnimation : MonoBehaviour {

	public Sprite[] sprites;
	public float delay;
	public UITween.eRepeat repeat;
	public float fps = 10f;
	public bool playOnStart = true;

	Image image;
	int index;
	float interval;
	float time;

	void Awake () {
		// Starting at the end index keeps Update idle until Play is called.
		index = playOnStart ? 0 : sprites.Length;
		interval = 1f / fps;
		time -= delay;
		image = GetComponent<Image> ();
		image.enabled = playOnStart;
	}

	void Update () {

		time += Time.deltaTime;

		if (time < interval || index >= sprites.Length)
			return;

		// Subtracting the interval keeps leftover time: at 10 fps a 0.13 s frame leaves 0.03 s
		// toward the next sprite.
		time -= interval;

		image.sprite = sprites [index];

		if (++index >= sprites.Length) {
			switch (repeat) {
			case UITween.eRepeat.Loop :
				time -= delay;
				index = 0;
				break;
			default :
				image.enabled = false;
				break;
			}

		}
	}

	public void Play () {
		index = 0;
		time = -delay;
		image.enabled = true;
		image.sprite = sprites [index];
	}
}
