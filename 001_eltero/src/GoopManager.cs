/*
 * Wraps a Goop client as a process-wide singleton that reports game events, stores and finds ghost
 * replays, reads leaderboards, player names and remote title settings. Its constructor reads event
 * and leaderboard ids from the "goop" config, restores saved event queues and builds the client.
 * send_event either sends an event at once or, while offline or without a usable session, queues
 * it. process_next_queued_event then sends one queued event per call once a session exists.
 * on_application_exit saves the queues to PlayerPrefs, and load_queues reads them back once at
 * startup.
 */
using System.Collections.Generic;
using System.Collections;
using eltero;
using HTTP;
using Slog = NordeniaDebug;
using System.IO;

public class GoopManager {
	/// <summary>
	/// Format number written first by save_queues; load_queues discards saved queues whose number
	/// differs.
	/// </summary>
	private const int VERSION = 1;

	private const string PLAYER_PREFS_ID_KEY = "eltero_goop_player_platform_uid";
	private const string PLAYER_PREFS_NAME_KEY = "eltero_goop_player_name";
	private const string PLAYER_PREFS_EVENT_QUEUE_KEY = "eltero_goop_blobs";
	
	private const string QUEUE_SALT = "total_num_of_stars";
	/// <summary>
	/// Per-queue cap; when a queue holds this many items, the oldest is dropped before a new one is
	/// added.
	/// </summary>
	private const int MAX_QUEUE_SIZE = 1000;
	/// <summary>
	/// Every blob sent carries exactly this many index slots, padded with empty entries by
	/// create_blob_indexes.
	/// </summary>
	private const int MAX_BLOB_INDEXES = 5;
	
	public delegate void ReceiveGhostInfo(GhostInfo[] ghost_info);
	public delegate void ReceiveLeaderboardDelegate(LeaderboardEntry[] entries);
	public delegate void ReceiveGhostDelegate(string b64_data);
	public delegate void ReceiveAchievementsDelegate(Achievement[] achievements);
	public delegate void ReceivePlayerDataDelegate(string save_data);
	public delegate void ReceivePlayerNameDelegate(string player_name);
	public delegate void ReceivePlayerNamesDelegate(string[] player_names);

	/// <summary>
	/// Built during static initialization, so the "goop" config must already be readable the first
	/// time the class is touched.
	/// </summary>
	private static GoopManager m_instance = new GoopManager();
	public static GoopManager instance { get { return m_instance; } }
	
	/// <summary>
	/// Built by get_top_ghost_info from a ghost blob's JSON description; time is time_as_int
	/// (milliseconds) divided by 1000.
	/// </summary>
	public struct GhostInfo {
		public string ghost_id;
		public string facebook_id;
		public string player_id;
		public int score;
		public float time;
		public float time_as_int;
		public int rider;
	}

	public enum GhostRankingType {
		time,
		score
	}

	/// <summary>
	/// One pending event: the platform event id and its payload already serialized to JSON.
	/// </summary>
	struct QueueItem {
		public string payload;
		public string event_id;
	}

	struct EventInfo {
		public string event_id;
		public EventQueuePriority queue_priority;
	}

	/// <summary>
	/// Normal events drain before Spam events; NoQueue events are always sent straight away, even
	/// with no connection or session.
	/// </summary>
	enum EventQueuePriority {
		Normal,
		Spam,
		NoQueue
	}

	Goop m_goop;
	/// <summary>
	/// Keyed by the event's config name (the name callers pass to send_event), not by the platform
	/// event id.
	/// </summary>
	Dictionary<string, EventInfo> m_event_infos;
	/// <summary>
	/// Maps config leaderboard names to platform ids; get_top_ghost_info looks up
	/// "ghost_rank_score" or "ghost_rank_time" here.
	/// </summary>
	Dictionary<string, string> m_leaderboard_ids;
	/// <summary>
	/// Replaced as a whole by refresh_title_settings; empty until a refresh succeeds.
	/// </summary>
	Dictionary<string, string> m_title_settings = new Dictionary<string, string> ();
	Queue<QueueItem> m_event_queue;
	Queue<QueueItem> m_spam_event_queue;
	string m_player_name = string.Empty;
	string m_sku_id;

	public struct LeaderboardEntry {
		public string player_name;
		public float track_time;
	}
	
	public struct Achievement {
		public string achievement_id;
		public bool unlocked;
	}

	/// <summary>
	/// Reads settings in a fixed order and fills the two lookup tables. A repeated event or
	/// leaderboard name makes Dictionary.Add throw. Queues are loaded before the Goop client is
	/// created.
	/// </summary>
	GoopManager() {
		Config root_config = Config.GetRootConfig("goop");
		
		string app_version = root_config.GetSubConfig("init").GetString("app_version");
		
		Config private_config_values = root_config.GetSubConfig("init").GetPlatform();
		
		string endpoint = private_config_values.GetString("endpoint");
		string app_key = private_config_values.GetString("key");
		string private_app_key = private_config_values.GetString("private");
		m_sku_id = private_config_values.GetString("skuID");
		
		m_event_infos = new Dictionary<string, EventInfo>();
		
		Config[] event_configs = root_config.GetSubConfig("events").GetSubConfigs("event");
		foreach(Config event_conf in event_configs) {
			EventInfo info = new EventInfo();
			info.event_id = event_conf.GetPlatform().GetString("id");

			// A missing or unknown "queue" value falls back to Normal.
			switch(event_conf.GetString("queue")) {
			case "normal":
				info.queue_priority = EventQueuePriority.Normal;
				break;
			case "spam":
				info.queue_priority = EventQueuePriority.Spam;
				break;
			case "noqueue":
				info.queue_priority = EventQueuePriority.NoQueue;
				break;
			default:
				info.queue_priority = EventQueuePriority.Normal;
				break;
				
			}
			
			m_event_infos.Add(event_conf.Name, info);
		}
		
		m_leaderboard_ids = new Dictionary<string, string>();
		Config[] leaderboard_configs = root_config.GetSubConfig("leaderboards").GetSubConfigs("leaderboard");
		foreach(Config leaderboard_config in leaderboard_configs) {
			m_leaderboard_ids.Add(leaderboard_config.Name, leaderboard_config.GetPlatform().GetString("id"));
		}

		Slog.Log("GoopManager: loading queues");
		load_queues();
		
		m_goop = new Goop(endpoint, app_key, private_app_key, app_version);
	}
	
	public bool busy { get { return m_goop.busy; } }
	public bool has_session { get { return m_goop.has_session; } }
	/// <summary>
	/// True only when a platform uid exists and a non-empty player name was loaded by
	/// create_session from the values stored by set_facebook_login.
	/// </summary>
	public bool is_facebook_session { get { return !string.IsNullOrEmpty(player_platform_uid) && player_name != string.Empty; } }

	public bool refreshing_session { get { return m_goop.refreshing_session; } }
	
	public string player_platform_uid { get { return m_goop.player_platform_uid; } }
	public string facebook_id { get {
		return is_facebook_session ? player_platform_uid : null;
	} }
	public string player_name { get { return m_player_name; } }
	
	public string player_id { get { return m_goop.player_id; } }
	
	public string environment { get { return m_goop.environment; } }

	public bool has_queued_events {
		get {
			return m_event_queue.Count > 0 || m_spam_event_queue.Count > 0;
		}
	}
	
	/// <summary>
	/// Only writes PlayerPrefs; the stored id and name take effect the next time create_session
	/// runs, e.g. through refresh_session. An empty id stores nothing.
	/// </summary>
	public void set_facebook_login(string facebook_id, string facebook_name) {
		if (facebook_id != string.Empty) {	
			UnityEngine.PlayerPrefs.SetString(PLAYER_PREFS_ID_KEY, facebook_id);
			UnityEngine.PlayerPrefs.SetString(PLAYER_PREFS_NAME_KEY, facebook_name);
		}
	}
	
	/// <summary>
	/// Sends at most one event per call and only when the network is reachable, a session exists
	/// and the client is idle; callers are expected to call this repeatedly. The item is dequeued
	/// before sending and no response delegate is passed, so a failed send is not re-queued.
	/// </summary>
	public void process_next_queued_event() {
		if (UnityEngine.Application.internetReachability != UnityEngine.NetworkReachability.NotReachable && has_session && !busy) {
			if (m_event_queue.Count > 0) {
				Slog.Log("GoopManager: sending queued event");
				
				QueueItem qi = m_event_queue.Dequeue();
				Hashtable payload = (Hashtable)JsonSerializer.Decode(qi.payload);
				
				m_goop.send_event(qi.event_id, payload);
			} else if (m_spam_event_queue.Count > 0) {
				Slog.Log("GoopManager: sending queued sp event");
				
				QueueItem qi = m_spam_event_queue.Dequeue();
				Hashtable payload = (Hashtable)JsonSerializer.Decode(qi.payload);
				
				m_goop.send_event(qi.event_id, payload);
			}
		}
	}
	
	public void refresh_session() {
		create_session();
	}
	
	/// <summary>
	/// Refused while a request is in flight; otherwise clears the cached name and closes the
	/// session.
	/// </summary>
	public void reset() {
		if (busy) {
			Slog.LogWarning("GoopManager: could not reset -- busy");
			return;
		}
		
		m_player_name = string.Empty;
		m_goop.close_session(false);
	}
	
	public void ping_session() {
		m_goop.ping_session();
	}
	
	public void boot_event(Goop.EventResponseDelegate event_delegate = null) {
		Hashtable payload = new Hashtable();
		payload.Add("platform", Util.GetPlatform());
		payload.Add("devicemodel", Util.GetDeviceType());
		payload.Add("resolution", Util.GetResolution());
		payload.Add("osversion", Util.GetOSVersion());
		payload.Add("buildversion", Util.GetBuildVersion());
		
		// "boot_event" must be a configured event name, or the lookup in send_event throws.
		send_event("boot_event", payload, event_delegate);
	}

	public string get_title_setting_str(string key, string default_val = "") {
		return m_title_settings.ContainsKey(key) ? m_title_settings[key] : default_val;
	}

	/// <summary>
	/// Missing keys give an empty string, which fails parsing and returns default_val. For example
	/// "2.5" returns 2.5 while "abc" returns the default.
	/// </summary>
	public double get_title_setting_num(string key, double default_val = 0) {
		string raw_str = get_title_setting_str(key, string.Empty);

		try {
			return System.Convert.ToSingle(raw_str);
		} catch(System.FormatException) {} 
		catch(System.InvalidCastException) {}
		catch(System.OverflowException) {}

		return default_val;
	}

	public void refresh_title_settings() {
		// On failure the previous settings stay in place; on success every entry is rebuilt from
		// title_settings_map, with keys and values cast to string.
		m_goop.get_title_settings((Hashtable result) => {
			if (result != null && (bool)result["Success"] && result.ContainsKey("TitleSettings")) {
				Hashtable title_settings_wrapper = (Hashtable) result["TitleSettings"];
				Hashtable settings_map = (Hashtable) title_settings_wrapper["title_settings_map"];
				m_title_settings = new Dictionary<string, string>();

				foreach(DictionaryEntry entry in settings_map) {
					m_title_settings.Add((string) entry.Key, (string) entry.Value);
				}

				Slog.Log("GoopManager: refreshed title settings with " + m_title_settings.Count + " entries.");
			} else {
				Slog.LogWarning("GoopManager: Could not retrieve title settings!");
			}	
		});
	}

	public void get_blob(Goop.ResponseDelegate response_delegate, string blob_id, bool skip_blob_data = false) {
		m_goop.get_blob(response_delegate, blob_id, skip_blob_data);
	}

	public void get_blobs_matching(Goop.ResponseDelegate response_delegate, string blob_pattern, int count = 10, string blob_page_begin = null, bool reverse_order = false) {
		m_goop.get_blobs_matching(response_delegate, blob_pattern, count, blob_page_begin, reverse_order);
	}
	
	public void set_achievement(string guid, Goop.EventResponseDelegate event_delegate = null) {
		Hashtable inner_payload = new Hashtable();
		inner_payload.Add("achievement_id", guid);
		inner_payload.Add("player_id", player_id);
		inner_payload.Add("complete", true);
		inner_payload.Add("progress", "complete");
		
		Hashtable payload = new Hashtable();
		payload.Add("achievement", inner_payload);
		
		send_event("achievement", payload, event_delegate);
	}
	
	/// <summary>
	/// Refuses with a false callback unless is_facebook_session holds. Times travel as whole
	/// milliseconds, e.g. 12.5 s becomes 12500. Sending takes two steps: a "blob" event stores the
	/// ghost with four search indexes, and only if that reports success is a "ghost_rank" event
	/// sent with the score, time and "world.level" key. event_delegate receives the final outcome.
	/// </summary>
	public void send_ghost(string b64_data, int world, int level, int score, float time, int stars, int rider, Goop.EventResponseDelegate event_delegate = null) {
		if (!is_facebook_session) {
			Slog.LogWarning("GoopManager: tried to send ghost with no facebook session!");
			if (event_delegate != null) {
				event_delegate(false);
			}
			return;
		}
		
		int time_as_int = (int)(time * 1000f);
		string time_as_string = time_as_int.ToString();
		string score_as_string = score.ToString();
		// The two per-level indexes are ordered by time and by score. The two per-user indexes
		// embed the exact time or score, which lets get_top_ghost_info find this blob from a
		// leaderboard row.
		Hashtable[] blob_indexes = create_blob_indexes(
		                                               new string[] { 
		                                               	create_ghost_world_level_time_index(world, level),
														create_ghost_world_level_score_index(world, level),
														create_ghost_world_level_time_user_index(world, level, player_id, time_as_int),
														create_ghost_world_level_score_user_index(world, level, player_id, score)
		                                               },
													   new string[] {
														time_as_string,
														score_as_string,
														string.Empty,
														string.Empty
													   });

		Hashtable description_blob = new Hashtable();
		description_blob["fbid"] = facebook_id;
		description_blob["id"] = player_id;
		description_blob["score"] = score;
		description_blob["time_as_int"] = time_as_int;
		description_blob["rider"] = rider;

		Hashtable blob = new Hashtable();
		blob.Add("blob_name", "ghost");
		blob.Add("blob_description", JsonSerializer.Encode(description_blob));
		blob.Add("blob_data", b64_data);
		blob.Add("blob_indexes", blob_indexes);
		
		Hashtable payload = new Hashtable();
		payload.Add("blob", blob);
		
		// A queued "blob" event also reports true here, so "ghost_rank" may be queued or sent
		// before the blob reaches the server.
		send_event("blob", payload, (bool result) => {
			if (result) {
				Hashtable score_payload = new Hashtable();
				score_payload["score"] = score;
				score_payload["time"] = (int) (time * 1000f);
				score_payload["world_level"] = world + "." + level;
				
				send_event("ghost_rank", score_payload, event_delegate);
			} else {
				if (event_delegate != null) {
					event_delegate(false);
				}
			}
		});
	}

	/// <summary>
	/// Always returns MAX_BLOB_INDEXES entries. Callers must pass at most that many names, and
	/// order_bys, when given, must be at least as long as indexes. With four names the fifth slot
	/// gets empty index and order_by.
	/// </summary>
	private static Hashtable[] create_blob_indexes(string[] indexes, string[] order_bys = null) {
		Hashtable[] to_r = new Hashtable[MAX_BLOB_INDEXES];
		
		for (int i = 0; i < indexes.Length; i++) {
			Hashtable cur_index = new Hashtable();
			cur_index.Add("index", indexes[i]);
			cur_index.Add("order_by", order_bys != null ? order_bys[i] : string.Empty);
			
			to_r[i] = cur_index;
		}
		
		for (int i = indexes.Length; i < MAX_BLOB_INDEXES; i++) {
			Hashtable cur_index = new Hashtable();
			cur_index.Add("index", string.Empty);
			cur_index.Add("order_by", string.Empty);
			
			to_r[i] = cur_index;
		}
		
		return to_r;
	}
	
	/// <summary>
	/// Works in three phases of callbacks. It reads a leaderboard page, looks up each row's blob id
	/// through the per-user index, then fetches each blob's description. blobs_to_fetch counts
	/// outstanding callbacks in phase two and is reset to count them again in phase three. Result:
	/// null on a failed page read or when no blob ids were found, an empty array when the page has
	/// no rows, otherwise one GhostInfo per blob fetched.
	/// </summary>
	public void get_top_ghost_info(ReceiveGhostInfo ghost_info_delegate, int world, int level, GhostRankingType ghost_ranking_type, int index, int count) {
		
		string lb_key = ghost_ranking_type == GhostRankingType.score ? "ghost_rank_score" : "ghost_rank_time";
		string track_id = world + "." + level;
		m_goop.get_leaderboard_page((Hashtable result) => {
			if (result == null) {
				ghost_info_delegate(null);
				return;
			}

			int count_received = (int)(long) result["count-received"];
			if (count_received == 0) {
				ghost_info_delegate(new GhostInfo[0]);
				return;
			}

			ArrayList leadeboard_entries = (ArrayList) result["entries"];
			string[] player_ids = new string[count_received];
			int[] track_results = new int[count_received];
			LeaderboardEntry[] entries = new LeaderboardEntry[count_received];

			for (int i = 0; i < count_received; i++) {
				ArrayList entry = (ArrayList) leadeboard_entries[i];
				// Each leaderboard row is read as a list whose element 1 is the player id and
				// element 2 is the time or score value.
				player_ids[i] = (string) entry[1];
				track_results[i] = (int) (long) entry[2];
			}
			
			List<string> blob_ids = new List<string>();
			int blobs_to_fetch = count_received;

			for (int i = 0; i < count_received; i++) {
				// For example world 2, level 3, player "p", time 12500 gives
				// "ghost.v1.world.2.level.3.user.p.time.12500", matching the index built in
				// send_ghost.
				string blob_index = ghost_ranking_type == GhostRankingType.score ? 
								create_ghost_world_level_score_user_index(world, level, player_ids[i], track_results[i]) 
								: create_ghost_world_level_time_user_index(world, level, player_ids[i], track_results[i]);

				m_goop.get_blobs_matching((Hashtable blob_result) => {
					if (blob_result != null) {
						ArrayList blobs = (ArrayList) blob_result["Blobs"];
						if (blobs.Count > 0) {
							string id = blobs.Count > 0 ? (string) ((Hashtable) blobs[0])["blob_id"] : null;

							if (id != null && id != string.Empty) {
								blob_ids.Add(id);
							}
						} else {
							Slog.Log("GoopManager: found ghost in lb index, but could not find blob ID!: " + blob_index);
						}
					} else {
						Slog.Log("GoopManager: found ghost in lb index, but could not find blob ID (null)!: " + blob_index);
					}

					// Runs for every lookup, found or not, so the second phase starts only after
					// all count_received lookups have answered.
					blobs_to_fetch--;

					if (blobs_to_fetch == 0) {
						if (blob_ids.Count == 0) {
							ghost_info_delegate(null);
						} else {
							List<GhostInfo> ghost_info_list = new List<GhostInfo>(blob_ids.Count);
							blobs_to_fetch = blob_ids.Count;

							for (int j = 0; j < blob_ids.Count; j++) {
								string blob_id = blob_ids[j];

								get_blob((Hashtable blob_reponse) => {
									if (blob_reponse != null && blob_reponse["Blob"] != null) {
										Hashtable blob = (Hashtable) blob_reponse["Blob"];
										Hashtable description_blob = (Hashtable)JsonSerializer.Decode((string)blob["blob_description"]);

										GhostInfo info = new GhostInfo();
										info.ghost_id = blob_id;
										info.facebook_id = (string)description_blob["fbid"];
										info.player_id = (string)description_blob["id"];
										info.score = (int)(long)description_blob["score"];
										info.time_as_int = (int)(long)description_blob["time_as_int"];
										info.time = info.time_as_int / 1000.0f;
										info.rider = (int) (long) description_blob["rider"];

										// Entries are added in the order the get_blob callbacks
										// run.
										ghost_info_list.Add(info);
									} else {
										Slog.Log("GoopManager: found ghost in lb index, but could not find blob with ID: " + blob_id);
									}

									blobs_to_fetch--;

									if (blobs_to_fetch == 0) {
										ghost_info_delegate(ghost_info_list.ToArray());
									}

								}, blob_id, true);
							}
						}
					}
				}, blob_index, 1);
			}
		}, m_leaderboard_ids[lb_key], track_id, index, count);
	}
	
	/// <summary>
	/// Hands the base64 replay data to ghost_delegate, or null if the blob could not be read.
	/// </summary>
	public void get_ghost(ReceiveGhostDelegate ghost_delegate, string ghost_id) {
		get_blob((Hashtable blob_reponse) => {
			if (blob_reponse != null && blob_reponse["Blob"] != null) {
				Hashtable blob = (Hashtable) blob_reponse["Blob"];
				ghost_delegate((string) blob["blob_data"]);
			} else {
				Slog.Log("Goop error pulling ghost blob");
				ghost_delegate(null);
			}
		}, ghost_id);
	}
	
	/// <summary>
	/// Gives null when the request fails, the record is absent or the message is "Not Found", and
	/// an empty string when the record lacks a display name.
	/// </summary>
	public void get_player_name(ReceivePlayerNameDelegate player_name_delegate, string player_id) {
		m_goop.get_player_record((Hashtable result) => {
			if (result == null || result["PlayerRecord"] == null || (string) result["Message"] == "Not Found") {
				player_name_delegate(null);
				return;
			}
			
			Hashtable player_record = (Hashtable) result["PlayerRecord"];
			if (player_record.ContainsKey("player_display_name")) {
				player_name_delegate((string) player_record["player_display_name"]);
			} else {
				player_name_delegate(string.Empty);
			}
			
		}, player_id, "player_display_name");
	}
	
	/// <summary>
	/// Fetches names one at a time: each callback stores its result and starts the next request.
	/// The output therefore lines up with player_ids by index, and null names become empty strings.
	/// An empty input returns an empty array at once.
	/// </summary>
	public void get_player_names(ReceivePlayerNamesDelegate player_names_delegate, string[] player_ids) {
		if (player_ids.Length == 0) {
			player_names_delegate(new string[0]);
			return;
		}
		
		string[] player_names = new string[player_ids.Length];
		int cur_ind = 0;
		
		ReceivePlayerNameDelegate on_name_recieved = null;
		on_name_recieved = delegate(string player_name) { 
            player_names[cur_ind] = player_name != null ? player_name : string.Empty;
            cur_ind++;

            if (cur_ind < player_ids.Length) {
                get_player_name(on_name_recieved, player_ids[cur_ind]);
            } else {
                player_names_delegate(player_names);
            }
        };
		
		get_player_name(on_name_recieved, player_ids[cur_ind]);
	}

	public void send_collector_api_event(string api_type, string api_error, Goop.EventResponseDelegate event_delegate = null) {
		Hashtable payload = new Hashtable();
		payload["api_type"] = api_type;
		payload["api_error"] = api_error != null ? api_error : string.Empty;

		send_event("collectors_api", payload, event_delegate);
	}
	
	/// <summary>
	/// The event name must be configured, or the dictionary lookup throws KeyNotFoundException. An
	/// event is queued when the network is unreachable, there is no session or the session is
	/// refreshing, unless its priority is NoQueue.
	/// </summary>
	public void send_event(string event_name, Hashtable payload, Goop.EventResponseDelegate event_delegate) {
		EventInfo event_info = m_event_infos[event_name];
		
		bool should_queue = UnityEngine.Application.internetReachability == UnityEngine.NetworkReachability.NotReachable || 
			!has_session || refreshing_session;
		
		if (event_info.queue_priority != EventQueuePriority.NoQueue && should_queue) {
			
			QueueItem queue_item = new QueueItem();
            queue_item.payload = JsonSerializer.Encode(payload);
			queue_item.event_id = event_info.event_id;
			
			switch(event_info.queue_priority) {
            case EventQueuePriority.Normal:
                Slog.Log("GoopManager: queuing event");
                if (m_event_queue.Count == MAX_QUEUE_SIZE) {
                    m_event_queue.Dequeue();
                }
                m_event_queue.Enqueue(queue_item);
                break;
            case EventQueuePriority.Spam:
                Slog.Log("GoopManager: queuing sp event");
                if (m_spam_event_queue.Count == MAX_QUEUE_SIZE) {
                    m_spam_event_queue.Dequeue();
                }
                m_spam_event_queue.Enqueue(queue_item);
                break;
            default:
                Slog.LogError("GoopManager: unhandled queue priority!");
                break;
            }

            // Queued events report true at once, before anything reaches the server.
            if (event_delegate != null) {
                event_delegate(true);
            }
		} else {
			Slog.Log("GoopManager: sending event immediately: " + event_name);
			m_goop.send_event(event_info.event_id, payload, event_delegate);
		}
	}

	/// <summary>
	/// Must run before exit, because load_queues deletes the saved copy after reading it; without
	/// this call pending events are lost.
	/// </summary>
	public void on_application_exit() {
		Slog.Log("GoopManager: writing queue...");
		save_queues();
	}

	/// <summary>
	/// Layout: int version, normal count, then (event_id, payload) string pairs, then spam count
	/// and its pairs. BinaryWriter length-prefixes each string. The bytes are base64-encoded, then
	/// passed through Security.Encode with QUEUE_SALT.
	/// </summary>
	void save_queues() {
		string encoded_data = null;
		using (MemoryStream ms = new MemoryStream()) {
			BinaryWriter writer = new BinaryWriter(ms);
			writer.Write(VERSION);
			writer.Write(m_event_queue.Count);
			
			foreach(QueueItem qi in m_event_queue) {
				writer.Write(qi.event_id);
				writer.Write(qi.payload);
			}

            writer.Write(m_spam_event_queue.Count);

            foreach (QueueItem qi in m_spam_event_queue) {
                writer.Write(qi.event_id);
                writer.Write(qi.payload);
            }

			writer.Flush();
			
			// GetBuffer can be longer than the written data, so only ms.Length bytes are copied.
			int numBytes = (int)ms.Length;
			byte[] data = new byte[numBytes];
			
			System.Array.Copy(ms.GetBuffer(), data, numBytes);
			
			encoded_data = System.Convert.ToBase64String(data);
		}
		
		string to_save = Security.Encode(encoded_data, QUEUE_SALT);
		
		UnityEngine.PlayerPrefs.SetString(PLAYER_PREFS_EVENT_QUEUE_KEY, to_save);
	}
	
	/// <summary>
	/// Always starts from empty queues. A decode result equal to the stored text is treated as
	/// failure, and a version mismatch discards the data. The saved key is removed after any
	/// attempt, so each save is read at most once.
	/// </summary>
	void load_queues() {
		m_event_queue = new Queue<QueueItem>();
        m_spam_event_queue = new Queue<QueueItem>();

		string raw_data = UnityEngine.PlayerPrefs.GetString(PLAYER_PREFS_EVENT_QUEUE_KEY, string.Empty);
		if (raw_data != string.Empty) {
			
			string decoded_data = Security.Decode(raw_data, QUEUE_SALT);
			
			if (decoded_data != raw_data) {
				byte[] data = System.Convert.FromBase64String(decoded_data);
				using (BinaryReader reader = new BinaryReader(new MemoryStream(data))) {
					int version = reader.ReadInt32();
					
					if (version == VERSION) {
						int normal_len = reader.ReadInt32();

						for (int i = 0; i < normal_len; i++) {
							QueueItem qi = new QueueItem();
							qi.event_id = reader.ReadString();
							qi.payload = reader.ReadString();

							m_event_queue.Enqueue(qi);
						}

						int spam_len = reader.ReadInt32();

						for (int i = 0; i < spam_len; i++) {
							QueueItem qi = new QueueItem();
							qi.event_id = reader.ReadString();
							qi.payload = reader.ReadString();

							m_spam_event_queue.Enqueue(qi);
						}
					} else {
						Slog.LogWarning("GoopManager: could not load queues with version: " + version);
					}
				}
			} else {
				Slog.LogWarning("GoopManager: error decoding queue");
			}
		
			UnityEngine.PlayerPrefs.DeleteKey(PLAYER_PREFS_EVENT_QUEUE_KEY);
		}
	}

	/// <summary>
	/// Does nothing while busy. The platform uid falls back to the device id when no login was
	/// stored, so sessions without set_facebook_login use the device identity.
	/// </summary>
	private void create_session() {
		if (!busy) {
			string platform_uid = UnityEngine.PlayerPrefs.GetString(PLAYER_PREFS_ID_KEY, Util.GetUniqueDeviceID());
			m_player_name = UnityEngine.PlayerPrefs.GetString(PLAYER_PREFS_NAME_KEY, string.Empty);

			Slog.Log("GoopManager: creating initial session with id: " + platform_uid);

			m_goop.create_session(m_sku_id, platform_uid, (string session_id) => {
				if (session_id != null) {
					Slog.Log("Session ID: " + m_goop.session_id);
					Slog.Log("Player ID: " + m_goop.player_id);
					Slog.Log("Player Platform ID: " + m_goop.player_platform_uid);
				} else {
					Slog.Log("Goop failed to create a session");
				}
				
			});
		}
	}

	/// <summary>
	/// Requests up to 20 matching blobs with the reverse-order flag set, picks one at random and
	/// fetches its replay data. Null is returned when nothing matches or any request fails.
	/// </summary>
	public void get_ghost_with_blob_pattern(string blob_pattern, ReceiveGhostDelegate ghost_delegate) {
		m_goop.get_blobs_matching((Hashtable result) => {
			if (result != null && result["Blobs"] != null) 
			{
				ArrayList blobs = (ArrayList) result["Blobs"];
				
				if (blobs.Count == 0) {
					Slog.Log("No Goop Ghosts found matching index " + blob_pattern);
					ghost_delegate(null);
					return;
				}
				
				int rand_ind = UnityEngine.Random.Range(0, blobs.Count);
				Hashtable blob = (Hashtable) blobs[rand_ind];
				string blob_id = (string) blob["blob_id"];
				
				get_blob((Hashtable blob_reponse) => {
					if (blob_reponse != null && blob_reponse["Blob"] != null) {
						Hashtable blob_wrapper = (Hashtable) blob_reponse["Blob"];
						ghost_delegate((string) blob_wrapper["blob_data"]);
					} else {
						Slog.Log("Goop error pulling ghost blob");
						ghost_delegate(null);
					}
				}, blob_id);
			} else {
				ghost_delegate(null);
			}
		}, blob_pattern, 20, null, true);
	}

	/// <summary>
	/// For example world 1, level 4 gives "ghost.v1.world.1.level.4.time"; send_ghost orders this
	/// index by time_as_int.
	/// </summary>
	static string create_ghost_world_level_time_index(int world, int level) {
		return ("ghost.v1.world." + world + ".level." + level + ".time");
	}
	
	static string create_ghost_world_level_score_index(int world, int level) {
		return ("ghost.v1.world." + world + ".level." + level + ".score");
	}
	
	/// <summary>
	/// The exact value is part of the key, so a lookup must use the same millisecond integer that
	/// send_ghost stored.
	/// </summary>
	static string create_ghost_world_level_time_user_index(int world, int level, string player_id, int time_as_int) {
		return "ghost.v1.world." + world + ".level." + level + ".user." + player_id + ".time." + time_as_int;
	}
	
	static string create_ghost_world_level_score_user_index(int world, int level, string player_id, int score) {
		return "ghost.v1.world." + world + ".level." + level + ".user." + player_id + ".score." + score;
	}
}
