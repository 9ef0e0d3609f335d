/*
 * Wraps a video-ad SDK behind a lazily found or created singleton that survives scene loads. Init
 * turns test mode off, starts the SDK with the publish id and subscribes handlers that log SDK
 * events. ShowAds stores one static callback and shows placement "1". The SDK's finish event then
 * forwards the placement and state to that callback.
 */
using UnityEngine;

public class OneWayManager : MonoBehaviour {
	public static bool is_test_mode_ = true;

	private static OneWayManager _instance;
	public static OneWayManager Instance {
		get {
			if (!_instance) {
				_instance = FindObjectOfType(typeof(OneWayManager)) as OneWayManager;
				if (!_instance) {
					_instance = new GameObject().AddComponent<OneWayManager>();
					_instance.gameObject.name = _instance.GetType().Name;
				}
				DontDestroyOnLoad(_instance);
			}
			return _instance;
		}
	}

	public delegate void OnVideoFinished(string _placement, string _state);
	private static OnVideoFinished onVideoFinished_;

	public static void Init () {
		// This runs before the SDK call, so the field's true initial value holds only until Init
		// runs.
		is_test_mode_ = false;

		OneWaySDK.init(AppData.ONEWAY_PUBLISH_ID, AppData.ONEWAY_PUBLISH_ID, is_test_mode_);
		// The finish handler is removed first, as each loading screen calls Init again.
		OneWaySDK.onOneWaySDKDidFinishEvent -= EventOnOneWaySDKDidFinish;
		OneWaySDK.onOneWaySDKReadyEvent += EventOnOneWaySDKReady;
		OneWaySDK.onOneWaySDKDidStartEvent += EventOnOneWaySDKDidStart;
		OneWaySDK.onOneWaySDKDidFinishEvent += EventOnOneWaySDKDidFinish;
		OneWaySDK.onOneWaySDKDidErrorEvent += EventOnOneWaySDKDidError;
		Debug.Log("DKONE: Init");
	}

	public bool isReadyToShow () {
		return OneWaySDK.IsReady();
	}
	static void EventOnOneWaySDKDidError(string err, string msg)
	{
		Debug.Log("DKONE:OneWaySDK is err: " + err + ",message:" + msg);
	}

	static void EventOnOneWaySDKDidFinish(string placement, string state)
	{
		Debug.Log ("DKONE:OneWaySDK Finished placement " + placement + "finish state is :" + state);

		// A finish event with no callback stored is only logged.
		if (onVideoFinished_ == null) {
			Debug.Log("DKONE: No Event");
			return;
		}

		onVideoFinished_(placement, state);
	}

	static void EventOnOneWaySDKDidStart(string placement)
	{
		Debug.Log( "DKONE:OneWaySDK start to show placement: " + placement);
	}

	static void EventOnOneWaySDKReady(string placement)
	{
		Debug.Log( "DKONE:OneWaySDK is Ready for placement: " + placement);
	}

    ////  1 is the main
	public static void ShowAds(OnVideoFinished _on_video_finished)
	{
        // Replaces any earlier callback, which stays stored after it runs, so a later finish event
        // calls it again unless ShowAds sets a new one.
        onVideoFinished_ = _on_video_finished;
        Debug.Log("DKONE: Show Ads");
       
        OneWaySDK.showPlacementID("1");
	}
}
