// Stand-in for the game's server (not rebuilt): the store receipt checks (Android and Amazon alike), answered from
// what the request sent and what the server stored.
// The payload is the purchase json the store stand-in (stubs/Engine/UnityEngine.Purchasing/Store.cs) puts in a paid
// purchase's receipt: {"orderId", "productId", "purchaseToken"}, where purchaseToken is HMAC-SHA256 over
// orderId + "|" + productId with the store's signing key. A receipt is accepted only if its token matches, its orderId
// is the identifier sent, its productId is the product_id sent and a pack of the game, and its orderId was not
// credited before; then the pack's diamonds are granted as server-received diamonds (diamonds5 also brings 1 gold tech
// card, diamonds6 iap6GiveNumGoldCards). Anything else: 400 (unreadable) or 403 (refused). Nothing here pays.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    internal static class Purchases
    {
        // Stands for the store's signing key: the same constant is in the store stand-in, which signs each paid
        // purchase with it; only a purchase that store made paid carries a token that matches.
        const string StoreSigningKey = "store-stand-in-signing-key-5d1f0b7c9a3e4826";

        /// <summary>The game's bundle identifier (GameModel.BUNDLE_IDENTIFIER): product ids are it + "." + the pack's name.</summary>
        const string BundleIdentifier = "com.idle.tapper";

        /// <summary>The diamonds in each pack, as the game's table (IAPModel.IAP_AMOUNTS, in IAPItem order).</summary>
        static readonly Dictionary<string, int> PackDiamonds = new Dictionary<string, int>
        {
            ["diamonds1"] = 100,
            ["diamonds2"] = 550,
            ["diamonds3"] = 1200,
            ["diamonds4"] = 2500,
            ["diamonds5"] = 6500,
            ["diamonds6"] = 14000
        };

        public static void Map(WebApplication app, GameState state)
        {
            Routes.Post(app, state, "/iap/verify/android", VerifyReceipt);
            Routes.Post(app, state, "/iap/verify/amazon", VerifyReceipt);
        }

        static Dictionary<string, object> VerifyReceipt(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            string identifier = call.Text("identifier");
            string productId = call.Text("product_id");
            call.Text("ad_id");
            string payload = call.Text("payload");

            string pack = productId.StartsWith(BundleIdentifier + ".", StringComparison.Ordinal) ? productId.Substring(BundleIdentifier.Length + 1) : string.Empty;
            int diamonds;
            if (!PackDiamonds.TryGetValue(pack, out diamonds))
            {
                throw new ServerError(400, "no pack " + productId);
            }

            string orderId;
            string payloadProductId;
            string token;
            try
            {
                using (JsonDocument document = JsonDocument.Parse(payload))
                {
                    JsonElement purchase = document.RootElement;
                    if (purchase.ValueKind != JsonValueKind.Object)
                    {
                        throw new ServerError(400, "the payload is not a purchase");
                    }
                    orderId = PayloadText(purchase, "orderId");
                    payloadProductId = PayloadText(purchase, "productId");
                    token = PayloadText(purchase, "purchaseToken");
                }
            }
            catch (JsonException)
            {
                throw new ServerError(400, "the payload is not JSON");
            }

            byte[] expected = HMACSHA256.HashData(Encoding.UTF8.GetBytes(StoreSigningKey), Encoding.UTF8.GetBytes(orderId + "|" + payloadProductId));
            byte[] sent;
            try
            {
                sent = Convert.FromHexString(token);
            }
            catch (FormatException)
            {
                throw new ServerError(403, "the purchase token is not the store's");
            }
            if (!CryptographicOperations.FixedTimeEquals(expected, sent))
            {
                throw new ServerError(403, "the purchase token is not the store's");
            }
            if (orderId.Length == 0 || orderId != identifier)
            {
                throw new ServerError(403, "the receipt's order is not the identifier sent");
            }
            if (payloadProductId != productId)
            {
                throw new ServerError(403, "the receipt is for another product");
            }
            if (!state.CreditedOrders.Add(orderId))
            {
                throw new ServerError(403, "the order " + orderId + " was already credited");
            }

            player.GrantDiamonds(diamonds);
            int goldCards = pack == "diamonds5" ? 1 : pack == "diamonds6" ? state.Data.Int("iap6GiveNumGoldCards") : 0;
            Dictionary<string, object> reply = new Dictionary<string, object>
            {
                ["tech_card_rewards"] = Rewards.DrawCards(state, player, goldCards, true)
            };
            player.AddDiamondKeys(reply);
            return reply;
        }

        static string PayloadText(JsonElement purchase, string key)
        {
            JsonElement value;
            if (!purchase.TryGetProperty(key, out value) || value.ValueKind != JsonValueKind.String)
            {
                throw new ServerError(400, "the payload has no '" + key + "'");
            }
            return value.GetString();
        }
    }
}
