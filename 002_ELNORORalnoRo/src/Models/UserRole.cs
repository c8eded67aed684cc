namespace ELNORO.RalnoRo.Models
{
    /// <summary>
    /// Role of a user as the backend sends it with the login answer.
    /// </summary>
    public enum UserRole
    {
        Unregistered,
        Registered
    }
}
