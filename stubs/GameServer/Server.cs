// Stand-in for the game's web service and its account portal (a game's server is not rebuilt).
// A small HTTP server on 127.0.0.1 that keeps accounts, characters, friends and backups in memory
// and answers the calls of CAccount, CWebAPI and VersionCheck in the shapes they parse:
// the portal answers {"valid":..,"msgId":..}, the web service answers JSON whose "DataSet" is a list
// of result sets, each a list whose first row holds the column names (see DBResultSet).
// It makes no payment and refuses every promo code. The table patch: it answers the patch request with its
// table version and the URL of its table bundle, a zip archive of the files of the table folder it is given
// (a Unity bundle can't be made here; see WWW.LoadFromCacheOrDownload), or an empty one when it has none.
// The news and the announcement are what its operator posted in a news file (see the README), with the pictures
// that its news items name beside it; with no file there is no news.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
	public class Server
	{
		public const int DefaultPort = 8090;
		static readonly string[] ContactColumns = { "CharacterID", "CharacterName", "Attributes", "tLogin", "tHired" };

		class Character
		{
			public string Account, Password, ID, Name, Attributes = "{}", Backup;
			public long tLogin;
			public int FriendHired, StrangerHired;
			public HashSet<string> LoginDays = new HashSet<string>(), Friends = new HashSet<string>(), Invitees = new HashSet<string>(), ReceivedRewards = new HashSet<string>();
			public Dictionary<string, long> HiredAt = new Dictionary<string, long>();
		}

		readonly HttpListener m_listener = new HttpListener();
		readonly object m_lock = new object();
		readonly Dictionary<string, Character> m_accounts = new Dictionary<string, Character>();
		readonly Dictionary<string, Character> m_codes = new Dictionary<string, Character>();
		readonly Dictionary<string, Character> m_sessions = new Dictionary<string, Character>();
		int m_iNextID = 1000;

		public int Port { get; private set; }
		// version.txt: the version code (a whole number) of the newest client; VersionCheck asks for an update when
		// it is above the installed client's (GooglePlayDownloader.GetVersionCode).
		public string ClientVersion = "0";
		// The news file (JSON: "version" and "announcement" for Announcement.php, "message" and "url" for the
		// plain news, "data" for the news items of LoadNewsData_20130222.php), read at each request; null: no news.
		public string NewsFile = null;
		// When set, a web service call from an older client version is answered with this required version.
		public string RequiredVersion = null;
		// The folder of patched tables (files named as the game's tables, e.g. loading_tip_table.txt) and
		// their version; the game downloads the bundle again only for another version.
		public string TableFolder = null;
		public int TableVersion = 0;

		public Server(int port)
		{
			Port = port;
			m_listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
		}

		public void Start()
		{
			m_listener.Start();
			m_listener.BeginGetContext(_OnContext, null);
		}

		public void Stop()
		{
			m_listener.Close();
		}

		public static void Main(string[] args)
		{
			// "--news FILE" anywhere gives the news file; the other arguments are the port, the table folder and version.
			int iNews = Array.IndexOf(args, "--news");
			string sNews = iNews >= 0 && iNews + 1 < args.Length ? args[iNews + 1] : null;
			if (iNews >= 0)
			{
				args = args.Where((a, i) => i != iNews && i != iNews + 1).ToArray();
			}
			var server = new Server(args.Length > 0 ? int.Parse(args[0]) : DefaultPort) { NewsFile = sNews };
			if (args.Length > 2)
			{
				server.TableFolder = args[1];
				server.TableVersion = int.Parse(args[2]);
			}
			server.Start();
			Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + "/ (Enter or end of input stops it)");
			if (Console.In.ReadLine() == null)
			{
				System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
			}
			server.Stop();
		}

		void _OnContext(IAsyncResult ar)
		{
			HttpListenerContext ctx;
			try
			{
				ctx = m_listener.EndGetContext(ar);
				m_listener.BeginGetContext(_OnContext, null);
			}
			catch (Exception) { return; }

			string body;
			using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.UTF8))
			{
				body = sr.ReadToEnd();
			}
			var form = ParseForm(body);
			foreach (var pair in ParseForm(ctx.Request.Url.Query.TrimStart('?')))
			{
				form[pair.Key] = pair.Value;
			}
			var sid = ctx.Request.Cookies["sid"];
			string answer;
			string path = ctx.Request.Url.AbsolutePath.TrimStart('/');
			// The table bundle and the news pictures are the answers that are not text.
			byte[] binary = path.StartsWith("tables/") && path.EndsWith(".unity3d") ? TableBundle() : path.StartsWith("news/") ? NewsPicture(path.Substring(5)) : null;
			lock (m_lock)
			{
				answer = binary != null ? string.Empty : Handle(path, form, sid != null ? sid.Value : null, ctx.Response);
			}
			var bytes = binary ?? Encoding.UTF8.GetBytes(answer ?? string.Empty);
			ctx.Response.StatusCode = answer == null ? 404 : 200;
			ctx.Response.ContentType = binary == null ? "application/json; charset=utf-8" : path.StartsWith("news/") ? "image/png" : "application/zip";
			ctx.Response.ContentLength64 = answer == null ? 0 : bytes.Length;
			if (answer != null)
			{
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
			}
			ctx.Response.Close();
		}

		public static Dictionary<string, string> ParseForm(string body)
		{
			var form = new Dictionary<string, string>();
			foreach (var part in body.Split('&'))
			{
				if (part.Length == 0) { continue; }
				int eq = part.IndexOf('=');
				string key = eq < 0 ? part : part.Substring(0, eq);
				string value = eq < 0 ? string.Empty : part.Substring(eq + 1);
				form[WebUtility.UrlDecode(key)] = WebUtility.UrlDecode(value);
			}
			return form;
		}

		string Handle(string path, Dictionary<string, string> form, string sid, HttpListenerResponse resp)
		{
			string value;
			switch (path)
			{
				case "login_ajaxcode.html":
				{
					Character c;
					string acct = form.TryGetValue("username", out value) ? value : string.Empty;
					if (!m_accounts.TryGetValue(acct, out c) || c.Password != (form.TryGetValue("password", out value) ? value : null))
					{
						return Json(new Dictionary<string, object> { { "valid", false }, { "msgId", 1 } });
					}
					string code = Guid.NewGuid().ToString("N");
					m_codes[code] = c;
					return Json(new Dictionary<string, object> { { "valid", true }, { "code", code } });
				}
				case "register_ajax.html":
					return Json(Register(form));
				case "api/NotLoginPwdChange":
					return Json(ChangePassword(form));
				case "version.txt":
					return ClientVersion;
			}
			if (!path.EndsWith(".php"))
			{
				return null;
			}

			if (RequiredVersion != null && (!form.TryGetValue("Version", out value) || new Version(value) < new Version(RequiredVersion)))
			{
				return Json(new Dictionary<string, object> { { "VersionRequired", RequiredVersion } });
			}
			string[] args = form.TryGetValue("Params", out value) ? (JsonSerializer.Deserialize<string[]>(value) ?? new string[0]) : new string[0];
			Character me = null;
			if (path == "Login.php")
			{
				if (args.Length == 0 || !m_codes.TryGetValue(args[0], out me))
				{
					return Json(new Dictionary<string, object> { { "result", false } });
				}
				m_codes.Remove(args[0]);
				string newSid = Guid.NewGuid().ToString("N");
				m_sessions[newSid] = me;
				resp.Headers.Add("Set-Cookie", "sid=" + newSid + "; path=/");
				me.tLogin = Now();
				me.LoginDays.Add(DateTime.UtcNow.ToString("yyyy-MM-dd"));
				return Json(new Dictionary<string, object> { { "result", true }, { "characterID", me.ID }, { "characterName", me.Name } });
			}
			// The news, the announcement, the patches and the shop data are read before logging in too.
			switch (path)
			{
				case "Announcement.php":
				case "LoadNewsData.php":
				case "LoadNewsData_20130222.php":
					return News(path);
				case "LoadShopData.php":
					return Result(Set(new[] { "store_id", "money_type", "money", "state", "enable" }));
			}
			if (path.StartsWith("Patch_"))
			{
				string url = "http://127.0.0.1:" + Port + "/tables/" + (args.Length > 0 ? args[0] : string.Empty) + "/table.unity3d";
				return Result(Set(new[] { "version", "url" }, new object[] { TableVersion, url }));
			}
			if (sid == null || !m_sessions.TryGetValue(sid, out me))
			{
				return Json(new Dictionary<string, object> { { "AuthFail", true } });
			}
			switch (path)
			{
				case "Logout.php":
					m_sessions.Remove(sid);
					return Result();
				case "UpdatePlayerData.php":
					if (args.Length > 0) { me.Attributes = args[0]; }
					return Result();
				case "LoginReward.php":
					return LoginReward(me, args);
				case "Contact.php":
					return Contact(me, args);
				case "BackupSaveData.php":
					me.Backup = args.Length > 0 ? args[0] : string.Empty;
					return Result(Set(new[] { "CharacterID", "KeyList", "SavedAt" }, new object[] { me.ID, me.Backup, DateTime.UtcNow.ToString("u") }));
				case "BackupLoadData.php":
					// No backup: no set (a set, even with no rows, holds a backup).
					return me.Backup == null ? Result() : Result(Set(new[] { "CharacterID", "KeyList", "SavedAt" }, new object[] { me.ID, me.Backup, string.Empty }));
				case "RedeemPromoCode.php":
					return Result();     // no set: the code is refused (a set, even with no rows, is a reward)
				case "QUASANIAIapLog_Record.php":
					return Result();
			}
			return null;
		}

		Dictionary<string, object> Register(Dictionary<string, string> form)
		{
			string acct, nick, pw, pw2;
			form.TryGetValue("username", out acct);
			form.TryGetValue("nickname", out nick);
			form.TryGetValue("password", out pw);
			form.TryGetValue("comfirmPassword", out pw2);
			int msgId = 0;
			if (string.IsNullOrEmpty(pw2)) { msgId = 35002; }
			else if (pw != pw2) { msgId = 35003; }
			else if (m_accounts.ContainsKey(acct)) { msgId = 40003; }
			else if (m_accounts.Values.Any(c => c.Name == nick)) { msgId = 40002; }
			if (msgId != 0)
			{
				return new Dictionary<string, object> { { "valid", false }, { "msgId", msgId } };
			}
			m_accounts[acct] = new Character { Account = acct, Password = pw, Name = nick, ID = (++m_iNextID).ToString() };
			return new Dictionary<string, object> { { "valid", true }, { "msgId", 0 } };
		}

		Dictionary<string, object> ChangePassword(Dictionary<string, string> form)
		{
			string acct, pw, newPw, newPw2;
			form.TryGetValue("username", out acct);
			form.TryGetValue("password", out pw);
			form.TryGetValue("new_password", out newPw);
			form.TryGetValue("new_password_again", out newPw2);
			Character c;
			int msgId = 0;
			if (acct == null || !m_accounts.TryGetValue(acct, out c) || c.Password != pw) { msgId = 1; }
			else if (string.IsNullOrEmpty(newPw) || newPw != newPw2) { msgId = 23; }
			else { c.Password = newPw; }
			return new Dictionary<string, object> { { "valid", msgId == 0 }, { "msgId", msgId } };
		}

		string LoginReward(Character me, string[] args)
		{
			if (args.Length > 0 && args[0] == "GetLoginDays")
			{
				return Result(Set(new[] { "LoginDays", "iDay" }, new object[] { me.LoginDays.Count, 0 }));
			}
			if (args.Length > 1 && args[0] == "ReceiveLoginReward")
			{
				int day;
				bool ok = int.TryParse(args[1], out day) && me.ReceivedRewards.Add(args[1]);
				return Result(Set(new[] { "Result", "inReceive" }, new object[] { ok ? 2 : 1, day }));
			}
			return Result();
		}

		string Contact(Character me, string[] args)
		{
			string cmd = args.Length > 0 ? args[0] : string.Empty;
			string arg = args.Length > 1 ? args[1] : string.Empty;
			Character other = m_accounts.Values.FirstOrDefault(c => c.ID == arg);
			switch (cmd)
			{
				case "GetContactList":
					return Result(Contacts(me.Friends), Contacts(me.Invitees),
						Contacts(m_accounts.Values.Where(c => c.Invitees.Contains(me.ID)).Select(c => c.ID)));
				case "InviteFriend":
					if (other == null || other == me || me.Friends.Contains(other.ID)) { return Result(Contacts(new string[0])); }
					me.Invitees.Add(other.ID);
					return Result(Contacts(new[] { other.ID }));
				case "ReplyFriendInvitation":
				{
					if (other == null || !other.Invitees.Remove(me.ID)) { return Result(Set(new[] { "result" }, new object[] { "fail" })); }
					if (args.Length > 2 && args[2] == "1")
					{
						me.Friends.Add(other.ID);
						other.Friends.Add(me.ID);
						return Result(Set(new[] { "result" }, new object[] { "ok" }), Contacts(new[] { other.ID }));
					}
					return Result(Set(new[] { "result" }, new object[] { "ok" }));
				}
				case "RemoveContact":
				{
					other = m_accounts.Values.FirstOrDefault(c => c.ID == (args.Length > 2 ? args[2] : null));
					bool removed = false;
					if (other != null)
					{
						switch (arg)
						{
							case "1": removed = me.Friends.Remove(other.ID); other.Friends.Remove(me.ID); break;
							case "2": removed = me.Invitees.Remove(other.ID); break;
							case "3": removed = other.Invitees.Remove(me.ID); break;
						}
					}
					return Result(Set(new[] { "result" }, new object[] { removed ? "ok" : "fail" }));
				}
				case "SearchFriendByName":
					return Result(Contacts(m_accounts.Values.Where(c => c != me && c.Name.IndexOf(arg, StringComparison.OrdinalIgnoreCase) >= 0).Select(c => c.ID)));
				case "SearchFriendByID":
					return Result(Contacts(other != null && other != me ? new[] { other.ID } : new string[0]));
				case "SearchFriendBySystem":
					return Result(Contacts(m_accounts.Values.Where(c => c != me && !me.Friends.Contains(c.ID)).Take(10).Select(c => c.ID)));
				case "GetHelperList":
					return Result(Contacts(me.Friends, me),
						Contacts(m_accounts.Values.Where(c => c != me && !me.Friends.Contains(c.ID)).Take(10).Select(c => c.ID), me));
				case "HireFriend":
				case "UpdateHiredCount":
					// A fight reports the hire when it starts (HireFriend) and the helper's hired count when it is won.
					if (other != null && cmd == "HireFriend")
					{
						me.HiredAt[other.ID] = Now();
					}
					else if (other != null)
					{
						if (other.Friends.Contains(me.ID)) { other.FriendHired++; } else { other.StrangerHired++; }
					}
					return Result(Set(new[] { "result" }, new object[] { other != null ? "ok" : "fail" }));
				case "GetAndResetHiredCount":
				{
					string answer = Result(Set(new[] { "friend_count", "stranger_count" }, new object[] { me.FriendHired, me.StrangerHired }));
					me.FriendHired = me.StrangerHired = 0;
					return answer;
				}
			}
			return Result();
		}

		// The news file's answer to one of the three news calls; what the file doesn't hold is answered with no set.
		string News(string path)
		{
			JsonNode news = NewsFile != null && File.Exists(NewsFile) ? JsonNode.Parse(File.ReadAllText(NewsFile)) : null;
			string message = (string)news?["message"];
			JsonNode data = news?["data"];
			if (path == "Announcement.php")
			{
				return news?["announcement"] == null ? Result()
					: Result(Set(new[] { "version", "announcement" }, new object[] { (int?)news["version"] ?? 1, (string)news["announcement"] }));
			}
			if (path == "LoadNewsData.php" || data == null)
			{
				return message == null ? Result() : Result(Set(new[] { "message", "url", "json" }, new object[] { message, (string)news["url"] ?? string.Empty, string.Empty }));
			}
			// The news items as the game reads them ({"data": [...]}); a picture named by a file name (no "://")
			// is the file beside the news file, at this server's "news/" address.
			foreach (JsonNode item in data.AsArray())
			{
				string pic = (string)item?["Pic"];
				if (pic != null && !pic.Contains("://"))
				{
					item["Pic"] = "http://127.0.0.1:" + Port + "/news/" + Uri.EscapeDataString(pic);
				}
			}
			return Result(Set(new[] { "message", "url", "json" }, new object[] { message ?? string.Empty, (string)news["url"] ?? string.Empty,
				new JsonObject { ["data"] = data.DeepClone() }.ToJsonString() }));
		}

		// A picture beside the news file; null (not found) for any other name.
		byte[] NewsPicture(string name)
		{
			string file = NewsFile != null ? Path.Combine(Path.GetDirectoryName(Path.GetFullPath(NewsFile)), Path.GetFileName(Uri.UnescapeDataString(name))) : null;
			return file != null && File.Exists(file) ? File.ReadAllBytes(file) : null;
		}

		// The table bundle: the table folder's files in a zip archive.
		byte[] TableBundle()
		{
			var files = TableFolder != null ? Directory.GetFiles(TableFolder) : new string[0];
			var data = new MemoryStream();
			using (var zip = new ZipArchive(data, ZipArchiveMode.Create, true))
			{
				foreach (var file in files)
				{
					zip.CreateEntryFromFile(file, Path.GetFileName(file));
				}
			}
			Console.WriteLine("table bundle, version " + TableVersion + ": " + files.Length + " tables sent");
			return data.ToArray();
		}

		List<object> Contacts(IEnumerable<string> ids, Character hirer = null)
		{
			var rows = new List<object[]>();
			foreach (var id in ids)
			{
				var c = m_accounts.Values.First(a => a.ID == id);
				long hired;
				rows.Add(new object[] { c.ID, c.Name, c.Attributes, c.tLogin, hirer != null && hirer.HiredAt.TryGetValue(c.ID, out hired) ? hired : 0L });
			}
			return Set(ContactColumns, rows.ToArray());
		}

		static List<object> Set(string[] columns, params object[][] rows)
		{
			var set = new List<object> { columns };
			set.AddRange(rows);
			return set;
		}

		static string Result(params List<object>[] sets)
		{
			return Json(new Dictionary<string, object> { { "DataSet", sets } });
		}

		static string Json(object o)
		{
			return JsonSerializer.Serialize(o);
		}

		static long Now()
		{
			return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		}
	}
}
