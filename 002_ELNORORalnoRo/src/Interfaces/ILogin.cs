/*
 * Holds the card number, password, token and TokenValid time; UpdateTokenAndUser asynchronously
 * returns a TokenResult.
 */
using ELNORO.RalnoRo.Models;
using System;
using System.Threading.Tasks;

namespace ELNORO.RalnoRo.Interfaces
{
    public interface ILogin
    {
        string CardNum { get; set; }
        string Password { get; set; }
        string Token { get; set; }
        DateTime TokenValid { get; set; }

        Task<TokenResult> UpdateTokenAndUser(string cardNum, string password);
        void Logout();
    }
}
