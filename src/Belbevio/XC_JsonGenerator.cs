/*
 * Builds the JSON text of a token request from the public user, settings and vc_ fields, plus the
 * user id and project number given to the constructor. Callers fill those fields, then call
 * GetPrepared, which serializes with ANMiniJSON. Non-null user strings, the id among them, become
 * {"value": ...} objects under "user". "settings" always carries project_id, with currency and
 * mode added only when set.
 */
using System.Collections.Generic;
using ANMiniJSON;

namespace Belbevio
{
	/// <summary>
	/// Body of the paystation token request: the user, the project settings and, for a purchase,
	/// the virtual currency quantity. Unset fields are left out.
	/// </summary>
	public class XC_JsonGenerator
	{
		public class User
		{
			public string name;
			public string email;
			public string country;
		}

		public class Settings
		{
			public string currency;
			public string mode;
		}

		public class VirtualCurrency
		{
			public int quantity;
		}

		public User user = new User();
		public Settings settings = new Settings();
		public VirtualCurrency vc_ = new VirtualCurrency();

		private string user_id_;
		private int project_id_;

		public XC_JsonGenerator(string _user_id, int _project_id)
		{
			user_id_ = _user_id;
			project_id_ = _project_id;
		}

		public string GetPrepared()
		{
			Dictionary<string, object> _user = new Dictionary<string, object>();
			AddValue(_user, "id", user_id_);
			AddValue(_user, "name", user.name);
			AddValue(_user, "email", user.email);
			AddValue(_user, "country", user.country);

			Dictionary<string, object> _settings = new Dictionary<string, object>();
			_settings["project_id"] = project_id_;
			if (settings.currency != null)
				_settings["currency"] = settings.currency;
			if (settings.mode != null)
				_settings["mode"] = settings.mode;

			Dictionary<string, object> _json = new Dictionary<string, object>();
			_json["user"] = _user;
			_json["settings"] = _settings;
			// The default quantity of 0, or any negative value, leaves out the whole purchase
			// block.
			if (vc_.quantity > 0)
			{
				_json["purchase"] = new Dictionary<string, object>()
				{
					{ "virtual_currency", new Dictionary<string, object>() { { "quantity", vc_.quantity } } }
				};
			}
			return Json.Serialize(_json);
		}

		/// <summary>
		/// User fields are objects of the form {"value": ...}.
		/// </summary>
		private static void AddValue(Dictionary<string, object> _user, string _key, string _value)
		{
			// A null value adds no key, so an unset field is absent from the output rather than
			// written as null.
			if (_value != null)
				_user[_key] = new Dictionary<string, object>() { { "value", _value } };
		}
	}
}
