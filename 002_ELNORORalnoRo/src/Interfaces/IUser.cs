/*
 * Settable contact record holding contact id, card number, first and last name, email and phone.
 */
namespace ELNORO.RalnoRo.Interfaces
{
    public interface IUser
    {
        string ContactId { get; set; }
        string CardNum { get; set; }
        string FirstName { get; set; }
        string LastName { get; set; }
        string Email { get; set; }
        string Phone { get; set; }
    }
}
