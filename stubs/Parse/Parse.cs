// Stand-in for the Parse SDK (the game's server; not the real service): config read from a JSON file, users kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace Parse
{
	public class ParseConfig
	{
		public static string filePath = Path.Combine(AppContext.BaseDirectory, "parse-config.json");
		static ParseConfig sCurrent;
		IDictionary<string, object> mValues;

		static ParseConfig()
		{
			UnityEngine.Engine.onReset += () => sCurrent = null;
		}

		ParseConfig(IDictionary<string, object> values)
		{
			mValues = values;
		}

		/// <summary>The last config fetched; an empty one before any.</summary>
		public static ParseConfig CurrentConfig
		{
			get { return sCurrent ?? (sCurrent = new ParseConfig(new Dictionary<string, object>())); }
		}

		/// <summary>Already completed: the config from filePath, or faulted when the file is missing or unreadable.</summary>
		public static Task<ParseConfig> GetAsync()
		{
			try
			{
				// Reads a JSON file beside the program and completes at once, where the real SDK
				// fetches the config from the Parse server over the network.
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(filePath)))
				{
					sCurrent = new ParseConfig((IDictionary<string, object>)ToValue(doc.RootElement));
				}
				return Task.FromResult(sCurrent);
			}
			catch (Exception e)
			{
				return Task.FromException<ParseConfig>(e);
			}
		}

		/// <summary>False when the key is missing or its value doesn't convert to T.</summary>
		public bool TryGetValue<T>(string key, out T result)
		{
			result = default(T);
			object value;
			if (!mValues.TryGetValue(key, out value))
			{
				return false;
			}
			try
			{
				result = (value is T) ? (T)value : (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		static object ToValue(JsonElement e)
		{
			switch (e.ValueKind)
			{
			case JsonValueKind.Object:
				Dictionary<string, object> dict = new Dictionary<string, object>();
				foreach (JsonProperty p in e.EnumerateObject()) dict[p.Name] = ToValue(p.Value);
				return dict;
			case JsonValueKind.Array:
				List<object> list = new List<object>();
				foreach (JsonElement i in e.EnumerateArray()) list.Add(ToValue(i));
				return list;
			case JsonValueKind.String: return e.GetString();
			case JsonValueKind.Number:
				long n;
				return e.TryGetInt64(out n) ? (object)n : e.GetDouble();
			case JsonValueKind.True: return true;
			case JsonValueKind.False: return false;
			default: return null;
			}
		}
	}

	public class ParseUser
	{
		// The server's accounts (saved copies).
		static readonly List<ParseUser> sUsers = new List<ParseUser>();
		public static ParseUser CurrentUser { get; private set; }

		Dictionary<string, object> mData = new Dictionary<string, object>();
		string mPassword;

		static ParseUser()
		{
			UnityEngine.Engine.onReset += () => CurrentUser = null;
		}

		public bool IsDirty { get; private set; }
		public string Username { get { object v; return mData.TryGetValue("username", out v) ? (string)v : null; } set { this["username"] = value; } }
		public string Password { set { mPassword = value; IsDirty = true; } }
		public object this[string key] { get { return mData[key]; } set { mData[key] = value; IsDirty = true; } }

		public static Task<ParseUser> LogInAsync(string username, string password)
		{
			// Looks only in this in-memory list, so accounts last only until the process ends,
			// where the real SDK logs in against the Parse server.
			ParseUser saved = sUsers.Find(u => u.Username == username && u.mPassword == password);
			if (saved == null)
			{
				return Task.FromException<ParseUser>(new Exception("invalid login parameters"));
			}
			CurrentUser = saved.Copy();
			return Task.FromResult(CurrentUser);
		}

		public Task SignUpAsync()
		{
			if (string.IsNullOrEmpty(Username) || string.IsNullOrEmpty(mPassword) || sUsers.Exists(u => u.Username == Username))
			{
				return Task.FromException(new Exception("cannot sign up " + Username));
			}
			sUsers.Add(Copy());
			IsDirty = false;
			CurrentUser = this;
			return Task.CompletedTask;
		}

		public Task SaveAsync()
		{
			int i = sUsers.FindIndex(u => u.Username == Username);
			if (i < 0)
			{
				return Task.FromException(new Exception("user not signed up"));
			}
			sUsers[i] = Copy();
			IsDirty = false;
			return Task.CompletedTask;
		}

		ParseUser Copy()
		{
			ParseUser c = new ParseUser();
			c.mData = new Dictionary<string, object>(mData);
			c.mPassword = mPassword;
			return c;
		}
	}

	public class ParseInstallation
	{
		public static ParseInstallation CurrentInstallation { get; } = new ParseInstallation();

		/// <summary>
		/// Does nothing and completes at once, where the real SDK saves the installation to the
		/// Parse server.
		/// </summary>
		public Task SaveAsync() { return Task.CompletedTask; }
	}
}
