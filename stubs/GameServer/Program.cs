// Stand-in for the game's server (not rebuilt): a plain ASP.NET Core minimal API answering the endpoints the game's
// ServerAPI calls, each from what the request sent and what the server stored in memory; no canned answers.
// This file: the host (`dotnet run --project stubs/GameServer` listens on GAME_SERVER_URL, default
// http://127.0.0.1:5080), GameServerApp for tests that start it in-process, the in-memory state, the server's data
// (the game's info docs) and the helpers every endpoint uses.
// Requests: the player is named by the `Authorization: token <token>` header (no token: 401); a token seen for the
// first time makes a new player. Two endpoints need no token: POST /player/register, which makes a new player with a
// new random token, and GET /account/verify/{code}, the link of the verification e-mail (see Accounts.cs).
// POST data is the JSON object body. Replies: 2xx with a JSON object whose top-level keys are the data; errors:
// non-2xx with {"error": "text"}.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string url = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(url))
            {
                url = GameServerApp.DefaultUrl;
            }
            WebApplication app = GameServerApp.Build(url);
            app.Start();
            Console.WriteLine("Game server stand-in listening on " + GameServerApp.BoundUrl(app));
            app.WaitForShutdown();
        }
    }

    /// <summary>Builds and starts the server; each built app has its own empty state.</summary>
    public static class GameServerApp
    {
        public const string DefaultUrl = "http://127.0.0.1:5080";

        /// <summary>Builds the server listening on url (port 0: a free port). clock: the server's time (null: the system's).</summary>
        public static WebApplication Build(string url, TimeProvider clock = null)
        {
            WebApplicationBuilder builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = new string[0],
                ContentRootPath = AppContext.BaseDirectory
            });
            builder.WebHost.UseUrls(url);
            builder.Logging.SetMinimumLevel(LogLevel.Warning);

            GameState state = new GameState(GameData.Load(Path.Combine(AppContext.BaseDirectory, "ServerData")), clock ?? TimeProvider.System);
            builder.Services.AddSingleton(state);
            WebApplication app = builder.Build();
            Players.Map(app, state);
            Clans.Map(app, state);
            Wars.Map(app, state);
            Rewards.Map(app, state);
            Accounts.Map(app, state);
            Purchases.Map(app, state);
            return app;
        }

        /// <summary>Builds and starts the server; BoundUrl gives its address, StopAsync/DisposeAsync end it.</summary>
        public static async Task<WebApplication> StartAsync(string url = "http://127.0.0.1:0", TimeProvider clock = null)
        {
            WebApplication app = Build(url, clock);
            await app.StartAsync();
            return app;
        }

        /// <summary>The address a started server listens on, with the port it was given (e.g. http://127.0.0.1:41234).</summary>
        public static string BoundUrl(WebApplication app)
        {
            return app.Urls.First();
        }

        /// <summary>
        /// For tests (there is no mail service): the link of the verification e-mail the server "sent" for the account
        /// made with this e-mail and not verified yet, as the full URL on this started server
        /// (e.g. http://127.0.0.1:41234/account/verify/AB12...); null when no verification is pending for it.
        /// </summary>
        public static string PendingVerificationLink(WebApplication app, string email)
        {
            GameState state = app.Services.GetRequiredService<GameState>();
            lock (state)
            {
                Player player = state.AccountOf(email);
                if (player == null || player.EmailVerified || player.VerificationCode == null)
                {
                    return null;
                }
                return BoundUrl(app).TrimEnd('/') + Accounts.VerifyPath(player.VerificationCode);
            }
        }
    }

    /// <summary>A refused request: the status and the error text sent back.</summary>
    internal sealed class ServerError : Exception
    {
        public readonly int Status;

        public ServerError(int status, string message) : base(message)
        {
            Status = status;
        }
    }

    /// <summary>Everything the server stores, in memory. Endpoints run one at a time under a lock on it.</summary>
    internal sealed class GameState
    {
        public readonly GameData Data;
        public readonly TimeProvider Clock;
        public readonly Random Random = new Random();
        public readonly Dictionary<string, Player> PlayersByToken = new Dictionary<string, Player>();
        public readonly Dictionary<string, Player> PlayersByCode = new Dictionary<string, Player>();
        /// <summary>E-mail accounts by their e-mail (trimmed, lower case).</summary>
        public readonly Dictionary<string, Player> PlayersByEmail = new Dictionary<string, Player>();
        /// <summary>Players waiting for their verification link to be followed, by the link's code.</summary>
        public readonly Dictionary<string, Player> PendingVerifications = new Dictionary<string, Player>();
        /// <summary>Store order ids whose diamonds were granted: each pays once, whoever sends it.</summary>
        public readonly HashSet<string> CreditedOrders = new HashSet<string>(StringComparer.Ordinal);
        public readonly Dictionary<string, Clan> Clans = new Dictionary<string, Clan>();
        public readonly Dictionary<DateTime, War> Wars = new Dictionary<DateTime, War>();
        public readonly Dictionary<string, Country> Countries = new Dictionary<string, Country>();
        /// <summary>The day's rumour (business 1..10), drawn on the day's first ask.</summary>
        public readonly Dictionary<DateTime, int> Rumours = new Dictionary<DateTime, int>();
        public long LastMessageId;
        public int LastClanNumber;

        public GameState(GameData data, TimeProvider clock)
        {
            Data = data;
            Clock = clock;
        }

        public DateTime Now
        {
            get { return Clock.GetUtcNow().UtcDateTime; }
        }

        public Player PlayerFor(string token)
        {
            Player player;
            if (!PlayersByToken.TryGetValue(token, out player))
            {
                player = AddPlayer(token);
            }
            return player;
        }

        /// <summary>A new player with a new random auth token.</summary>
        public Player NewPlayer()
        {
            string token;
            do
            {
                token = RandomNumberGenerator.GetHexString(40, true);
            }
            while (PlayersByToken.ContainsKey(token));
            return AddPlayer(token);
        }

        Player AddPlayer(string token)
        {
            Player player = new Player(token, NewCode(8, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789", code => PlayersByCode.ContainsKey(code)));
            PlayersByToken[token] = player;
            PlayersByCode[player.Code] = player;
            return player;
        }

        /// <summary>The player whose e-mail account has this e-mail; null if none.</summary>
        public Player AccountOf(string email)
        {
            Player player;
            return PlayersByEmail.TryGetValue(EmailKey(email), out player) ? player : null;
        }

        public static string EmailKey(string email)
        {
            return (email ?? string.Empty).Trim().ToLowerInvariant();
        }

        public Country CountryOf(string code)
        {
            Country country;
            if (!Countries.TryGetValue(code, out country))
            {
                country = new Country(code);
                Countries[code] = country;
            }
            return country;
        }

        public string NewCode(int length, string alphabet, Func<string, bool> taken)
        {
            while (true)
            {
                char[] chars = new char[length];
                for (int i = 0; i < length; i++)
                {
                    chars[i] = alphabet[Random.Next(alphabet.Length)];
                }
                string code = new string(chars);
                if (!taken(code))
                {
                    return code;
                }
            }
        }
    }

    /// <summary>
    /// The server's data: the game's info docs copied next to the server (ServerData/). ServerVarsInfo (Key, Value) is
    /// required. TechInfo gives the cards the server hands out (columns TechID, Golden); DailyRewardsInfo the 14-day
    /// calendar (columns Day, Type as a PrizeType name, Amount). Without them no card / no daily reward is given.
    /// </summary>
    internal sealed class GameData
    {
        readonly Dictionary<string, string> vars = new Dictionary<string, string>();
        public readonly List<int> NormalCards = new List<int>();
        public readonly List<int> GoldCards = new List<int>();
        public readonly Dictionary<int, KeyValuePair<string, int>> DailyRewards = new Dictionary<int, KeyValuePair<string, int>>();

        public static GameData Load(string folder)
        {
            GameData data = new GameData();
            string varsPath = Path.Combine(folder, "ServerVarsInfo.txt");
            if (!File.Exists(varsPath))
            {
                throw new FileNotFoundException("The server vars doc is missing", varsPath);
            }
            foreach (Dictionary<string, string> row in ReadDoc(varsPath))
            {
                data.vars[Cell(row, "Key")] = Cell(row, "Value");
            }
            string techPath = Path.Combine(folder, "TechInfo.txt");
            if (File.Exists(techPath))
            {
                foreach (Dictionary<string, string> row in ReadDoc(techPath))
                {
                    int id;
                    if (int.TryParse(Cell(row, "TechID"), NumberStyles.Integer, CultureInfo.InvariantCulture, out id))
                    {
                        string golden = Cell(row, "Golden");
                        (golden == "1" || golden.Equals("true", StringComparison.OrdinalIgnoreCase) ? data.GoldCards : data.NormalCards).Add(id);
                    }
                }
            }
            string dailyPath = Path.Combine(folder, "DailyRewardsInfo.txt");
            if (File.Exists(dailyPath))
            {
                foreach (Dictionary<string, string> row in ReadDoc(dailyPath))
                {
                    int day;
                    int amount;
                    if (int.TryParse(Cell(row, "Day"), NumberStyles.Integer, CultureInfo.InvariantCulture, out day)
                        && int.TryParse(Cell(row, "Amount"), NumberStyles.Integer, CultureInfo.InvariantCulture, out amount))
                    {
                        data.DailyRewards[day] = new KeyValuePair<string, int>(Cell(row, "Type"), amount);
                    }
                }
            }
            return data;
        }

        /// <summary>A tab-separated doc: a header row of column names, then a row per record; empty lines skipped.</summary>
        static List<Dictionary<string, string>> ReadDoc(string path)
        {
            List<Dictionary<string, string>> rows = new List<Dictionary<string, string>>();
            string[] header = null;
            foreach (string line in File.ReadAllLines(path))
            {
                if (line.Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = line.Split('\t').Select(c => c.Trim()).ToArray();
                if (header == null)
                {
                    header = cells;
                    continue;
                }
                Dictionary<string, string> row = new Dictionary<string, string>();
                for (int i = 0; i < header.Length && i < cells.Length; i++)
                {
                    if (header[i].Length > 0 && !row.ContainsKey(header[i]))
                    {
                        row[header[i]] = cells[i];
                    }
                }
                rows.Add(row);
            }
            return rows;
        }

        static string Cell(Dictionary<string, string> row, string column)
        {
            string value;
            return row.TryGetValue(column, out value) ? value : string.Empty;
        }

        string Var(string key)
        {
            string value;
            if (!vars.TryGetValue(key, out value) || value.Length == 0)
            {
                throw new InvalidOperationException("ServerVarsInfo has no value for " + key);
            }
            return value;
        }

        public double Number(string key)
        {
            return double.Parse(Var(key), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        public int Int(string key)
        {
            return (int)Number(key);
        }

        public bool Bool(string key)
        {
            return bool.Parse(Var(key));
        }

        public List<int> IntList(string key)
        {
            return Var(key).Split(',').Select(v => int.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToList();
        }

        public DateTime Time(string key)
        {
            return DateTime.Parse(Var(key), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
        }
    }

    /// <summary>One request being answered: who asks (null on the endpoints that need no token), the route values and
    /// the POST data.</summary>
    internal sealed class Call
    {
        public readonly GameState State;
        public readonly Player Player;
        readonly HttpContext http;
        readonly Dictionary<string, JsonElement> body;

        public Call(GameState state, Player player, HttpContext http, Dictionary<string, JsonElement> body)
        {
            State = state;
            Player = player;
            this.http = http;
            this.body = body;
        }

        public string Route(string name)
        {
            object value;
            return http.Request.RouteValues.TryGetValue(name, out value) && value != null ? value.ToString() : string.Empty;
        }

        /// <summary>The scheme and host the request was sent to, e.g. http://127.0.0.1:5080.</summary>
        public string BaseUrl
        {
            get { return http.Request.Scheme + "://" + http.Request.Host.Value; }
        }

        public string Text(string key)
        {
            JsonElement value = Need(key);
            if (value.ValueKind == JsonValueKind.String)
            {
                return value.GetString();
            }
            if (value.ValueKind == JsonValueKind.Null)
            {
                return string.Empty;
            }
            throw new ServerError(400, "'" + key + "' must be text");
        }

        public int Int(string key)
        {
            JsonElement value = Need(key);
            int number;
            if (value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out number))
            {
                return number;
            }
            throw new ServerError(400, "'" + key + "' must be a whole number");
        }

        public double Number(string key)
        {
            JsonElement value = Need(key);
            double number;
            if (value.ValueKind == JsonValueKind.Number && value.TryGetDouble(out number) && !double.IsNaN(number) && !double.IsInfinity(number))
            {
                return number;
            }
            throw new ServerError(400, "'" + key + "' must be a number");
        }

        public bool Bool(string key)
        {
            JsonElement value = Need(key);
            if (value.ValueKind == JsonValueKind.True || value.ValueKind == JsonValueKind.False)
            {
                return value.GetBoolean();
            }
            throw new ServerError(400, "'" + key + "' must be true or false");
        }

        JsonElement Need(string key)
        {
            JsonElement value;
            if (!body.TryGetValue(key, out value))
            {
                throw new ServerError(400, "missing '" + key + "'");
            }
            return value;
        }
    }

    /// <summary>Registers endpoints: reads the token and body, runs the handler under the state lock, writes the reply.</summary>
    internal static class Routes
    {
        public static void Get(WebApplication app, GameState state, string pattern, Func<Call, Dictionary<string, object>> handler)
        {
            app.MapGet(pattern, (Func<HttpContext, Task<IResult>>)(http => Run(state, http, handler, false, true)));
        }

        public static void Post(WebApplication app, GameState state, string pattern, Func<Call, Dictionary<string, object>> handler)
        {
            app.MapPost(pattern, (Func<HttpContext, Task<IResult>>)(http => Run(state, http, handler, true, true)));
        }

        /// <summary>An endpoint that needs no token: the handler's Call has no Player (a token sent is not read).</summary>
        public static void GetWithoutToken(WebApplication app, GameState state, string pattern, Func<Call, Dictionary<string, object>> handler)
        {
            app.MapGet(pattern, (Func<HttpContext, Task<IResult>>)(http => Run(state, http, handler, false, false)));
        }

        /// <summary>An endpoint that needs no token: the handler's Call has no Player (a token sent is not read).</summary>
        public static void PostWithoutToken(WebApplication app, GameState state, string pattern, Func<Call, Dictionary<string, object>> handler)
        {
            app.MapPost(pattern, (Func<HttpContext, Task<IResult>>)(http => Run(state, http, handler, true, false)));
        }

        static async Task<IResult> Run(GameState state, HttpContext http, Func<Call, Dictionary<string, object>> handler, bool post, bool needsToken)
        {
            string token = null;
            if (needsToken)
            {
                string authorization = http.Request.Headers.Authorization.ToString();
                const string prefix = "token ";
                if (!authorization.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) || authorization.Substring(prefix.Length).Trim().Length == 0)
                {
                    return Error(401, "no auth token: log in first");
                }
                token = authorization.Substring(prefix.Length).Trim();
            }

            Dictionary<string, JsonElement> body = new Dictionary<string, JsonElement>();
            if (post)
            {
                string text;
                using (StreamReader reader = new StreamReader(http.Request.Body))
                {
                    text = await reader.ReadToEndAsync();
                }
                if (text.Trim().Length > 0)
                {
                    try
                    {
                        using (JsonDocument document = JsonDocument.Parse(text))
                        {
                            if (document.RootElement.ValueKind != JsonValueKind.Object)
                            {
                                return Error(400, "the body must be a JSON object");
                            }
                            foreach (JsonProperty property in document.RootElement.EnumerateObject())
                            {
                                body[property.Name] = property.Value.Clone();
                            }
                        }
                    }
                    catch (JsonException)
                    {
                        return Error(400, "the body is not JSON");
                    }
                }
            }

            lock (state)
            {
                try
                {
                    return Results.Json(handler(new Call(state, token == null ? null : state.PlayerFor(token), http, body)));
                }
                catch (ServerError error)
                {
                    return Error(error.Status, error.Message);
                }
            }
        }

        static IResult Error(int status, string text)
        {
            return Results.Json(new Dictionary<string, object> { ["error"] = text }, statusCode: status);
        }

        /// <summary>A UTC time as ISO 8601, as the game reads it.</summary>
        public static string Iso(DateTime time)
        {
            return time.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", CultureInfo.InvariantCulture);
        }
    }
}
