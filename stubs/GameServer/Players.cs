// Stand-in for the game's server (not rebuilt): the players it stores and their endpoints (register, sync, name,
// prestige, world expansion, support save upload), answered from what the requests sent and what the server stored.
// Register (no token) makes a new player with a new random token. Sync stores what the game reports (name, net worth,
// best net worth, current world, the diamonds received and spent on the device) and answers what the server holds:
// the worlds' prestige state, the world count, the country bonus and the diamond counts. A prestige reports the same
// progress first; expansion goes by the best net worth last reported. A player's diamonds: received - spent on the device + received - spent on the server.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    /// <summary>A player, keyed by the auth token; Code is the player code the game shows as its support code.</summary>
    internal sealed class Player
    {
        public const string UnknownCountry = "UX";

        public readonly string Token;
        public readonly string Code;
        /// <summary>The device's advertising id sent when registering (empty for a player made by a first-seen token).</summary>
        public string AdId = string.Empty;
        public string Name = string.Empty;
        /// <summary>There is no address lookup here: every player is in the unknown country.</summary>
        public string CountryCode = UnknownCountry;

        // What the game last told the server about its progress (the player sync); until then the server knows a net
        // worth of 0 and World1. MaxNetWorth is the best net worth ever reported.
        public double NetWorth;
        public double MaxNetWorth;
        public int CurrentWorld;

        // The e-mail account (Accounts.cs): empty Email: none. VerificationCode: the code of the link not followed yet.
        public string Email = string.Empty;
        public byte[] PasswordSalt;
        public byte[] PasswordHash;
        public bool EmailVerified;
        public string VerificationCode;

        public int WorldCount = 1;
        public readonly int[] PrestigeCount = new int[3];
        public readonly double[] PrestigeBonus = new double[3];
        public readonly double[] ArmySent = new double[3];
        public readonly double[] LastPrestigeNetWorth = new double[3];
        /// <summary>Per world: the server's last prestige of it reset the world (was not a prestige without reset), so
        /// a game that missed that prestige must reset the world when it takes the server's count.</summary>
        public readonly bool[] ResetStats = new bool[3];
        /// <summary>Per world: grand prestiges; no endpoint makes one, so they stay 0.</summary>
        public readonly int[] GrandPrestigeCount = new int[3];
        public bool MaxPrestige;
        /// <summary>The end of the war the player's armies were sent to; null: no army sent.</summary>
        public DateTime? ArmyWarEnd;
        public DateTime? LastWarCollected;

        /// <summary>The diamonds the game last reported as received (net worth titles included) and spent on the device.</summary>
        public int DiamondsReceivedClient;
        public int DiamondsSpentClient;
        public int DiamondReceivedServer;
        public int DiamondSpentServer;
        public readonly List<int> TechCards = new List<int>();

        public DateTime DailyRewardLastCollected = DateTime.MinValue;
        public int DailyRewardDays;
        public DateTime InvestmentPlayedDay = DateTime.MinValue;

        public Clan Clan;
        public ClanRole Role;
        public DateTime JoinedClanAt;
        public int FundraisingCount;
        public int FundraisingWeekCount;
        public DateTime FundraisingWeek = DateTime.MinValue;
        public DateTime LastFreeContribution = DateTime.MinValue;

        public readonly List<Dictionary<string, string>> SupportSaves = new List<Dictionary<string, string>>();

        public Player(string token, string code)
        {
            Token = token;
            Code = code;
        }

        /// <summary>The exponent of the best net worth the server knows (1e12: 12), the player's score.</summary>
        public int NetWorthExponent
        {
            get { return MaxNetWorth >= 1 ? (int)Math.Floor(Math.Log10(MaxNetWorth)) : 0; }
        }

        /// <summary>The name shown in notices; the code when the player has no name.</summary>
        public string ShownName
        {
            get { return Name.Length > 0 ? Name : Code; }
        }

        /// <summary>The balance as the game counts it: received - spent on the device plus received - spent on the server.</summary>
        public int Diamonds
        {
            get { return DiamondsReceivedClient - DiamondsSpentClient + DiamondReceivedServer - DiamondSpentServer; }
        }

        public void GrantDiamonds(int amount)
        {
            DiamondReceivedServer += amount;
        }

        /// <summary>The game checks the balance before a server spend; the server records it.</summary>
        public void SpendDiamonds(int amount)
        {
            DiamondSpentServer += amount;
        }

        public void AddDiamondKeys(Dictionary<string, object> reply)
        {
            reply["diamonds"] = Diamonds;
            reply["diamond_spent_server"] = DiamondSpentServer;
            reply["diamond_received_server"] = DiamondReceivedServer;
        }
    }

    internal static class Players
    {
        public static void Map(WebApplication app, GameState state)
        {
            Routes.PostWithoutToken(app, state, "/player/register", Register);
            Routes.Post(app, state, "/player/sync", Sync);
            Routes.Get(app, state, "/player/name/{playerId}", PlayerName);
            Routes.Post(app, state, "/prestige", Prestige);
            Routes.Post(app, state, "/world/expand", Expand);
            Routes.Post(app, state, "/support/save", UploadSave);
        }

        public static Player Find(GameState state, string code)
        {
            Player player;
            if (!state.PlayersByCode.TryGetValue((code ?? string.Empty).ToUpperInvariant(), out player))
            {
                throw new ServerError(404, "no player " + code);
            }
            return player;
        }

        /// <summary>A new player with a new random auth token (the game registers when it has no token yet).</summary>
        static Dictionary<string, object> Register(Call call)
        {
            string adId = call.Text("ad_id");
            if (adId.Trim().Length == 0)
            {
                throw new ServerError(400, "'ad_id' is empty");
            }
            Player player = call.State.NewPlayer();
            player.AdId = adId;
            return new Dictionary<string, object>
            {
                ["auth_token"] = player.Token,
                ["player_code"] = player.Code,
                ["country_code"] = player.CountryCode
            };
        }

        /// <summary>Stores the net worth, the best net worth and the world that a sync or a prestige reports.</summary>
        static void StoreProgress(Call call)
        {
            Player player = call.Player;
            double netWorth = call.Number("net_worth");
            double maxNetWorth = call.Number("max_net_worth");
            int currentWorld = call.Int("current_world");
            if (netWorth < 0 || maxNetWorth < 0)
            {
                throw new ServerError(400, "a net worth can't be negative");
            }
            if (currentWorld < 0 || currentWorld >= player.PrestigeCount.Length)
            {
                throw new ServerError(400, "no world " + currentWorld);
            }
            player.NetWorth = netWorth;
            player.MaxNetWorth = Math.Max(player.MaxNetWorth, Math.Max(maxNetWorth, netWorth));
            player.CurrentWorld = currentWorld;
        }

        /// <summary>Stores the progress the game reports and answers what the server holds for the player.</summary>
        static Dictionary<string, object> Sync(Call call)
        {
            Player player = call.Player;
            string name = call.Text("name");
            int diamondsReceived = call.Int("diamonds_received");
            int diamondsSpent = call.Int("diamonds_spent");
            if (diamondsReceived < 0 || diamondsSpent < 0)
            {
                throw new ServerError(400, "a diamond count can't be negative");
            }

            StoreProgress(call);
            player.Name = name;
            player.DiamondsReceivedClient = diamondsReceived;
            player.DiamondsSpentClient = diamondsSpent;
            Wars.ResolveEndedWars(call.State);

            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["player_code"] = player.Code,
                ["country_code"] = player.CountryCode,
                ["name"] = player.Name,
                ["country_bonus"] = call.State.CountryOf(player.CountryCode).Bonus,
                ["world_count"] = player.WorldCount
            };
            for (int i = 0; i < player.PrestigeCount.Length; i++)
            {
                reply["world_" + i + "_army_sent"] = player.ArmySent[i];
                reply["world_" + i + "_grand_prestige_count"] = player.GrandPrestigeCount[i];
                reply["world_" + i + "_net_worth"] = player.LastPrestigeNetWorth[i];
                reply["world_" + i + "_prestige_bonus"] = player.PrestigeBonus[i];
                reply["world_" + i + "_prestige_count"] = player.PrestigeCount[i];
                reply["world_" + i + "_reset_stats"] = player.ResetStats[i];
            }
            player.AddDiamondKeys(reply);
            return reply;
        }

        static Dictionary<string, object> PlayerName(Call call)
        {
            Player player = Find(call.State, call.Route("playerId"));
            return new Dictionary<string, object> { ["name"] = player.Name };
        }

        /// <summary>
        /// Prestige of the player's current world from the net worth it reports: the bonus
        /// c1 * (netWorth / c2) ^ c3 is added (capped at maxPrestigeBonus), the world's army becomes
        /// armyConstant1 * log10(netWorth) if higher (capped at maxArmyPerWorld) and is sent to the current war, and
        /// floor(log10(netWorth / prestigeReq)) + 1 tech cards (at most 10) are drawn from the non-golden cards.
        /// </summary>
        static Dictionary<string, object> Prestige(Call call)
        {
            GameState state = call.State;
            GameData data = state.Data;
            Player player = call.Player;
            bool withoutReset = call.Bool("prestige_without_reset");
            StoreProgress(call);
            Wars.ResolveEndedWars(state);
            DateTime now = state.Now;

            if (player.ArmyWarEnd.HasValue && player.ArmyWarEnd.Value <= now)
            {
                throw new ServerError(404, "the war results must be collected before prestiging");
            }
            int world = player.CurrentWorld;
            if (world < 0 || world >= player.WorldCount)
            {
                throw new ServerError(409, "world " + world + " is not unlocked on the server");
            }
            double netWorth = player.NetWorth;
            if (double.IsNaN(netWorth) || double.IsInfinity(netWorth) || netWorth > data.Number("maxMoney"))
            {
                throw new ServerError(417, "impossible net worth");
            }
            double requirement = Math.Max(data.Number("prestigeReq"), player.LastPrestigeNetWorth[world]);
            if (netWorth < requirement)
            {
                throw new ServerError(409, "the net worth the server holds (" + netWorth + ") is below the prestige requirement (" + requirement + ")");
            }

            if (withoutReset)
            {
                player.SpendDiamonds(data.Int("prestigeDiamondCost"));
            }
            double maxBonus = data.Number("maxPrestigeBonus");
            double earned = Math.Min(maxBonus, data.Number("prestigeConstant1") * Math.Pow(netWorth / data.Number("prestigeConstant2"), data.Number("prestigeConstant3")));
            player.PrestigeBonus[world] = Math.Min(maxBonus, player.PrestigeBonus[world] + earned);
            double army = Math.Min(data.Number("maxArmyPerWorld"), data.Number("armyConstant1") * Math.Log10(netWorth));
            player.ArmySent[world] = Math.Max(player.ArmySent[world], army);
            player.ArmyWarEnd = Wars.NextEnd(data, now);
            player.PrestigeCount[world]++;
            player.LastPrestigeNetWorth[world] = netWorth;
            player.ResetStats[world] = !withoutReset;
            if (player.PrestigeBonus[world] >= maxBonus)
            {
                player.MaxPrestige = true;
            }
            // As the game's own count: one card, and one more per tenfold of the requirement, at most 10.
            int cardCount = Math.Min(10, (int)Math.Floor(Math.Log10(netWorth / data.Number("prestigeReq"))) + 1);
            List<int> cards = Rewards.DrawCards(state, player, cardCount, false);

            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["prestige_bonus"] = player.PrestigeBonus[world],
                ["army_sent"] = player.ArmySent[world],
                ["prestige_count"] = player.PrestigeCount[world],
                ["prestige_tech_cards"] = cards,
                ["tech_cards_count"] = player.TechCards.Count,
                ["max_prestige"] = player.MaxPrestige,
                ["war_ends_at"] = Routes.Iso(player.ArmyWarEnd.Value)
            };
            player.AddDiamondKeys(reply);
            return reply;
        }

        /// <summary>Expanding from world_index (0 or 1) unlocks the next world once the best net worth passes its requirement.</summary>
        static Dictionary<string, object> Expand(Call call)
        {
            Player player = call.Player;
            int worldIndex = call.Int("world_index");
            if (worldIndex != 0 && worldIndex != 1)
            {
                throw new ServerError(400, "only World1 and World2 can expand");
            }
            if (worldIndex >= player.WorldCount)
            {
                throw new ServerError(409, "world " + worldIndex + " is not unlocked on the server");
            }
            double requirement = call.State.Data.Number(worldIndex == 0 ? "world1ExpandReq" : "world2ExpandReq");
            if (player.MaxNetWorth <= requirement)
            {
                throw new ServerError(409, "the best net worth the server holds (" + player.MaxNetWorth + ") does not pass " + requirement);
            }
            player.WorldCount = Math.Max(player.WorldCount, worldIndex + 2);
            return new Dictionary<string, object> { ["world_count"] = player.WorldCount };
        }

        /// <summary>Keeps the uploaded saves for support, under the player.</summary>
        static Dictionary<string, object> UploadSave(Call call)
        {
            Dictionary<string, string> upload = new Dictionary<string, string>
            {
                ["description"] = call.Text("description"),
                ["global_save"] = call.Text("global_save"),
                ["world1_save"] = call.Text("world1_save"),
                ["world2_save"] = call.Text("world2_save"),
                ["world3_save"] = call.Text("world3_save"),
                ["uploaded_at"] = Routes.Iso(call.State.Now)
            };
            call.Player.SupportSaves.Add(upload);
            return new Dictionary<string, object> { ["support_code"] = call.Player.Code };
        }
    }
}
