// Stand-in for the game's server: the game API, the routes that src/Server.cs and
// src/Protocol/KimuraProtocol.cs build (the same under /v2/ and /v3/), answering with the status
// codes and JSON fields that Kimura's handlers read. Every answer is made from what was sent before,
// but the daily minigame's prize table, which the operator sets in MinigamePrizes.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class Api
    {
        private const int TokenHours = 24;
        /// <summary>Seconds of lobby search after which a poll may answer with a stored fighter as the bot.</summary>
        private const int BotTime = 20;

        private readonly Dictionary<string, Account> m_Accounts = new Dictionary<string, Account>();
        private readonly Dictionary<string, List<JsonObject>> m_Mailboxes = new Dictionary<string, List<JsonObject>>();
        private readonly Dictionary<string, Match> m_Matches = new Dictionary<string, Match>();
        private readonly List<LobbyEntry> m_Lobby = new List<LobbyEntry>();
        /// <summary>League boards by league id, and the daily minigame boards by "day/type".</summary>
        private readonly Dictionary<string, Dictionary<string, ScoreEntry>> m_Boards = new Dictionary<string, Dictionary<string, ScoreEntry>>();
        private readonly Dictionary<string, Dictionary<string, ScoreEntry>> m_Minigames = new Dictionary<string, Dictionary<string, ScoreEntry>>();
        /// <summary>The fighters' PvP points by fighter id, each with its user and team.</summary>
        private readonly Dictionary<string, PointsEntry> m_Points = new Dictionary<string, PointsEntry>();
        /// <summary>The daily minigame's prizes by rank, as the operator set them in MinigamePrizes.json.</summary>
        private readonly JsonNode m_Prizes = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "MinigamePrizes.json")),
            null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip });

        public Answer Handle(Call c)
        {
            switch (c[0])
            {
                case "":
                    return Answer.Data(200, new JsonObject { ["time"] = Json.Time(DateTime.UtcNow) });
                case "login":
                    return Login(c);
                case "logout":
                    return Logout(c);
                case "account":
                    return AccountRoute(c);
                case "user":
                    return c[1] == "data" ? (c.Method == "PUT" ? UpdateUser(c) : GetUser(c)) : NoRoute();
                case "switch":
                    return SwitchFighter(c);
                case "message":
                    return c.Method == "GET" ? PollMessages(c) : PostMessage(c[1], c.JsonField("data"));
                case "friend":
                    return c[1] == "search" ? SearchUsers(c) : PostMessage(c[2], c.JsonField("message"));
                case "challenge":
                    return Challenge(c);
                case "match":
                    return MatchRoute(c);
                case "skills":
                case "turn":
                case "round":
                case "koas":
                    return c[1] == "poll" ? PollTurn(c) : PostTurn(c);
                case "replay":
                    return Replay(c);
                case "lobby":
                    return LobbyRoute(c);
                case "leaderboard":
                    return c[1] == "info" ? Leagues() : (c.Method == "GET" ? GetBoard(c) : PostScore(c));
                case "tournament":
                    // No tournaments are held on this server, so there are none to list or join.
                    return c.Count < 2 || c[1] == string.Empty ? Answer.Data(200, new JsonArray()) : Answer.Error(404, "no such tournament");
                case "dmg":
                    return Minigame(c);
                case "points":
                    return c.Method == "GET" ? GetPoints(c) : PostPoints(c);
                case "teamboard":
                    return TeamBoard();
                case "day":
                    return Day();
                case "config":
                    // No settings are overridden: the client keeps its own (base64 of an empty object).
                    return Answer.Data(200, Convert.ToBase64String(Encoding.UTF8.GetBytes("{}")));
                case "names":
                    return RandomNames(c);
                case "campaign":
                    return Answer.Error(404, "no campaigns are held");
                case "push":
                    // No push service stands behind this server; the friend must exist.
                    return Find(c[2]) != null ? Answer.Data(200, new JsonObject { ["sent"] = c[3] }) : Answer.Error(404, "no such user");
                default:
                    return NoRoute();
            }
        }

        private static Answer NoRoute()
        {
            return Answer.Error(404, "no route");
        }

        #region Accounts

        private Account Find(string id)
        {
            Account account;
            return id != null && m_Accounts.TryGetValue(id, out account) ? account : null;
        }

        private Account FindByName(string username)
        {
            return m_Accounts.Values.FirstOrDefault(a => a.Username != string.Empty &&
                string.Equals(a.Username, username, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The account whose current token the request carries in X-API-Key.</summary>
        private Account Caller(Call c)
        {
            string token = c.Header("X-API-Key");
            return token == string.Empty ? null : m_Accounts.Values.FirstOrDefault(a => a.Online && a.Token == token);
        }

        private Answer AccountRoute(Call c)
        {
            switch (c[1])
            {
                case "check":
                    return CheckUsername(c);
                case "create":
                    return CreateAccount(c);
                case "merge":
                    return MergeAccount(c);
                case "search":
                    return SearchPlatform(c);
                case "social":
                    return AddSocial(c);
                case "random":
                    return RandomAccount(c);
                default:
                    return NoRoute();
            }
        }

        private Answer CheckUsername(Call c)
        {
            string username = (c.Field("username") ?? string.Empty).Trim();
            if (username == string.Empty)
            {
                return Answer.Error(451, "a username is needed");
            }
            Account account = FindByName(username);
            if (account == null)
            {
                return Answer.Error(404, "no such user");
            }
            var data = new JsonObject { ["_id"] = account.Id };
            if (account.Question != string.Empty)
            {
                data["question"] = account.Question;
            }
            return Answer.Data(409, data);
        }

        private Answer CreateAccount(Call c)
        {
            var doc = c.JsonField("data") as JsonObject;
            string username = (c.Field("username") ?? string.Empty).Trim();
            string email = (c.Field("email") ?? string.Empty).Trim();
            if (doc == null || !(doc["user"] is JsonObject user) || username == string.Empty || string.IsNullOrEmpty(c.Field("password")))
            {
                return Answer.Error(400, "data, username and password are needed");
            }
            // The account takes the user's own id from the data; one is made when it has none.
            string id = Json.Str(user["id"]) ?? Json.Str(user["_id"]);
            if (string.IsNullOrEmpty(id))
            {
                id = Json.NewId();
                user["id"] = id;
            }
            Account taken = Find(id) ?? FindByName(username) ?? m_Accounts.Values.FirstOrDefault(a =>
                email != string.Empty && string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase));
            if (taken != null)
            {
                return Answer.Data(409, new JsonObject { ["username"] = taken.Username });
            }
            var account = new Account
            {
                Id = id,
                Username = username,
                Email = email,
                Password = c.Field("password"),
                Question = c.Field("question") ?? string.Empty,
                AnswerText = c.Field("answer") ?? string.Empty,
                Doc = doc,
            };
            if (!string.IsNullOrEmpty(c.Field("udid")))
            {
                account.Devices.Add(c.Field("udid"));
            }
            m_Accounts[id] = account;
            return Answer.Data(200, new JsonObject { ["_id"] = id, ["username"] = username });
        }

        private bool PasswordMatches(Account account, string password)
        {
            return password != null && (password == account.Password || account.Socials.ContainsValue(password));
        }

        private Answer Login(Call c)
        {
            string name = c.Field("email") ?? string.Empty;
            // Of the accounts found (several may have been made on one device), the one the password opens.
            Account account = m_Accounts.Values.Where(a =>
                (string.Equals(a.Email, name, StringComparison.OrdinalIgnoreCase) && a.Email != string.Empty ||
                 string.Equals(a.Username, name, StringComparison.OrdinalIgnoreCase) ||
                 a.Devices.Contains(name) || a.Id == name)).OrderBy(a => PasswordMatches(a, c.Field("password")) ? 0 : 1).FirstOrDefault() ??
                // A platform sign-in that a merge linked to an account logs in to it by its credential.
                m_Accounts.Values.FirstOrDefault(a => c.Field("password") != null && a.Socials.ContainsValue(c.Field("password")));
            if (account == null)
            {
                return Answer.Error(404, "no such account");
            }
            if (!PasswordMatches(account, c.Field("password")))
            {
                return Answer.Error(401, "wrong password");
            }
            account.Token = Guid.NewGuid().ToString("N");
            account.Expires = DateTime.UtcNow.AddHours(TokenHours);
            var data = (JsonObject)account.Doc.DeepClone();
            data["_id"] = account.Id;
            data["token"] = account.Token;
            data["expires"] = Json.Time(account.Expires);
            return Answer.Data(200, data);
        }

        private Answer Logout(Call c)
        {
            Account account = Find(c[1]);
            if (account == null)
            {
                return Answer.Error(404, "no such user");
            }
            account.Token = string.Empty;
            m_Lobby.RemoveAll(e => e.UserId == account.Id);
            return Answer.Data(200, new JsonObject { ["_id"] = account.Id });
        }

        private Answer MergeAccount(Call c)
        {
            Account account = Find(c[2]);
            if (account == null)
            {
                return Answer.Error(404, "no such account");
            }
            // The answer proves the account is the player's: the answer to its question, or, for an
            // account without one, its password. The platform sign-in sent is then linked to it.
            string answer = (c.Field("answer") ?? string.Empty).Trim();
            string expected = account.AnswerText != string.Empty ? account.AnswerText.Trim() : account.Password;
            if (string.IsNullOrEmpty(c.Field("password")) || !string.Equals(answer, expected, StringComparison.OrdinalIgnoreCase))
            {
                return Answer.Error(401, "wrong password or answer");
            }
            account.Socials[c.Field("platform") ?? "google"] = c.Field("password");
            return Answer.Data(200, new JsonObject { ["_id"] = account.Id, ["username"] = account.Username });
        }

        private Answer AddSocial(Call c)
        {
            Account account = Find(c[2]);
            string platform = c.Field("platform");
            string socialId = c.Field("password");
            if (account == null || string.IsNullOrEmpty(platform) || string.IsNullOrEmpty(socialId))
            {
                return Answer.Error(404, "no such user");
            }
            if (m_Accounts.Values.Any(a => a != account && a.Socials.TryGetValue(platform, out string other) && other == socialId))
            {
                return Answer.Error(409, "that social id belongs to another account");
            }
            account.Socials[platform] = socialId;
            return Answer.Data(200, new JsonObject { ["_id"] = account.Id });
        }

        private Answer SearchPlatform(Call c)
        {
            string platform = c[2];
            var wanted = new HashSet<string>(c.Header("X-Search").Split(','));
            var found = new JsonArray();
            foreach (Account account in m_Accounts.Values)
            {
                if (account.Socials.TryGetValue(platform, out string socialId) && wanted.Contains(socialId))
                {
                    found.Add(new JsonObject { ["_id"] = account.Id, [platform + "SID"] = socialId });
                }
            }
            return Answer.Data(200, found);
        }

        private Answer RandomAccount(Call c)
        {
            Account caller = Caller(c);
            List<Account> others = m_Accounts.Values.Where(a => a != caller).ToList();
            // Players on the named league's board come first.
            Dictionary<string, ScoreEntry> board;
            if (m_Boards.TryGetValue(c[2], out board) && others.Any(a => board.ContainsKey(a.Id)))
            {
                others = others.Where(a => board.ContainsKey(a.Id)).ToList();
            }
            if (others.Count == 0)
            {
                return Answer.Error(404, "no other players");
            }
            Account pick = others[Json.Random.Next(others.Count)];
            JsonObject doc = Json.AddIdentity((JsonObject)pick.Doc.DeepClone(), pick);
            return Answer.Data(200, new JsonObject { ["_id"] = pick.Id, ["data"] = doc });
        }

        private Answer RandomNames(Call c)
        {
            int amount;
            int.TryParse(c[1], out amount);
            Account caller = Caller(c);
            List<string> names = m_Accounts.Values.Where(a => a != caller && a.Username != string.Empty)
                .Select(a => a.Username).OrderBy(n => Json.Random.Next()).Take(amount).ToList();
            if (amount <= 0 || names.Count < amount)
            {
                return Answer.Error(404, "not enough players");
            }
            return Answer.Data(200, new JsonArray(names.Select(n => (JsonNode)n).ToArray()));
        }

        #endregion Accounts

        #region User data

        private Answer UpdateUser(Call c)
        {
            var doc = c.JsonField("data") as JsonObject;
            if (doc == null || !(doc["user"] is JsonObject))
            {
                return Answer.Error(400, "data with a user is needed");
            }
            Account account = Find(c[2]);
            if (account == null)
            {
                return Answer.Error(404, "no such user");
            }
            account.Doc = doc;
            string username = Json.Str(Json.Pick(doc, new[] { "user", "username" }));
            if (!string.IsNullOrEmpty(username))
            {
                account.Username = username;
            }
            return Answer.Data(200, new JsonObject { ["_id"] = account.Id });
        }

        /// <summary>
        /// The whole user data, or with X-Filter only the keys named. Several comma-separated ids
        /// answer with a list.
        /// </summary>
        private Answer GetUser(Call c)
        {
            string keys = c.Header("X-Filter");
            string[] ids = c[2].Split(',');
            var found = new JsonArray();
            foreach (string id in ids)
            {
                Account account = Find(id);
                if (account != null)
                {
                    found.Add(keys == string.Empty ? account.Doc.DeepClone() : Json.Filter(account, keys));
                }
            }
            if (found.Count == 0)
            {
                return Answer.Error(404, "no such user");
            }
            if (ids.Length == 1)
            {
                JsonNode one = found[0];
                found.RemoveAt(0);
                return Answer.Data(200, one);
            }
            return Answer.Data(200, found);
        }

        private Answer SwitchFighter(Call c)
        {
            Account account = Find(c[1]);
            if (account == null || account.User == null)
            {
                return Answer.Error(404, "no such user");
            }
            account.User["active"] = c[2];
            return Answer.Data(200, new JsonObject { ["active"] = c[2] });
        }

        private Answer SearchUsers(Call c)
        {
            string search = c.Header("X-Search").Trim();
            string keys = c.Header("X-Filter");
            var found = new JsonArray();
            foreach (Account account in m_Accounts.Values)
            {
                if (account.Id != c[2] && account.Username != string.Empty && search != string.Empty &&
                    account.Username.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    found.Add(new JsonObject { ["_id"] = account.Id, ["data"] = Json.Filter(account, keys) });
                }
            }
            return found.Count == 0 ? Answer.Error(404, "no users found") : Answer.Data(200, found);
        }

        #endregion User data

        #region Messages

        private void Deliver(string recipient, JsonNode message)
        {
            List<JsonObject> box;
            if (!m_Mailboxes.TryGetValue(recipient, out box))
            {
                box = new List<JsonObject>();
                m_Mailboxes[recipient] = box;
            }
            box.Add(new JsonObject { ["_id"] = Json.NewId(), ["sent"] = Json.Time(DateTime.UtcNow), ["data"] = message });
        }

        /// <summary>message/{recipient} and friend/invite|accept|cancel/{recipient}: kept until polled.</summary>
        private Answer PostMessage(string recipient, JsonNode message)
        {
            if (string.IsNullOrEmpty(recipient) || message == null)
            {
                return Answer.Error(400, "a recipient and a message are needed");
            }
            Deliver(recipient, message);
            return Answer.Data(200, new JsonObject { ["to"] = recipient });
        }

        /// <summary>Hands over and clears the user's messages: a list of {"data": message}.</summary>
        private Answer PollMessages(Call c)
        {
            Account account = Find(c[1]);
            if (account == null)
            {
                return Answer.Error(404, "no such user");
            }
            // A token other than the last login's means the account has logged in elsewhere.
            if (!account.Online || c.Header("X-API-Key") != account.Token)
            {
                return Answer.Error(401, "not logged in");
            }
            List<JsonObject> box;
            if (!m_Mailboxes.TryGetValue(account.Id, out box) || box.Count == 0)
            {
                return new Answer(204, null);
            }
            m_Mailboxes.Remove(account.Id);
            return new Answer(200, new JsonArray(box.ToArray()).ToJsonString());
        }

        #endregion Messages

        #region Challenges and matches

        private Match FindMatch(string id)
        {
            Match match;
            return id != null && m_Matches.TryGetValue(id, out match) ? match : null;
        }

        /// <summary>Forwards a challenge message to its "oppId", with the match id as its session.</summary>
        private void Forward(JsonObject message, Match match)
        {
            JsonObject copy = (JsonObject)message.DeepClone();
            copy["sessionId"] = match.Id;
            string to = Json.Str(copy["oppId"]);
            if (!string.IsNullOrEmpty(to))
            {
                Deliver(to, copy);
            }
        }

        private Answer Challenge(Call c)
        {
            switch (c[1])
            {
                case "create":
                    return CreateChallenge(c);
                case "accept":
                    return TakeUpChallenge(c, "accepted");
                case "join":
                    return TakeUpChallenge(c, "joined");
                case "reject":
                case "cancel":
                    return CloseChallenge(c);
                case "cleanup":
                    return EndMatch(c[2], "ended");
                case "find":
                    var open = new JsonArray();
                    foreach (Match match in m_Matches.Values)
                    {
                        if (match.Open && match.Players.Any(p => p.UserId == c[2]))
                        {
                            open.Add(match.Summary());
                        }
                    }
                    return Answer.Data(200, open);
                default:
                    return NoRoute();
            }
        }

        private Answer CreateChallenge(Call c)
        {
            var message = c.JsonField("data") as JsonObject;
            if (message == null)
            {
                return Answer.Error(400, "a challenge message is needed");
            }
            string from = Json.Str(message["userId"]);
            string to = Json.Str(message["oppId"]);
            if (string.IsNullOrEmpty(from) || string.IsNullOrEmpty(to))
            {
                return Answer.Error(400, "userId and oppId are needed");
            }
            if (m_Matches.Values.Any(m => m.State == "requested" && m.Players.Any(p => p.UserId == from) && m.Players.Any(p => p.UserId == to)))
            {
                return Answer.Error(409, "a challenge between these players is already waiting");
            }
            var match = new Match { Id = Json.NewId(), State = "requested" };
            match.Players.Add(new Player { UserId = from, FighterId = Json.Str(message["fighterId"]), Username = Json.Str(message["username"]) });
            match.Players.Add(new Player { UserId = to, FighterId = Json.Str(message["oppFigId"]) });
            m_Matches[match.Id] = match;
            Forward(message, match);
            return Answer.Data(200, new JsonObject { ["_id"] = match.Id });
        }

        /// <summary>Accept (the challenged side) or join (the challenger): keeps the fighter sent, answers the player index.</summary>
        private Answer TakeUpChallenge(Call c, string state)
        {
            Match match = FindMatch(c[2]);
            var message = c.JsonField("message") as JsonObject;
            JsonNode fighter = c.JsonField("fighter");
            if (match == null || !match.Open)
            {
                return Answer.Error(404, "no such challenge");
            }
            if (message == null || fighter == null)
            {
                return Answer.Error(400, "message and fighter are needed");
            }
            int index = match.IndexOf(Json.Str(message["userId"]), Json.Str(message["fighterId"]));
            if (index < 0)
            {
                return Answer.Error(400, "not a player of this challenge");
            }
            Player player = match.Players[index];
            player.Fighter = fighter;
            player.Username = Json.Str(message["username"]) ?? player.Username;
            match.State = state;
            // The challenger waits for the accept; the accepting side learns of the join through match/poll.
            if (state == "accepted")
            {
                Forward(message, match);
            }
            return Answer.Data(200, new JsonObject { ["_id"] = match.Id, ["player"] = index });
        }

        private Answer CloseChallenge(Call c)
        {
            // An unknown or finished challenge is closed already; the message still goes on.
            Match match = FindMatch(c[2]);
            var message = c.JsonField("message") as JsonObject;
            if (match != null && match.Open && (match.State == "requested" || c[1] == "cancel"))
            {
                match.State = "closed";
            }
            if (message != null)
            {
                if (match != null)
                {
                    Forward(message, match);
                }
                else if (!string.IsNullOrEmpty(Json.Str(message["oppId"])))
                {
                    Deliver(Json.Str(message["oppId"]), message);
                }
            }
            return Answer.Data(200, new JsonObject { ["_id"] = c[2] });
        }

        private Answer EndMatch(string id, string state)
        {
            Match match = FindMatch(id);
            if (match == null)
            {
                return Answer.Error(404, "no such match");
            }
            if (match.Open)
            {
                match.State = state;
            }
            return Answer.Data(200, new JsonObject { ["_id"] = match.Id, ["state"] = match.State });
        }

        private Answer MatchRoute(Call c)
        {
            switch (c[1])
            {
                case "poll":
                    return PollMatch(c);
                case "who":
                    return AttackOrder(c);
                case "end":
                    return EndMatch(c[2], "ended");
                case "Quit":
                    var message = c.JsonField("message") as JsonObject;
                    Answer answer = EndMatch(c[2], "quit");
                    if (answer.Status == 200 && message != null)
                    {
                        Forward(message, FindMatch(c[2]));
                    }
                    return answer;
                default:
                    return NoRoute();
            }
        }

        /// <summary>match/poll/{match}/{fighter}: the other side's fighter once it has been sent.</summary>
        private Answer PollMatch(Call c)
        {
            Match match = FindMatch(c[2]);
            if (match == null || !match.Open)
            {
                return Answer.Error(404, "no such match");
            }
            Player other = match.Players.FirstOrDefault(p => p.FighterId != c[3]);
            if (other == null || other.Fighter == null)
            {
                return new Answer(204, null);
            }
            return Answer.Data(200, new JsonObject { ["fighter"] = other.Fighter.DeepClone() });
        }

        /// <summary>match/who/{match}/{round}/{index}: whether that player attacks first this round.</summary>
        private Answer AttackOrder(Call c)
        {
            Match match = FindMatch(c[2]);
            if (match == null)
            {
                return Answer.Error(400, "no such match");
            }
            int first;
            if (!match.FirstAttacker.TryGetValue(c[3], out first))
            {
                first = Json.Random.Next(2);
                match.FirstAttacker[c[3]] = first;
            }
            return Answer.Data(200, new JsonObject { ["attack"] = c[4] == first.ToString() });
        }

        /// <summary>
        /// skills|turn|round|koas/{..}/{match}/{fighter}: one side's data for a turn, kept once under
        /// its path; the poll (the same path after "poll") hands it to the other side.
        /// </summary>
        private Answer PostTurn(Call c)
        {
            if (FindMatch(c[c.Count - 2]) == null)
            {
                return Answer.Error(404, "no such match");
            }
            JsonNode data = c.JsonField("data");
            if (data == null)
            {
                return Answer.Error(400, "data is needed");
            }
            Match match = FindMatch(c[c.Count - 2]);
            string key = c[0] + "/" + string.Join("/", c.Seg.Skip(1));
            if (match.Posts.ContainsKey(key))
            {
                return Answer.Error(409, "already posted");
            }
            match.Posts[key] = data;
            return Answer.Data(201, new JsonObject { ["_id"] = match.Id });
        }

        private Answer PollTurn(Call c)
        {
            Match match = FindMatch(c[c.Count - 2]);
            if (match == null)
            {
                return Answer.Error(404, "no such match");
            }
            JsonNode data;
            string key = c[0] + "/" + string.Join("/", c.Seg.Skip(2));
            if (!match.Posts.TryGetValue(key, out data))
            {
                return new Answer(204, null);
            }
            return Answer.Data(200, data.DeepClone());
        }

        /// <summary>replay: the matches with both fighters; replay/{match}: its two fighters, each with "playeridx".</summary>
        private Answer Replay(Call c)
        {
            if (c.Count < 2 || c[1] == string.Empty)
            {
                var list = new JsonArray();
                foreach (Match m in m_Matches.Values.Where(m => m.Players.All(p => p.Fighter != null)).OrderByDescending(m => m.Created))
                {
                    list.Add(m.Summary());
                }
                return Answer.Data(200, list);
            }
            Match match = FindMatch(c[1]);
            if (match == null || match.Players.Any(p => !(p.Fighter is JsonObject)))
            {
                return Answer.Error(404, "no such match");
            }
            var fighters = new JsonArray();
            for (int i = 0; i < match.Players.Count; i++)
            {
                var fighter = (JsonObject)match.Players[i].Fighter.DeepClone();
                fighter["playeridx"] = i;
                fighters.Add(fighter);
            }
            return Answer.Data(200, fighters);
        }

        #endregion Challenges and matches

        #region Lobby

        private Answer LobbyRoute(Call c)
        {
            switch (c[1])
            {
                case "join":
                    return JoinLobby(c);
                case "poll":
                    return PollLobby(c);
                case "purge":
                    int removed = m_Lobby.RemoveAll(e => e.UserId == c[2]);
                    return removed == 0 ? Answer.Error(404, "not in a lobby") : Answer.Data(200, new JsonObject { ["left"] = removed });
                default:
                    return NoRoute();
            }
        }

        private JsonObject StoredFighter(string userId, string fighterId)
        {
            Account account = Find(userId);
            JsonObject fighter = account == null ? null : Json.FindFighter(account.Doc, fighterId);
            return fighter == null ? null : (JsonObject)fighter.DeepClone();
        }

        /// <summary>
        /// lobby/join/{user}/{fighter}/{version}/{lobby}: waits in the lobby, or is paired at once with
        /// a player already waiting in the same lobby and version.
        /// </summary>
        private Answer JoinLobby(Call c)
        {
            string userId = c[2];
            string fighterId = c[3];
            JsonObject fighter = StoredFighter(userId, fighterId);
            if (fighter == null)
            {
                return Answer.Error(404, "no such user or fighter");
            }
            if (m_Lobby.Any(e => e.UserId == userId && e.MatchId == null && !e.Bot))
            {
                return Answer.Error(409, "already waiting in a lobby");
            }
            var entry = new LobbyEntry { Id = Json.NewId(), UserId = userId, FighterId = fighterId, Version = c[4], Lobby = c[5] };
            LobbyEntry waiting = m_Lobby.FirstOrDefault(e => e.MatchId == null && !e.Bot && e.Lobby == entry.Lobby &&
                e.Version == entry.Version && e.UserId != userId);
            if (waiting != null)
            {
                var match = new Match { Id = Json.NewId(), State = "joined" };
                foreach (LobbyEntry e in new[] { waiting, entry })
                {
                    match.Players.Add(new Player { UserId = e.UserId, FighterId = e.FighterId, Username = Find(e.UserId).Username,
                        Fighter = StoredFighter(e.UserId, e.FighterId) });
                    e.MatchId = match.Id;
                }
                m_Matches[match.Id] = match;
            }
            m_Lobby.Add(entry);
            return Answer.Data(200, new JsonObject { ["_id"] = entry.Id, ["botTime"] = BotTime });
        }

        /// <summary>
        /// lobby/poll/{entry}/{seconds}: 200 with the opponent's fighter once paired; after botTime,
        /// 206 with another player's stored fighter to fight offline; otherwise 204.
        /// </summary>
        private Answer PollLobby(Call c)
        {
            LobbyEntry entry = m_Lobby.FirstOrDefault(e => e.Id == c[2]);
            if (entry == null)
            {
                return Answer.Error(404, "not in a lobby");
            }
            Match match = FindMatch(entry.MatchId);
            if (match != null)
            {
                int index = match.IndexOf(entry.UserId, entry.FighterId);
                Player other = match.Players[1 - index];
                var fighter = (JsonObject)other.Fighter.DeepClone();
                fighter["pvpIdx"] = index;
                fighter["matchId"] = match.Id;
                fighter["ownerName"] = other.Username;
                return Answer.Data(200, new JsonObject { ["fighter"] = fighter });
            }
            int seconds;
            int.TryParse(c[3], out seconds);
            if (seconds >= BotTime)
            {
                List<Account> others = m_Accounts.Values.Where(a => a.Id != entry.UserId &&
                    Json.FindFighter(a.Doc, Json.Str(a.User["active"])) != null).ToList();
                if (others.Count > 0)
                {
                    Account pick = others[Json.Random.Next(others.Count)];
                    JsonObject fighter = StoredFighter(pick.Id, Json.Str(pick.User["active"]));
                    fighter["ownerName"] = pick.Username;
                    entry.Bot = true;
                    return Answer.Data(206, new JsonObject { ["fighter"] = fighter });
                }
            }
            return new Answer(204, null);
        }

        #endregion Lobby

        #region Scores

        private static int Score(Call c)
        {
            int score;
            return int.TryParse(c.Field("score") ?? c.Field("points"), out score) ? score : int.MinValue;
        }

        private static List<ScoreEntry> Ranked(Dictionary<string, ScoreEntry> board)
        {
            return board.Values.OrderByDescending(e => e.Points).ToList();
        }

        /// <summary>A board row as LeaderboardUser reads it; ranks are zero-based.</summary>
        private static JsonObject Row(List<ScoreEntry> ranked, ScoreEntry entry, string league)
        {
            int rank = ranked.IndexOf(entry);
            if (rank < 0)
            {
                rank = ranked.Count;
            }
            return new JsonObject
            {
                ["id"] = entry.UserId,
                ["username"] = entry.Username,
                ["rank"] = rank,
                ["points"] = entry.Points,
                ["league"] = league,
                ["percentile"] = (rank + 1) * 100 / Math.Max(1, ranked.Count),
            };
        }

        private Dictionary<string, ScoreEntry> Board(Dictionary<string, Dictionary<string, ScoreEntry>> boards, string id)
        {
            Dictionary<string, ScoreEntry> board;
            if (!boards.TryGetValue(id, out board))
            {
                board = new Dictionary<string, ScoreEntry>();
                boards[id] = board;
            }
            return board;
        }

        /// <summary>leaderboard/{user}/{username}/{league}: adds the score to the player's points there.</summary>
        private Answer PostScore(Call c)
        {
            int score = Score(c);
            if (score == int.MinValue || c[1] == string.Empty)
            {
                return Answer.Error(400, "a score is needed");
            }
            Dictionary<string, ScoreEntry> board = Board(m_Boards, c[3]);
            ScoreEntry entry;
            bool created = !board.TryGetValue(c[1], out entry);
            if (created)
            {
                entry = new ScoreEntry { UserId = c[1] };
                board[c[1]] = entry;
            }
            entry.Username = c[2];
            entry.Points += score;
            return Answer.Data(created ? 201 : 200, new JsonObject { ["me"] = Row(Ranked(board), entry, c[3]) });
        }

        /// <summary>The league's rows, or with X-Search ("id.username,...") only those players, and the caller's own row.</summary>
        private Answer GetBoard(Call c)
        {
            Dictionary<string, ScoreEntry> board = Board(m_Boards, c[3]);
            List<ScoreEntry> ranked = Ranked(board);
            ScoreEntry me;
            if (!board.TryGetValue(c[1], out me))
            {
                me = new ScoreEntry { UserId = c[1], Username = c[2] };
            }
            string search = c.Header("X-Search");
            var friends = new HashSet<string>(search.Split(',').Select(f => f.Split('.')[0]));
            var rows = new JsonArray();
            foreach (ScoreEntry entry in ranked)
            {
                if (search == string.Empty || friends.Contains(entry.UserId) || entry == me)
                {
                    rows.Add(Row(ranked, entry, c[3]));
                }
            }
            return Answer.Data(200, new JsonObject { ["me"] = Row(ranked, me, c[3]), ["rows"] = rows });
        }

        /// <summary>leaderboard/info: the leagues that have boards, each with the points range held in it (a bare list).</summary>
        private Answer Leagues()
        {
            var leagues = new JsonArray();
            foreach (var pair in m_Boards.Where(b => b.Value.Count > 0).OrderBy(b => b.Key, StringComparer.Ordinal))
            {
                leagues.Add(new JsonObject
                {
                    ["league"] = pair.Key,
                    ["min"] = pair.Value.Values.Min(e => e.Points),
                    ["max"] = pair.Value.Values.Max(e => e.Points),
                    ["prizes"] = new JsonArray(),
                });
            }
            return new Answer(200, leagues.ToJsonString());
        }

        /// <summary>dmg/prize: the prize table; dmg/{user}/{type}: today's minigame board; a post keeps the player's best score.</summary>
        private Answer Minigame(Call c)
        {
            if (c[1] == "prize")
            {
                return Answer.Data(200, m_Prizes.DeepClone());
            }
            Dictionary<string, ScoreEntry> board = Board(m_Minigames, DayNumber() + "/" + c[2]);
            if (c.Method == "GET")
            {
                var rows = new JsonArray();
                List<ScoreEntry> ranked = Ranked(board);
                for (int i = 0; i < ranked.Count; i++)
                {
                    rows.Add(new JsonObject { ["userId"] = ranked[i].UserId, ["rank"] = i + 1, ["points"] = ranked[i].Points, ["username"] = ranked[i].Username });
                }
                return Answer.Data(200, rows);
            }
            int score = Score(c);
            if (score == int.MinValue)
            {
                return Answer.Error(400, "a score is needed");
            }
            ScoreEntry entry;
            bool created = !board.TryGetValue(c[1], out entry);
            if (created)
            {
                entry = new ScoreEntry { UserId = c[1], Points = score };
                board[c[1]] = entry;
            }
            entry.Username = c.Field("username") ?? (Find(c[1]) != null ? Find(c[1]).Username : c[1]);
            entry.Points = Math.Max(entry.Points, score);
            // 202: the player already had a score today.
            return Answer.Data(created ? 201 : 202, new JsonObject { ["points"] = entry.Points });
        }

        /// <summary>points/{user}/{fighter}/{team}: adds the "pvp" points sent to the fighter's, in its team.</summary>
        private Answer PostPoints(Call c)
        {
            var data = c.JsonField("data") as JsonObject;
            if (data == null || c[3] == string.Empty)
            {
                return Answer.Error(400, "data, a user, a fighter and a team are needed");
            }
            PointsEntry entry;
            bool created = !m_Points.TryGetValue(c[2], out entry);
            if (created)
            {
                entry = new PointsEntry { FighterId = c[2] };
                m_Points[c[2]] = entry;
            }
            entry.UserId = c[1];
            entry.TeamId = c[3];
            int pvp;
            if (data["pvp"] != null && int.TryParse(Json.Str(data["pvp"]), out pvp))
            {
                entry.Points += pvp;
            }
            return Answer.Data(created ? 201 : 200, new JsonObject { ["pvpPoints"] = entry.Points });
        }

        /// <summary>points/{user}/{fighter}/{team}: the fighters by points, or with X-Team only those of the team.</summary>
        private Answer GetPoints(Call c)
        {
            bool team = c.Header("X-Team") == "true";
            var rows = new JsonArray();
            foreach (PointsEntry entry in m_Points.Values.Where(e => !team || e.TeamId == c[3]).OrderByDescending(e => e.Points))
            {
                rows.Add(new JsonObject { ["userId"] = entry.UserId, ["fighterId"] = entry.FighterId, ["pvpPoints"] = entry.Points });
            }
            return Answer.Data(200, rows);
        }

        /// <summary>teamboard: each team's points, the sum of its fighters'.</summary>
        private Answer TeamBoard()
        {
            var rows = new JsonArray();
            foreach (var team in m_Points.Values.GroupBy(e => e.TeamId))
            {
                rows.Add(new JsonObject { ["teamId"] = team.Key, ["points"] = team.Sum(e => e.Points) });
            }
            return Answer.Data(200, rows);
        }

        private static int DayNumber()
        {
            return (int)(DateTime.UtcNow - DateTime.UnixEpoch).TotalDays;
        }

        /// <summary>day: the server's day number (days since 1970, UTC) and the seconds till the next.</summary>
        private static Answer Day()
        {
            DateTime now = DateTime.UtcNow;
            int seconds = (int)Math.Ceiling((now.Date.AddDays(1) - now).TotalSeconds);
            return Answer.Data(200, new JsonObject { ["day"] = DayNumber(), ["micro"] = seconds });
        }

        #endregion Scores
    }
}
