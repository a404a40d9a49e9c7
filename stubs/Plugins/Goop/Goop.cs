// Stands in for the game backend's client library and, since the real backend cannot be had, for
// the backend service too, run in process. Each call is answered on a later engine frame, as a
// network call would be, by a hidden behaviour. The service keeps players, blobs, ghost ranks and
// title settings in goop-service.json under Application.persistentDataPath (so a later run finds
// them); sessions and received events live in memory. A leaderboard id naming "score" ranks the
// ghost_rank "score" field high-first; any other id ranks the "time" field low-first.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public class Goop {
	public delegate void ResponseDelegate(Hashtable result);
	public delegate void EventResponseDelegate(bool success);
	public delegate void SessionDelegate(string session_id);

	// Host side: makes the service unreachable (calls answer null / false).
	public static bool Offline;
	// Host side: every event the service accepted, in order.
	public static readonly List<(string event_id, string player_id, Hashtable payload)> Events = new List<(string, string, Hashtable)>();

	class Call {
		public Goop owner;
		public int frame;
		public bool session;
		public Action<bool> answer;
	}

	class Ticker : MonoBehaviour {
		void Update() { Goop.tick(); }
	}

	static readonly List<Call> pending = new List<Call>();
	static readonly List<Goop> clients = new List<Goop>();
	static readonly Dictionary<string, string> sessions = new Dictionary<string, string>();
	static Ticker ticker;
	static string data_path;
	static Hashtable data;

	readonly string m_endpoint;

	// The keys and version identify the app to a real backend; this service takes any app.
	public Goop(string endpoint, string app_key, string private_app_key, string app_version) {
		m_endpoint = endpoint;
		clients.Add(this);
	}

	public bool busy { get { ensure_ticker(); return pending.Exists(c => c.owner == this); } }
	public bool refreshing_session { get { ensure_ticker(); return pending.Exists(c => c.owner == this && c.session); } }
	public bool has_session { get { return session_id != null; } }
	public string environment { get { return m_endpoint; } }
	public string session_id { get; private set; }
	public string player_id { get; private set; }
	public string player_platform_uid { get; private set; }

	public void create_session(string sku_id, string platform_uid, SessionDelegate on_done) {
		call(true, ok => {
			end_session();
			if (ok) {
				Hashtable player = find(players, "player_platform_uid", platform_uid);
				if (player == null) {
					player = new Hashtable { { "player_id", new_id() }, { "player_platform_uid", platform_uid } };
					players.Add(player);
					save();
				}
				session_id = new_id();
				player_id = (string)player["player_id"];
				player_platform_uid = platform_uid;
				sessions[session_id] = player_id;
			}
			if (on_done != null) {
				on_done(session_id);
			}
		});
	}

	// The session ends here at once; with notify_service the service forgets it too.
	public void close_session(bool notify_service) {
		if (notify_service && session_id != null && reachable) {
			sessions.Remove(session_id);
		}
		end_session();
	}

	// A session the service no longer knows ends.
	public void ping_session() {
		string sid = session_id;
		if (sid == null) {
			return;
		}
		call(false, ok => {
			if (ok && session_id == sid && !sessions.ContainsKey(sid)) {
				end_session();
			}
		});
	}

	// Needs a session: the service credits the event to the session's player.
	public void send_event(string event_id, Hashtable payload, EventResponseDelegate event_delegate = null) {
		string sid = session_id;
		Hashtable sent = (Hashtable)HTTP.JsonSerializer.Decode(HTTP.JsonSerializer.Encode(payload));
		call(false, ok => {
			string pid = null;
			ok = ok && sid != null && sessions.TryGetValue(sid, out pid);
			if (ok) {
				receive_event(event_id, pid, sent);
			}
			if (event_delegate != null) {
				event_delegate(ok);
			}
		});
	}

	public void get_blob(ResponseDelegate response, string blob_id, bool skip_blob_data = false) {
		answer(response, () => {
			Hashtable b = find(blobs, "blob_id", blob_id);
			if (b == null) {
				return not_found();
			}
			Hashtable blob = new Hashtable { { "blob_id", blob_id }, { "blob_name", b["blob_name"] }, { "blob_description", b["blob_description"] } };
			if (!skip_blob_data) {
				blob["blob_data"] = b["blob_data"];
			}
			return new Hashtable { { "Success", true }, { "Blob", blob } };
		});
	}

	// The pattern matches a whole blob index, '*' standing for any text. Matches are ordered by that
	// index's order value (numbers as numbers); blob_page_begin is the blob id the page starts at.
	public void get_blobs_matching(ResponseDelegate response, string blob_pattern, int count, string blob_page_begin = null, bool reverse_order = false) {
		answer(response, () => {
			Regex re = new Regex("^" + Regex.Escape(blob_pattern).Replace("\\*", ".*") + "$");
			List<(Hashtable blob, string order)> found = new List<(Hashtable, string)>();
			foreach (Hashtable b in blobs) {
				foreach (Hashtable ix in (ArrayList)b["blob_indexes"]) {
					string index = ix["index"] as string;
					if (!string.IsNullOrEmpty(index) && re.IsMatch(index)) {
						found.Add((b, ix["order_by"] as string ?? string.Empty));
						break;
					}
				}
			}
			List<Hashtable> sorted = found.OrderBy(f => f.order, Comparer<string>.Create(compare_order)).Select(f => f.blob).ToList();
			if (reverse_order) {
				sorted.Reverse();
			}
			int start = blob_page_begin == null ? 0 : sorted.FindIndex(b => (string)b["blob_id"] == blob_page_begin);
			ArrayList page = new ArrayList();
			for (int i = start < 0 ? sorted.Count : start; i < sorted.Count && page.Count < count; i++) {
				page.Add(new Hashtable { { "blob_id", sorted[i]["blob_id"] }, { "blob_name", sorted[i]["blob_name"] } });
			}
			return new Hashtable { { "Success", true }, { "Blobs", page } };
		});
	}

	// Entries are [rank, player id, value]; index is the 0-based position of the first one.
	public void get_leaderboard_page(ResponseDelegate response, string leaderboard_id, string track_id, int index, int count) {
		answer(response, () => {
			string field = leaderboard_id.Contains("score") ? "score" : "time";
			ArrayList rows = ranks[track_id] as ArrayList ?? new ArrayList();
			List<Hashtable> ranked = rows.Cast<Hashtable>().Where(r => r.ContainsKey(field))
				.OrderBy(r => field == "score" ? -(long)r[field] : (long)r[field]).ToList();
			ArrayList entries = new ArrayList();
			for (int i = Math.Max(index, 0); i < ranked.Count && entries.Count < count; i++) {
				entries.Add(new ArrayList { (long)(i + 1), ranked[i]["player_id"], ranked[i][field] });
			}
			return new Hashtable { { "Success", true }, { "count-received", (long)entries.Count }, { "entries", entries } };
		});
	}

	// fields: comma-separated record fields to return.
	public void get_player_record(ResponseDelegate response, string player_id, string fields) {
		answer(response, () => {
			Hashtable p = find(players, "player_id", player_id);
			if (p == null) {
				return not_found();
			}
			Hashtable record = new Hashtable { { "player_id", player_id } };
			foreach (string f in fields.Split(',').Select(s => s.Trim())) {
				if (p.ContainsKey(f)) {
					record[f] = p[f];
				}
			}
			return new Hashtable { { "Success", true }, { "PlayerRecord", record } };
		});
	}

	public void get_title_settings(ResponseDelegate response) {
		answer(response, () => new Hashtable {
			{ "Success", true },
			{ "TitleSettings", new Hashtable { { "title_settings_map", new Hashtable(title_settings) } } }
		});
	}

	// Host side: the service's stored data ("players", "blobs", "ranks" per world.level track,
	// "title_settings"), read from the file under the current persistentDataPath.
	public static Hashtable Data {
		get {
			string path = data_file;
			if (path != data_path) {
				data_path = path;
				data = File.Exists(path) ? HTTP.JsonSerializer.Decode(File.ReadAllText(path)) as Hashtable : null;
				data = data ?? new Hashtable();
				foreach (string key in new[] { "players", "blobs" }) {
					data[key] = data[key] as ArrayList ?? new ArrayList();
				}
				foreach (string key in new[] { "ranks", "title_settings" }) {
					data[key] = data[key] as Hashtable ?? new Hashtable();
				}
			}
			return data;
		}
	}

	// Host side: a null value removes the setting.
	public static void SetTitleSetting(string key, string value) {
		if (value == null) {
			title_settings.Remove(key);
		} else {
			title_settings[key] = value;
		}
		save();
	}

	public static void SetDisplayName(string player_id, string name) {
		Hashtable p = find(players, "player_id", player_id);
		if (p != null) {
			p["player_display_name"] = name;
			save();
		}
	}

	// Host side: a clean service: stored data (and its file), sessions, events and calls in flight
	// are dropped, every client loses its session, and the service is reachable again.
	public static void ResetService() {
		Offline = false;
		Events.Clear();
		pending.Clear();
		sessions.Clear();
		foreach (Goop c in clients) {
			c.end_session();
		}
		data_path = null;
		if (File.Exists(data_file)) {
			File.Delete(data_file);
		}
	}

	static string data_file { get { return Path.Combine(Application.persistentDataPath, "goop-service.json"); } }
	static ArrayList players { get { return (ArrayList)Data["players"]; } }
	static ArrayList blobs { get { return (ArrayList)Data["blobs"]; } }
	static Hashtable ranks { get { return (Hashtable)Data["ranks"]; } }
	static Hashtable title_settings { get { return (Hashtable)Data["title_settings"]; } }
	static bool reachable { get { return !Offline && Application.internetReachability != NetworkReachability.NotReachable; } }

	void end_session() {
		session_id = null;
		player_id = null;
		player_platform_uid = null;
	}

	void call(bool session, Action<bool> on_answer) {
		pending.Add(new Call { owner = this, frame = Time.frameCount, session = session, answer = on_answer });
		ensure_ticker();
	}

	void answer(ResponseDelegate response, Func<Hashtable> result) {
		call(false, ok => response(ok ? result() : null));
	}

	static void ensure_ticker() {
		if (ticker == null && pending.Count > 0) {
			GameObject go = new GameObject("Goop");
			UnityEngine.Object.DontDestroyOnLoad(go);
			ticker = go.AddComponent<Ticker>();
		}
	}

	// Answers the calls made in another frame (the clock restarts on a host reset), one at a time,
	// so a call made from an answer waits for the next frame.
	static void tick() {
		Call c;
		while ((c = pending.Find(p => p.frame != Time.frameCount)) != null) {
			pending.Remove(c);
			c.answer(reachable);
		}
	}

	static void receive_event(string event_id, string player_id, Hashtable payload) {
		Events.Add((event_id, player_id, payload));
		if (payload["blob"] is Hashtable blob) {
			Hashtable stored = new Hashtable(blob);
			stored["blob_id"] = new_id();
			stored["player_id"] = player_id;
			stored["blob_indexes"] = blob["blob_indexes"] as ArrayList ?? new ArrayList();
			blobs.Add(stored);
		}
		if (payload["world_level"] is string track) {
			ArrayList rows = ranks[track] as ArrayList ?? new ArrayList();
			ranks[track] = rows;
			Hashtable row = find(rows, "player_id", player_id);
			if (row == null) {
				row = new Hashtable { { "player_id", player_id } };
				rows.Add(row);
			}
			foreach (string field in new[] { "score", "time" }) {
				if (payload[field] is long v && (!row.ContainsKey(field) || (field == "score" ? v > (long)row[field] : v < (long)row[field]))) {
					row[field] = v;
				}
			}
		}
		save();
		if (payload["player_display_name"] is string name) {
			SetDisplayName(player_id, name);
		}
	}

	static void save() {
		Hashtable d = Data;
		Directory.CreateDirectory(Path.GetDirectoryName(data_path));
		File.WriteAllText(data_path, HTTP.JsonSerializer.Encode(d));
	}

	static Hashtable find(ArrayList list, string key, string value) {
		return list.Cast<Hashtable>().FirstOrDefault(h => (string)h[key] == value);
	}

	static Hashtable not_found() {
		return new Hashtable { { "Success", false }, { "Message", "Not Found" } };
	}

	static int compare_order(string a, string b) {
		long x, y;
		return long.TryParse(a, out x) && long.TryParse(b, out y) ? x.CompareTo(y) : string.CompareOrdinal(a, b);
	}

	static string new_id() {
		return Guid.NewGuid().ToString("N");
	}
}
