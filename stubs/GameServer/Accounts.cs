// Stand-in for the game's server (not rebuilt): the e-mail accounts, answered from what the requests sent and what the
// server stored.
// Create stores the e-mail and a salted hash of the password (PBKDF2-SHA256) on the asking player, unverified, and
// "sends" the verification e-mail: there is no mail service, so the server writes the link (/account/verify/<code>)
// to its log (the console) and keeps the code; tests read it with GameServerApp.PendingVerificationLink. Following the
// link (no token) verifies the account and grants the 50 diamonds the account panel promises, as server-received
// diamonds. Login with a verified account's e-mail and password answers that account's player (its token, code and name).
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Builder;

namespace GameServer
{
    internal static class Accounts
    {
        /// <summary>The diamonds for a verified e-mail account (the reward the game's account panel shows).</summary>
        public const int VerifiedReward = 50;

        const int HashIterations = 100000;

        public static void Map(WebApplication app, GameState state)
        {
            Routes.Post(app, state, "/account/create", Create);
            Routes.GetWithoutToken(app, state, "/account/verify/{code}", Verify);
            Routes.Get(app, state, "/account/status", Status);
            Routes.Post(app, state, "/account/login", Login);
        }

        public static string VerifyPath(string code)
        {
            return "/account/verify/" + code;
        }

        static Dictionary<string, object> Create(Call call)
        {
            GameState state = call.State;
            Player player = call.Player;
            string email = call.Text("email").Trim();
            string password = call.Text("password");
            int at = email.IndexOf('@');
            if (at <= 0 || at == email.Length - 1 || email.IndexOf('@', at + 1) >= 0 || email.IndexOf(' ') >= 0)
            {
                throw new ServerError(400, "not an e-mail address: " + email);
            }
            if (password.Length == 0)
            {
                throw new ServerError(400, "the password is empty");
            }
            Player owner = state.AccountOf(email);
            if (owner != null && owner != player)
            {
                throw new ServerError(409, "the e-mail " + email + " is already taken");
            }
            if (player.EmailVerified)
            {
                throw new ServerError(409, "the player already has a verified account (" + player.Email + ")");
            }

            // A new try replaces the unverified account made before, and its link.
            if (player.Email.Length > 0)
            {
                state.PlayersByEmail.Remove(GameState.EmailKey(player.Email));
            }
            if (player.VerificationCode != null)
            {
                state.PendingVerifications.Remove(player.VerificationCode);
            }
            player.Email = email;
            player.PasswordSalt = RandomNumberGenerator.GetBytes(16);
            player.PasswordHash = Hash(password, player.PasswordSalt);
            player.VerificationCode = RandomNumberGenerator.GetHexString(32, true);
            state.PlayersByEmail[GameState.EmailKey(email)] = player;
            state.PendingVerifications[player.VerificationCode] = player;

            Console.WriteLine("Verification e-mail to " + email + ": " + call.BaseUrl + VerifyPath(player.VerificationCode));
            return new Dictionary<string, object> { ["email"] = email, ["verified"] = false };
        }

        /// <summary>The link of the verification e-mail: verifies the account once and grants the reward.</summary>
        static Dictionary<string, object> Verify(Call call)
        {
            Player player;
            string code = call.Route("code");
            if (!call.State.PendingVerifications.TryGetValue(code, out player))
            {
                throw new ServerError(404, "no pending verification for this link");
            }
            call.State.PendingVerifications.Remove(code);
            player.VerificationCode = null;
            player.EmailVerified = true;
            player.GrantDiamonds(VerifiedReward);
            return new Dictionary<string, object> { ["email"] = player.Email, ["verified"] = true };
        }

        static Dictionary<string, object> Status(Call call)
        {
            return new Dictionary<string, object> { ["email"] = call.Player.Email, ["verified"] = call.Player.EmailVerified };
        }

        static Dictionary<string, object> Login(Call call)
        {
            string email = call.Text("email");
            string password = call.Text("password");
            Player player = call.State.AccountOf(email);
            if (player == null || !CryptographicOperations.FixedTimeEquals(Hash(password, player.PasswordSalt), player.PasswordHash))
            {
                throw new ServerError(403, "wrong e-mail or password");
            }
            if (!player.EmailVerified)
            {
                throw new ServerError(403, "the account's e-mail is not verified yet");
            }
            return new Dictionary<string, object> { ["auth_token"] = player.Token, ["player_code"] = player.Code, ["name"] = player.Name };
        }

        static byte[] Hash(string password, byte[] salt)
        {
            return Rfc2898DeriveBytes.Pbkdf2(password, salt, HashIterations, HashAlgorithmName.SHA256, 32);
        }
    }
}
