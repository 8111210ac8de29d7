// Stands in for the game's REST server: the in-memory state and the answer of each route.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;

namespace GameServer
{
	/// <summary>
	/// Users, app registrations, tickets, bank, cash, boosters, leaderboards, daily bonus, the pot
	/// with its draw countdown, winners and charities, kept in memory. Every answer is the JSON
	/// array [{"code":N}, data, timestamp] the client's NetworkRequest reads. A wrong app token is
	/// answered 412 with code 20 and a wrong or logged-out user token 412 with code 10, the codes
	/// the client's 412 handling takes for session expiry. A Facebook token already used by another
	/// Facebook id is refused with 401, the client's Facebook token expiry. Request signatures are
	/// not checked.
	/// </summary>
	public class ServerState
	{
		public class Reply
		{
			public int Status;
			public string Body;

			public Reply(int status, string body)
			{
				Status = status;
				Body = body;
			}
		}

		private class AppRec
		{
			public string Id;
			public string Token;
			public string DeviceId;
			public bool BundleLoaded;
		}

		private class UserRec
		{
			public string Id;
			public string Token;
			public string GuestId;
			public string DeviceId;
			public string Email;
			public string Password;
			public string FbId;
			public string Name = string.Empty;
			public string LastName = string.Empty;
			public string Birthday;
			public int PolicyAccepted;
			public int TutorialViewed;
			public long Tickets;
			public long Bank;
			public long Lifetime;
			public decimal Cash;
			public decimal PendingCash;
			public string RefCode;
			public bool RefUsed;
			public string CharityId = string.Empty;
			public string PushToken;
			public DateTime LastDaily = DateTime.MinValue;
			public string BoosterName;
			public DateTime BoosterEnd;
			public int BoosterTimes;
			public DateTime LastUpdate = DateTime.UtcNow;
			public Dictionary<string, int> Challenges = new Dictionary<string, int>();
			public HashSet<string> AppBonuses = new HashSet<string>();
			public List<object> Earned = new List<object>();
			public List<object> RefEarned = new List<object>();
			public List<object> PendingRefs = new List<object>();
		}

		private class WinnerRec
		{
			public string WinnerId;
			public UserRec User;
			public long Tickets;
			public long Prize;
			public DateTime Created;
			public HashSet<string> LikedBy = new HashSet<string>();
		}

		private const string BUNDLE_VERSION = "13";
		private const long POT_BASE = 1000;
		private const string DATE = "yyyy-MM-dd HH:mm:ss";

		private static readonly string[] BOOSTER_FAMILIES = { "SUPER", "MEGA", "EPIC" };

		private readonly Dictionary<string, AppRec> _apps = new Dictionary<string, AppRec>();
		private readonly Dictionary<string, UserRec> _users = new Dictionary<string, UserRec>();
		private readonly Dictionary<string, Dictionary<string, long>> _boards = new Dictionary<string, Dictionary<string, long>>();
		private readonly List<WinnerRec> _winners = new List<WinnerRec>();
		private readonly List<string> _traces = new List<string>();
		private readonly Dictionary<string, string> _fbTokens = new Dictionary<string, string>();
		private readonly List<object> _cashClaims = new List<object>();
		private readonly string[][] _charities =
		{
			new[] { "c1", "Children First" },
			new[] { "c2", "Clean Water" },
			new[] { "c3", "Animal Rescue" },
			new[] { "c4", "Food Bank" }
		};
		private readonly Random _random = new Random(0);
		private long _cycleSeconds;
		private int _nextId = 1000;
		private int _potNumber = 1;
		private long _potAmount = POT_BASE;
		private DateTime _drawTime;
		private DateTime _announcementEnd = DateTime.MinValue;

		public ServerState(long cycleSeconds)
		{
			SetCycle(cycleSeconds);
		}

		/// <summary>
		/// Starts the draws afresh on a cycle (at least 10 s), with no announcement running: the
		/// daily one draws at the next UTC midnight, a shorter one a cycle from now. Set at start
		/// and through the stand-in's own route standin/cycle/N.
		/// </summary>
		private Reply SetCycle(long cycleSeconds)
		{
			_cycleSeconds = Math.Max(10, cycleSeconds);
			DateTime now = DateTime.UtcNow;
			_drawTime = _cycleSeconds == 86400 ? now.Date.AddDays(1) : now.AddSeconds(_cycleSeconds);
			_announcementEnd = DateTime.MinValue;
			return Ok(null);
		}

		public Reply Handle(string path, NameValueCollection f)
		{
			string[] seg = path.Trim('/').Split('/');
			string route = seg.Length >= 2 ? seg[0] + "/" + seg[1] : seg[0];
			string arg = seg.Length >= 3 ? Uri.UnescapeDataString(string.Join("/", seg, 2, seg.Length - 2)) : string.Empty;
			AdvancePot();

			if (route == "app/al_")
				return RegisterApp(arg);
			if (route == "standin/cycle")
				return SetCycle(long.Parse(arg));
			AppRec app;
			if (string.IsNullOrEmpty(f["appId"]) || !_apps.TryGetValue(f["appId"], out app) || app.Token != f["appToken"])
				return Code(412, 20);

			switch (route)
			{
				case "version/getbv_":
					return Ok(BUNDLE_VERSION);
				case "app/bundleused_":
					app.BundleLoaded = true;
					return Ok(null);
				case "user/loginguest_":
					return LoginGuest(f);
				case "user/add_":
					return RegisterEmail(arg, f);
				case "user/login_":
					return LoginEmail(arg, f);
				case "user/loginfb_":
					return LoginFacebook(arg, f);
				case "user/passchg_":
					return FindByEmail(f["email"]) != null ? Ok(null) : Code(200, 1);
				case "pot/get_":
					return Ok(Pots());
				case "pot/countdown_":
					return Ok(Countdown());
				case "draw/avg_":
					return Ok(_users.Count == 0 ? 0 : (long)_users.Values.Average(u => u.Tickets));
				case "charity/get_":
					return Ok(Charities());
				case "winner/get_":
					return Ok(Winners(f));
				case "trace/manual_":
					_traces.Add(f["issue"]);
					return Ok(null);
				case "dt/getsm":
					UserRec sharer;
					_users.TryGetValue(f["userId"] ?? string.Empty, out sharer);
					return Ok(sharer == null ? "Play and win with me!" : "Play and win with me! Use my code " + sharer.RefCode.ToUpper());
			}

			string[] userRoutes =
			{
				"user/xtrupd_", "user/al_", "user/get_", "user/up_", "user/ub_", "userbooster/getsumm_", "userbooster/addact_",
				"user/settutorial_", "user/updchar_", "user/setrefused_", "user/addpendref_", "user/lstearnedref_", "user/lstearned",
				"user/lstpendref_", "deals/getDailyDealInfo_", "winner/like_", "user/addscorelb_", "credit/add_", "pushn/adduser_",
				"user/switchfb_", "user/logout_", "user/bdeposit", "user/bwithdraw", "tran/pclaim", "tran/pconv"
			};
			if (!userRoutes.Contains(route))
				return Code(404, 404);
			UserRec user;
			string token = f["accessToken"];
			if (route == "winner/like_")
				user = _users.Values.FirstOrDefault(u => u.Token != null && u.Token == token);
			else if (!_users.TryGetValue(arg, out user) || user.Token == null || user.Token != token)
				user = null;
			if (user == null)
				return Code(412, 10);

			switch (route)
			{
				case "user/xtrupd_":
					user.Birthday = f["birthday"];
					user.PolicyAccepted = 1;
					return Ok(null);
				case "user/settutorial_":
					user.TutorialViewed = 1;
					return Ok(null);
				case "user/logout_":
					user.Token = null;
					return Ok(null);
				case "pushn/adduser_":
					user.PushToken = f["pushToken"];
					return Ok(null);
				case "user/al_":
					return Ok(Sections(user, true, true, true));
				case "user/up_":
					return Ok(Sections(user, false, true, false));
				case "user/ub_":
					return Ok(Sections(user, false, false, true));
				case "user/get_":
					return Ok(UserSection(user));
				case "userbooster/getsumm_":
					return BoosterActive(user) ? Ok(BoosterSummary(user)) : Code(200, 1);
				case "userbooster/addact_":
					return ActivateBooster(user, f["boosterName"]);
				case "user/updchar_":
					user.CharityId = f["charityId"];
					Touch(user);
					return Ok(null);
				case "user/setrefused_":
					return UseReferral(user, f["refCode"]);
				case "user/addpendref_":
					foreach (string entry in (f["names"] ?? string.Empty).Split(new[] { ',', '&' }, StringSplitOptions.RemoveEmptyEntries))
					{
						string[] names = entry.Split('|');
						user.PendingRefs.Add(new { name = names[0], lastName = names.Length > 1 ? names[1] : string.Empty, created = Now() });
					}
					return Ok(null);
				case "user/lstearned":
					return Ok(Enumerable.Reverse(user.Earned).ToList());
				case "user/lstearnedref_":
					return Ok(Enumerable.Reverse(user.RefEarned).ToList());
				case "user/lstpendref_":
					return Ok(Enumerable.Reverse(user.PendingRefs).ToList());
				case "deals/getDailyDealInfo_":
					return DailyBonus(user);
				case "winner/like_":
					WinnerRec liked = _winners.FirstOrDefault(w => w.WinnerId == arg);
					if (liked == null)
						return Code(200, 1);
					liked.LikedBy.Add(user.Id);
					return Ok(null);
				case "user/addscorelb_":
					return AddScore(user, f["gameId"], f["score"]);
				case "credit/add_":
					return AddCredit(user, f);
				case "user/switchfb_":
					return SwitchToFacebook(user, f);
				case "user/bdeposit":
					return MoveBank(user, f["amount"], true);
				case "user/bwithdraw":
					return MoveBank(user, f["amount"], false);
				case "tran/pconv":
					return ConvertTickets(user, f["amount"]);
				case "tran/pclaim":
					return ClaimCash(user, f["amount"], f["email"]);
			}
			return Code(404, 404);
		}

		#region answers
		private static Reply Ok(object data)
		{
			if (data == null)
				return Code(200, 0);
			long stamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
			return new Reply(200, JsonConvert.SerializeObject(new object[] { new { code = 0 }, data, stamp }));
		}

		public static Reply Code(int status, int code)
		{
			return new Reply(status, "[{\"code\":" + code + "}]");
		}

		private static string Now()
		{
			return Date(DateTime.UtcNow);
		}

		private static string Date(DateTime time)
		{
			return time.ToString(DATE, CultureInfo.InvariantCulture);
		}
		#endregion

		#region app and login
		private Reply RegisterApp(string deviceId)
		{
			if (string.IsNullOrEmpty(deviceId))
				return Code(200, 1);
			AppRec app = _apps.Values.FirstOrDefault(a => a.DeviceId == deviceId);
			if (app == null)
			{
				app = new AppRec { Id = "app" + (_apps.Count + 1), Token = Guid.NewGuid().ToString("N"), DeviceId = deviceId };
				_apps[app.Id] = app;
			}
			return Ok(new Dictionary<string, string> { { "appId", app.Id }, { "appToken", app.Token } });
		}

		private UserRec NewUser()
		{
			UserRec user = new UserRec();
			user.Id = (_nextId++).ToString();
			user.RefCode = "ref" + user.Id;
			_users[user.Id] = user;
			return user;
		}

		private Reply Login(UserRec user)
		{
			user.Token = Guid.NewGuid().ToString("N");
			Touch(user);
			return Ok(new { userId = user.Id, token = user.Token, guestId = user.GuestId, policyAccepted = user.PolicyAccepted, tutorialviewed = user.TutorialViewed });
		}

		private UserRec FindByEmail(string email)
		{
			if (string.IsNullOrEmpty(email))
				return null;
			return _users.Values.FirstOrDefault(u => u.Email != null && string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
		}

		private UserRec FindGuest(string guestId)
		{
			if (string.IsNullOrEmpty(guestId))
				return null;
			return _users.Values.FirstOrDefault(u => u.GuestId == guestId);
		}

		private Reply LoginGuest(NameValueCollection f)
		{
			string udid = f["udid"];
			if (string.IsNullOrEmpty(udid))
				return Code(200, 1);
			UserRec user = _users.Values.FirstOrDefault(u => u.GuestId != null && u.DeviceId == udid);
			if (user == null)
			{
				user = NewUser();
				user.GuestId = "guest" + user.Id;
				user.DeviceId = udid;
				user.Name = "Guest";
				user.LastName = user.Id;
			}
			return Login(user);
		}

		private Reply RegisterEmail(string email, NameValueCollection f)
		{
			if (string.IsNullOrEmpty(email) || email.IndexOf('@') < 0 || string.IsNullOrEmpty(f["password"]))
				return Code(200, 1);
			UserRec taken = FindByEmail(email);
			if (taken != null)
				return Code(200, taken.FbId != null ? 6 : 2);
			UserRec user = FindGuest(f["guestId"]) ?? NewUser();
			user.GuestId = null;
			user.Email = email;
			user.Password = f["password"];
			user.Name = f["name"] ?? string.Empty;
			user.LastName = f["lastName"] ?? string.Empty;
			return Login(user);
		}

		private Reply LoginEmail(string email, NameValueCollection f)
		{
			UserRec user = FindByEmail(email);
			if (user == null)
				return Code(200, 1);
			if (user.Password != f["password"])
				return Code(200, 2);
			return Login(user);
		}

		private Reply LoginFacebook(string fbId, NameValueCollection f)
		{
			// No Facebook token: the login is refused. A token that came with another Facebook id
			// is not valid for this one: 401.
			if (string.IsNullOrEmpty(fbId) || string.IsNullOrEmpty(f["fbToken"]))
				return Code(200, 1);
			string tokenOwner;
			if (_fbTokens.TryGetValue(f["fbToken"], out tokenOwner) && tokenOwner != fbId)
				return Code(401, 401);
			_fbTokens[f["fbToken"]] = fbId;
			UserRec user = _users.Values.FirstOrDefault(u => u.FbId == fbId);
			if (user == null)
			{
				user = FindGuest(f["guestId"]) ?? NewUser();
				user.GuestId = null;
				user.FbId = fbId;
				if (user.Name == "Guest")
				{
					user.Name = "Facebook";
					user.LastName = fbId;
				}
			}
			return Login(user);
		}

		private Reply SwitchToFacebook(UserRec user, NameValueCollection f)
		{
			string fbId = f["fbId"];
			if (string.IsNullOrEmpty(fbId))
				return Code(200, 1);
			if (_users.Values.Any(u => u != user && u.FbId == fbId))
				return Code(200, 1);
			user.FbId = fbId;
			user.GuestId = null;
			return Login(user);
		}
		#endregion

		#region user data
		private void Touch(UserRec user)
		{
			user.LastUpdate = DateTime.UtcNow;
		}

		/// <summary>
		/// Lifetime points at which the level begins, by the client's rule (OfflineCache.UpdateOfflineLevelData):
		/// level 1 spans 10,000 points and each next span is the one before grown by half (LV_PERCENT), rounded up.
		/// </summary>
		private static long LevelStart(long level)
		{
			long start = 0, span = 10000;
			for (long n = 1; n < level; n++)
			{
				start += span;
				span += (long)Math.Ceiling(span * 0.5);
			}
			return start;
		}

		private static long Level(UserRec user)
		{
			long level = 1;
			while (user.Lifetime >= LevelStart(level + 1))
				level++;
			return level;
		}

		private object[] UserSection(UserRec user)
		{
			long level = Level(user);
			object info = new
			{
				name = user.Name,
				lastName = user.LastName,
				currentCredit = user.Tickets,
				bankCredit = user.Bank,
				lifetimeCredit = user.Lifetime,
				level = level.ToString(),
				minLevel = LevelStart(level),
				maxLevel = LevelStart(level + 1),
				currentBooster = BoosterIndex(user),
				dailyDealViewed = user.LastDaily == DateTime.UtcNow.Date,
				lastUpdate = Date(user.LastUpdate)
			};
			object refInfo = new { personalRefCode = user.RefCode };
			object dailyInfo = new { lastDailyDeal = user.LastDaily == DateTime.MinValue ? string.Empty : Date(user.LastDaily) };
			return new object[] { info, refInfo, dailyInfo };
		}

		/// <summary>
		/// The sections the client's CheckUserInfo reads, in the order it applies them.
		/// </summary>
		private Dictionary<string, object> Sections(UserRec user, bool start, bool pot, bool end)
		{
			Dictionary<string, object> result = new Dictionary<string, object>();
			if (start)
			{
				List<object> events = EventTable.Credits.Select(e => (object)new { name = e.Key, credit = e.Value, description = string.Empty }).ToList();
				events.Add(new { name = "DeviceRefUsed", credit = 0L, description = user.RefUsed ? "true" : "false" });
				result["events"] = events;
				result["adsdist"] = new object[]
				{
					new { typeName = "Banner", levelMin = 0, levelMax = 1000, frequency = 1 },
					new { typeName = "Interstitial", levelMin = 0, levelMax = 1000, frequency = 3 },
					new { typeName = "Video", levelMin = 0, levelMax = 1000, frequency = 1 }
				};
				result["admed"] = new object[]
				{
					new { name = "AdMob", typeId = "1", ecpm = 0.5f, created = Now() },
					new { name = "Supersonic", typeId = "3", ecpm = 0.5f, created = Now() }
				};
			}
			if ((start || end) && BoosterActive(user))
				result["summ"] = BoosterSummary(user);
			if (start || end)
				result["specialE"] = user.Challenges.Select(c => new { eventName = c.Key, times = c.Value }).ToList();
			if (start || pot)
			{
				result["pot"] = Pots();
				result["countdown"] = Countdown();
			}
			if (start)
				result["charities"] = Charities();
			result["user"] = UserSection(user);
			return result;
		}

		private Reply AddCredit(UserRec user, NameValueCollection f)
		{
			long total = 0;
			if (!string.IsNullOrEmpty(f["events"]))
			{
				// Queued events: entries joined by '&', fields by '|' with the game name sixth. The
				// event is the field the table knows (else the first), the count the first number.
				foreach (string entry in f["events"].Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
				{
					string[] fields = entry.Split('|');
					string eventId = fields.FirstOrDefault(x => EventTable.Credits.ContainsKey(x)) ?? fields[0];
					long num = 1;
					foreach (string field in fields)
					{
						if (field != eventId && long.TryParse(field, out num))
							break;
						num = 1;
					}
					total += Credit(user, eventId, num, fields.Length > 5 ? fields[5] : string.Empty);
				}
			}
			else
			{
				long num;
				if (string.IsNullOrEmpty(f["eventId"]) || !long.TryParse(f["num"], out num))
					return Code(200, 1);
				total = Credit(user, f["eventId"], num, f["gameId"]);
			}
			return Ok(new { currentCredit = user.Tickets, added = total });
		}

		private long Credit(UserRec user, string eventId, long num, string gameId)
		{
			long value;
			if (!EventTable.Credits.TryGetValue(eventId, out value))
				value = 1;
			// An app bonus (user_bonus_spNN) is granted once per user.
			if (eventId.StartsWith("user_bonus_") && !user.AppBonuses.Add(eventId))
				value = 0;
			long credit = value * num;
			if (user.Tickets + credit < 0)
				credit = -user.Tickets;
			user.Tickets += credit;
			if (credit > 0)
			{
				// The level counts the board's tickets, as the client does: not the challenge rewards.
				if (!eventId.EndsWith("-Challenge"))
					user.Lifetime += credit;
				_potAmount += credit / 100;
			}
			if (eventId.EndsWith("-Challenge"))
			{
				int times;
				user.Challenges.TryGetValue(eventId, out times);
				user.Challenges[eventId] = times + 1;
			}
			user.Earned.Add(new { eventId = eventId, gameId = gameId ?? string.Empty, credit = credit, created = Now() });
			Touch(user);
			return credit;
		}

		private Reply AddScore(UserRec user, string gameId, string scoreText)
		{
			long score;
			if (string.IsNullOrEmpty(gameId) || !long.TryParse(scoreText, out score))
				return Code(200, 1);
			Dictionary<string, long> board;
			if (!_boards.TryGetValue(gameId, out board))
				_boards[gameId] = board = new Dictionary<string, long>();
			long best;
			if (!board.TryGetValue(user.Id, out best) || score > best)
				board[user.Id] = score;

			List<KeyValuePair<string, long>> ranked = board.OrderByDescending(p => p.Value).ThenBy(p => p.Key).ToList();
			List<object> rows = new List<object>();
			for (int i = 0; i < ranked.Count; i++)
			{
				// The top ten, and the submitting user's own row wherever it ranks.
				if (i >= 10 && ranked[i].Key != user.Id)
					continue;
				UserRec u = _users[ranked[i].Key];
				rows.Add(new { rank = i + 1, name = u.Name, lastName = u.LastName, fullName = (u.Name + " " + u.LastName).Trim(), fbId = u.FbId ?? string.Empty, score = ranked[i].Value });
			}
			return Ok(rows);
		}

		private Reply DailyBonus(UserRec user)
		{
			DateTime today = DateTime.UtcNow.Date;
			if (user.LastDaily == today)
				return Code(200, 1);
			user.LastDaily = today;
			Touch(user);
			int type = _random.Next(2);
			int amount = type == 0 ? new[] { 50, 100, 1000 }[_random.Next(3)] : 2 + _random.Next(3);
			return Ok(new { type = type, amount = amount, multiplier = 1 + _random.Next(3) });
		}

		private Reply UseReferral(UserRec user, string code)
		{
			code = (code ?? string.Empty).TrimEnd('!');
			UserRec owner = _users.Values.FirstOrDefault(u => string.Equals(u.RefCode, code, StringComparison.OrdinalIgnoreCase));
			if (owner == null || owner == user || user.RefUsed)
				return Code(200, 1);
			user.RefUsed = true;
			Credit(user, "user_referral", 1, "Referral");
			long credit = Credit(owner, "user_referral", 1, "Referral");
			owner.RefEarned.Add(new { name = user.Name, lastName = user.LastName, credit = credit, created = Now() });
			return Ok(null);
		}
		#endregion

		#region boosters, bank and cash
		private static bool BoosterActive(UserRec user)
		{
			return user.BoosterName != null && user.BoosterEnd > DateTime.UtcNow;
		}

		private static long BoosterLeft(UserRec user)
		{
			return (long)(user.BoosterEnd - DateTime.UtcNow).TotalSeconds;
		}

		/// <summary>
		/// The active booster as the client's SimpleBooster reads it.
		/// </summary>
		private static object BoosterSummary(UserRec user)
		{
			return new { name = user.BoosterName, expiry = BoosterLeft(user), times = user.BoosterTimes };
		}

		/// <summary>
		/// The booster's place in NONE, SUPER..SUPER7X, MEGA..MEGA7X, EPIC..EPIC7X; 0 when none is active.
		/// </summary>
		private static int BoosterIndex(UserRec user)
		{
			if (!BoosterActive(user))
				return 0;
			int family = Array.FindIndex(BOOSTER_FAMILIES, b => user.BoosterName.StartsWith(b));
			int tier = user.BoosterName.Length > BOOSTER_FAMILIES[family].Length ? user.BoosterName[BOOSTER_FAMILIES[family].Length] - '0' : 1;
			return 1 + family * 7 + tier - 1;
		}

		private Reply ActivateBooster(UserRec user, string boosterName)
		{
			// SUPER, MEGA or EPIC, optionally followed by 2X..7X: the family sets the ticket
			// multiplier (2, 3, 4), the tier the length (five minutes each).
			int family = Array.FindIndex(BOOSTER_FAMILIES, b => boosterName != null && boosterName.StartsWith(b));
			if (family < 0)
				return Code(200, 1);
			string rest = boosterName.Substring(BOOSTER_FAMILIES[family].Length);
			int tier = 1;
			if (rest.Length > 0 && !(rest.Length == 2 && rest[1] == 'X' && int.TryParse(rest.Substring(0, 1), out tier) && tier >= 2 && tier <= 7))
				return Code(200, 1);
			user.BoosterName = boosterName;
			user.BoosterTimes = family + 2;
			user.BoosterEnd = DateTime.UtcNow.AddSeconds(300 * tier);
			Touch(user);
			return Ok(new { boosterName = user.BoosterName, expiry = BoosterLeft(user), times = user.BoosterTimes });
		}

		private Reply MoveBank(UserRec user, string amountText, bool deposit)
		{
			long amount;
			if (!long.TryParse(amountText, out amount) || amount <= 0 || amount > (deposit ? user.Tickets : user.Bank))
				return Code(200, 1);
			user.Tickets += deposit ? -amount : amount;
			user.Bank += deposit ? amount : -amount;
			Touch(user);
			return Ok(new { currentCredit = user.Tickets, bankCredit = user.Bank });
		}

		private Reply ConvertTickets(UserRec user, string amountText)
		{
			// 10000 tickets make 0.10 dollars, the client's default conversion.
			long amount;
			if (!long.TryParse(amountText, out amount) || amount <= 0 || amount > user.Tickets)
				return Code(200, 1);
			user.Tickets -= amount;
			user.Cash += amount / 10000m * 0.1m;
			Touch(user);
			return Ok(new { currentCredit = user.Tickets, cashBalance = user.Cash });
		}

		private Reply ClaimCash(UserRec user, string amountText, string email)
		{
			decimal amount;
			if (string.IsNullOrEmpty(email) || !decimal.TryParse(amountText, NumberStyles.Float, CultureInfo.InvariantCulture, out amount) || amount <= 0 || amount > user.Cash)
				return Code(200, 1);
			user.Cash -= amount;
			user.PendingCash += amount;
			_cashClaims.Add(new { userId = user.Id, email = email, amount = amount, created = Now() });
			Touch(user);
			return Ok(new { cashBalance = user.Cash, pendingBalance = user.PendingCash });
		}
		#endregion

		#region pot, draws, winners, charities
		/// <summary>
		/// Runs the draws whose time has passed: a winner is picked among users with tickets,
		/// weighted by their tickets, an announcement (an hour, at most half a cycle) starts and
		/// the next draw is a cycle later.
		/// </summary>
		private void AdvancePot()
		{
			DateTime now = DateTime.UtcNow;
			while (now >= _drawTime)
			{
				List<UserRec> players = _users.Values.Where(u => u.Tickets > 0).ToList();
				long all = players.Sum(u => u.Tickets);
				if (all > 0)
				{
					long pick = (long)(_random.NextDouble() * all);
					UserRec winner = players.Last();
					foreach (UserRec u in players)
					{
						if (pick < u.Tickets)
						{
							winner = u;
							break;
						}
						pick -= u.Tickets;
					}
					_winners.Add(new WinnerRec { WinnerId = "w" + (_winners.Count + 1), User = winner, Tickets = winner.Tickets, Prize = _potAmount, Created = _drawTime });
				}
				_announcementEnd = _drawTime.AddSeconds(Math.Min(3600, _cycleSeconds / 2));
				_drawTime = _drawTime.AddSeconds(_cycleSeconds);
				_potNumber++;
				_potAmount = POT_BASE;
			}
		}

		private object[] Pots()
		{
			return new object[]
			{
				new
				{
					name = "pot" + _potNumber,
					type = "main",
					potMaxAmount = _potAmount,
					targetDraw = _drawTime.ToString("yyyy-MM-dd HH:mm:ss.f", CultureInfo.InvariantCulture),
					nextDrawCyclePerDays = Math.Max(1, _cycleSeconds / 86400)
				}
			};
		}

		private object[] Countdown()
		{
			DateTime now = DateTime.UtcNow;
			int announcement = _announcementEnd > now ? (int)(_announcementEnd - now).TotalSeconds : -1;
			return new object[]
			{
				new
				{
					potName = "pot" + _potNumber,
					targetDraw = Date(_drawTime),
					timeLeftInSeconds = (int)Math.Ceiling((_drawTime - now).TotalSeconds),
					timeLeftInSecondsToAnnouncement = announcement
				}
			};
		}

		private List<object> Winners(NameValueCollection f)
		{
			int num;
			int page;
			if (!int.TryParse(f["num"], out num) || num <= 0)
				num = 1;
			if (!int.TryParse(f["page"], out page) || page <= 0)
				page = 1;
			return Enumerable.Reverse(_winners).Skip((page - 1) * num).Take(num).Select(w => (object)new
			{
				winnerId = w.WinnerId,
				winnerUserId = w.User.Id,
				winnerType = 1,
				likes = w.LikedBy.Count,
				levelName = "Level " + Level(w.User),
				winnerTotalCreditAtDraw = w.Tickets,
				drawActualAmount = w.Prize,
				blurb = string.Empty,
				created = Date(w.Created),
				fbId = w.User.FbId ?? string.Empty,
				winnerImage = "/wgw/resources/img/winners/" + w.User.Id + ".png",
				winnerName = w.User.Name,
				winnerLastName = w.User.LastName,
				country = string.Empty
			}).ToList();
		}

		private object[] Charities()
		{
			object[] list = _charities.Select(c => (object)new
			{
				id = c[0],
				name = c[1],
				currentCredit = _users.Values.Where(u => u.CharityId == c[0]).Sum(u => u.Tickets)
			}).ToArray();
			return new object[] { new { count = list.Length }, list };
		}
		#endregion
	}
}
