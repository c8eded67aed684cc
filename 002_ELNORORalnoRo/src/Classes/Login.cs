/*
 * Signs a user in against the service and keeps the card number, password, token and token expiry
 * in the cache, each stored under its property name. UpdateTokenAndUser decides whether the
 * service answer is a usable login and saves it only in that case. Logout empties the stored
 * credentials and removes the cached user data.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using ELNORO.RalnoRo.Interfaces;
using ELNORO.RalnoRo.Models;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace ELNORO.RalnoRo.Classes
{
    public class Login : ILogin
    {
        readonly IWelvaZoService _welvaZoService;
        readonly ICache _cache;

        public string CardNum
        {
            get => _cache.GetLoginValue<string>(nameof(CardNum));
            set => _cache.SetLoginValue(value, nameof(CardNum));
        }

        public string Password
        {
            get => _cache.GetLoginValue<string>(nameof(Password));
            set => _cache.SetLoginValue(value, nameof(Password));
        }

        public Login(ICache cache, IWelvaZoService welvaZoService)
        {
            _cache = cache;
            _welvaZoService = welvaZoService;
        }

        public async Task<TokenResult> UpdateTokenAndUser(string cardNum, string password)
        {
            // Stored before the call, so the card number is kept even when the login fails.
            CardNum = cardNum;
            var userAndToken = await _welvaZoService.GetUserAndToken(cardNum, password);
            // A password reset takes precedence over every other check and returns with the second
            // flag set.
            if (userAndToken != null && userAndToken.PasswordReset)
                return new TokenResult(false, true);
            // Success needs a non-blank token that is still valid in UTC, a role list, and no
            // Unregistered role; a null answer fails here through the null-conditional operators.
            if (!string.IsNullOrWhiteSpace(userAndToken?.Token?.Token)
                && userAndToken.Token.ValidTo > DateTime.UtcNow
                && userAndToken.Roles != null
                && !userAndToken.Roles.Contains(UserRole.Unregistered))
            {
                Password = password;
                CardNum = cardNum;
                Token = userAndToken.Token.Token;
                TokenValid = userAndToken.Token.ValidTo;
                _cache.SaveUser(userAndToken);
                 // Tells subscribers that the user data changed, after the user has been saved.
                 MessagingCenter.Send(this, "UserDataUpdate", true);
                return new TokenResult(true, false);
            }
            else
                return new TokenResult(false, false);
        }

        public void Logout()
        {
            Password = "";
            CardNum = "";
            _cache.DeleteUser();
            _cache.DeleteXLCache();
        }

        public string Token
        {
            get => _cache.GetLoginValue<string>(nameof(Token));
            set => _cache.SetLoginValue(value, nameof(Token));
        }

        public DateTime TokenValid
        {
            get => _cache.GetLoginValue<DateTime>(nameof(TokenValid));
            set => _cache.SetLoginValue(value, nameof(TokenValid));
        }
    }
}
