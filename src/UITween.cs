/*
 * Base tween that advances time each frame, which subclasses turn into time / duration. With Once,
 * time keeps growing past duration; Loop resets it to 0; PingPong runs it back down to 0.
 */
using UnityEngine;

public class UITween : MonoBehaviour {

	public enum eRepeat {
		Once = 0,
		Loop,
		PingPong,
	}

	public float delay;
	public float duration = 1f;

	public eRepeat repeat;

	protected float time;
	protected float interval;
	protected bool direction = true;
	
	protected virtual void Awake () {

	}

	protected virtual void Start () {
	}

	protected virtual void Update () {
		if (direction) {
			time += Time.deltaTime;
		} else if (!direction) {
			time -= Time.deltaTime;
		}

		if (direction) {
			if (time >= duration) {
				switch (repeat) {
				case eRepeat.Once:
					break;
				case eRepeat.Loop:
					time = 0;
					break;
				case eRepeat.PingPong:
					direction = false;
					break;
				}
			}
		} else if (!direction) {
			if (time <= 0) {
				if (repeat == eRepeat.PingPong)
					direction = true;
			}
		}
	}

	/// <summary>
	/// Resets only time, so a PingPong tween keeps its current direction.
	/// </summary>
	public void Restart () {
		time = 0;
	}
}
