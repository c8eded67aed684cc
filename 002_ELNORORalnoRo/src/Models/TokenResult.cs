namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Ergebnis einer Anfrage zur Validierung eines Tokens.
    /// </summary>
    public class TokenResult
    {
        /// <summary>
        /// Ergebnis der Tokenvalidierung.
        /// </summary>
        public bool TokenValid { get; }

        /// <summary>
        /// Gibt an, ob ein Passwort eines WelvaZo-Konto zurückgesetzt wurde.
        /// </summary>
        public bool PasswordReset { get; }

        /// <summary>
        /// Initialisiert einen neuen Token "Result".
        /// </summary>
        /// <param name="tokenValid">Ergebnis der Tokenvalidierung.</param>
        /// <param name="passwordReset">Gibt an, ob ein Passwort eines WelvaZo-Konto zurückgesetzt wurde.</param>
        public TokenResult ( bool tokenValid, bool passwordReset )
        {
            // Both values are set only here, so a result cannot change after it is built.
            TokenValid = tokenValid;
            // This reset flag is kept apart from the validity flag, so a valid token can still
            // report a reset password.
            PasswordReset = passwordReset;
        }
    }
}
