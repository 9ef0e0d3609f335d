/*
 * Connects a Unity game to Xsolla's merchant API and pay station. A lazily created singleton
 * component stores merchant credentials and user details, then uses coroutines to fetch the
 * project's virtual currency packages and request access tokens over HTTP with Basic
 * authorization. Buying a package looks up its SKU in the parsed package table, requests a token
 * for that package's amount, records a Transaction under the token and passes the token to a scene
 * object named XsollaWebViewer. The viewer opens the pay station page in a UniWebView and reports
 * completion through OnResult.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using System.Security.Cryptography;
#region singleton class
/// <summary> 
/// Be aware this will not prevent a non singleton constructor 
///   such as `T myT = new T();` 
/// To prevent that, add `protected T () {}` to your singleton class. 
/// 
/// As a note, this is made as MonoBehaviour because we need Coroutines. 
/// </summary> 
namespace Belbevio
{
	public class XsollaConnector : MonoBehaviour
	{
		/// <summary>
		/// Cached by the Instance getter so the scene is searched only while no instance is held.
		/// </summary>
		private static volatile XsollaConnector instance;
		private static object syncRoot = new Object();

		//========================================
		//constants
		public enum eXsollaInitResult
		{
			SUCCESS,
			FAILED,
			/// <summary>
			/// Raised by GetCurrencyPackages on an HTTP error, independently of the token result,
			/// so OnFinishedInit can fire once from each coroutine.
			/// </summary>
			FAILED_ACCESS_VIRTUAL_CURRENCY_PACKAGES
		}


		//======================================
		//Member-variable

		private bool is_sandbox_mode_ = false;
		private string merchant_id_;
		private string api_key_;
		private int project_id_;
		private string scret_key_;
		private bool is_finished_init_virtual_currency_ = false;


//////public member delegate
		public delegate void XsollaInitResult(eXsollaInitResult _result);
		/// <summary>
		/// Filled by ParseVirtualCurrency and used as the key that selects which price list under
		/// "packets" is read.
		/// </summary>
		public string default_currency_;//Default currency for the project.
		public XsollaInitResult OnFinishedInit;
		/// <summary>
		/// Invoked by XsollaWebViewer as (access token, "done", "", "").
		/// </summary>
		public System.Action<string,string,string,string> OnResult;
		public System.Action<Xsolla.XsollaError> OnError;

		private string user_id_;
		private string name_;
		private string email_;
		private string country_;
		private string currency_;
		//////////////////////
		public class Transaction
		{
			public string sku_;
			public bool complete_to_pay_;
			public Transaction(string _sku)
			{
				sku_ = _sku;
			}
		}
		//////////////////////
		public Dictionary<string,Transaction> transactions_ = new Dictionary<string,Transaction> ();
		/// <summary>
		/// Keyed by SKU; rebuilt on every ParseVirtualCurrency call.
		/// </summary>
		public Dictionary<string,XsollaVirtualCurrencyPackage> vc_packages_ = new Dictionary<string, XsollaVirtualCurrencyPackage>();

		//======================================
		//Method

		//안드로이드에서 SDK_INT 값을 얻어온다.
		public static int getSDKInt()
		{
			// Reads Build.VERSION.SDK_INT through JNI, so this only works in an Android player.
			using (AndroidJavaClass android_version_class = new AndroidJavaClass("android.os.Build$VERSION"))
			{
				return android_version_class.GetStatic<int>("SDK_INT");
			}
		}

		public bool isSandBoxMode()
		{
			return is_sandbox_mode_;
		}

		public static XsollaConnector Instance
		{ 
			get 
			{ 
				if (instance == null) 
				{ 
					// An existing component in the scene is reused first; only a newly created one
					// is marked to survive scene loads.
					instance = FindObjectOfType(typeof(XsollaConnector)) as XsollaConnector;
					if (instance == null) 
					{  
						GameObject g_object = new GameObject ("XsollaConnector");
						instance = g_object.AddComponent <XsollaConnector>();
						DontDestroyOnLoad(instance);
					}  
				}  
				return instance; 
			} 
		}





		//첫번재 초기화 
		public void Init(string _merchant_id,string _api_key,int _project_id,string _secret_key ,
			bool _sandbox_mode= false,XsollaInitResult _on_init_finish = null)
		{
			merchant_id_ = _merchant_id;
			api_key_ = _api_key;
			project_id_ = _project_id;
			scret_key_ = _secret_key;
			is_sandbox_mode_ = _sandbox_mode;
			is_sandbox_mode_ = false;
			// Replaced only when a callback is given, so a handler assigned earlier stays in
			// place.
			if (_on_init_finish != null)
			{
				OnFinishedInit = _on_init_finish;
			}

			// Runs concurrently with the token request below; their completion order is not fixed.
			StartCoroutine(GetCurrencyPackages());


			//Xsolla Access Token 얻기
			System.Action<string> _access_token_callback = new System.Action<string>((string _token)=>{
				// GetAccessToken passes null only when the HTTP request failed.
				if (_token == null)
				{
					if(OnFinishedInit!=null)
					{
						OnFinishedInit (eXsollaInitResult.FAILED);
					}
				}
				else
				{
					if(OnFinishedInit!=null)
					{
						OnFinishedInit (eXsollaInitResult.SUCCESS);
					}
				}
			});

			StartCoroutine(GetAccessToken(GenerateBasicJson().GetPrepared(),_access_token_callback));
		}


		public IEnumerator GetCurrencyPackages()
		{
			string request = GenerateBasicJson().GetPrepared();
			string url = string.Format("https://api.xsolla.com/merchant/projects/{0}/virtual_currency",project_id_);
			WWWForm form = new WWWForm ();

			// No body is sent, so this is a GET request with the authorization headers.
			WWW www = new WWW(url,null,GetAuthorizedHeader());
			yield return www;
			// WWW reports success as a null or empty error.
			if (www.error == null || www.error == string.Empty)
			{
				ParseVirtualCurrency(www.text);
			}
			else
			{
				if(OnFinishedInit!=null)
				{
					OnFinishedInit (eXsollaInitResult.FAILED_ACCESS_VIRTUAL_CURRENCY_PACKAGES);
				}
			}
		}


		//통합코인 패키지 파싱 
		public void ParseVirtualCurrency(string _json_string)
		{
			// Cleared first so a repeated parse replaces the old packages instead of adding to
			// them.
			vc_packages_.Clear ();

			JSONNode N = JSON.Parse(_json_string);
			default_currency_ = N ["default_currency"].Value;
			// With {"default_currency":"USD","packets":{"USD":[...]}}, the loop walks the "USD"
			// array.
			for (int i=0;i<N["packets"][default_currency_].Count;i++)
			{

				XsollaVirtualCurrencyPackage _vc = new XsollaVirtualCurrencyPackage();

				
				// int.Parse and float.Parse throw on malformed text, and float.Parse reads the
				// decimal separator of the current culture.
				_vc.id_ = int.Parse(N["packets"][default_currency_][i]["id"].Value);
				_vc.amount_ = int.Parse(N["packets"][default_currency_][i]["amount"].Value);
				_vc.price_ = float.Parse(N["packets"][default_currency_][i]["price"].Value);
				// Convert.ToBoolean accepts "true" or "false" in any case and throws on other
				// text.
				_vc.enabled_ = System.Convert.ToBoolean(N["packets"][default_currency_][i]["enabled"].Value);
				Debug.Log(_vc.enabled_);
				// Dictionary.Add throws if two packets share a SKU.
				vc_packages_.Add(N["packets"][default_currency_][i]["sku"],
				                 _vc);
			}
		}

		//통합코인 패키지를 구매합니다.
		public void OpenPaymentVirtualCurrencyPackage(string _sku)
		{
			XsollaVirtualCurrencyPackage _package;
			// An unknown SKU leaves _package null, so the purchase is silently skipped.
			vc_packages_.TryGetValue(_sku, out _package);

			if (_package == null)
			{
				return;
			}
			//구매팩토리 
			XC_JsonGenerator _buy_data = GenerateBasicJson ();
			// The token request carries the package size; a package with amount 100 asks for a
			// virtual currency quantity of 100.
			_buy_data.vc_.quantity = _package.amount_;

			//엑세스토큰 불러옴 
			StartCoroutine(
				GetAccessToken(_buy_data.GetPrepared(),(string access_token)=>
				               {
				transactions_.Add(access_token,
				                  new Transaction (_sku));
				// A GameObject named "XsollaWebViewer" with that component must exist in the scene
				// when the token arrives.
				GameObject.Find("XsollaWebViewer").GetComponent<XsollaWebViewer>().Show(access_token);

			})
			);

		}

		//엑세스토큰 얻기 
		public IEnumerator GetAccessToken(string _json_data,System.Action<string> _token_callback)
		{
			string request = _json_data;


			string url = string.Format("https://api.xsolla.com/merchant/merchants/{0}/token",merchant_id_);
			WWWForm form = new WWWForm ();

			// Supplying a body makes this a POST of the prepared JSON.
			WWW www = new WWW(url,Encoding.UTF8.GetBytes(request),GetAuthorizedHeader());
			yield return www;
			if (www.error == null || www.error == string.Empty)
			{
				JSONNode N = JSON.Parse(www.text);
				_token_callback(N["token"].Value);

			}
			else
			{
				_token_callback(null);
			}
		}

		//유저정보를 입력 합니다.
		public void SetUserInfomation(string _user_id,string _name,string _email = "",string _country="",string _currency = "")
		{
			// The optional fields default to empty strings, which GenerateBasicJson leaves out of
			// the request.
			user_id_ = _user_id;
			name_ = _name;
			email_ = _email;
			country_ =_country;
			currency_ = _currency;

		}

		/// <summary>
		/// Builds request JSON from the stored user fields. Email, country and currency are set
		/// only when non-empty, and sandbox mode adds settings.mode.
		/// </summary>
		protected XC_JsonGenerator GenerateBasicJson()
		{
			XC_JsonGenerator _json = new XC_JsonGenerator(user_id_,project_id_);
			_json.user.name = name_;
			if (email_ != string.Empty && email_ != null)
			{
				_json.user.email= email_;
			}
			if (country_ != string.Empty && country_ != null)
			{
				_json.user.country = country_;
			}

			if (currency_ != string.Empty && currency_ != null)
			{
				_json.settings.currency = currency_;
			}

			if (is_sandbox_mode_)
			{
				_json.settings.mode = "sandbox";
			}
			return _json;
		}



		/// <summary>
		/// For merchant "123" and key "abc", "123:abc" becomes "Basic MTIzOmFiYw==".
		/// </summary>
		protected Dictionary<string,string> GetAuthorizedHeader()
		{
			Dictionary<string, string> _result = new Dictionary<string,string>()
			{
				{"Accept","application/json"},
				{"Content-Type","application/json"},
				{"Authorization", "Basic " + Base64Encoding(merchant_id_+":"+api_key_)}
			};

			return _result;
		}


		public static string Base64Encoding(string EncodingText, Encoding oEncoding = null)
		{
			if (oEncoding == null)
			{
				// Defaults to UTF-8 when no encoding is given.
				oEncoding = Encoding.UTF8;
			}
			byte[] bytData = oEncoding.GetBytes(EncodingText);
			return System.Convert.ToBase64String(bytData);
		}


		private Xsolla.XsollaPaystationController GetPaystationController()
		{
			// Instantiates the pay station prefab from Resources and returns its controller
			// component.
			GameObject clone = Instantiate(Resources.Load("Prefabs/XsollaPaystation")) as GameObject;
			Xsolla.XsollaPaystationController _controller = clone.GetComponent<Xsolla.XsollaPaystationController>();
			return _controller;
		}
	}
}



#endregion

public class XsollaWebViewer: MonoBehaviour
{
	public UniWebView webView_;
	public RectTransform reference_rect_transform_;
	public GameObject dialog_;
	public GameObject obj_close_button_;
	/// <summary>
	/// Remembered so that OnResult can report which payment finished.
	/// </summary>
	private string current_access_token_;
	/// <summary>
	/// Blocks a second Show until CloseWebView clears it.
	/// </summary>
	private bool is_open_ = false;

	public void Show(string _access_token)
	{
		if (is_open_)
		{
			return;
		}
		is_open_ = true;
		current_access_token_ = _access_token;
		dialog_.SetActive(true);
		obj_close_button_.SetActive (false);
		string _webview_url = string.Empty;

		// The pay station host is chosen from the connector's sandbox flag.
		if (Belbevio.XsollaConnector.Instance.isSandBoxMode())
		{
			_webview_url = string.Format ("https://sandbox-secure.xsolla.com/paystation2/?access_token={0}", _access_token);
		}
		else
		{
			_webview_url = string.Format ("https://secure.xsolla.com/paystation2/?access_token={0}", _access_token);
		}
		GameObject _webview_game_object = new GameObject("UniWebView");
		webView_ = _webview_game_object.AddComponent<UniWebView>();
		webView_.ReferenceRectTransform = reference_rect_transform_;
		webView_.Load(_webview_url);
		webView_.Show();
		// On each finished page, the close button is revealed and the DK_BktotheGame script is
		// injected. The script returns the href of the first element that has those button
		// classes.
		webView_.OnPageFinished += (view, statusCode, _new_url) =>
		{
			webView_.AddUrlScheme("http");
			obj_close_button_.SetActive (true);
	
			Debug.Log("DKW: Webview: "+statusCode+":"+_new_url);

			webView_.AddJavaScript(@"function DK_BktotheGame(){return document.getElementsByClassName(""btn status-btn btn-row btn-secondary"")[0].href;}", 
				payload => {
				// A result code of "0" means the script was added without error.
				if (payload.resultCode.Equals("0")) {
					print("Adding JavaScript Finished without error.");
				}
			});

		};

		webView_.OnPageStarted += WebView__OnPageStarted;
		webView_.OnPageErrorReceived += WebView__OnPageErrorReceived;
		webView_.OnShouldClose += (view) => {
			CloseWebView();
			return true;
		};

		webView_.OnMessageReceived += (view,message) => {
			Debug.Log("DKW: MSG:  "+message.RawMessage);
			// A page message carrying status=done closes the view immediately, skips the link
			// check and reports the result.
			if( message.Args.ContainsKey("status") && 
			   message.Args["status"] == "done") {
				CloseWebView(true);
				Belbevio.XsollaConnector.Instance.OnResult(current_access_token_, "done", string.Empty, string.Empty);

			}
		};
		webView_.OnShouldClose += (view) => {
			CloseWebView();
			return true;
		};
		UniWebViewLogger.Instance.LogLevel = UniWebViewLogger.Level.Verbose;
	}

	private void WebView__OnPageErrorReceived(UniWebView webView, int errorCode, string errorMessage)
	{
		
		Debug.Log("DKW: EC:  "+errorCode+"  MSG: "+errorMessage);
	}

	private void WebView__OnPageStarted(UniWebView webView, string url)
	{
		Debug.Log("DKW: START:  "+url);
	}

	/// <summary>
	/// With a false argument, the injected script reads the page's return link. The payment is
	/// reported as done if the link contains "done", and teardown waits for the script's answer.
	/// With a true argument, teardown is immediate.
	/// </summary>
	public void CloseWebView(bool a = false)
	{
		if (!a)
		{
			webView_.EvaluateJavaScript("DK_BktotheGame();",  resultPayload => {
				if(resultPayload.resultCode.Equals("0")) {
					print("DKNOW: " + resultPayload.data );
					if (resultPayload.data.Contains("done"))
					{
						Belbevio.XsollaConnector.Instance.OnResult(current_access_token_, "done", string.Empty, string.Empty);

					}

				}
				// Runs whether or not the script succeeded, so the dialog always closes once the
				// script answers.
				Destroy(webView_);
				is_open_ = false;
				webView_ = null;
				dialog_.SetActive(false);
			});
		}
		else
		{
			Destroy(webView_);
			is_open_ = false;
			webView_ = null;
			dialog_.SetActive(false);
		}
	}
}
