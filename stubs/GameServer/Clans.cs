// Stand-in for the game's server (not rebuilt): clans, their members and roles, the clan board (forum) and the daily
// fundraising challenge, answered from what the requests sent and what the server stored.
// Rules: creating costs createClanCost diamonds (createClanSaleCost in the sale window; the game checks the balance);
// at most 25 members; a private clan needs its join code; only the Leader configures, promotes (Member -> CoLeader)
// and demotes (CoLeader -> Member); the Leader kicks anyone else, a CoLeader kicks anyone but the Leader; a Leader who
// leaves hands over to the first CoLeader, else the longest member; the last one out ends the clan. A player not in
// a clan gets 409 from the clan's own endpoints (the game reads it as "kicked").
// Fundraising: each UTC day the clan gets a challenge at its level (1..10): a goal of 100 * level * score gold bars
// (score at least 1); reaching it sets the clan bonus to 0.02 * level and raises the level. One free play per
// nextMinableInterval, else a paid play of 10 diamonds; no play on the day a member joined (the creator excepted).
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    /// <summary>Names as the game's ClanRole.</summary>
    internal enum ClanRole
    {
        Member = 0,
        CoLeader = 1,
        Leader = 2,
    }

    internal sealed class ForumMessage
    {
        public long Id;
        /// <summary>A name of the game's ForumMessageType.</summary>
        public string Type;
        public string Text;
        public Player From;
        public string Role;
        public DateTime At;
    }

    internal sealed class Clan
    {
        public const int MaxMembers = 25;
        public const int FundraiseDiamondCost = 10;
        public const int MaxLevel = 10;

        public string Code;
        public int Number;
        public Player Creator;
        public string Name;
        public string Description;
        public string CountryCode;
        public string JoinCode;
        public int RequiredExponent;
        public bool Local;
        public bool Private;
        public readonly List<Player> Members = new List<Player>();
        public readonly List<ForumMessage> Messages = new List<ForumMessage>();

        public int Level = 1;
        public double Bonus;
        public DateTime FundDay = DateTime.MinValue;
        public int FundDayLevel;
        public int FundGoal;
        public bool FundGoalReached;
        public readonly Dictionary<string, int> Contributions = new Dictionary<string, int>();

        public int Score
        {
            get { return Members.Sum(m => m.NetWorthExponent); }
        }
    }

    internal static class Clans
    {
        public static void Map(WebApplication app, GameState state)
        {
            Routes.Get(app, state, "/clan/list", List);
            Routes.Get(app, state, "/clan/info/{clanId?}", Info);
            Routes.Post(app, state, "/clan/buy", Buy);
            Routes.Post(app, state, "/clan/configure", Configure);
            Routes.Post(app, state, "/clan/join", Join);
            Routes.Post(app, state, "/clan/leave", Leave);
            Routes.Get(app, state, "/clan/members", OwnMembers);
            Routes.Get(app, state, "/clan/members/{clanId}", MembersByCode);
            Routes.Get(app, state, "/clan/member/{playerId}", MemberInfo);
            Routes.Post(app, state, "/clan/promote", Promote);
            Routes.Post(app, state, "/clan/demote", Demote);
            Routes.Post(app, state, "/clan/kick", Kick);
            Routes.Get(app, state, "/clan/board/{lastMessageId}", Board);
            Routes.Post(app, state, "/clan/message", PostMessage);
            Routes.Post(app, state, "/clan/rumour", PostRumour);
            Routes.Get(app, state, "/clan/fundraising", Fundraising);
            Routes.Post(app, state, "/clan/fundraising/contribute", Contribute);
        }

        /// <summary>Clans by score, best first (older first on a tie); the rank is the place in this list.</summary>
        public static List<Clan> Ranked(GameState state)
        {
            return state.Clans.Values.OrderByDescending(c => c.Score).ThenBy(c => c.Number).ToList();
        }

        /// <summary>The clan's public info; its members also get the join code.</summary>
        public static Dictionary<string, object> Describe(GameState state, Clan clan, Player viewer)
        {
            Dictionary<string, object> info = new Dictionary<string, object>
            {
                ["clan_code"] = clan.Code,
                ["name"] = clan.Name,
                ["description"] = clan.Description,
                ["country_code"] = clan.CountryCode,
                ["score"] = clan.Score,
                ["rank"] = Ranked(state).IndexOf(clan) + 1,
                ["min_networth_exponent"] = clan.RequiredExponent,
                ["private"] = clan.Private,
                ["local_clan"] = clan.Local,
                ["members_count"] = clan.Members.Count
            };
            if (viewer.Clan == clan)
            {
                info["password"] = clan.JoinCode;
            }
            return info;
        }

        static Clan Find(GameState state, string code)
        {
            Clan clan;
            if (!state.Clans.TryGetValue((code ?? string.Empty).Trim().ToUpperInvariant(), out clan))
            {
                // The game reads 400 as "no such clan".
                throw new ServerError(400, "no clan " + code);
            }
            return clan;
        }

        static Clan OwnClan(Player player)
        {
            if (player.Clan == null)
            {
                throw new ServerError(409, "not in a clan");
            }
            return player.Clan;
        }

        static void Post(GameState state, Clan clan, string type, string text, Player from)
        {
            state.LastMessageId++;
            clan.Messages.Add(new ForumMessage
            {
                Id = state.LastMessageId,
                Type = type,
                Text = text,
                From = from,
                Role = from != null && from.Clan == clan ? from.Role.ToString() : string.Empty,
                At = state.Now
            });
        }

        static void AddMember(GameState state, Clan clan, Player player, ClanRole role)
        {
            clan.Members.Add(player);
            player.Clan = clan;
            player.Role = role;
            player.JoinedClanAt = state.Now;
        }

        static void RemoveMember(GameState state, Clan clan, Player player)
        {
            clan.Members.Remove(player);
            player.Clan = null;
            player.Role = ClanRole.Member;
            if (clan.Members.Count == 0)
            {
                state.Clans.Remove(clan.Code);
            }
            else if (!clan.Members.Any(m => m.Role == ClanRole.Leader))
            {
                Player successor = clan.Members.FirstOrDefault(m => m.Role == ClanRole.CoLeader) ?? clan.Members[0];
                successor.Role = ClanRole.Leader;
            }
        }

        static Dictionary<string, object> List(Call call)
        {
            Player player = call.Player;
            List<object> clans = Ranked(call.State)
                .Where(c => c.Members.Count < Clan.MaxMembers && (!c.Local || c.CountryCode == player.CountryCode))
                .Take(50)
                .Select(c => (object)Describe(call.State, c, player))
                .ToList();
            return new Dictionary<string, object> { ["clans"] = clans };
        }

        static Dictionary<string, object> Info(Call call)
        {
            return Describe(call.State, Find(call.State, call.Route("clanId")), call.Player);
        }

        static Dictionary<string, object> Buy(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            string name = call.Text("name").Trim();
            string description = call.Text("description");
            int required = call.Int("required_net_worth_exponents");
            bool local = call.Bool("local_clan");
            bool isPrivate = call.Bool("private_clan");
            if (player.Clan != null)
            {
                throw new ServerError(409, "already in a clan");
            }
            if (name.Length == 0)
            {
                throw new ServerError(400, "a clan needs a name");
            }
            if (state.Clans.Values.Any(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new ServerError(406, "the clan name is taken");
            }
            DateTime now = state.Now;
            bool sale = now >= state.Data.Time("clanSaleStartTime") && now < state.Data.Time("clanSaleEndTime");
            player.SpendDiamonds(state.Data.Int(sale ? "createClanSaleCost" : "createClanCost"));

            state.LastClanNumber++;
            Clan clan = new Clan
            {
                Code = state.NewCode(6, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789", code => state.Clans.ContainsKey(code)),
                Number = state.LastClanNumber,
                Name = name,
                Description = description,
                CountryCode = local ? player.CountryCode : string.Empty,
                JoinCode = NewJoinCode(state),
                RequiredExponent = required,
                Local = local,
                Private = isPrivate,
                Creator = player
            };
            state.Clans[clan.Code] = clan;
            AddMember(state, clan, player, ClanRole.Leader);

            Dictionary<string, object> reply = Describe(state, clan, player);
            reply["clan_password"] = clan.JoinCode;
            player.AddDiamondKeys(reply);
            return reply;
        }

        static string NewJoinCode(GameState state)
        {
            return state.NewCode(6, "0123456789", code => false);
        }

        static Dictionary<string, object> Configure(Call call)
        {
            Player player = call.Player;
            string description = call.Text("description");
            int required = call.Int("required_net_worth_exponents");
            bool local = call.Bool("local_clan");
            bool isPrivate = call.Bool("private_clan");
            bool newToken = call.Bool("populate_new_token");
            Clan clan = OwnClan(player);
            if (player.Role != ClanRole.Leader)
            {
                throw new ServerError(403, "only the leader changes the settings");
            }
            clan.Description = description;
            clan.RequiredExponent = required;
            clan.Local = local;
            clan.CountryCode = local ? player.CountryCode : string.Empty;
            clan.Private = isPrivate;
            if (newToken)
            {
                clan.JoinCode = NewJoinCode(call.State);
            }
            return Describe(call.State, clan, player);
        }

        static Dictionary<string, object> Join(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            string clanId = call.Text("clan_id");
            string joinCode = call.Text("join_code");
            Clan clan = Find(state, clanId);
            if (player.Clan != null)
            {
                throw new ServerError(409, "already in a clan");
            }
            if (clan.Private && (joinCode ?? string.Empty).Trim() != clan.JoinCode)
            {
                throw new ServerError(403, "wrong join code");
            }
            if (clan.Members.Count >= Clan.MaxMembers)
            {
                throw new ServerError(405, "the clan is full");
            }
            AddMember(state, clan, player, ClanRole.Member);
            Post(state, clan, "Join", player.ShownName, player);
            return Describe(state, clan, player);
        }

        static Dictionary<string, object> Leave(Call call)
        {
            Player player = call.Player;
            Clan clan = OwnClan(player);
            RemoveMember(call.State, clan, player);
            if (clan.Members.Count > 0)
            {
                Post(call.State, clan, "Leave", player.ShownName, player);
            }
            return new Dictionary<string, object>();
        }

        static Dictionary<string, object> Members(GameState state, Clan clan)
        {
            DateTime week = Wars.LastEnd(state.Data, state.Now);
            List<Player> ranked = clan.Members.OrderByDescending(m => m.NetWorthExponent).ToList();
            List<object> members = clan.Members.Select(m => (object)new Dictionary<string, object>
            {
                ["player_code"] = m.Code,
                ["name"] = m.Name,
                ["score"] = m.NetWorthExponent,
                ["rank"] = ranked.IndexOf(m) + 1,
                ["role"] = m.Role.ToString(),
                ["max_prestige"] = m.MaxPrestige,
                ["country_code"] = m.CountryCode,
                ["fundraising_weekly_count"] = m.FundraisingWeek == week ? m.FundraisingWeekCount : 0
            }).ToList();
            return new Dictionary<string, object> { ["members"] = members };
        }

        static Dictionary<string, object> OwnMembers(Call call)
        {
            return Members(call.State, OwnClan(call.Player));
        }

        static Dictionary<string, object> MembersByCode(Call call)
        {
            return Members(call.State, Find(call.State, call.Route("clanId")));
        }

        static Dictionary<string, object> MemberInfo(Call call)
        {
            Player member = Players.Find(call.State, call.Route("playerId"));
            return new Dictionary<string, object>
            {
                ["player_code"] = member.Code,
                ["name"] = member.Name,
                ["role"] = member.Role.ToString(),
                ["max_net_worth"] = member.MaxNetWorth,
                ["tech_card_count"] = member.TechCards.Count,
                ["fundraising_count"] = member.FundraisingCount,
                ["max_prestige"] = member.MaxPrestige
            };
        }

        /// <summary>The member of the asking player's clan named by player_id.</summary>
        static Player Target(Call call, Clan clan)
        {
            Player target;
            call.State.PlayersByCode.TryGetValue(call.Text("player_id").Trim().ToUpperInvariant(), out target);
            if (target == null || target.Clan != clan)
            {
                throw new ServerError(404, "no such member");
            }
            if (target == call.Player)
            {
                throw new ServerError(403, "not on yourself");
            }
            return target;
        }

        static Dictionary<string, object> Promote(Call call)
        {
            return ChangeRole(call, ClanRole.Member, ClanRole.CoLeader, "Promote", "only the leader promotes a member");
        }

        static Dictionary<string, object> Demote(Call call)
        {
            return ChangeRole(call, ClanRole.CoLeader, ClanRole.Member, "Demote", "only the leader demotes a co-leader");
        }

        /// <summary>The leader moves a member of the role from to the role to, and the board tells of it.</summary>
        static Dictionary<string, object> ChangeRole(Call call, ClanRole from, ClanRole to, string messageType, string refusal)
        {
            Clan clan = OwnClan(call.Player);
            Player target = Target(call, clan);
            if (call.Player.Role != ClanRole.Leader || target.Role != from)
            {
                throw new ServerError(403, refusal);
            }
            target.Role = to;
            Post(call.State, clan, messageType, target.ShownName, call.Player);
            return new Dictionary<string, object> { ["role"] = target.Role.ToString() };
        }

        static Dictionary<string, object> Kick(Call call)
        {
            Clan clan = OwnClan(call.Player);
            Player target = Target(call, clan);
            bool allowed = call.Player.Role == ClanRole.Leader || (call.Player.Role == ClanRole.CoLeader && target.Role != ClanRole.Leader);
            if (!allowed)
            {
                throw new ServerError(403, "only the leader or a co-leader kicks, and not the leader");
            }
            RemoveMember(call.State, clan, target);
            Post(call.State, clan, "Kick", target.ShownName, call.Player);
            return new Dictionary<string, object>();
        }

        /// <summary>The clan's info and the board's messages after lastMessageId (at most the last 200).</summary>
        static Dictionary<string, object> Board(Call call)
        {
            long lastId;
            if (!long.TryParse(call.Route("lastMessageId"), out lastId))
            {
                throw new ServerError(400, "the last message id must be a number");
            }
            Player player = call.Player;
            Clan clan = OwnClan(player);
            List<ForumMessage> newer = clan.Messages.Where(m => m.Id > lastId).ToList();
            List<object> messages = newer.Skip(Math.Max(0, newer.Count - 200)).Select(m => (object)new Dictionary<string, object>
            {
                ["id"] = m.Id,
                ["message"] = m.Text,
                ["message_type"] = m.Type,
                ["player_from"] = m.From != null ? m.From.Code : string.Empty,
                ["name"] = m.From != null ? m.From.Name : string.Empty,
                ["max_prestige"] = m.From != null && m.From.MaxPrestige,
                ["role"] = m.Role,
                ["timestamp"] = Routes.Iso(m.At)
            }).ToList();

            Dictionary<string, object> reply = Describe(call.State, clan, player);
            reply["role"] = player.Role.ToString();
            reply["member_count"] = clan.Members.Count;
            reply["messages"] = messages;
            return reply;
        }

        static Dictionary<string, object> PostMessage(Call call)
        {
            string text = call.Text("message").Trim();
            Clan clan = OwnClan(call.Player);
            if (text.Length == 0)
            {
                throw new ServerError(400, "an empty message");
            }
            Post(call.State, clan, "Message", text, call.Player);
            return new Dictionary<string, object> { ["id"] = call.State.LastMessageId };
        }

        /// <summary>Shares the day's rumour: the message is the rumoured business number.</summary>
        static Dictionary<string, object> PostRumour(Call call)
        {
            Clan clan = OwnClan(call.Player);
            int rumour = Rewards.Rumour(call.State);
            Post(call.State, clan, "Rumor", rumour.ToString(System.Globalization.CultureInfo.InvariantCulture), call.Player);
            return new Dictionary<string, object> { ["id"] = call.State.LastMessageId, ["rumour"] = rumour };
        }

        /// <summary>Starts the day's challenge on the first ask of a UTC day.</summary>
        static void OpenFundDay(GameState state, Clan clan)
        {
            DateTime today = state.Now.Date;
            if (clan.FundDay != today)
            {
                clan.FundDay = today;
                clan.FundDayLevel = clan.Level;
                clan.FundGoal = 100 * clan.Level * Math.Max(1, clan.Score);
                clan.FundGoalReached = false;
                clan.Contributions.Clear();
            }
        }

        static bool CanPlayToday(GameState state, Player player)
        {
            return player.Clan.Creator == player || player.JoinedClanAt.Date < state.Now.Date;
        }

        static Dictionary<string, object> FundraisingState(GameState state, Clan clan, Player player)
        {
            List<object> contributions = clan.Contributions.Select(c => (object)new Dictionary<string, object>
            {
                ["player_code"] = c.Key,
                ["contribution"] = c.Value
            }).ToList();
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["contributions"] = contributions,
                ["clan_level"] = clan.Level,
                ["clan_goal"] = clan.FundGoal,
                ["goal_reached"] = clan.FundGoalReached,
                ["clan_bonus"] = clan.Bonus,
                ["clan_next_bonus"] = 0.02 * clan.FundDayLevel,
                ["fundraise_diamond_cost"] = Clan.FundraiseDiamondCost,
                ["can_play_first_day"] = CanPlayToday(state, player)
            };
            if (player.LastFreeContribution != DateTime.MinValue)
            {
                reply["last_time_contributed"] = Routes.Iso(player.LastFreeContribution);
            }
            return reply;
        }

        static Dictionary<string, object> Fundraising(Call call)
        {
            Clan clan = OwnClan(call.Player);
            OpenFundDay(call.State, clan);
            return FundraisingState(call.State, clan, call.Player);
        }

        static Dictionary<string, object> Contribute(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            int goldBars = call.Int("gold_bars");
            bool usedDiamond = call.Bool("used_diamond");
            Clan clan = OwnClan(player);
            OpenFundDay(state, clan);
            DateTime now = state.Now;
            if (!CanPlayToday(state, player))
            {
                throw new ServerError(403, "no fundraising on the day you joined");
            }
            int total = clan.Contributions.Values.Sum();
            int allowed = Math.Max(state.Data.Int("fundraisingTapCountCap") * Math.Max(1, clan.Score), clan.FundGoal - total);
            if (goldBars < 0 || goldBars > allowed)
            {
                throw new ServerError(400, "gold bars out of range (0.." + allowed + ")");
            }
            if (usedDiamond)
            {
                player.SpendDiamonds(Clan.FundraiseDiamondCost);
            }
            else
            {
                TimeSpan interval = TimeSpan.FromSeconds(state.Data.Number("nextMinableInterval"));
                if (now - player.LastFreeContribution < interval)
                {
                    throw new ServerError(403, "the free play is not ready");
                }
                player.LastFreeContribution = now;
            }

            int before;
            clan.Contributions.TryGetValue(player.Code, out before);
            clan.Contributions[player.Code] = before + goldBars;
            player.FundraisingCount++;
            DateTime week = Wars.LastEnd(state.Data, now);
            if (player.FundraisingWeek != week)
            {
                player.FundraisingWeek = week;
                player.FundraisingWeekCount = 0;
            }
            player.FundraisingWeekCount++;

            if (!clan.FundGoalReached && total + goldBars >= clan.FundGoal)
            {
                clan.FundGoalReached = true;
                clan.Bonus = 0.02 * clan.FundDayLevel;
                clan.Level = Math.Min(Clan.MaxLevel, clan.FundDayLevel + 1);
                Post(state, clan, "LevelUp", clan.FundDayLevel.ToString(System.Globalization.CultureInfo.InvariantCulture), null);
            }
            Dictionary<string, object> reply = FundraisingState(state, clan, player);
            player.AddDiamondKeys(reply);
            return reply;
        }
    }
}
