/*
 * A single query that reports, as a bool, whether Forms is initialized.
 */
namespace ELNORO.RalnoRo.AppServices
{
    public interface IFormsIsInitialized
    {
        bool IsInitialized();
    }
}
