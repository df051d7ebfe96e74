// Stand-in for the game's server, which is not part of this repository. A plain HTTP server
// (HttpListener) on 127.0.0.1: each request is a POST whose form field "c" holds the request
// dictionary as JSON, encrypted with EncryptLibrary (see src/NetworkManager.cs). The state is kept
// in memory, seeded from one small data file (seed.json), and each reply is computed from the
// request and written as the JSON the game's callback reads. Receipt verification always refuses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Threading;

namespace GameServer
{
	public class Server
	{
		const int MaxToken = 5;					// tokens refill up to this
		const int TokenSeconds = 600;			// one token back every 10 minutes
		const int MaxFriend = 50;
		const int ListLimit = 50;

		// Same XP thresholds as MazeUtil.gradeInt: the grade is the index of the first one above.
		static readonly int[] gradeInt = new int[] { 1050, 1763, 3676, 6791, 11106, 16621, 23338, 31255, 40373, 50692, 62212, 74932, 88853, 103975, 120298, 137821, 156545, 176470, 197596, 219922, 243450, 268178, 294106, 321236, 349566, 379097, 409829, 441761, 474895, 509229, 544763, 8639606, 13583400, 21600000, 33000000, 49782450 };

		static readonly JsonSerializerOptions jsonOptions = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

		class Player
		{
			public string Uid;
			public string Nickname;
			public int Token;
			public DateTime TokenTime;
			public int Joule;
			public int TotalJoule;
			public int MapSlotCnt;
			public Dictionary<int, int> Slots = new Dictionary<int, int>();		// slotNum -> map seq
			public List<string> Friends = new List<string>();
			public List<int> Recent = new List<int>();							// most recent first
			public SortedDictionary<int, int> SingleRecords = new SortedDictionary<int, int>();	// stage -> best ms
			public int TotalMyMapCnt;
			public int MapClearCnt;
			public int FriendCnt;
			public int TutoNum;
		}

		class MapData
		{
			public int Seq;
			public string OwnerUid;
			public string Maker;
			public string Name;
			public int Level;
			public string Code;
			public DateTime MakeDate;
			public int PlayCnt;
			public int ClearCnt;
			public int Cost;
			public Dictionary<string, int> Records = new Dictionary<string, int>();	// nickname -> best ms
		}

		readonly object sync = new object();
		readonly List<string> stages = new List<string>();
		string tutorial;
		readonly Dictionary<string, Player> players = new Dictionary<string, Player>();
		readonly Dictionary<int, MapData> maps = new Dictionary<int, MapData>();
		int nextSeq = 1;
		int nextGuest = 1;
		int newToken = 5, newJoule = 1000, newTotalJoule = 1000, newSlotCnt = 3;

		HttpListener listener;
		Thread loopThread;

		public string Url { get; private set; }

		public Server(string dataFile)
		{
			Load(dataFile);
		}

		/// <summary>A free TCP port on 127.0.0.1.</summary>
		public static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint) l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Start(int port)
		{
			Url = "http://127.0.0.1:" + port;
			listener = new HttpListener();
			listener.Prefixes.Add(Url + "/");
			listener.Start();
			loopThread = new Thread(Loop) { IsBackground = true, Name = "GameServer" };
			loopThread.Start();
		}

		public void Stop()
		{
			if (listener == null) {
				return;
			}
			try {
				listener.Stop();
				listener.Close();
			} catch (Exception) {
			}
			listener = null;
		}

		void Loop()
		{
			HttpListener l = listener;
			while (l != null && l.IsListening) {
				HttpListenerContext ctx;
				try {
					ctx = l.GetContext();
				} catch (Exception) {
					break;
				}
				ThreadPool.QueueUserWorkItem(_ => Handle(ctx));
			}
		}

		void Handle(HttpListenerContext ctx)
		{
			int status = 200;
			string reply;
			try {
				string path = "/" + ctx.Request.Url.AbsolutePath.Trim('/');	// "http://host:port/" + "/login" also works
				if (ctx.Request.HttpMethod != "POST") {
					reply = "{\"server\":\"game server stand-in\"}";
				} else {
					string body;
					using (StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8)) {
						body = reader.ReadToEnd();
					}
					Dictionary<string, string> req = ParseRequest(body);
					lock (sync) {
						reply = Dispatch(path, req);
					}
					if (reply == null) {
						status = 404;
						reply = "{\"error\":\"unknown path\"}";
					}
				}
			} catch (Exception e) {
				status = 400;
				reply = JsonSerializer.Serialize(new Dictionary<string, string> { { "error", e.Message } });
			}
			try {
				byte[] data = Encoding.UTF8.GetBytes(reply);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = data.Length;
				ctx.Response.OutputStream.Write(data, 0, data.Length);
				ctx.Response.OutputStream.Close();
			} catch (Exception) {
			}
		}

		/// <summary>
		/// Form body (application/x-www-form-urlencoded) -> field "c" -> decrypt -> JSON dictionary.
		/// </summary>
		static Dictionary<string, string> ParseRequest(string body)
		{
			string c = null;
			foreach (string pair in body.Split('&')) {
				int eq = pair.IndexOf('=');
				if (eq < 0) {
					continue;
				}
				if (WebUtility.UrlDecode(pair.Substring(0, eq)) == "c") {
					c = WebUtility.UrlDecode(pair.Substring(eq + 1));
				}
			}
			if (c == null) {
				throw new InvalidDataException("form field c missing");
			}
			// Base64 has no spaces: a '+' sent unescaped came back as a space.
			string json = EncryptLibrary.Encrypt.DecryptText(c.Replace(' ', '+'));
			Dictionary<string, string> req = new Dictionary<string, string>();
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
					req[p.Name] = p.Value.ValueKind == JsonValueKind.String ? p.Value.GetString() : p.Value.GetRawText();
				}
			}
			return req;
		}

		string Dispatch(string path, Dictionary<string, string> req)
		{
			Player p = GetPlayer(Get(req, "uid"));
			JsonObject r;
			switch (path) {
			case "/login": r = Login(p); break;
			case "/tokenInfo": r = TokenInfo(p); break;
			case "/singleRecord": r = SingleRecord(p, req); break;
			case "/userMapRecord": r = UserMapRecord(p, req); break;
			case "/mapUpload": r = MapUpload(p, req); break;
			case "/mapNameUpdate": r = MapNameUpdate(p, req); break;
			case "/customPlay": r = CustomPlay(p, req); break;
			case "/mapRankList":
			case "/mapRankInfo": r = MapRank(p, req); break;
			case "/tabList": r = TabList(p, Get(req, "type")); break;
			case "/friendMapList": r = FriendMapList(Get(req, "nickname")); break;
			case "/friendSearch": r = FriendSearch(p, Get(req, "nickname")); break;
			case "/friendAdd": r = FriendAdd(p, Get(req, "nickname")); break;
			case "/friendDelete": r = FriendDelete(p, Get(req, "nickname")); break;
			case "/getVerify": r = new JsonObject { ["rst"] = "Wrong" }; break;	// never grants a purchase
			case "/tutorialClear": r = TutorialClear(p, Get(req, "kind")); break;
			default: return null;
			}
			return r.ToJsonString(jsonOptions);
		}

		static string Get(Dictionary<string, string> req, string key)
		{
			string v;
			return req.TryGetValue(key, out v) && v != null ? v : string.Empty;
		}

		static int GetInt(Dictionary<string, string> req, string key, int def)
		{
			int v;
			return int.TryParse(Get(req, key), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		/*********************** players ***********************/

		Player GetPlayer(string uid)
		{
			if (string.IsNullOrEmpty(uid)) {
				uid = "unknown-device";
			}
			Player p;
			if (!players.TryGetValue(uid, out p)) {
				string nick;
				do {
					nick = "Player" + nextGuest++;
				} while (FindByNickname(nick) != null);
				p = new Player {
					Uid = uid, Nickname = nick, Token = newToken, TokenTime = DateTime.UtcNow,
					Joule = newJoule, TotalJoule = newTotalJoule, MapSlotCnt = newSlotCnt
				};
				players[uid] = p;
			}
			RefillToken(p);
			return p;
		}

		Player FindByNickname(string nickname)
		{
			foreach (Player p in players.Values) {
				if (string.Equals(p.Nickname, nickname, StringComparison.OrdinalIgnoreCase)) {
					return p;
				}
			}
			return null;
		}

		static void RefillToken(Player p)
		{
			DateTime now = DateTime.UtcNow;
			if (p.Token >= MaxToken) {
				p.TokenTime = now;
				return;
			}
			int add = (int) ((now - p.TokenTime).TotalSeconds / TokenSeconds);
			if (add > 0) {
				p.Token = Math.Min(MaxToken, p.Token + add);
				p.TokenTime = p.Token >= MaxToken ? now : p.TokenTime.AddSeconds(add * TokenSeconds);
			}
		}

		static string Grade(int xp)
		{
			for (int i = 0; i < gradeInt.Length; i++) {
				if (xp < gradeInt[i]) {
					return i.ToString();
				}
			}
			return gradeInt.Length.ToString();
		}

		static string Seconds(int ms)
		{
			return (ms / 1000.0).ToString("0.000", CultureInfo.InvariantCulture);
		}

		/*********************** login / tokens ***********************/

		JsonObject Login(Player p)
		{
			JsonArray single = new JsonArray();
			foreach (string s in stages) {
				single.Add(s);
			}
			JsonArray record = new JsonArray();
			foreach (KeyValuePair<int, int> kv in p.SingleRecords) {
				record.Add(new JsonObject { ["stageNum"] = kv.Key.ToString(), ["recordTime"] = Seconds(kv.Value) });
			}
			JsonArray slot = new JsonArray();
			int myMapCnt = 0;
			for (int i = 1; i <= p.MapSlotCnt; i++) {
				int seq;
				MapData m;
				if (p.Slots.TryGetValue(i, out seq) && maps.TryGetValue(seq, out m)) {
					myMapCnt++;
					slot.Add(new JsonObject { ["slotNum"] = i.ToString(), ["mapSeq"] = seq.ToString(), ["mapLevel"] = m.Level.ToString(), ["mapName"] = m.Name });
				} else {
					slot.Add(new JsonObject { ["slotNum"] = i.ToString(), ["mapSeq"] = "", ["mapLevel"] = "", ["mapName"] = "" });
				}
			}
			return new JsonObject {
				["rst"] = "Y",
				["nickname"] = p.Nickname,
				["single"] = single,
				["tutorial"] = tutorial,
				["record"] = record,
				["slot"] = slot,
				["token"] = p.Token,
				["joule"] = p.Joule,
				["totalJoule"] = p.TotalJoule,
				["mapSlotCnt"] = p.MapSlotCnt,
				["myMapCnt"] = myMapCnt,
				["totalMyMapCnt"] = p.TotalMyMapCnt,
				["mapClearCnt"] = p.MapClearCnt,
				["friendCnt"] = p.FriendCnt,
				["tutoNum"] = p.TutoNum,
				["review"] = 0,
				["purchase"] = "N"
			};
		}

		JsonObject TokenInfo(Player p)
		{
			int remain = p.Token >= MaxToken ? 0 : Math.Max(0, TokenSeconds - (int) (DateTime.UtcNow - p.TokenTime).TotalSeconds);
			return new JsonObject { ["rst"] = "Y", ["tokenCnt"] = p.Token, ["remain"] = remain };
		}

		JsonObject TutorialClear(Player p, string kind)
		{
			if (kind == "single" && p.TutoNum < 1) {
				p.TutoNum = 1;
			} else if (kind == "make" && p.TutoNum < 2) {
				p.TutoNum = 2;
			}
			return new JsonObject { ["rst"] = "Y", ["tutoNum"] = p.TutoNum };
		}

		/*********************** records ***********************/

		// Same bounds as MazeUtil.CalcStarCount.
		static int StarCount(int level, float sec)
		{
			float three = level <= 2 ? 35f : level == 3 ? 40f : 50f;
			float two = level <= 2 ? 40f : level == 3 ? 50f : 60f;
			return sec < three ? 3 : sec < two ? 2 : 1;
		}

		JsonObject SingleRecord(Player p, Dictionary<string, string> req)
		{
			int stage = GetInt(req, "stageNum", 0);
			int ms = GetInt(req, "time", -1);
			int cleared = p.SingleRecords.Count == 0 ? 0 : p.SingleRecords.Keys.Max();
			// Only a known stage, and at most the one after the last cleared.
			if (stage < 1 || stage > stages.Count || stage > cleared + 1 || ms < 0) {
				return new JsonObject { ["rst"] = "N", ["reward"] = 0 };
			}
			int best;
			if (!p.SingleRecords.TryGetValue(stage, out best) || ms < best) {
				p.SingleRecords[stage] = ms;
			}
			int level = (stage - 1) / 100 + 1;
			int reward = StarCount(level, ms / 1000f) * 50;
			p.Joule += reward;
			p.TotalJoule += reward;
			return new JsonObject { ["rst"] = "Y", ["reward"] = reward };
		}

		JsonObject UserMapRecord(Player p, Dictionary<string, string> req)
		{
			MapData m;
			int ms = GetInt(req, "time", -1);
			if (!maps.TryGetValue(GetInt(req, "seq", -1), out m) || Get(req, "clear") != "Y" || ms < 0) {
				return new JsonObject { ["rst"] = "", ["reward"] = 0 };	// fail, or unknown map
			}
			m.ClearCnt++;
			p.MapClearCnt++;
			// "G": the best time of the map so far.
			bool top = m.Records.Count == 0 || ms < m.Records.Values.Min();
			int best;
			if (!m.Records.TryGetValue(p.Nickname, out best) || ms < best) {
				m.Records[p.Nickname] = ms;
			}
			int reward = m.Level * 100 + (top ? 100 : 0);
			p.Joule += reward;
			p.TotalJoule += reward;
			return new JsonObject { ["rst"] = top ? "G" : "Y", ["reward"] = reward };
		}

		/*********************** maps ***********************/

		static int SizeOfLevel(int level)
		{
			switch (level) {
			case 1: return 19;
			case 2: return 25;
			case 3: return 31;
			case 4: return 39;
			}
			return 0;
		}

		// Same values as MazeUtil.CharToJ, summed over the map string.
		static int MapCost(string code)
		{
			int cost = 0;
			foreach (char c in code) {
				switch (c) {
				case 'a': cost += 1; break;
				case 'b': cost += 100; break;
				case '1': cost += 5; break;
				case 'A': cost += 300; break;
				case 'B': cost += 30; break;
				case 'C': cost += 50; break;
				case 'D': cost += 100; break;
				case 'E': cost += 10; break;
				}
			}
			return cost;
		}

		static int CellCount(string code)
		{
			int n = 0;
			foreach (char c in code) {
				if (c < 'A' || c > 'Z') {
					n++;
				}
			}
			return n;
		}

		MapData AddMap(Player owner, string name, int level, string code, DateTime makeDate)
		{
			MapData m = new MapData {
				Seq = nextSeq++, OwnerUid = owner.Uid, Maker = owner.Nickname, Name = name, Level = level,
				Code = code, MakeDate = makeDate, Cost = MapCost(code)
			};
			maps[m.Seq] = m;
			return m;
		}

		JsonObject MapUpload(Player p, Dictionary<string, string> req)
		{
			string name = Get(req, "name");
			int level = GetInt(req, "level", 0);
			string code = Get(req, "map");
			int slotNum = GetInt(req, "slotNum", 0);
			int size = SizeOfLevel(level);
			if (name.Length == 0 || size == 0 || CellCount(code) != size * size || slotNum < 1 || slotNum > p.MapSlotCnt) {
				return new JsonObject { ["succes"] = "N", ["mapSeq"] = 0, ["costJoule"] = 0 };
			}
			int cost = MapCost(code);
			if (cost > p.Joule) {
				return new JsonObject { ["succes"] = "J", ["mapSeq"] = 0, ["costJoule"] = cost };
			}
			// The map in that slot (if any) is replaced.
			int oldSeq;
			if (p.Slots.TryGetValue(slotNum, out oldSeq)) {
				maps.Remove(oldSeq);
			}
			MapData m = AddMap(p, name, level, code, DateTime.Now);
			int ms = GetInt(req, "time", -1);
			if (ms >= 0) {
				m.Records[p.Nickname] = ms;	// the maker's test clear
			}
			p.Slots[slotNum] = m.Seq;
			p.Joule -= cost;
			p.TotalMyMapCnt++;
			return new JsonObject { ["succes"] = "Y", ["mapSeq"] = m.Seq, ["costJoule"] = cost };
		}

		JsonObject MapNameUpdate(Player p, Dictionary<string, string> req)
		{
			string seqStr = Get(req, "seq");
			string name = Get(req, "name");
			MapData m;
			if (maps.TryGetValue(GetInt(req, "seq", -1), out m) && m.OwnerUid == p.Uid && name.Length > 0) {
				m.Name = name;
				return new JsonObject { ["rst"] = name, ["seq"] = seqStr };
			}
			return new JsonObject { ["rst"] = "", ["seq"] = seqStr };
		}

		JsonObject CustomPlay(Player p, Dictionary<string, string> req)
		{
			MapData m;
			if (!maps.TryGetValue(GetInt(req, "seq", -1), out m)) {
				return new JsonObject { ["token"] = "", ["map_code"] = "", ["tokenCnt"] = p.Token };
			}
			if (Get(req, "use") == "y") {
				if (p.Token <= 0) {
					return new JsonObject { ["token"] = "N", ["map_code"] = "", ["tokenCnt"] = 0 };
				}
				if (p.Token >= MaxToken) {
					p.TokenTime = DateTime.UtcNow;
				}
				p.Token--;
				m.PlayCnt++;
				p.Recent.Remove(m.Seq);
				p.Recent.Insert(0, m.Seq);
				if (p.Recent.Count > ListLimit) {
					p.Recent.RemoveAt(p.Recent.Count - 1);
				}
			} else if (m.OwnerUid != p.Uid) {
				// Without a token only the maker gets the map (to edit it).
				return new JsonObject { ["token"] = "N", ["map_code"] = "", ["tokenCnt"] = p.Token };
			}
			return new JsonObject { ["token"] = "Y", ["map_code"] = m.Code, ["tokenCnt"] = p.Token };
		}

		JsonObject MapRank(Player p, Dictionary<string, string> req)
		{
			MapData m;
			if (!maps.TryGetValue(GetInt(req, "seq", -1), out m)) {
				return new JsonObject { ["info"] = "", ["my"] = "", ["all"] = "" };
			}
			Player maker;
			players.TryGetValue(m.OwnerUid, out maker);
			JsonArray info = new JsonArray {
				new JsonObject {
					["play_cnt"] = m.PlayCnt,
					["clear_cnt"] = m.ClearCnt,
					["grade"] = Grade(maker != null ? maker.TotalJoule : 0),
					["make_date"] = m.MakeDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
					["total_joule"] = m.Cost
				}
			};
			List<KeyValuePair<string, int>> ranking = m.Records.OrderBy(kv => kv.Value).ThenBy(kv => kv.Key, StringComparer.Ordinal).ToList();
			JsonArray all = new JsonArray();
			JsonObject my = new JsonObject { ["time"] = null, ["rank"] = "" };
			for (int i = 0; i < ranking.Count; i++) {
				if (i < ListLimit) {
					all.Add(new JsonObject { ["nickname"] = ranking[i].Key, ["time"] = ranking[i].Value.ToString(), ["rank"] = i + 1 });
				}
				if (ranking[i].Key == p.Nickname) {
					my = new JsonObject { ["time"] = ranking[i].Value.ToString(), ["rank"] = i + 1 };
				}
			}
			return new JsonObject {
				["info"] = info,
				["my"] = new JsonArray { my },
				["all"] = all.Count > 0 ? (JsonNode) all : ""
			};
		}

		/*********************** tabs ***********************/

		static JsonObject MapItem(MapData m)
		{
			return new JsonObject { ["seq"] = m.Seq, ["nickname"] = m.Maker, ["map_name"] = m.Name, ["map_level"] = m.Level.ToString() };
		}

		static JsonObject ListReply(string type, IEnumerable<MapData> list)
		{
			JsonArray arr = new JsonArray();
			foreach (MapData m in list.Take(ListLimit)) {
				arr.Add(MapItem(m));
			}
			return new JsonObject { ["type"] = type, ["list"] = arr };
		}

		static double ClearRate(MapData m)
		{
			return m.PlayCnt == 0 ? 1.0 : (double) m.ClearCnt / m.PlayCnt;
		}

		JsonObject TabList(Player p, string type)
		{
			IEnumerable<MapData> all = maps.Values;
			switch (type) {
			case "n":
				return ListReply(type, all.OrderByDescending(m => m.Seq));
			case "p":
				return ListReply(type, all.OrderByDescending(m => m.PlayCnt).ThenByDescending(m => m.Seq));
			case "d":
				return ListReply(type, all.OrderBy(ClearRate).ThenByDescending(m => m.PlayCnt).ThenByDescending(m => m.Seq));
			case "r":
				return ListReply(type, p.Recent.Where(s => maps.ContainsKey(s)).Select(s => maps[s]));
			case "f":
				JsonArray arr = new JsonArray();
				foreach (string nick in p.Friends) {
					arr.Add(new JsonObject { ["nickname"] = nick, ["cnt"] = MapCountOf(nick) });
				}
				return new JsonObject { ["type"] = "f", ["list"] = arr };
			}
			return new JsonObject { ["type"] = type, ["list"] = new JsonArray() };
		}

		int MapCountOf(string nickname)
		{
			return maps.Values.Count(m => m.Maker == nickname);
		}

		JsonObject FriendMapList(string nickname)
		{
			Player f = FindByNickname(nickname);
			string nick = f != null ? f.Nickname : nickname;
			return ListReply("fm", maps.Values.Where(m => m.Maker == nick).OrderByDescending(m => m.Seq));
		}

		/*********************** friends ***********************/

		JsonObject FriendSearch(Player p, string nickname)
		{
			Player f = FindByNickname(nickname);
			if (f == null || f == p) {
				return new JsonObject { ["rst"] = "", ["nickname"] = nickname, ["cnt"] = 0 };
			}
			string rst = p.Friends.Contains(f.Nickname) ? "Y" : "N";
			return new JsonObject { ["rst"] = rst, ["nickname"] = f.Nickname, ["cnt"] = MapCountOf(f.Nickname) };
		}

		JsonObject FriendAdd(Player p, string nickname)
		{
			Player f = FindByNickname(nickname);
			if (f == null || f == p || p.Friends.Contains(f.Nickname)) {
				return new JsonObject { ["rst"] = "N", ["nickname"] = nickname, ["cnt"] = 0 };
			}
			if (p.Friends.Count >= MaxFriend) {
				return new JsonObject { ["rst"] = "C", ["nickname"] = f.Nickname, ["cnt"] = 0 };
			}
			p.Friends.Add(f.Nickname);
			p.FriendCnt++;
			return new JsonObject { ["rst"] = "Y", ["nickname"] = f.Nickname, ["cnt"] = MapCountOf(f.Nickname) };
		}

		JsonObject FriendDelete(Player p, string nickname)
		{
			string nick = p.Friends.FirstOrDefault(n => string.Equals(n, nickname, StringComparison.OrdinalIgnoreCase));
			if (nick == null) {
				return new JsonObject { ["rst"] = "N", ["nickname"] = nickname };
			}
			p.Friends.Remove(nick);
			return new JsonObject { ["rst"] = "Y", ["nickname"] = nick };
		}

		/*********************** seed ***********************/

		void Load(string dataFile)
		{
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(dataFile))) {
				JsonElement root = doc.RootElement;
				JsonElement np;
				if (root.TryGetProperty("newPlayer", out np)) {
					newToken = np.GetProperty("token").GetInt32();
					newJoule = np.GetProperty("joule").GetInt32();
					newTotalJoule = np.GetProperty("totalJoule").GetInt32();
					newSlotCnt = np.GetProperty("mapSlotCnt").GetInt32();
				}
				tutorial = root.GetProperty("tutorial").GetString();
				foreach (JsonElement s in root.GetProperty("stages").EnumerateArray()) {
					stages.Add(s.GetString());
				}
				foreach (JsonElement pe in root.GetProperty("players").EnumerateArray()) {
					Player p = new Player {
						Uid = pe.GetProperty("uid").GetString(),
						Nickname = pe.GetProperty("nickname").GetString(),
						Token = MaxToken, TokenTime = DateTime.UtcNow,
						Joule = pe.GetProperty("joule").GetInt32(),
						TotalJoule = pe.GetProperty("totalJoule").GetInt32()
					};
					foreach (JsonElement f in pe.GetProperty("friends").EnumerateArray()) {
						p.Friends.Add(f.GetString());
					}
					JsonElement single;
					if (pe.TryGetProperty("single", out single)) {
						foreach (JsonProperty rec in single.EnumerateObject()) {
							p.SingleRecords[int.Parse(rec.Name)] = rec.Value.GetInt32();
						}
					}
					players[p.Uid] = p;
					int slot = 0;
					foreach (JsonElement mapElement in pe.GetProperty("maps").EnumerateArray()) {
						MapData m = AddMap(p, mapElement.GetProperty("name").GetString(), mapElement.GetProperty("level").GetInt32(),
							mapElement.GetProperty("map").GetString(),
							DateTime.ParseExact(mapElement.GetProperty("makeDate").GetString(), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
						m.PlayCnt = mapElement.GetProperty("playCnt").GetInt32();
						m.ClearCnt = mapElement.GetProperty("clearCnt").GetInt32();
						foreach (JsonProperty rec in mapElement.GetProperty("records").EnumerateObject()) {
							m.Records[rec.Name] = rec.Value.GetInt32();
						}
						p.Slots[++slot] = m.Seq;
					}
					p.TotalMyMapCnt = slot;
					p.MapSlotCnt = Math.Max(newSlotCnt, slot);
					p.TutoNum = 2;
				}
			}
		}
	}
}
