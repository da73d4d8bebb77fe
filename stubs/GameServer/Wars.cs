// Stand-in for the game's server (not rebuilt): the weekly war between countries and the leaderboards (country,
// global, clan), computed from the armies, players and clans the server stored.
// A war ends each week at warEndHour:00 UTC on warEndDayOfWeek (server vars). A prestige sends the player's armies to
// the war running then. Once a war has ended its armies are summed per country (the countries that sent any, by army,
// best first): ranks 1-3 win gold, silver and bronze medals, and each country's bonus becomes 12 - 2 * rank percent
// (10, 8, 6, 4, 2, then 0; 0 for countries that sent none). A player's war reward goes by the player's place among
// the armies of the same country: the first tier of countryRewardPercentiles that the place is within gives that
// tier's countryRewardDiamonds, countryRewardTechCards and countryRewardTechCardsGold.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    internal sealed class Country
    {
        public readonly string Code;
        public int GoldMedals;
        public int SilverMedals;
        public int BronzeMedals;
        /// <summary>Percent, from the last war resolved.</summary>
        public double Bonus;

        public Country(string code)
        {
            Code = code;
        }
    }

    /// <summary>An ended war: each player's army in it (by player code) and the countries by army, best first.</summary>
    internal sealed class War
    {
        public DateTime End;
        public readonly Dictionary<string, double> PlayerArmies = new Dictionary<string, double>();
        public readonly Dictionary<string, string> PlayerCountries = new Dictionary<string, string>();
        public List<KeyValuePair<string, double>> CountryArmies = new List<KeyValuePair<string, double>>();

        public int RankOf(string country)
        {
            int index = CountryArmies.FindIndex(c => c.Key == country);
            return index >= 0 ? index + 1 : CountryArmies.Count + 1;
        }
    }

    internal static class Wars
    {
        public static void Map(WebApplication app, GameState state)
        {
            Routes.Get(app, state, "/war/results", Results);
            Routes.Get(app, state, "/leaderboard/country", CountryLeaderboard);
            Routes.Get(app, state, "/leaderboard/global", GlobalLeaderboard);
            Routes.Get(app, state, "/clan/leaderboard", ClanLeaderboard);
        }

        /// <summary>The end of the last war that ended at or before now.</summary>
        public static DateTime LastEnd(GameData data, DateTime now)
        {
            DateTime end = now.Date.AddHours(data.Int("warEndHour"));
            while ((int)end.DayOfWeek != data.Int("warEndDayOfWeek"))
            {
                end = end.AddDays(-1);
            }
            if (end > now)
            {
                end = end.AddDays(-7);
            }
            return end;
        }

        /// <summary>The end of the war running now.</summary>
        public static DateTime NextEnd(GameData data, DateTime now)
        {
            return LastEnd(data, now).AddDays(7);
        }

        static double TotalArmy(Player player)
        {
            return player.ArmySent.Sum();
        }

        /// <summary>Resolves, oldest first, every ended war that players sent armies to.</summary>
        public static void ResolveEndedWars(GameState state)
        {
            DateTime now = state.Now;
            List<DateTime> ended = state.PlayersByCode.Values
                .Where(p => p.ArmyWarEnd.HasValue && p.ArmyWarEnd.Value <= now)
                .Select(p => p.ArmyWarEnd.Value)
                .Distinct()
                .OrderBy(e => e)
                .ToList();
            foreach (DateTime end in ended)
            {
                WarAt(state, end);
            }
        }

        static War WarAt(GameState state, DateTime end)
        {
            War war;
            if (state.Wars.TryGetValue(end, out war))
            {
                return war;
            }
            war = new War { End = end };
            Dictionary<string, double> byCountry = new Dictionary<string, double>();
            foreach (Player player in state.PlayersByCode.Values)
            {
                double army = TotalArmy(player);
                if (player.ArmyWarEnd == end && army > 0)
                {
                    war.PlayerArmies[player.Code] = army;
                    war.PlayerCountries[player.Code] = player.CountryCode;
                    double sum;
                    byCountry.TryGetValue(player.CountryCode, out sum);
                    byCountry[player.CountryCode] = sum + army;
                }
            }
            war.CountryArmies = byCountry.OrderByDescending(c => c.Value).ThenBy(c => c.Key, StringComparer.Ordinal).ToList();
            state.Wars[end] = war;

            foreach (Country country in state.Countries.Values)
            {
                country.Bonus = 0;
            }
            for (int i = 0; i < war.CountryArmies.Count; i++)
            {
                Country country = state.CountryOf(war.CountryArmies[i].Key);
                country.Bonus = Math.Max(0, 12 - 2 * (i + 1));
                if (i == 0)
                {
                    country.GoldMedals++;
                }
                else if (i == 1)
                {
                    country.SilverMedals++;
                }
                else if (i == 2)
                {
                    country.BronzeMedals++;
                }
            }
            return war;
        }

        /// <summary>
        /// The results of the war the player's armies were in (404 while it runs), or of the last ended war when the
        /// player sent none. The first ask gives the rewards; the player's armies are then cleared.
        /// </summary>
        static Dictionary<string, object> Results(Call call)
        {
            GameState state = call.State;
            GameData data = state.Data;
            Player player = call.Player;
            ResolveEndedWars(state);
            DateTime now = state.Now;
            if (player.ArmyWarEnd.HasValue && player.ArmyWarEnd.Value > now)
            {
                throw new ServerError(404, "the war is still on: results after " + Routes.Iso(player.ArmyWarEnd.Value));
            }
            War war = WarAt(state, player.ArmyWarEnd ?? LastEnd(data, now));
            double army;
            war.PlayerArmies.TryGetValue(player.Code, out army);
            string countryCode;
            if (!war.PlayerCountries.TryGetValue(player.Code, out countryCode))
            {
                countryCode = player.CountryCode;
            }

            List<int> cards = new List<int>();
            int diamonds = 0;
            if (player.LastWarCollected != war.End && army > 0)
            {
                List<double> countryArmies = war.PlayerArmies.Where(a => war.PlayerCountries[a.Key] == countryCode).Select(a => a.Value).OrderByDescending(a => a).ToList();
                int place = countryArmies.IndexOf(army) + 1;
                double percent = Math.Ceiling(100.0 * place / countryArmies.Count);
                List<int> percentiles = data.IntList("countryRewardPercentiles");
                List<int> tierDiamonds = data.IntList("countryRewardDiamonds");
                List<int> tierCards = data.IntList("countryRewardTechCards");
                List<int> tierGold = data.IntList("countryRewardTechCardsGold");
                int tier = percentiles.FindIndex(p => percent <= p);
                if (tier >= 0)
                {
                    diamonds = tier < tierDiamonds.Count ? tierDiamonds[tier] : 0;
                    player.GrantDiamonds(diamonds);
                    cards.AddRange(Rewards.DrawCards(state, player, tier < tierCards.Count ? tierCards[tier] : 0, false));
                    cards.AddRange(Rewards.DrawCards(state, player, tier < tierGold.Count ? tierGold[tier] : 0, true));
                }
            }
            player.LastWarCollected = war.End;
            player.ArmyWarEnd = null;
            for (int i = 0; i < player.ArmySent.Length; i++)
            {
                player.ArmySent[i] = 0;
            }

            double countryArmy = war.CountryArmies.Where(c => c.Key == countryCode).Select(c => c.Value).FirstOrDefault();
            List<object> leaderboard = war.CountryArmies.Select(c => (object)new Dictionary<string, object>
            {
                ["country_code"] = c.Key,
                ["score"] = c.Value
            }).ToList();
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["war_ended_at"] = Routes.Iso(war.End),
                ["country_code"] = countryCode,
                ["country_rank"] = war.RankOf(countryCode),
                ["country_bonus"] = state.CountryOf(countryCode).Bonus,
                ["country_army_sent"] = countryArmy,
                ["army_sent"] = army,
                ["tech_card_rewards"] = cards,
                ["tech_cards_count"] = player.TechCards.Count,
                ["diamonds_reward"] = diamonds,
                ["leaderboard"] = leaderboard
            };
            player.AddDiamondKeys(reply);
            return reply;
        }

        /// <summary>Every known country with the army sent to the running war, best first.</summary>
        static List<KeyValuePair<string, double>> Standings(GameState state, DateTime warEnd)
        {
            Dictionary<string, double> armies = new Dictionary<string, double>();
            foreach (Country country in state.Countries.Values)
            {
                armies[country.Code] = 0;
            }
            foreach (Player player in state.PlayersByCode.Values)
            {
                double sum;
                armies.TryGetValue(player.CountryCode, out sum);
                armies[player.CountryCode] = sum + (player.ArmyWarEnd == warEnd ? TotalArmy(player) : 0);
            }
            return armies.OrderByDescending(c => c.Value).ThenBy(c => c.Key, StringComparer.Ordinal).ToList();
        }

        /// <summary>For each reward percentile, the army that reaches the top that many percent of the country's players in the running war.</summary>
        static List<object> Percentiles(GameState state, string countryCode, DateTime warEnd)
        {
            List<double> armies = state.PlayersByCode.Values
                .Where(p => p.CountryCode == countryCode && p.ArmyWarEnd == warEnd && TotalArmy(p) > 0)
                .Select(TotalArmy)
                .OrderByDescending(a => a)
                .ToList();
            List<object> tiers = new List<object>();
            if (armies.Count == 0)
            {
                return tiers;
            }
            foreach (int percent in state.Data.IntList("countryRewardPercentiles"))
            {
                int index = Math.Min(armies.Count - 1, Math.Max(0, (int)Math.Ceiling(armies.Count * percent / 100.0) - 1));
                tiers.Add(new Dictionary<string, object> { ["top_n"] = percent, ["score"] = armies[index] });
            }
            return tiers;
        }

        static Dictionary<string, object> CountryLeaderboard(Call call)
        {
            GameState state = call.State;
            ResolveEndedWars(state);
            DateTime warEnd = NextEnd(state.Data, state.Now);
            string countryCode = call.Player.CountryCode;
            Country country = state.CountryOf(countryCode);
            List<KeyValuePair<string, double>> standings = Standings(state, warEnd);
            return new Dictionary<string, object>
            {
                ["leaderboard"] = Percentiles(state, countryCode, warEnd),
                ["country_code"] = countryCode,
                ["country_army"] = standings.First(c => c.Key == countryCode).Value,
                ["country_rank"] = standings.FindIndex(c => c.Key == countryCode) + 1,
                ["country_bonus"] = country.Bonus,
                ["gold_medals"] = country.GoldMedals,
                ["silver_medals"] = country.SilverMedals,
                ["bronze_medals"] = country.BronzeMedals,
                ["war_ends_at"] = Routes.Iso(warEnd)
            };
        }

        static Dictionary<string, object> GlobalLeaderboard(Call call)
        {
            GameState state = call.State;
            ResolveEndedWars(state);
            DateTime warEnd = NextEnd(state.Data, state.Now);
            state.CountryOf(call.Player.CountryCode);
            List<object> leaderboard = Standings(state, warEnd).Select(c =>
            {
                Country country = state.CountryOf(c.Key);
                return (object)new Dictionary<string, object>
                {
                    ["country_code"] = c.Key,
                    ["score"] = c.Value,
                    ["gold_medals"] = country.GoldMedals,
                    ["silver_medals"] = country.SilverMedals,
                    ["bronze_medals"] = country.BronzeMedals,
                    ["multiplier"] = 1 + country.Bonus / 100.0
                };
            }).ToList();
            return new Dictionary<string, object>
            {
                ["leaderboard"] = leaderboard,
                ["country_leaderboard"] = Percentiles(state, call.Player.CountryCode, warEnd),
                ["war_ends_at"] = Routes.Iso(warEnd)
            };
        }

        static Dictionary<string, object> ClanEntry(Clan clan, int rank)
        {
            return new Dictionary<string, object>
            {
                ["clan_code"] = clan.Code,
                ["name"] = clan.Name,
                ["country_code"] = clan.CountryCode,
                ["score"] = clan.Score,
                ["rank"] = rank
            };
        }

        /// <summary>The top 50 clans by score; for a clan member also the own clan and its neighbours.</summary>
        static Dictionary<string, object> ClanLeaderboard(Call call)
        {
            List<Clan> ranked = Clans.Ranked(call.State);
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["leaderboard"] = ranked.Take(50).Select((c, i) => (object)ClanEntry(c, i + 1)).ToList()
            };
            Clan own = call.Player.Clan;
            if (own != null)
            {
                int index = ranked.IndexOf(own);
                reply["clan_info"] = ClanEntry(own, index + 1);
                if (index > 0)
                {
                    reply["clan_above_info"] = ClanEntry(ranked[index - 1], index);
                }
                if (index + 1 < ranked.Count)
                {
                    reply["clan_below_info"] = ClanEntry(ranked[index + 1], index + 2);
                }
            }
            return reply;
        }
    }
}
