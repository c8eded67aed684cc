/*
 * Extends the user model with a WelvaZo token and a password-reset flag, both assigned through the
 * inherited SetProperty helper.
 */
namespace ELNORO.RalnoRo.Models
{
    public class UserAndToken : User
    {
        private WelvaZoToken token;

        public WelvaZoToken Token { get => token; set => SetProperty(ref token, value); }


        private bool passwordReset;

        public bool PasswordReset { get => passwordReset; set => SetProperty(ref passwordReset, value); }
    }
}
