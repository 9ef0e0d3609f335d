/*
 * Sends protocol objects to the game server as HTTP POST requests. A non-null BaseProtocol is
 * turned into JSON by JsonUtility and sent as a UTF-8 body, while a null one sends a POST with no
 * body. AppData.ServerURL builds the address from a path, or from a server and a path in the
 * second overload, and the caller's callback is passed to request.Send.
 */
using UnityEngine;
using System;
using System.Text;
using ANMiniJSON;

public class BaseController
{
	#region Delegate
	public delegate void OnObjectResponseHandler(object response);
	public delegate void OnProtocolResponseHandler(BaseProtocol response);
	#endregion

	protected static void Send(string url, BaseProtocol param, Action<HTTP.Request> callback)
	{
		if(param != null) {
			string jsonString = JsonUtility.ToJson(param);
	        HTTP.Request request = new HTTP.Request("POST", AppData.ServerURL(url), Encoding.UTF8.GetBytes(jsonString));
			request.Send(callback);
		} else {
	        HTTP.Request request = new HTTP.Request("POST", AppData.ServerURL(url));
			request.Send(callback);
		}
    }

	protected static void Send(string server, string url, BaseProtocol param, Action<HTTP.Request> callback)
	{
		if(param != null) {
			string jsonString = JsonUtility.ToJson(param);
			HTTP.Request request = new HTTP.Request("POST", AppData.ServerURL(server, url), Encoding.UTF8.GetBytes(jsonString));
			request.Send(callback);
		} else {
			HTTP.Request request = new HTTP.Request("POST", AppData.ServerURL(server, url));
			request.Send(callback);
		}
	}
}

// base protocol
[Serializable]
public class BaseProtocol
{
	public bool	   Valid;
	public string  Version = "0.0.1";
	/// <summary>
	/// Set when each instance is created, in UTC ticks of 100 nanoseconds, so every serialized
	/// message carries its creation time.
	/// </summary>
	public long    Tick = DateTime.UtcNow.Ticks;
}

// in-app purchase
public class pIAP : BaseProtocol
{
	public string Package;
	public string SubscriptionID;
	public string PurchaseToken;
	public long   PurchaseTimeMillis;
	public int    ConsumptionState;
	public int    PurchaseState;
	public int    Result;
}
