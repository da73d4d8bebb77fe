// Stand-in for the game's server (not rebuilt): tech cards handed out, the daily reward and the investment game,
// answered from what the requests sent and what the server stored.
// Daily reward: one a UTC day; the day number runs on while the player comes back the next day and starts again at
// day 1 after a missed day; the reward is the DailyRewardsInfo row of the calendar day (1..14).
// Investment game: each UTC day one business (1..10) is drawn; the rumour names it (early_buildings: 1..5), and the
// pick that matches it wins 1 tech card, 10 diamonds, 1 hour of make-it-rain and 1 hour of double profit; a miss
// gives the 1 diamond the game shows for it. One play a day.
// Marketplace: the UTC day's three deals, the same for every player (three different non-golden cards drawn with the
// day as the seed), and, while the server vars' isNewCardPromoOn is true, the week's new card (a golden card a week,
// Sunday to Sunday).
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    internal static class Rewards
    {
        public static void Map(WebApplication app, GameState state)
        {
            Routes.Post(app, state, "/daily_reward/collect", CollectDailyReward);
            Routes.Get(app, state, "/investment_game/rumour", InvestmentRumour);
            Routes.Post(app, state, "/investment_game/play", PlayInvestmentGame);
            Routes.Get(app, state, "/marketplace/info", MarketplaceInfo);
        }

        static Dictionary<string, object> MarketplaceInfo(Call call)
        {
            GameData data = call.State.Data;
            DateTime day = call.State.Now.Date;
            List<int> pool = new List<int>(data.NormalCards);
            if (pool.Count < 3)
            {
                throw new ServerError(503, "fewer than three cards to deal");
            }
            Random random = new Random((int)(day - DateTime.UnixEpoch).TotalDays);
            for (int i = 0; i < 3; i++)
            {
                int j = random.Next(i, pool.Count);
                (pool[i], pool[j]) = (pool[j], pool[i]);
            }
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["daily_cards"] = pool.GetRange(0, 3),
                ["expires_at"] = Routes.Iso(day.AddDays(1))
            };
            if (data.Bool("isNewCardPromoOn") && data.GoldCards.Count > 0)
            {
                DateTime weekStart = day.AddDays(-(int)day.DayOfWeek);
                reply["new_card_id"] = data.GoldCards[(int)((weekStart - DateTime.UnixEpoch).TotalDays / 7) % data.GoldCards.Count];
                reply["new_card_expires_at"] = Routes.Iso(weekStart.AddDays(7));
                reply["new_card_next_promo_at"] = Routes.Iso(weekStart.AddDays(7));
            }
            return reply;
        }

        /// <summary>Draws count cards (from the golden or the other TechInfo cards) and gives them to the player.</summary>
        public static List<int> DrawCards(GameState state, Player player, int count, bool golden)
        {
            List<int> pool = golden ? state.Data.GoldCards : state.Data.NormalCards;
            List<int> cards = new List<int>();
            for (int i = 0; i < count && pool.Count > 0; i++)
            {
                cards.Add(pool[state.Random.Next(pool.Count)]);
            }
            player.TechCards.AddRange(cards);
            return cards;
        }

        /// <summary>The day's business (1..10), drawn on the day's first ask.</summary>
        public static int Rumour(GameState state)
        {
            DateTime today = state.Now.Date;
            int rumour;
            if (!state.Rumours.TryGetValue(today, out rumour))
            {
                rumour = state.Random.Next(1, 11);
                state.Rumours[today] = rumour;
            }
            return rumour;
        }

        static Dictionary<string, object> Prizes(List<int> cards, int diamonds, int makeItRainHours, int profitBoostHours)
        {
            return new Dictionary<string, object>
            {
                ["tech_card_rewards"] = cards,
                ["diamonds_reward"] = diamonds,
                ["make_it_rain_reward"] = makeItRainHours,
                ["profit_boost_reward"] = profitBoostHours
            };
        }

        static Dictionary<string, object> CollectDailyReward(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            DateTime now = state.Now;
            DateTime last = player.DailyRewardLastCollected;
            Dictionary<string, object> reply = new Dictionary<string, object>();
            if (last.Date == now.Date)
            {
                reply["did_collect"] = false;
                reply["last_collected"] = Routes.Iso(last);
                reply["num_days"] = player.DailyRewardDays;
                return reply;
            }

            int days = last != DateTime.MinValue && last.Date.AddDays(1) == now.Date ? player.DailyRewardDays : 0;
            int day = days % 14 + 1;
            KeyValuePair<string, int> row;
            if (!state.Data.DailyRewards.TryGetValue(day, out row))
            {
                throw new ServerError(500, "DailyRewardsInfo has no reward for day " + day);
            }
            List<int> cards = new List<int>();
            int diamonds = 0;
            int makeItRain = 0;
            int profitBoost = 0;
            switch (row.Key)
            {
                case "DIAMOND":
                    diamonds = row.Value;
                    player.GrantDiamonds(diamonds);
                    break;
                case "GOLD_CARD":
                    cards = DrawCards(state, player, row.Value, true);
                    break;
                case "NORMAL_CARD":
                    cards = DrawCards(state, player, row.Value, false);
                    break;
                case "MONEY":
                    makeItRain = row.Value;
                    break;
                case "DOUBLE_PROFIT":
                    profitBoost = row.Value;
                    break;
                default:
                    throw new ServerError(500, "DailyRewardsInfo day " + day + " has an unknown type " + row.Key);
            }
            player.DailyRewardDays = days + 1;
            player.DailyRewardLastCollected = now;

            reply["did_collect"] = true;
            reply["last_collected"] = Routes.Iso(now);
            reply["num_days"] = player.DailyRewardDays;
            reply["day"] = day;
            reply["reward"] = Prizes(cards, diamonds, makeItRain, profitBoost);
            reply["tech_cards_count"] = player.TechCards.Count;
            player.AddDiamondKeys(reply);
            return reply;
        }

        static Dictionary<string, object> InvestmentRumour(Call call)
        {
            int rumour = Rumour(call.State);
            return new Dictionary<string, object>
            {
                ["rumour"] = rumour,
                ["early_buildings"] = rumour <= 5
            };
        }

        static Dictionary<string, object> PlayInvestmentGame(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            int choice = call.Int("choice");
            if (choice < 1 || choice > 10)
            {
                throw new ServerError(400, "the choice is a business 1..10");
            }
            int winner = Rumour(state);
            DateTime today = state.Now.Date;
            Dictionary<string, object> reply = new Dictionary<string, object> { ["winner"] = winner };
            if (player.InvestmentPlayedDay == today)
            {
                reply["did_play"] = false;
                reply["did_win"] = false;
                reply["rewards"] = Prizes(new List<int>(), 0, 0, 0);
                return reply;
            }
            player.InvestmentPlayedDay = today;
            bool won = choice == winner;
            Dictionary<string, object> prizes;
            if (won)
            {
                player.GrantDiamonds(10);
                prizes = Prizes(DrawCards(state, player, 1, false), 10, 1, 1);
            }
            else
            {
                player.GrantDiamonds(1);
                prizes = Prizes(new List<int>(), 1, 0, 0);
            }
            reply["did_play"] = true;
            reply["did_win"] = won;
            reply["rewards"] = prizes;
            reply["tech_cards_count"] = player.TechCards.Count;
            player.AddDiamondKeys(reply);
            return reply;
        }
    }
}
