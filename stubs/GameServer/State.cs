// Stand-in for the game's server: what it keeps in memory (accounts with their user data, matches,
// lobby entries, score boards, fighters' points), the request and answer shapes, and the JSON
// helpers that read the user data the client sends without depending on its exact layout.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace GameServer
{
    /// <summary>One request: the verb, the path segments after the version and the form fields.</summary>
    public class Call
    {
        private readonly Func<string, string> m_Header;

        public Call(string method, string[] seg, Dictionary<string, string> form, Func<string, string> header)
        {
            Method = method;
            Seg = seg;
            Form = form;
            m_Header = header;
        }

        public string Method { get; private set; }

        public string[] Seg { get; private set; }

        public Dictionary<string, string> Form { get; private set; }

        public int Count { get { return Seg.Length; } }

        public string this[int i] { get { return i < Seg.Length ? Seg[i] : string.Empty; } }

        public string Header(string name)
        {
            return m_Header(name) ?? string.Empty;
        }

        public string Field(string name)
        {
            string value;
            return Form.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>A form field holding JSON, or null when it is missing or not JSON.</summary>
        public JsonNode JsonField(string name)
        {
            string text = Field(name);
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            try
            {
                return JsonNode.Parse(text);
            }
            catch (System.Text.Json.JsonException)
            {
                return null;
            }
        }
    }

    public class Answer
    {
        public Answer(int status, string body)
        {
            Status = status;
            Body = body;
        }

        public int Status { get; private set; }

        public string Body { get; private set; }

        /// <summary>The game API's envelope: {"data": ...}.</summary>
        public static Answer Data(int status, JsonNode data)
        {
            return new Answer(status, new JsonObject { ["data"] = data }.ToJsonString());
        }

        public static Answer Error(int status, string message)
        {
            return new Answer(status, new JsonObject { ["error"] = message }.ToJsonString());
        }
    }

    public class Account
    {
        public string Id;
        public string Username = string.Empty;
        public string Email = string.Empty;
        public string Password;
        public string Question = string.Empty;
        public string AnswerText = string.Empty;
        public List<string> Devices = new List<string>();
        /// <summary>Linked social ids by platform, sent back as "{platform}SID".</summary>
        public Dictionary<string, string> Socials = new Dictionary<string, string>();
        public string Token = string.Empty;
        public DateTime Expires;
        /// <summary>The user data as the client last sent it: {"user": ..., "fighters": ...}.</summary>
        public JsonObject Doc;

        public bool Online { get { return Token != string.Empty && Expires > DateTime.UtcNow; } }

        public JsonObject User { get { return Doc["user"] as JsonObject; } }
    }

    public class Player
    {
        public string UserId;
        public string FighterId;
        public string Username;
        public JsonNode Fighter;
    }

    public class Match
    {
        public string Id;
        /// <summary>requested, accepted, joined, closed (rejected or cancelled), quit or ended.</summary>
        public string State;
        public DateTime Created = DateTime.UtcNow;
        /// <summary>Index 0 is the side that sent the challenge or waited first in the lobby.</summary>
        public List<Player> Players = new List<Player>();
        /// <summary>Posted turn data (skills, turn, round, koas) by its path.</summary>
        public Dictionary<string, JsonNode> Posts = new Dictionary<string, JsonNode>();
        /// <summary>The player index that attacks first, drawn once per round.</summary>
        public Dictionary<string, int> FirstAttacker = new Dictionary<string, int>();

        public bool Open { get { return State != "closed" && State != "quit" && State != "ended"; } }

        public int IndexOf(string userId, string fighterId)
        {
            return Players.FindIndex(p => p.UserId == userId || p.FighterId == fighterId);
        }

        public JsonObject Summary()
        {
            var fighters = new JsonArray();
            foreach (Player p in Players)
            {
                fighters.Add(new JsonObject
                {
                    ["fighterId"] = p.FighterId,
                    ["userId"] = p.UserId,
                    ["data"] = p.Fighter == null ? null : p.Fighter.DeepClone(),
                });
            }
            return new JsonObject { ["_id"] = Id, ["state"] = State, ["fighters"] = fighters };
        }
    }

    public class LobbyEntry
    {
        public string Id;
        public string UserId;
        public string FighterId;
        public string Version;
        public string Lobby;
        public string MatchId;
        public bool Bot;
    }

    public class ScoreEntry
    {
        public string UserId;
        public string Username;
        public int Points;
    }

    public class PointsEntry
    {
        public string UserId;
        public string FighterId;
        public string TeamId;
        public int Points;
    }

    public static class Json
    {
        private static int m_Counter;
        private static readonly Random m_Random = new Random();

        public static Random Random { get { return m_Random; } }

        /// <summary>A 24-digit hex id (time, random, counter), so its last character is a hex digit.</summary>
        public static string NewId()
        {
            long seconds = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            return seconds.ToString("x8") + m_Random.Next().ToString("x8") + (++m_Counter).ToString("x8");
        }

        public static string Time(DateTime utc)
        {
            return utc.ToString("yyyy-MM-ddTHH:mm:ss.fffZ");
        }

        public static string Str(JsonNode node)
        {
            var value = node as JsonValue;
            if (value == null)
            {
                return null;
            }
            string s;
            return value.TryGetValue(out s) ? s : value.ToJsonString();
        }

        public static JsonNode Pick(JsonNode node, IList<string> path, int from = 0)
        {
            for (int i = from; i < path.Count && node != null; i++)
            {
                var obj = node as JsonObject;
                node = obj != null && obj.ContainsKey(path[i]) ? obj[path[i]] : null;
            }
            return node;
        }

        public static void SetPath(JsonObject obj, IList<string> path, JsonNode value)
        {
            for (int i = 0; i < path.Count - 1; i++)
            {
                var next = obj[path[i]] as JsonObject;
                if (next == null)
                {
                    next = new JsonObject();
                    obj[path[i]] = next;
                }
                obj = next;
            }
            obj[path[path.Count - 1]] = value;
        }

        /// <summary>A fighter's own id: "id", "_id" or its state's "id".</summary>
        public static string FighterIdOf(JsonObject fighter)
        {
            return Str(fighter["id"]) ?? Str(fighter["_id"]) ?? Str(Pick(fighter, new[] { "state", "id" }));
        }

        /// <summary>
        /// Finds a fighter in the user data's "fighters", whether that is an object keyed by id, a list
        /// of fighters or a list of {id: fighter}.
        /// </summary>
        public static JsonObject FindFighter(JsonObject doc, string fighterId)
        {
            JsonNode fighters = doc == null || fighterId == null ? null : doc["fighters"];
            var items = new List<JsonNode>();
            if (fighters is JsonObject byId)
            {
                if (byId[fighterId] is JsonObject direct)
                {
                    return direct;
                }
                foreach (var pair in byId)
                {
                    items.Add(pair.Value);
                }
            }
            else if (fighters is JsonArray list)
            {
                items.AddRange(list);
            }
            foreach (JsonNode item in items)
            {
                if (item is JsonObject fighter)
                {
                    if (fighter.Count == 1 && fighter[fighterId] is JsonObject wrapped)
                    {
                        return wrapped;
                    }
                    if (FighterIdOf(fighter) == fighterId)
                    {
                        return fighter;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The user data cut down to the X-Filter keys ("user.username", "fighters.{id}.state.lvl"),
        /// nested as in the data; fighters come back as [{id: fighter}]. The user's id and whether
        /// they are online are always added.
        /// </summary>
        public static JsonObject Filter(Account account, string keys)
        {
            var result = new JsonObject();
            foreach (string key in keys.Split(','))
            {
                string[] path = key.Trim().Split('.');
                if (path[0] == string.Empty)
                {
                    continue;
                }
                if (path[0] == "fighters" && path.Length > 1)
                {
                    JsonNode value = Pick(FindFighter(account.Doc, path[1]), path, 2);
                    if (value == null)
                    {
                        continue;
                    }
                    if (!(result["fighters"] is JsonArray fighters))
                    {
                        fighters = new JsonArray(new JsonObject());
                        result["fighters"] = fighters;
                    }
                    var rest = new List<string>(path).GetRange(1, path.Length - 1);
                    SetPath((JsonObject)fighters[0], rest, value.DeepClone());
                }
                else
                {
                    JsonNode value = Pick(account.Doc, path);
                    if (value != null)
                    {
                        SetPath(result, path, value.DeepClone());
                    }
                }
            }
            return AddIdentity(result, account);
        }

        public static JsonObject AddIdentity(JsonObject data, Account account)
        {
            if (!(data["user"] is JsonObject user))
            {
                user = new JsonObject();
                data["user"] = user;
            }
            user["id"] = account.Id;
            user["online"] = account.Online;
            return data;
        }
    }
}
