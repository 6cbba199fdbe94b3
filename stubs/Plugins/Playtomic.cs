// Stand-in for the Playtomic leaderboard plug-in and its server (Playtomic.Initialize,
// Playtomic.Leaderboards.Save and List, PlayerScore, PDictionary, PLeaderboardOptions, PResponse).
// No network: the "server" is a file under Application.persistentDataPath that keeps every score
// saved to it. List answers at once with the scores of the table asked for, narrowed by the options
// passed (friendslist, filters, mode), highest first (lowest first when "highest" is false), one
// page of "perpage" scores, each with its rank.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class Playtomic
{
	public static void Initialize(string publicKey, string privateKey, string apiUrl)
	{
		Debug.Log("Playtomic: initialised (" + apiUrl + ", served locally)");
	}

	public static class Leaderboards
	{
		class SavedScore
		{
			public string table { get; set; }
			public string playerid { get; set; }
			public string playername { get; set; }
			public long points { get; set; }
			public string source { get; set; }
			public DateTime date { get; set; }
			public Dictionary<string, string> fields { get; set; }
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "Playtomic.json"); }
		}

		static List<SavedScore> Load()
		{
			string path = FilePath;
			return File.Exists(path) ? JsonSerializer.Deserialize<List<SavedScore>>(File.ReadAllText(path)) : new List<SavedScore>();
		}

		static string Text(object value)
		{
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}

		static T Option<T>(PLeaderboardOptions options, string key, T fallback)
		{
			object value;
			return options.TryGetValue(key, out value) && value is T ? (T)value : fallback;
		}

		/// <summary>
		/// Without allowduplicates a player keeps one score in a table: the new one replaces the
		/// old only when it is higher.
		/// </summary>
		public static void Save(PlayerScore score, Action<PResponse> callback)
		{
			List<SavedScore> scores = Load();
			SavedScore saved = new SavedScore
			{
				table = score.table,
				playerid = score.playerid,
				playername = score.playername,
				points = score.points,
				source = score.source,
				date = DateTime.UtcNow,
				fields = new Dictionary<string, string>()
			};
			if (score.fields != null)
			{
				foreach (KeyValuePair<string, object> field in score.fields)
				{
					saved.fields[field.Key] = Text(field.Value);
				}
			}
			SavedScore old = score.allowduplicates ? null : scores.FirstOrDefault(s => s.table == saved.table && s.playerid == saved.playerid);
			if (old == null)
			{
				scores.Add(saved);
			}
			else if (saved.points > old.points)
			{
				scores[scores.IndexOf(old)] = saved;
			}
			File.WriteAllText(FilePath, JsonSerializer.Serialize(scores));
			if (callback != null)
			{
				// Always reports success with no error message; the plug-in's response reflects
				// what its server answered.
				callback(new PResponse { success = true });
			}
		}

		public static void List(PLeaderboardOptions options, Action<List<PlayerScore>, int, PResponse> callback)
		{
			string table = Option<string>(options, "table", "");
			IEnumerable<SavedScore> found = Load().Where(s => s.table == table);

			string[] friends = Option<string[]>(options, "friendslist", null);
			if (friends != null)
			{
				found = found.Where(s => friends.Contains(s.playerid));
			}
			PDictionary filters = Option<PDictionary>(options, "filters", null);
			if (filters != null)
			{
				foreach (KeyValuePair<string, object> filter in filters)
				{
					string value = Text(filter.Value);
					found = found.Where(s => s.fields.ContainsKey(filter.Key) && s.fields[filter.Key] == value);
				}
			}

			string mode = Option<string>(options, "mode", "alltime");
			DateTime now = DateTime.UtcNow;
			if (mode == "today")
			{
				found = found.Where(s => s.date >= now.Date);
			}
			else if (mode == "last7days")
			{
				found = found.Where(s => s.date >= now.AddDays(-7));
			}
			else if (mode == "last30days")
			{
				found = found.Where(s => s.date >= now.AddDays(-30));
			}

			if (mode == "newest")
			{
				found = found.OrderByDescending(s => s.date);
			}
			else if (Option<bool>(options, "highest", true))
			{
				found = found.OrderByDescending(s => s.points).ThenBy(s => s.date);
			}
			else
			{
				found = found.OrderBy(s => s.points).ThenBy(s => s.date);
			}
			if (!Option<bool>(options, "allowduplicates", false))
			{
				found = found.GroupBy(s => s.playerid).Select(g => g.First());
			}

			List<SavedScore> ranked = found.ToList();
			int page = Math.Max(1, Option<int>(options, "page", 1));
			int perPage = Math.Max(1, Option<int>(options, "perpage", 20));
			List<PlayerScore> list = new List<PlayerScore>();
			for (int i = (page - 1) * perPage; i < ranked.Count && i < page * perPage; i++)
			{
				SavedScore s = ranked[i];
				PlayerScore score = new PlayerScore
				{
					table = s.table,
					playerid = s.playerid,
					playername = s.playername,
					points = s.points,
					rank = i + 1,
					source = s.source,
					fields = new PDictionary()
				};
				foreach (KeyValuePair<string, string> field in s.fields)
				{
					score.fields.Add(field.Key, field.Value);
				}
				list.Add(score);
			}
			if (callback != null)
			{
				callback(list, ranked.Count, new PResponse { success = true });
			}
		}
	}
}

public class PlayerScore
{
	public string playerid;
	public string playername;
	public string table;
	public long points;
	public long rank;
	public bool allowduplicates;
	public string source;
	public PDictionary fields;
}

public class PDictionary : Dictionary<string, object>
{
	public int GetInt(string key)
	{
		object value;
		return TryGetValue(key, out value) ? Convert.ToInt32(value, CultureInfo.InvariantCulture) : 0;
	}
}

public class PLeaderboardOptions : Dictionary<string, object>
{
}

public class PResponse
{
	public bool success;
	public string errormessage;
}
